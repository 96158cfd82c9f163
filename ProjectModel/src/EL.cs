using System.Collections.Generic;
using System.Linq;
using ProjectModel.BDE;
using ProjectModel.BL;
using ProjectModel.TypeSystem;

namespace ProjectModel.EL
{
    /// <summary>One context's marks, each kept as "status|node key" so that they outlive the nodes.</summary>
    public class ProjectContext : IContext
    {
        private readonly ProtectionProject _project;
        internal readonly HashSet<string> Marks = new HashSet<string>();

        internal ProjectContext(ProtectionProject project, EContextType type)
        {
            _project = project;
            Type = type;
        }

        public EContextType Type { get; private set; }

        public bool Check(INode node, EObjectStatus status)
        {
            NodeBase n = (NodeBase)node;
            switch (status)
            {
                case EObjectStatus.IN_ASSEMBLY:
                    return _project.AssemblyList.Contains(n.Assembly);
                case EObjectStatus.Evaluating:
                    return _project.AssemblyList.Contains(n.Assembly) && n.HasCode;
                default:
                    return Marks.Contains(status + "|" + n.Key);
            }
        }

        public void Select(INode node, EObjectStatus status)
        {
            Marks.Add(status + "|" + ((NodeBase)node).Key);
        }

        public void UnSelect(INode node, EObjectStatus status)
        {
            Marks.Remove(status + "|" + ((NodeBase)node).Key);
        }
    }

    public class ProjectRoot : IRootElement
    {
        private readonly ProtectionProject _project;

        internal ProjectRoot(ProtectionProject project)
        {
            _project = project;
        }

        public IAssemblyDef[] Assemblies { get { return _project.AssemblyList.ToArray(); } }
        public IContext Context { get { return _project.CurrentContext; } }
    }
}
