using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExclusionUtility.Properties;

using Mono.Cecil;
using System.Runtime.CompilerServices;

using ProjectModel.TypeSystem;
using ProjectModel.BL;

namespace ExclusionUtility
{
    /// <summary>
    /// Builds the checkbox tree from the project model. Check states come from the inclusion or
    /// exclusion status in the current context.
    /// </summary>
    class ExclusionTreeManager
    {
        private ExclusionTreeView m_exclTreeView;
        private AssemblyDefinition m_assemblyDef;
        private TreeNode m_currParentNode;
        private TreeNode m_rootNode;

        //--------ADAPTER--------
        private IProtectionProjectApi m_protectionProjectApi;
        private List<string> m_listAssemblies;
        private EModeType m_eModeType;

        public ExclusionTreeManager(TreeView treeView, TreeNode rootNode)
        {
            m_exclTreeView = (ExclusionTreeView)treeView;
            m_rootNode = rootNode;
            m_currParentNode = m_rootNode;
            m_protectionProjectApi = ApiFactory.GetInstance();
        }

        public void SetRootNode(TreeNode rootNode)
        {
            this.m_rootNode = rootNode;
            m_currParentNode = m_rootNode;
            // The root node's Tag holds the project root element.
            m_rootNode.Tag = this.m_protectionProjectApi.RootElement;
        }

