#region

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace ClrProfilerManager.Data
{
    /// <summary>
    /// One time slice of a profiling run: call counts per function index, and the functions first
    /// called in this slice across the run.
    /// </summary>
    internal class QuantumData
    {
        #region Class members

        private const Int32 length = 1000;
        private DynamicMethodStat _dynStat;
        private int _index;
        private Dictionary<int, int> _callList;
        private List<int> _firstCallList;

        #endregion

        internal QuantumData(DynamicMethodStat dynStat, int index)
        {
            _dynStat = dynStat;
            _index = index;
            _callList = new Dictionary<int, int>();
            _firstCallList = new List<int>();
        }

        /// <summary>
        /// Reads a count, then that many index and rate pairs; a repeated index makes Add throw.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            int len = reader.ReadInt32();
            int funcIndex, rate;

            for (int i = 0; i < len; i++)
            {
                funcIndex = reader.ReadInt32();
                rate = reader.ReadInt32();
                _callList.Add(funcIndex, rate);
            }
        }

        /// <summary>
        /// Writes the same layout Read expects: count, then index and rate pairs.
        /// </summary>
        internal void Write(BinaryWriter writer)
        {
            int listLength = _callList.Count;
            int key, value;

            writer.Write(listLength);

            foreach (KeyValuePair<int, int> kvp in _callList)
            {
                key = kvp.Key;
                value = kvp.Value;
                writer.Write(key);
                writer.Write(value);
            }
        }

        /// <summary>
        /// Must be called on slices in time order with one shared dictionary, so each index lands
        /// in the first-call list of the earliest slice only.
        /// </summary>
        internal void Fill(Dictionary<int, bool> list)
        {
            bool isLogged = false;

            foreach (KeyValuePair<int, int> kvp in _callList)
            {
                // TryGetValue leaves isLogged false for an unseen index.
                list.TryGetValue(kvp.Key, out isLogged);

                if (!isLogged)
                {
                    _firstCallList.Add(kvp.Key);
                    list.Add(kvp.Key, true);
                }
            }
        }

        internal int FirstCallDensity
        {
            get
            {
                return _firstCallList.Count;
            }
        }

        /// <summary>
        /// Sum of all rates in the slice, e.g. rates 3 and 5 give 8.
        /// </summary>
        internal int CallDensity
        {
            get
            {
                int count = 0;

                foreach (KeyValuePair<int, int> kvp in _callList)
                {
                    count += kvp.Value;
                }

                return count;
            }
        }

        /// <summary>
        /// Resolve returns null for an index with no mapped method, which would throw here.
        /// </summary>
        internal int ProtFirstCallDensity
        {
            get
            {
                int protectableCount = 0;
                MethodData method = null;

                foreach (int callIndex in _firstCallList)
                {
                    method = _dynStat.Resolve(callIndex);

                    if (method.IsProtectable)
                    {
                        protectableCount++;
                    }
                }

                return protectableCount;
            }
        }

        internal int ProtCallDensity
        {
            get
            {
                int protectableCount = 0;
                MethodData method = null;

                foreach (KeyValuePair<int, int> kvp in _callList)
                {
                    method = _dynStat.Resolve(kvp.Key);

                    if (method.IsProtectable)
                    {
                        protectableCount += kvp.Value;
                    }
                }

                return protectableCount;
            }
        }

        /// <summary>
        /// True when the index was called at all in this slice, whatever its rate.
        /// </summary>
        internal bool FunctionCalled(int functionIndex)
        {
            bool result = false;
            int value = 0;

            result = _callList.TryGetValue(functionIndex, out value);

            return result;
        }

        internal bool FunctionFirstCalled(int functionIndex)
        {
            return _firstCallList.Contains(functionIndex);
        }

        /// <summary>
        /// Sets each method's weight to its rate here, overwriting any weight set earlier by
        /// another slice.
        /// </summary>
        internal List<MethodData> GetMethodList()
        {
            List<MethodData> retData = new List<MethodData>();
            MethodData methodData = null;

            foreach (KeyValuePair<int, int> kvp in _callList)
            {
                methodData = _dynStat.Resolve(kvp.Key);
                methodData.Weight = kvp.Value;
                retData.Add(methodData);
            }

            return retData;
        }

        /// <summary>
        /// First-called methods get weight 1 each.
        /// </summary>
        internal List<MethodData> GetFirstCalledMethodList()
        {
            List<MethodData> retData = new List<MethodData>();
            MethodData methodData = null;

            foreach (int callIndex in _firstCallList)
            {
                methodData = _dynStat.Resolve(callIndex);
                methodData.Weight = 1;
                retData.Add(methodData);
            }

            return retData;
        }
    }
}
