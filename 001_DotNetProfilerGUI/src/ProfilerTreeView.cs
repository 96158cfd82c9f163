/*
 * Shows the assemblies, types and methods of the first profiler session as a three-level tree, and
 * keeps each method's selection in step with its checkbox. BuildTree clears and refills the tree
 * from the session. It filters methods by the shared SessionSettings search substring and
 * only-checked mode, then prunes types and assemblies left without children. A checkbox click by
 * the user goes through OnBeforeCheck, which selects or unselects the node's data object and, in
 * only-checked mode, removes the node and any ancestors it leaves empty. BuildNewMethodPercent
 * later rewrites one assembly node's text with an updated percentage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClrProfilerManager.Kernel;
using ClrProfilerManager.Data;
using DotNetProfilerGUI.Properties;
using System.Drawing;
using DotNetProfilerGUI.ThreeState;

namespace DotNetProfilerGUI
{
    class ProfilerTreeView : ThreeStateTreeView
    {
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            // if we check node manually, we shouldn't process this event
            if (_skipCheckEvents)
            {
                return;
            }

            // if session settings are locked, changes cannot be applied
            bool bSessionSettingsLocked = Singleton<SessionSettings>.Instance.CanLocked();
            // Editing goes ahead only when settings are not locked and CanEditManually allows it.
            // When CanLocked is true the method returns without cancelling, toggling the selection
            // or calling the base.
            if (!bSessionSettingsLocked)
            {
                if (!Singleton<SessionSettings>.Instance.CanEditManually())
                {
                    e.Cancel = true;
                    return;
                }
            }
            else // lock
            {
                return;
            }

            // select or unselect method into IFP file
            if (e.Node.Checked)
                ((ISelectable)e.Node.Tag).Unselect();
            else
                ((ISelectable)e.Node.Tag).Select();

            // The Tag toggle above reads e.Node.Checked before the change, so a checked node is
            // being unchecked. The node's Tag must implement ISelectable, otherwise the cast
            // throws.
            base.OnBeforeCheck(e);
            
            // if we check only selected methods
            if (Singleton<SessionSettings>.Instance.IsOnlyChecked)
            {
                // A node that is still checked at this point is being unchecked, so in
                // only-checked mode it no longer qualifies. It is removed, and CheckParents then
                // prunes the ancestors it leaves empty.
                if (e.Node.Checked)
                {
                    // Parent is read before Remove, which detaches the node.
                    TreeNode parent = e.Node.Parent;
                    e.Node.Remove();
                    CheckParents(parent);
                }
            }
        }

        /// <summary>
        /// Walks upward, removing each node that has no children left, and stops at the first
        /// ancestor that still has children or above the root. For example, unchecking a type's
        /// only method removes the type, and then the assembly if that was its only type.
        /// </summary>
        private void CheckParents(TreeNode node)
        {   
            if (node == null)
                return;

            // Captured before Remove, because a detached node no longer reports its parent.
            TreeNode nextParent = node.Parent;

            if (0 == node.Nodes.Count)
                node.Remove();
            else
                return;

            CheckParents(nextParent);
        }

        /// <summary>
        /// Throws the same internal-error message when there are no sessions or the first session
        /// has no assemblies. BuildTree reads Sessions[0] only after this passes.
        /// </summary>
        private void CheckEngineAndThrowIfWrong(ProfilerManager profilerManager)
        {
            if (profilerManager.Sessions == null)
            {
                throw new System.Exception(Resources.IDS_ER_ENGINE_INTERNAL);
            }

            if (0 == profilerManager.Sessions.Length)
            {
                throw new System.Exception(Resources.IDS_ER_ENGINE_INTERNAL);
            }

            if (0 == profilerManager.Sessions[0].Assemblies.Length) // any assembly
                throw new System.Exception(Resources.IDS_ER_ENGINE_INTERNAL);
        }

        /// <summary>
        /// Records the key of the top visible node for ScrollFirstVisibleNode. strFirstVisible
        /// stays null when the tree is empty or CanSaveTreePos is false.
        /// </summary>
        private void SaveFirstVisibleNode(ref string strFirstVisible)
        {
            if (Nodes.Count > 0 && Singleton<SessionSettings>.Instance.CanSaveTreePos())
                    strFirstVisible = TopNode.Name;
        }

        private void ScrollFirstVisibleNode(ref string strFirstVisible)
        {
            if (Nodes.Count > 0)
            {
                if (strFirstVisible != null)
                {
                    // The saved key is searched at every depth only when CanExpand is true, and
                    // the first match wins. In every other case, including a key that filtering
                    // has removed, the first root node goes to the top.
                    if (Singleton<SessionSettings>.Instance.CanExpand())
                    {
                        TreeNode[] findeds = Nodes.Find(strFirstVisible, true);
                        if (findeds.Length > 0)
                            TopNode = findeds[0];
                        else
                            TopNode = Nodes[0];
                    }
                    else
                    {
                        TopNode = Nodes[0];
                    }
                }
                else
                {
                    TopNode = Nodes[0];
                }
            }
        }

        public void ClearTree()
        {
            this.Visible = false;
            Nodes.Clear();
            this.Visible = true;
        }

        public void BuildTree(ProfilerManager profilerManager)
        {
            CheckEngineAndThrowIfWrong(profilerManager);

            // The control stays hidden during the rebuild. The catch block shows it again before
            // rethrowing, so a failure does not leave it invisible.
            this.Visible = false;
            try
            {
                string strFirstVisible = null;
                // Must run before Nodes.Clear discards the current top node.
                SaveFirstVisibleNode(ref strFirstVisible);
                
                Nodes.Clear();

                bool bAssembliesOnly = Singleton<SessionSettings>.Instance.CanAssembliesOnly();
                bool bCheckBoxes = Singleton<SessionSettings>.Instance.CanCheckBoxes();
                bool bColouring = Singleton<SessionSettings>.Instance.CanColouring();
                bool bPercents = Singleton<SessionSettings>.Instance.CanPercents();

                // Indexed by IsProfiled below: false gives colors[0] and true gives colors[1].
                Color[] colors = new Color[2] { Color.FromArgb(220, 110, 10), Color.FromArgb(70, 105, 40) };
                
                ShowLines = !bAssembliesOnly;   // lines only for tree structure
                CheckBoxes = bCheckBoxes;       // checkboxes only for manual methods checking

                foreach (AssemblyData asmData in profilerManager.Sessions[0].Assemblies) // add assemblies
                {
                    string strNodeName = asmData.FullName;
                    if (bPercents)
                        strNodeName = GetAssemblyMethodPercentText(asmData.FullName, asmData.GetProfiledMethodPercent());

                    // The key is always the plain FullName while the text may carry the
                    // percentage, so Nodes.Find and PrintMethodPercent work by name whatever text
                    // is shown. Image indexes 0, 1 and 2 mark the assembly, type and method
                    // levels.
                    TreeNode asmNode = Nodes.Add(asmData.FullName, strNodeName, 0, 0);
                    asmNode.Tag = asmData;

                    if (!bAssembliesOnly) // add types
                    {
                        foreach (TypeData typeData in asmData.AllTypes)
                        {
                            TreeNode typeNode = asmNode.Nodes.Add(typeData.FullName, typeData.FullName, 1, 1);
                            typeNode.Tag = typeData;

                            // Only methods that pass OutputConditions get nodes, so a type can end
                            // up with none.
                            foreach (MethodData methodData in Array.FindAll(typeData.Methods, OutputConditions))
                            {
                                TreeNode methodNode = typeNode.Nodes.Add(methodData.ShortFullName, methodData.ShortFullName, 2, 2);
                                methodNode.Tag = methodData;
                                // The else belongs to the inner if. With checkboxes on, a selected
                                // method is checked, and an unselected one calls RecomputeParents
                                // on its type node with -1.
                                if (bCheckBoxes)
                                    if (methodData.IsProfilerSelected)
                                        methodNode.Checked = true;
                                    else
                                        RecomputeParents(typeNode, -1);
                                if (bColouring)
                                    methodNode.ForeColor = colors[Convert.ToInt32(methodData.IsProfiled)];
                            }

                            // Types are pruned before their assembly is checked, so an assembly
                            // whose types were all removed has no children and is pruned as well.
                            CheckParent(typeNode, typeData.FullName);

                            if (Singleton<SessionSettings>.Instance.CanExpand())
                                typeNode.Expand();
                        }
                        
                        // This runs only inside the non-assemblies-only branch, so in
                        // assemblies-only mode no assembly node is pruned.
                        CheckParent(asmNode, asmData.FullName);

                        if (Singleton<SessionSettings>.Instance.CanExpand())
                            asmNode.Expand();
                    }
                }

                ScrollFirstVisibleNode(ref strFirstVisible);
            }
            catch (System.Exception ex)
            {
                this.Visible = true;
                throw ex;
            }
            this.Visible = true;
        }

        /// <summary>
        /// The resource format string receives the percentage as its only argument, and the result
        /// is appended to the assembly name.
        /// </summary>
        private string GetAssemblyMethodPercentText(string strAssemblyNodeName, int nNewMethodPercent)
        {
            return strAssemblyNodeName + string.Format(Resources.IDS_TREE_VIEW_PROFILED_PERCENT, nNewMethodPercent);
        }

        private void PrintMethodPercent(TreeNode AssemblyNode, int nNewMethodPercent)
        {
            this.BeginUpdate();

            // Built from Name, the plain FullName key, so each update replaces the old percentage
            // instead of appending to it.
            AssemblyNode.Text = GetAssemblyMethodPercentText(AssemblyNode.Name, nNewMethodPercent);

            this.EndUpdate();
        }

        /// <summary>
        /// Finds root-level nodes with the assembly's key and updates the one whose Tag is the same
        /// AssemblyData object by reference; if none matches, nothing changes. Any exception, such
        /// as an out-of-range AssemblyIndex, is shown in a message box instead of propagating.
        /// </summary>
        public void BuildNewMethodPercent(ProfilerManager profilerManager, NewMethodPercentEventArgs e)
        {
            try
            {
                string strAsmName = profilerManager.Sessions[0].Assemblies[e.AssemblyIndex].FullName;
                TreeNode[] asmNode = Nodes.Find(strAsmName, false);
                if (asmNode.Length == 0)
                    return;

                foreach (TreeNode node in asmNode)
                {
                    if (node.Tag == profilerManager.Sessions[0].Assemblies[e.AssemblyIndex])
                    {
                        PrintMethodPercent(node, e.NewMethodPercent);
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }            
        }

        /// <summary>
        /// Acts only on nodes left with no children. In only-checked mode an unchecked empty node
        /// is removed. A remaining empty node is removed when a search is active and its own name
        /// lacks the substring. With search text "list", an empty "MyApp.ListHelper" survives while
        /// "MyApp.Parser" is removed.
        /// </summary>
        private void CheckParent(TreeNode node, string strName)
        {
            if (0 == node.Nodes.Count)
            {
                if (Singleton<SessionSettings>.Instance.IsOnlyChecked)
                {
                    if (!node.Checked)
                    {
                        node.Remove();
                        return;
                    }
                }
                if (Singleton<SessionSettings>.Instance.CanSearchActive())
                {
                    if (!SubStrCheck(strName, Singleton<SessionSettings>.Instance.SearchSubstr))
                        node.Remove();
                }
            }
        }

        /// <summary>
        /// A null on either side passes. The comparison ignores case by upper-casing both strings,
        /// so "Foo.Bar()" contains "bar".
        /// </summary>
        private static bool SubStrCheck(string strWhere, string strWhat)
        {
            if (strWhere == null || strWhat == null)
                return true;

            return strWhere.ToUpper().Contains(strWhat.ToUpper());
        }

        /// <summary>
        /// A method is shown only if it passes both the active search filter and the enabled
        /// only-checked filter. When neither is on, every method passes.
        /// </summary>
        private static bool OutputConditions(MethodData md)
        {
            bool searchCheck = true;
            if (Singleton<SessionSettings>.Instance.CanSearchActive())
            {
                searchCheck = SubStrCheck(md.ShortFullName, Singleton<SessionSettings>.Instance.SearchSubstr);
            }

            bool checkedCheck = true;
            if (Singleton<SessionSettings>.Instance.IsOnlyChecked)
            {
                checkedCheck = md.IsProfilerSelected;
            }

            return (searchCheck && checkedCheck);
        }
    }
}
