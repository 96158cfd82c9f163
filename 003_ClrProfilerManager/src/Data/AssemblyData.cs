#region

using System;
using System.Collections.Generic;
using System.IO;
using ClrProfilerManager.Kernel;
using Mono.Cecil;
using ProjectModel.BL;
using ProjectModel.TypeSystem;

#endregion

/// <summary>
/// Tree object implementation
/// </summary>
namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Managed application assembly data class.
    /// Contains Module list which corresponds 
    /// to real application assemblies.
    /// Also contains data from profiling XML file.
    /// </summary>
    public class AssemblyData : IAssemblyData, ISelectable
    {
        #region Class members

        private Session _session;
        private IAssemblyDef _assembly;

        private string _assemblyFullPath;
        private int _methodPercent;
        private int _totalMethodCount;
        private List<ModuleData> _modules;
        private List<TypeData> _assemblyTypes;
        private List<MethodData> _assemblyMethods;
        private int _index;

        private int _mainModuleIndex;

        #endregion

        /// <summary>
        /// Trys to build new AssemblyData object from real assembly
        /// </summary>
        internal AssemblyData(
            Session session,
            int index,
            string assemblyFullPath,
            IAssemblyDef assembly
        )
        {
            _session = session;
            _index = index;

            // Assemly object. Can be null. In that case
            // we cannot use protection API
            _assembly = null;
            _assemblyFullPath = assemblyFullPath;

            _assembly = assembly;

            _totalMethodCount = 0;
            _assemblyMethods = new List<MethodData>();
            _assemblyTypes = new List<TypeData>();
            _modules = new List<ModuleData>();
            _mainModuleIndex = -1;
            _methodPercent = 0;
        }

        #region IAssemblyData methods

        /// <summary>
        /// Counts methods with the profiler-selected flag against every method, protectable or not;
        /// e.g. 3 of 12 gives 25.
        /// </summary>
        public int GetProtectedMethodPercent()
        {
            return GetPercent(
                GetMethodCount(EMethodFlags.PROFILER_SELECTED),
                _assemblyMethods.Count
            );
        }

        /// <summary>
        /// Returns only what UpdatePercent last stored; it starts at 0.
        /// </summary>
        public int GetProfiledMethodPercent()
        {
            return _methodPercent;
        }

        public void Select()
        {
            // Select every type in the assembly
            // in the appriopriate manner
            foreach (TypeData type in _assemblyTypes)
            {
                type.Select();
            }
        }

        public void Unselect()
        {
            // Unsekect every type in the assembly
            // in the appriopriate manner
            foreach (TypeData type in _assemblyTypes)
            {
                type.Unselect();
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Throws if no assembly object was given, since the constructor allows null.
        /// </summary>
        public string FullName
        {
            get
            {
                return _assembly.FullAssemblyName;
            }
        }

        public string FileRoute
        {
            get
            {
                return _assemblyFullPath;
            }
        }

        public string FileName
        {
            get
            {
                return Path.GetFileName(_assemblyFullPath);
            }
        }

        /// <summary>
        /// Builds a new array on every call, keeping only methods marked protectable at load time.
        /// </summary>
        public MethodData[] AllMethods
        {
            get
            {
                List<MethodData> methList = new List<MethodData>();

                // Extract protectable methods in _assemblyMethods list
                foreach (MethodData method in _assemblyMethods)
                {
                    if (method.IsProtectable)
                    {
                        methList.Add(method);
                    }
                }

                return methList.ToArray();
            }
        }

        /// <summary>
        /// A type is listed only when it is protectable itself and also has protectable methods.
        /// </summary>
        public TypeData[] AllTypes
        {
            get
            {
                List<TypeData> typeList = new List<TypeData>();

                // Extract protectable types in _assemblyTypes list
                foreach (TypeData type in _assemblyTypes)
                {
                    if (type.IsProtectable && type.HasProtectableMethods)
                    {
                        typeList.Add(type);
                    }
                }

                return typeList.ToArray();
            }
        }

        #endregion


        #region Internal methods

        /// <summary>
        /// This method loads metadata from real assembly
        /// into a AssemblyData tree.
        /// </summary>
        internal void LoadMetadata()
        {
            // Main module index is set as the position in _modules, counting from what was already
            // there, so repeated loads keep indexes in step with the list.
            IModuleDef[] modules = _assembly.Modules;
            ModuleData moduleData = null;
            // Stays -1 when no module is marked main.
            int count = _modules.Count;

            foreach (IModuleDef module in modules)
            {
                moduleData = new ModuleData(this, module);

                if (module.Main)
                {
                    _mainModuleIndex = count;
                }

                // Initialize module metadata in the tree loop
                moduleData.LoadMetadata();

                // Add loaded module to the assembly
                _modules.Add(moduleData);
                count++;
            }

            // Fill assemly content list
            FillAssemblyContent();
        }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        internal void UpdatePercent(int percent)
        {
            _methodPercent = percent;
        }

        /// <summary>
        /// Path match ignores case; returns null when no module matches.
        /// </summary>
        internal ModuleData GetModuleByPath(string filePath)
        {
            ModuleData retData = null;

            foreach (ModuleData md in _modules)
            {
                if (string.Compare(md.FilePath, filePath, true) == 0)
                {
                    retData = md;
                    break;
                }
            }

            return retData;
        }

        /// <summary>
        /// Counts methods having any of the given flags, since the mask test passes on any shared
        /// bit.
        /// </summary>
        internal int GetMethodCount(EMethodFlags methodFlags)
        {
            int count = 0;

            foreach (MethodData ent in _assemblyMethods)
            {
                if ((ent.MethodFlags & methodFlags) != 0)
                {
                    count++;
                }
            }

            return count;
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Copies every type and method of each module, nested ones included, into the flat
        /// assembly lists.
        /// </summary>
        private void FillAssemblyContent()
        {
            foreach (ModuleData md in _modules)
            {
                foreach (TypeData td in md.Types)
                {
                    _assemblyTypes.Add(td);
                }

                foreach (MethodData mtd in md.Methods)
                {
                    _assemblyMethods.Add(mtd);
                    _totalMethodCount++;
                }
            }
        }

        /// <summary>
        /// Truncates toward zero, e.g. 2 of 3 gives 66; an empty total gives 0 instead of dividing
        /// by zero.
        /// </summary>
        private int GetPercent(int partCount, int totalCount)
        {
            if (totalCount == 0)
            {
                return 0;
            }

            return (int) (((double) partCount) / (double) totalCount * 100);
        }

        #endregion

        internal string ManifestFilePath
        {
            get
            {
                return _assemblyFullPath;
            }
        }

        // Name of underlying assembly
        internal string Name
        {
            get
            {
                return _assembly.Name;
            }
        }

        // Amount of modules in this assembly
        internal int ModuleCount
        {
            get
            {
                return _modules.Count;
            }
        }

        // Index of the module's underlying main module
        internal int MainModuleIndex
        {
            get
            {
                return _mainModuleIndex;
            }
        }

        internal int MethodCount
        {
            get
            {
                return _assemblyMethods.Count;
            }
        }

        internal List<ModuleData> Modules
        {
            get
            {
                return _modules;
            }
        }

        internal int Index
        {
            get
            {
                return _index;
            }
        }

        internal Session OwnerSession
        {
            get
            {
                return _session;
            }
        }
    }
}
