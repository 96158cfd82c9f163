/*
 * Holds a profiling session's loaded assemblies together with the project header and the call
 * statistics of a loaded snapshot, and guards most access to them with one lock object. Assemblies
 * come in through AddAssembly, which loads their metadata and appends them in order. That order
 * later fixes the bit positions of the selection hash and the sequence of assembly records in a
 * snapshot file. CalculateHash records which methods are currently selected, and CompareHash later
 * tells whether that selection is unchanged. Write, WriteStartUpData and Read pass this whole
 * object to SnapShotWriter or SnapShotReader, so ProjectData must be set before writing and the
 * matching assemblies must be added before reading.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using Mono.Cecil;

using ProjectModel.BL;
using ProjectModel.BDE;
using ProjectModel.TypeSystem;
using ProjectModel;

using PmUtil;
using ClrProfilerManager.Kernel;

namespace ClrProfilerManager.Data
{
    class ProfilerProjectData
    {
        ////////////////////////////////
        // Data Variables
        ////////////////////////////////
        private Session _session;
        /// <summary>
        /// Kept in the order assemblies were added; GetNewHash and the snapshot writer both walk it
        /// in this order, so reordering it changes the meaning of stored bits and records.
        /// </summary>
        private List<AssemblyData> _assemblyList;
        private ProjectData _projectData;
        private DynamicMethodStat _dynMethodStat;
        /// <summary>
        /// One bit per method, taken from IsProfilerSelected in list order, or null until
        /// CalculateHash has run once.
        /// </summary>
        private BitArray _prevState;//use _prevState and CompareHash for improving protect performance
        private Object _syncObj;

        internal ProfilerProjectData(Session session)
        {
            _session = session;
            _assemblyList = new List<AssemblyData>();
            _projectData = null;
            _dynMethodStat = null;
            _prevState = null;
            // Every lock statement in this class uses this one object, so the list, the project
            // header and the statistics are reached under the same lock.
            _syncObj = "";
        }
        #region interface for improving protect performance
        /// <summary>
        /// Stores the current selection as the baseline that CompareHash checks against.
        /// </summary>
        internal void CalculateHash()
        {
            lock (_syncObj)
                _prevState = GetNewHash();
        }
        /// <summary>
        /// Returns false when no baseline exists, when the method count has changed, or at the
        /// first differing bit. For example, baseline [1,0,1] against current [1,1,1] returns false
        /// at index 1. It returns true only when every bit matches.
        /// </summary>
        internal bool CompareHash()
        {
            lock (_syncObj)
            {
                if (_prevState == null)
                    return false;

                BitArray array = GetNewHash();
                if (_prevState.Count != array.Count)
                    return false;
                for (int i = 0; i < array.Count; i++)
                {
                    if (_prevState.Get(i) != array.Get(i))
                        return false;
                }
            }
            return true;
        }
        private BitArray GetNewHash()
        {
            // GetMethodCount takes the same lock again while CalculateHash or CompareHash already
            // hold it; C# locks are reentrant on one thread, so this does not block.
            BitArray newHash = new BitArray(GetMethodCount(EMethodFlags.PROTECTABLE));
            int i = 0;
            foreach (AssemblyData assem in _assemblyList)
            {
                foreach (MethodData data in assem.AllMethods)
                {
                    newHash.Set(i, data.IsProfilerSelected); i++; //hash에 assemly 0,1,2 method 0, 1, 2, 3.. ; bitarray
                }
            }
            return newHash;
        }
        #endregion

        #region assembly management
        /// <summary>
        /// Registers the file with the session's project first, then wraps the resulting definition
        /// through the overload below.
        /// </summary>
        internal AssemblyData AddAssembly(String filePath)
        {
            IProtectionProjectApi project = _session.Project;
            IAssemblyDef assembly = project.AddAssembly(filePath);
            return AddAssembly(assembly);
        }
        internal AssemblyData AddAssembly(IAssemblyDef assembly)
        {
            AssemblyData data = null;

            lock (_syncObj)
            {
                string filePath = assembly.MainModule.FilePath;
                // The new assembly's index is the list count before it is added, so the first
                // assembly gets 0 and the third gets 2.
                data = new AssemblyData(_session, _assemblyList.Count, filePath, assembly);

                // Metadata is loaded before the Add call, so if LoadMetadata throws, the list is
                // left unchanged.
                data.LoadMetadata();
                _assemblyList.Add(data);
            }
            return data;
        }
        #endregion

        #region method fine-grained-select related
        /// <summary>
        /// assemblyIndex is a position in the list; an index outside 0..AssemblyCount-1 makes the
        /// list indexer throw.
        /// </summary>
        internal void UpdateMethodPercent(int assemblyIndex, int methodPercent)
        {
            lock (_syncObj)
            {
                _assemblyList[assemblyIndex].UpdatePercent(methodPercent);
            }
        }
        /// <summary>
        /// Returns false, and changes nothing, when the given object is not in the list.
        /// </summary>
        internal bool DeleteAssembly(AssemblyData assmebly)
        {
            bool bRet = false;
            lock (_syncObj)
            {
                bRet = _assemblyList.Remove(assmebly);
            }
            return bRet;
        }
        internal void DeleteAllAssemblies()
        {
            lock (_syncObj)
            {
                _assemblyList.Clear();
            }
        }
        /// <summary>
        /// The header stores the assembly count at this moment. Writers emit one record per listed
        /// assembly and readers loop over this count, so call it after all assemblies are added.
        /// </summary>
        internal void CreateProjectData(StartUpProfilerData startUpData)
        {
            lock (_syncObj)
            {
                //for view binding
                _projectData = ProjectData.Create(startUpData, _assemblyList.Count);
            }
        }
        #endregion

        #region method select-unselect related
        internal void SelectMethods(int methodsToSelect)
        {
            DoAction(true, methodsToSelect);
        }
        internal void UnselectMethods(int methodsToUnselect)
        {
            DoAction(false, methodsToUnselect);
        }
        /// <summary>
        /// Walks methods assembly by assembly. Selecting touches only methods that are profiled and
        /// not yet selected; unselecting touches only selected ones. For example, with a count of 2
        /// and methods A (profiled, unselected), B (already selected), C (profiled, unselected), A
        /// and C are selected and the walk stops. If fewer methods qualify than requested, every
        /// qualifying method is changed.
        /// </summary>
        private void DoAction(bool bAction, int methodCount)
        {
            int count = 0;

            foreach (AssemblyData assem in _assemblyList)
            {
                foreach (MethodData data in assem.AllMethods)
                {
                    if (bAction) //select
                    {
                        if (data.IsProfiled && !data.IsProfilerSelected)
                        { data.Select(); count++; }
                    }
                    else
                    {
                        if (data.IsProfilerSelected)
                        { data.Unselect(); count++; }
                    }

                    // Checked after each visited method, so the walk ends as soon as the requested
                    // number has been changed.
                    if (count == methodCount) return;
                }
            }
        }
        #endregion

        #region getters
        //////////////////////////////////////////////
        // Getters
        //////////////////////////////////////////////
        internal int AssemblyCount
        {
            get { return _assemblyList.Count; }
        }
        /// <summary>
        /// Sums each assembly's count for the given flags under the lock.
        /// </summary>
        internal int GetMethodCount(EMethodFlags methodFlags)
        {
            int count = 0;
            lock (_syncObj)
            {
                foreach (AssemblyData assem in _assemblyList)
                    count += assem.GetMethodCount(methodFlags);
            }
            return count;
        }

        /// <summary>
        /// _dynMethodStat stays null until a snapshot is read or the property is set, so
        /// ContainsSnapshot should be true before calling this or GetMaxFirstCallCount.
        /// </summary>
        internal int GetMaxCallCount()
        {
            int calls = 0;
            lock (_syncObj)
            {
                calls = _dynMethodStat.GetMaxCallDensity();
            }
            return calls;
        }
  
        internal int GetMaxFirstCallCount()
        {
            int calls = 0;
            lock (_syncObj)
            {
                calls = _dynMethodStat.GetMaxFirstCallDensity();
            }
            return calls;
        }

        internal List<AssemblyData> AssemblyDataList
        {
            get { return _assemblyList; }
        }
        internal ProjectData ProjectData
        {
            get { return _projectData; }
            set { _projectData = value; }
        }
        internal DynamicMethodStat DynamicMethodStat
        {
            get { return _dynMethodStat; }
            set { _dynMethodStat = value; }
        }
        #endregion
        /// <summary>
        /// Compares names ignoring case and returns the first match, or null when none matches;
        /// SnapShotReader uses this to match assembly records to loaded assemblies.
        /// </summary>
        internal AssemblyData GetAssemblyByName(String name)
        {
            AssemblyData assemblyData = null;

            foreach (AssemblyData assem in _assemblyList)
            {
                if (string.Compare(assem.Name, name, true) == 0)
                {
                    assemblyData = assem;
                    break;
                }
            }

            return assemblyData;
        }
        /// <summary>
        /// Same case-insensitive first-match search as above, but on FileRoute; the reader uses it
        /// when a module path is not found inside the current assembly.
        /// </summary>
        internal AssemblyData GetAssemblyByFilePath(String filePath)
        {
            AssemblyData assemblyData = null;

            foreach (AssemblyData assem in _assemblyList)
            {
                if (string.Compare(assem.FileRoute, filePath, true) == 0)
                {
                    assemblyData = assem;
                    break;
                }
            }

            return assemblyData;
        }
        #region file IO
        ///////////////////////////////////////
        // FILE IO - reuse the writer
        ///////////////////////////////////////
        internal void WriteStartUpData(String filePath)
        {
            lock (_syncObj)
            {
                SnapShotWriter writer = new SnapShotWriter(filePath, this, false);
                writer.Write();
                writer.Close();
            }
        }

        /// <summary>
        /// Writes in full mode, which also needs DynamicMethodStat to be set, since the writer
        /// serializes it unconditionally in this mode.
        /// </summary>
        internal void Write(String filePath)
        {
            lock (_syncObj)
            {
                SnapShotWriter writer = new SnapShotWriter(filePath, this, true);
                writer.Write();
                writer.Close();
            }
        }

        /// <summary>
        /// The reader matches records to assemblies that are already in the list and replaces
        /// DynamicMethodStat with the one read from the file.
        /// </summary>
        internal void Read(String filePath)
        {
            lock (_syncObj)
            {
                SnapShotReader reader = new SnapShotReader(filePath, this);
                reader.Read();
                reader.Close();
            }
        }
        #endregion
        /// <summary>
        /// Leaves _dynMethodStat in place, so ContainsSnapshot keeps its value after clearing.
        /// </summary>
        internal void Clear()
        {
            _assemblyList.Clear();
            _projectData = null;
        }

        internal bool ContainsSnapshot
        {
            get { return _dynMethodStat != null; }
        }
    }
}