        public bool AddAssembly(string fileNamePath)
        {
            bool result = true;
            // Failure in either the model load or the tree build shows one message and returns
            // false.
            try
            {
                IAssemblyDef assemblyDef = m_protectionProjectApi.AddAssembly(fileNamePath);
                addAssemblyToTree(assemblyDef);
                m_rootNode.Expand();
            }
            catch(Exception)
            {
                result = false;
                MessageBox.Show(Resources.BAD_FILE_FORMAT + fileNamePath,
                    Resources.MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

        private bool checkAssemblyAlreadyAdded(string fullAssemblyName)
        {
            bool found = false;
            foreach (TreeNode assemblyNode in m_rootNode.Nodes)
            {
                // Compares against ToolTipText, which addAssemblyToTree sets to FullAssemblyName.
                if (assemblyNode.ToolTipText == fullAssemblyName)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public bool ReadConfig(string fileNamePath, bool bSkipErrorAlert)
        {
            bool result = true;
            // The list is replaced on every call, so ListAssemblies reflects only the last file
            // read.
            m_listAssemblies = new List<string>();

            try
            {
                OpenFileSettings openFileSettings = new OpenFileSettings();
                openFileSettings.LoadAssemblies = true;
                openFileSettings.GuessFormat = true;
                // The file is opened in whatever context SetContextType last switched to.
                openFileSettings.ContextType = m_protectionProjectApi.RootElement.Context.Type;

                m_protectionProjectApi.OpenXmlFile(fileNamePath, openFileSettings);

                // All paths are collected before any node is built, so a failure while building
                // the tree still leaves the full list.
                foreach (IAssemblyDef assemblyDef in m_protectionProjectApi.RootElement.Assemblies)
                {
                    m_listAssemblies.Add(assemblyDef.MainModule.FilePath);
                }

                foreach (IAssemblyDef assemblyDef in m_protectionProjectApi.RootElement.Assemblies)
                {
                    addAssemblyToTree(assemblyDef);
                }

                m_rootNode.Expand();
            }
            catch (Exception)
            {
                result = false;
                MessageBox.Show(Resources.XML_FILE_OPEN_ERROR,
                    Resources.MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }


        public bool addAssemblyToTree(IAssemblyDef assemblyDef)
        {
            bool result = true;
            IModuleDef moduleDef = assemblyDef.MainModule;
            //adding assembly node
            TreeNode assemblyNode = addNodeToTree(EObjectPicture.Assembly, assemblyDef.Name,
                assemblyDef.Name, assemblyDef.FullAssemblyName, assemblyDef);
            assemblyNode.ToolTipText = assemblyDef.FullAssemblyName;
            assemblyNode.Tag = assemblyDef;
            assemblyNode.Name = assemblyDef.Name;
            // Assemblies default to expanded ("yes") and types to collapsed ("no"). A value
            // already in the property bag, for example from a loaded project, is kept.
            if (!assemblyDef.HasProperty("expanded"))
            {
                assemblyDef.PropertyBag["expanded"] = "yes";
            }
            m_rootNode.Nodes.Add(assemblyNode);
            m_currParentNode = assemblyNode;
            enumTypeDef(assemblyNode, moduleDef);
            // Expanding happens after the children are added, because a node without children has
            // nothing to show.
            if (isNodeExpanded(assemblyDef))
            {
                assemblyNode.Expand();
            }

            return result;
        }

        private bool isNodeExpanded(INode nodeDef)
        {
            // Only the exact value "yes" counts as expanded. A missing value or anything else
            // means collapsed.
            return nodeDef.HasProperty("expanded")
                && nodeDef.PropertyBag["expanded"] == "yes";
        }

        public bool Check(INode item)
        {
            bool result = false;
            IContext context = m_protectionProjectApi.RootElement.Context;
            if ((m_eModeType == EModeType.CodeObfuscator_Exclusion)
                || (m_eModeType == EModeType.Protector_Exclusion)
                || (m_eModeType == EModeType.Obfuscator))
            {
                if (context.Check(item, EObjectStatus.Exclusion))
                {
                    result = true;
                }
            }
            if ((m_eModeType == EModeType.CodeObfuscator_Inclusion)
                || (m_eModeType == EModeType.Protector_Inclusion))
            {
                if (context.Check(item, EObjectStatus.Inclusion))
                {
                    result = true;
                }
            }

            return result;
        }

        public void SetContextType(EModeType modeType)
        {
            this.m_eModeType = modeType;
            if ((modeType == EModeType.CodeObfuscator_Exclusion)
                || (modeType == EModeType.CodeObfuscator_Inclusion))
            {
                m_protectionProjectApi.SwitchToContext(EContextType.CodeObfuscator);
            }
            else if ((modeType == EModeType.Protector_Exclusion)
                || (modeType == EModeType.Protector_Inclusion))
            {
                m_protectionProjectApi.SwitchToContext(EContextType.Protector);
            }
            else if (modeType == EModeType.Obfuscator)
            {
                m_protectionProjectApi.SwitchToContext(EContextType.Obfuscator);
            }
        }
        
        private void enumTypeDef(TreeNode assemblyNode, IModuleDef moduleDef)
        {
            ITypeDef[] typeDefs = moduleDef.AllTypes;
            TreeNode child = null;
            foreach (ITypeDef typeDef in typeDefs)
            {
                child = addNodeToTree(EObjectPicture.Class, typeDef.FullName, typeDef.FullName, null, typeDef);
                if (!typeDef.HasProperty("expanded"))
                {
                    typeDef.PropertyBag["expanded"] = "no";
                }
                assemblyNode.Nodes.Add(child);
                enumAllTypeMembers(child, typeDef);
                checkTypeDef(child, typeDef);
                if (isNodeExpanded(typeDef))
                {
                    child.Expand();
                }
            }
        }

        private void checkTypeDef(TreeNode classNode, ITypeDef typeDef)
        {
            if (m_eModeType == EModeType.Obfuscator)
            {
                if (Check(typeDef))
                {
                    classNode.Checked = true;
                }
            }
            else
            {
                if (checkAllMethodsChecked(classNode))
                {
                    classNode.Checked = true;
                }
            }
        }

        private bool checkAllMethodsChecked(TreeNode typeDefNode)
        {
            foreach (TreeNode child in typeDefNode.Nodes)
            {
                if (!child.Checked)
                {
                    return false;
                }
            }
            return true;
        }

        private bool enumAllTypeMembers(TreeNode classNode, ITypeDef typeDef)
        {
            bool result = true;
            enumFieldDefs(classNode, typeDef);
            enumMethodDefs(classNode, typeDef);
            enumPropertyDefs(classNode, typeDef);
            enumEventDefs(classNode, typeDef);
            return result;
        }

        private void enumFieldDefs(TreeNode parentNode, ITypeDef typeDef)
        {
            TreeNode child = null;
            IFieldDef[] fieldDefs = typeDef.Fields;
            foreach (IFieldDef fieldDef in fieldDefs)
            {
                child = addNodeToTree(EObjectPicture.Field, fieldDef.Name,
                    fieldDef.Name, fieldDef.Signature, fieldDef);
                parentNode.Nodes.Add(child);
                if(Check(fieldDef))
                {
                    child.Checked = true;
                }
            }
        }

        private int enumMethodDefs(TreeNode parentNode, ITypeDef typeDef)
        {
            int count = 0;
            TreeNode child = null;
            IMethodDef[] methodDefs = typeDef.Methods;
            String mdKey = null;
            foreach (IMethodDef methodDef in methodDefs)
            {
                child = addNodeToTree(EObjectPicture.Method, methodDef.Name,
                    methodDef.Name, methodDef.Signature, methodDef);
                child.Name += mdKey;
                parentNode.Nodes.Add(child);
                count++;
                if (Check(methodDef))
                {
                    handleMethodDef(child, methodDef);
                }
            }
            return count;
        }

        private void handleMethodDef(TreeNode methodDefNode, IMethodDef methodDef)
        {
            methodDefNode.Checked = true;
            methodDefNode.StateImageIndex = 0;
            if (m_eModeType != EModeType.Obfuscator)
            {
                m_exclTreeView.MarkMethodBodyExclusion(methodDefNode.Parent, 1);
            }
        }

        private void enumPropertyDefs(TreeNode parentNode, ITypeDef typeDef)
        {
            TreeNode child = null;
            IPropertyDef[] propertyDefs = typeDef.Properties;
            foreach (IPropertyDef propertyDef in propertyDefs)
            {
                child = addNodeToTree(EObjectPicture.Property, propertyDef.Name,
                    propertyDef.Name, null, propertyDef);
                parentNode.Nodes.Add(child);
                if (Check(propertyDef))
                {
                    child.Checked = true;
                }
            }
        }

        private void enumEventDefs(TreeNode parentNode, ITypeDef typeDef)
        {
            TreeNode child = null;
            IEventDef[] eventDefs = typeDef.Events;
            foreach (IEventDef eventDef in eventDefs)
            {
                child = addNodeToTree(EObjectPicture.Event, eventDef.Name,
                    eventDef.Name, null, eventDef);
                parentNode.Nodes.Add(child);
                if (Check(eventDef))
                {
                    child.Checked = true;
                }
            }
        }

        private void enumNestedClases(TreeNode parentNode, ITypeDef typeDef)
        {
            TreeNode child = null;
            ITypeDef[] nestedDefs = typeDef.NestedTypes;
            foreach (ITypeDef nestedTypeDef in nestedDefs)
            {
                child = addNodeToTree(EObjectPicture.Class, nestedTypeDef.FullName,
                    nestedTypeDef.Name, null, nestedTypeDef);
                parentNode.Nodes.Add(child);
                if (Check(nestedTypeDef))
                {
                    child.Checked = true;
                }
                enumAllTypeMembers(child, nestedTypeDef);
            }
        }

        private TreeNode addNodeToTree(EObjectPicture imageIndex,
            string toolTipText, string text, string signature, object tag)
        {
            string strTool = toolTipText;
            // With a signature the tooltip reads "name  :  signature".
            if (signature != null)
                strTool = strTool + "  :  " + signature;
            // The same image is used for normal and selected states. Its index is the
            // EObjectPicture value, so the image list must follow that order (Project 0 to Event
            // 7).
            TreeNode node = new TreeNode(text, (int)imageIndex, (int)imageIndex);
            node.ToolTipText = strTool;
            node.Checked = false;
            node.Tag = tag;
            return node;
        }

        /// <summary>
        /// Null until ReadConfig has run.
        /// </summary>
        public List<string> ListAssemblies
        {
            get { return m_listAssemblies; }
        }
    }
}
