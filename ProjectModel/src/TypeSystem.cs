using System.Collections.Generic;

namespace ProjectModel.TypeSystem
{
    /// <summary>Every element of the project model; PropertyBag keeps free-form values that the project file saves.</summary>
    public interface INode
    {
        string Name { get; }
        bool HasProperty(string name);
        IDictionary<string, string> PropertyBag { get; }
    }

    public interface IAssemblyDef : INode
    {
        /// <summary>Display name: name, version, culture and public key token.</summary>
        string FullAssemblyName { get; }
        IModuleDef[] Modules { get; }
        IModuleDef MainModule { get; }
    }

    public interface IModuleDef : INode
    {
        string FilePath { get; }
        bool Main { get; }
        /// <summary>Every type of the module, nested ones included, without the &lt;Module&gt; type.</summary>
        ITypeDef[] AllTypes { get; }
        /// <summary>Every type definition of the module, the &lt;Module&gt; type and nested ones included.</summary>
        ITypeDef[] AllModuleTypes { get; }
    }

    public interface ITypeDef : INode
    {
        string ShortName { get; }
        string FullName { get; }
        uint MetadataToken { get; }
        bool IsNested { get; }
        /// <summary>Methods without the property and event accessors.</summary>
        IMethodDef[] Methods { get; }
        IMethodDef[] AllMethods { get; }
        IFieldDef[] Fields { get; }
        IPropertyDef[] Properties { get; }
        IEventDef[] Events { get; }
        /// <summary>Directly nested types without the compiler-generated ones.</summary>
        ITypeDef[] NestedTypes { get; }
        /// <summary>Every directly nested type.</summary>
        ITypeDef[] AllNestedTypes { get; }
    }

    public interface IMethodDef : INode
    {
        /// <summary>Return type and parameter types, e.g. "System.Void (System.String, System.Int32)".</summary>
        string Signature { get; }
        uint MetadataToken { get; }
    }

    public interface IFieldDef : INode
    {
        /// <summary>The field's type.</summary>
        string Signature { get; }
        uint MetadataToken { get; }
    }

    public interface IPropertyDef : INode
    {
        uint MetadataToken { get; }
    }

    public interface IEventDef : INode
    {
        uint MetadataToken { get; }
    }
}
