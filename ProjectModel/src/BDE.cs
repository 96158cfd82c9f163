using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using ProjectModel.TypeSystem;

namespace ProjectModel.BDE
{
    /// <summary>
    /// A node read from an assembly's metadata. Key names it across saves: the assembly's full
    /// name, then the module name and the metadata token.
    /// </summary>
    public abstract class NodeBase : INode
    {
        private readonly Dictionary<string, string> _bag = new Dictionary<string, string>();

        internal NodeBase(AssemblyDef assembly, string name, string key)
        {
            Assembly = assembly ?? (AssemblyDef)this;
            Name = name;
            Key = key;
        }

        public string Name { get; private set; }
        public string Key { get; private set; }
        public AssemblyDef Assembly { get; private set; }
        /// <summary>False for a method without a body and for an interface.</summary>
        public virtual bool HasCode { get { return true; } }
        public IDictionary<string, string> PropertyBag { get { return _bag; } }
        public bool HasProperty(string name) { return _bag.ContainsKey(name); }
        public override string ToString() { return Name; }
    }

    public class AssemblyDef : NodeBase, IAssemblyDef
    {
        /// <summary>Every node of the assembly by its key, the assembly itself included.</summary>
        internal readonly Dictionary<string, NodeBase> Nodes = new Dictionary<string, NodeBase>();

        private AssemblyDef(AssemblyDefinition asm, string path)
            : base(null, asm.Name.Name, asm.FullName)
        {
            FullAssemblyName = asm.FullName;
            Nodes[Key] = this;
            Modules = asm.Modules.Select(m => (IModuleDef)new ModuleDef(this, m, m == asm.MainModule,
                m == asm.MainModule ? path : Path.Combine(Path.GetDirectoryName(path), m.Name))).ToArray();
            MainModule = Modules.First(m => m.Main);
        }

        /// <summary>Reads the metadata and lets go of the file.</summary>
        internal static AssemblyDef Read(string path)
        {
            path = Path.GetFullPath(path);
            using (AssemblyDefinition asm = AssemblyDefinition.ReadAssembly(path))
                return new AssemblyDef(asm, path);
        }

        public string FullAssemblyName { get; private set; }
        public IModuleDef[] Modules { get; private set; }
        public IModuleDef MainModule { get; private set; }
    }

    public class ModuleDef : NodeBase, IModuleDef
    {
        internal ModuleDef(AssemblyDef assembly, ModuleDefinition module, bool main, string filePath)
            : base(assembly, module.Name, assembly.Key + "/" + module.Name)
        {
            assembly.Nodes[Key] = this;
            Main = main;
            FilePath = filePath;
            List<ITypeDef> all = new List<ITypeDef>();
            foreach (TypeDefinition type in module.Types)
                AddType(new TypeDef(this, type), all);
            AllModuleTypes = all.ToArray();
            AllTypes = all.Where(t => t.FullName != "<Module>").ToArray();
        }

        private static void AddType(TypeDef type, List<ITypeDef> all)
        {
            all.Add(type);
            foreach (TypeDef nested in type.AllNestedTypes)
                AddType(nested, all);
        }

        internal string NodeKey(MetadataToken token)
        {
            return Key + "/" + token.ToUInt32().ToString("X8");
        }

        public string FilePath { get; private set; }
        public bool Main { get; private set; }
        public ITypeDef[] AllTypes { get; private set; }
        public ITypeDef[] AllModuleTypes { get; private set; }
    }

    public class TypeDef : NodeBase, ITypeDef
    {
        private readonly bool _interface;

