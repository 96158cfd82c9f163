using System;
using System.IO;
using System.Windows.Forms;
using ProjectModel.BL;
using ProjectModel.TypeSystem;

namespace ExclusionUtility
{
    /// <summary>
    /// Holds the parsed Settings and the tree's ExclusionTreeManager: fills the tree from the
    /// files on the command line, passes the user's checks on to the project's context and saves
    /// the project to the result route.
    /// </summary>
    public class MainFormController
    {
        private Settings m_settings;
        private ExclusionTreeManager m_treeManager;
        private ExclusionTreeView m_treeView;
        // True while the tree is being filled: checks set from the project are not marks made
        // by the user.
        private bool m_bFilling;

        public MainFormController(Settings settings)
        {
            m_settings = settings;
        }

        public EModeType ModeType
        {
            get { return m_settings.ModeType; }
        }

        /// <summary>
        /// Project files (.xml) are read first, then the assemblies that they do not already hold
        /// are added.
        /// </summary>
        public void FillTree(ExclusionTreeView treeView)
        {
            m_treeView = treeView;
            TreeNode rootNode = new TreeNode(Path.GetFileName(m_settings.ResultRoute),
                (int)EObjectPicture.Project, (int)EObjectPicture.Project);
            treeView.Nodes.Add(rootNode);
            m_treeManager = new ExclusionTreeManager(treeView, rootNode);
            m_treeManager.SetContextType(m_settings.ModeType);
            m_bFilling = true;
            try
            {
                foreach (string file in m_settings.Files)
                {
                    if (isProjectFile(file))
                        m_treeManager.ReadConfig(file, false);
                }
                m_treeManager.SetRootNode(rootNode);
                foreach (string file in m_settings.Files)
                {
                    if (!isProjectFile(file) && !isInProject(file))
                        m_treeManager.AddAssembly(file);
                }
            }
            finally
            {
                m_bFilling = false;
            }
        }

        /// <summary>
        /// Selects a checked item in the current context, or unselects an unchecked one, with the
        /// mode's status. A method's body mark is counted on its type.
        /// </summary>
        public void ItemChecked(TreeNode node)
        {
            INode item = node.Tag as INode;
            if (m_bFilling || item == null)
                return;
            EObjectStatus status = (m_settings.ModeType == EModeType.CodeObfuscator_Inclusion
                || m_settings.ModeType == EModeType.Protector_Inclusion)
                ? EObjectStatus.Inclusion : EObjectStatus.Exclusion;
            IContext context = ApiFactory.GetInstance().RootElement.Context;
            if (node.Checked)
                context.Select(item, status);
            else
                context.UnSelect(item, status);
            if (item is IMethodDef && m_settings.ModeType != EModeType.Obfuscator)
                m_treeView.MarkMethodBodyExclusion(node.Parent, node.Checked ? 1 : -1);
        }

        /// <summary>
        /// Keeps a node's expanded state in its property bag, where the next start reads it.
        /// </summary>
        public void ItemExpanded(TreeNode node)
        {
            INode item = node.Tag as INode;
            if (!m_bFilling && item != null)
                item.PropertyBag["expanded"] = node.IsExpanded ? "yes" : "no";
        }

        public void Save()
        {
            ApiFactory.GetInstance().SaveXmlFile(m_settings.ResultRoute);
        }

        private static bool isProjectFile(string file)
        {
            return string.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase);
        }

        private bool isInProject(string file)
        {
            if (m_treeManager.ListAssemblies == null)
                return false;
            string fullPath = Path.GetFullPath(file);
            return m_treeManager.ListAssemblies.Exists(
                path => string.Equals(Path.GetFullPath(path), fullPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
