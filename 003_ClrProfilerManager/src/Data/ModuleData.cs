#region

using System;
using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;
using ProjectModel;
using ProjectModel.BL;
using ProjectModel.TypeSystem;

#endregion

/// <summary>
/// Tree object implementation
/// </summary>
namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Managed application module data class.
    /// Contains Type list which actually corresponds 
    /// to real application module.
    /// </summary>
    internal class ModuleData
    {
        #region Class members

        // Ref to owner assembly tree object
        private AssemblyData _ownerAssembly;

        // Module name
        private string _moduleName;

        // Module full path
        private string _moduleFilePath;

        // Can be null
        private IModuleDef _module;
        private List<TypeData> _moduleTypes;
        private List<MethodData> _moduleMethods;

        // Comon map for all types
        private Dictionary<int, TypeData> _typeMap;
        private Dictionary<int, MethodData> _methodMap;

        #endregion

        /// <summary>
        /// File path is the assembly manifest path, so every module of one assembly reports the
        /// same path.
        /// </summary>
        internal ModuleData(AssemblyData ownerAssembly, IModuleDef module)
        {
            _ownerAssembly = ownerAssembly;
            _module = module;
            _moduleName = module.Name;
            _moduleFilePath = ownerAssembly.ManifestFilePath;
            _moduleTypes = new List<TypeData>();
            _moduleMethods = new List<MethodData>();
            _typeMap = new Dictionary<int, TypeData>();
            _methodMap = new Dictionary<int, MethodData>();
        }

        /// <summary>
        /// Only top-level types are loaded here; nested types are added through their outer types
        /// in FillModuleContent.
        /// </summary>
        internal void LoadMetadata()
        {
            ITypeDef[] allTypes = _module.AllModuleTypes;
            TypeData typeData = null;

            // Load module types
            foreach (ITypeDef type in allTypes)
            {
                if (!type.IsNested)
                {
                    typeData = new TypeData(this, type);
                    typeData.LoadMetadata();
                    _moduleTypes.Add(typeData);
                    // A duplicate token makes Add throw.
                    _typeMap.Add(typeData.Mid, typeData);
                }
            }

            // Fill module content
            FillModuleContent();
        }

        /// <summary>
        /// Throws rather than returning null for an unknown token.
        /// </summary>
        internal MethodData ResolveMethod(int mdToken)
        {
            MethodData methodData = null;

            if (!_methodMap.TryGetValue(mdToken, out methodData))
            {
                throw new MethodNotFoundException(mdToken);
            }

            return methodData;
        }

        internal TypeData ResolveType(int mdToken)
        {
            TypeData typeData = null;

            if (!_typeMap.TryGetValue(mdToken, out typeData))
            {
                throw new TypeNotFoundException(mdToken);
            }

            return typeData;
        }

        internal int GetProfiledMethodCount()
        {
            int count = 0;

            foreach (MethodData ent in _moduleMethods)
            {
                if (ent.IsProfiled)
                {
                    count++;
                }
            }

            return count;
        }

        internal int GetProfiledTypeCount()
        {
            int count = 0;

            foreach (TypeData ent in _moduleTypes)
            {
                if (ent.IsProfiled)
                {
                    count++;
                }
            }

            return count;
        }


        #region Private methods

        /// <summary>
        /// The count is taken before the loop, so nested types appended by AddTypeContent are not
        /// visited again at the top level.
        /// </summary>
        private void FillModuleContent()
        {
            try
            {
                for (int i = 0, total = _moduleTypes.Count;
                     i < total;
                     i++
                )
                {
                    AddTypeContent(_moduleTypes[i]);

                    string typeName = _moduleTypes[i].FullName;
                }
            }
            catch (Exception e)
            {
                // Any error ends the fill silently, leaving the maps and lists filled only up to
                // that point.
                e.ToString();
            }
        }

        /// <summary>
        /// Recurses into nested types, adding each to the type list and map and its methods to the
        /// method list and map.
        /// </summary>
        private void AddTypeContent(TypeData typeData)
        {
            List<MethodData> tMethods = typeData.TypeMethods;
            List<TypeData> nestedTypes = typeData.NestedTypes;

            foreach (MethodData metData in tMethods)
            {
                _moduleMethods.Add(metData);
                _methodMap.Add(metData.Mid, metData);
            }

            foreach (TypeData td in nestedTypes)
            {
                _moduleTypes.Add(td);
                _typeMap.Add(td.Mid, td);
                AddTypeContent(td);
            }
        }

        #endregion

        internal List<TypeData> Types
        {
            get
            {
                return _moduleTypes;
            }
        }

        internal List<MethodData> Methods
        {
            get
            {
                return _moduleMethods;
            }
        }

        internal string Name
        {
            get
            {
                return _moduleName;
            }
        }

        internal string FilePath
        {
            get
            {
                return _moduleFilePath;
            }
        }

        internal AssemblyData OwnerAssembly
        {
            get
            {
                return _ownerAssembly;
            }
        }
    }
}