        internal TypeDef(ModuleDef module, TypeDefinition type)
            : base(module.Assembly, type.Name, module.NodeKey(type.MetadataToken))
        {
            module.Assembly.Nodes[Key] = this;
            int tick = type.Name.IndexOf('`');
            ShortName = tick < 0 ? type.Name : type.Name.Substring(0, tick);
            FullName = type.FullName;
            MetadataToken = type.MetadataToken.ToUInt32();
            IsNested = type.IsNested;
            _interface = type.IsInterface;
            AllMethods = type.Methods.Select(m => (IMethodDef)new MethodDef(module, m)).ToArray();
            Methods = AllMethods.Where((m, i) => !IsAccessor(type.Methods[i])).ToArray();
            Fields = type.Fields.Select(f => (IFieldDef)new FieldDef(module, f)).ToArray();
            Properties = type.Properties.Select(p => (IPropertyDef)new PropertyDef(module, p)).ToArray();
            Events = type.Events.Select(e => (IEventDef)new EventDef(module, e)).ToArray();
            AllNestedTypes = type.NestedTypes.Select(n => (ITypeDef)new TypeDef(module, n)).ToArray();
            NestedTypes = AllNestedTypes.Where((n, i) => !type.NestedTypes[i].CustomAttributes.Any(
                a => a.AttributeType.FullName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute")).ToArray();
        }

        private static bool IsAccessor(MethodDefinition m)
        {
            return m.IsGetter || m.IsSetter || m.IsAddOn || m.IsRemoveOn || m.IsFire;
        }

        public override bool HasCode { get { return !_interface; } }
        public string ShortName { get; private set; }
        public string FullName { get; private set; }
        public uint MetadataToken { get; private set; }
        public bool IsNested { get; private set; }
        public IMethodDef[] Methods { get; private set; }
        public IMethodDef[] AllMethods { get; private set; }
        public IFieldDef[] Fields { get; private set; }
        public IPropertyDef[] Properties { get; private set; }
        public IEventDef[] Events { get; private set; }
        public ITypeDef[] NestedTypes { get; private set; }
        public ITypeDef[] AllNestedTypes { get; private set; }
    }

    public class MethodDef : NodeBase, IMethodDef
    {
        private readonly bool _hasBody;
        private readonly string _fullName;

        internal MethodDef(ModuleDef module, MethodDefinition method)
            : base(module.Assembly, method.Name, module.NodeKey(method.MetadataToken))
        {
            module.Assembly.Nodes[Key] = this;
            Signature = method.ReturnType.FullName + " ("
                + string.Join(", ", method.Parameters.Select(p => p.ParameterType.FullName)) + ")";
            MetadataToken = method.MetadataToken.ToUInt32();
            _hasBody = method.HasBody;
            _fullName = method.FullName;
        }

        public override bool HasCode { get { return _hasBody; } }
        public string Signature { get; private set; }
        public uint MetadataToken { get; private set; }
        /// <summary>Return type, declaring type, name and parameters.</summary>
        public override string ToString() { return _fullName; }
    }

    public class FieldDef : NodeBase, IFieldDef
    {
        internal FieldDef(ModuleDef module, FieldDefinition field)
            : base(module.Assembly, field.Name, module.NodeKey(field.MetadataToken))
        {
            module.Assembly.Nodes[Key] = this;
            Signature = field.FieldType.FullName;
            MetadataToken = field.MetadataToken.ToUInt32();
        }

        public string Signature { get; private set; }
        public uint MetadataToken { get; private set; }
    }

    public class PropertyDef : NodeBase, IPropertyDef
    {
        internal PropertyDef(ModuleDef module, PropertyDefinition property)
            : base(module.Assembly, property.Name, module.NodeKey(property.MetadataToken))
        {
            module.Assembly.Nodes[Key] = this;
            MetadataToken = property.MetadataToken.ToUInt32();
        }

        public uint MetadataToken { get; private set; }
    }

    public class EventDef : NodeBase, IEventDef
    {
        internal EventDef(ModuleDef module, EventDefinition evt)
            : base(module.Assembly, evt.Name, module.NodeKey(evt.MetadataToken))
        {
            module.Assembly.Nodes[Key] = this;
            MetadataToken = evt.MetadataToken.ToUInt32();
        }

        public uint MetadataToken { get; private set; }
    }
}
