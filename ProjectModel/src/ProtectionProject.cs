using System.Collections.Generic;
using PmUtil;
using ProjectModel.BDE;
using ProjectModel.BL;
using ProjectModel.EL;
using ProjectModel.TypeSystem;

namespace ProjectModel
{
    /// <summary>A project: the assemblies read from disk and the marks of each context.</summary>
    public class ProtectionProject : IProtectionProjectApi
    {
        internal readonly List<AssemblyDef> AssemblyList = new List<AssemblyDef>();
        internal readonly Dictionary<EContextType, ProjectContext> Contexts = new Dictionary<EContextType, ProjectContext>();
        internal ProjectContext CurrentContext;
        private readonly ProjectRoot _root;

        internal ProtectionProject()
        {
            _root = new ProjectRoot(this);
        }

        public IRootElement RootElement { get { return _root; } }

        public IAssemblyDef AddAssembly(string path)
        {
            AssemblyDef assembly = AssemblyDef.Read(path);
            AssemblyList.Add(assembly);
            return assembly;
        }

        public void SwitchToContext(EContextType contextType)
        {
            CurrentContext = GetContext(contextType);
        }

        internal ProjectContext GetContext(EContextType contextType)
        {
            ProjectContext context;
            if (!Contexts.TryGetValue(contextType, out context))
                Contexts[contextType] = context = new ProjectContext(this, contextType);
            return context;
        }

        /// <summary>Replaces the whole project with the file's content.</summary>
        public void OpenXmlFile(string path, OpenFileSettings settings)
        {
            ProjectXml.Load(this, path, settings);
            SwitchToContext(settings.ContextType);
        }

        public void SaveXmlFile(string path)
        {
            ProjectXml.Save(this, path);
        }
    }
}
