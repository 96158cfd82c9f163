using ProjectModel.TypeSystem;

namespace ProjectModel.BL
{
    public enum EContextType
    {
        ProtectionProfiler,
        CodeObfuscator,
        Protector,
        Obfuscator
    }

    /// <summary>
    /// EXCLUDED, Exclusion and Inclusion are marks that a context keeps per node. IN_ASSEMBLY asks
    /// whether the node belongs to an assembly of the project; Evaluating also asks that it holds
    /// code (a method with a body, a type that is not an interface).
    /// </summary>
    public enum EObjectStatus
    {
        EXCLUDED,
        IN_ASSEMBLY,
        Evaluating,
        Exclusion,
        Inclusion
    }

    public class OpenFileSettings
    {
        /// <summary>Load the assemblies that the file lists; otherwise only the marks are read.</summary>
        public bool LoadAssemblies { get; set; }
        /// <summary>Accept any root element; otherwise the root must be the project element.</summary>
        public bool GuessFormat { get; set; }
        /// <summary>The context that is current once the file is open.</summary>
        public EContextType ContextType { get; set; }
    }

    public interface IContext
    {
        EContextType Type { get; }
        bool Check(INode node, EObjectStatus status);
        void Select(INode node, EObjectStatus status);
        void UnSelect(INode node, EObjectStatus status);
    }

    public interface IRootElement
    {
        IAssemblyDef[] Assemblies { get; }
        /// <summary>Null until a context is switched to or a file is opened.</summary>
        IContext Context { get; }
    }

    public interface IProtectionProjectApi
    {
        IRootElement RootElement { get; }
        /// <summary>Reads a .NET assembly from disk; throws BadImageFormatException for other files.</summary>
        IAssemblyDef AddAssembly(string path);
        void SwitchToContext(EContextType contextType);
        void OpenXmlFile(string path, OpenFileSettings settings);
        void SaveXmlFile(string path);
    }

    public static class ApiFactory
    {
        private static IProtectionProjectApi _instance;

        /// <summary>A new, empty project.</summary>
        public static IProtectionProjectApi CreateInstance()
        {
            return new ProtectionProject();
        }

        /// <summary>The one project shared by all callers of GetInstance.</summary>
        public static IProtectionProjectApi GetInstance()
        {
            if (_instance == null)
                _instance = CreateInstance();
            return _instance;
        }
    }
}
