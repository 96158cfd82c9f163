#region

using System.Collections.Generic;
using System.IO;
using ClrProfilerManager.Kernel;

#endregion

namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Call statistics for every time slice, with a map from function index to method.
    /// </summary>
    internal class DynamicMethodStat : SnapshotUnit
    {
        #region Class members

        private List<QuantumData> m_statList;
        private Dictionary<int, MethodData> m_indexMap;

        #endregion

        internal DynamicMethodStat()
            : base(ESnapShotUnitType.METHOD_GRAPH)
        {
            m_statList = new List<QuantumData>();
            m_indexMap = new Dictionary<int, MethodData>();
        }

        /// <summary>
        /// Adding an index twice throws.
        /// </summary>
        internal void AddMapUnit(int funcIndex, MethodData methodData)
        {
            m_indexMap.Add(funcIndex, methodData);
        }

        /// <summary>
        /// Returns null for an unknown index.
        /// </summary>
        internal MethodData Resolve(int functionIndex)
        {
            MethodData methodData = null;

            m_indexMap.TryGetValue(functionIndex, out methodData);

            return methodData;
        }

        internal int GetMaxCallDensity()
        {
            int maxDensity = 0;

            foreach (QuantumData qd in m_statList)
            {
                if (qd.CallDensity > maxDensity)
                {
                    maxDensity = qd.CallDensity;
                }
            }

            return maxDensity;
        }

        internal int GetMaxFirstCallDensity()
        {
            int maxDensity = 0;

            foreach (QuantumData qd in m_statList)
            {
                if (qd.FirstCallDensity > maxDensity)
                {
                    maxDensity = qd.FirstCallDensity;
                }
            }

            return maxDensity;
        }

        internal int GetMaxProtCallDensity()
        {
            int maxDensity = 0;

            foreach (QuantumData qd in m_statList)
            {
                if (qd.ProtCallDensity > maxDensity)
                {
                    maxDensity = qd.ProtCallDensity;
                }
            }

            return maxDensity;
        }

        internal int GetMaxProtFirstCallDensity()
        {
            int maxDensity = 0;

            foreach (QuantumData qd in m_statList)
            {
                if (qd.ProtFirstCallDensity > maxDensity)
                {
                    maxDensity = qd.ProtFirstCallDensity;
                }
            }

            return maxDensity;
        }

        internal int GetTotalMethodCallCount()
        {
            int retVal = 0;

            foreach (QuantumData qd in m_statList)
            {
                retVal += qd.CallDensity;
            }

            return retVal;
        }

        internal int GetProtectableMethodCallCount()
        {
            int retVal = 0;

            foreach (QuantumData qd in m_statList)
            {
                retVal += qd.ProtCallDensity;
            }

            return retVal;
        }

        internal int GetTotalMethodCount()
        {
            int retVal = 0;

            foreach (QuantumData qd in m_statList)
            {
                retVal += qd.FirstCallDensity;
            }

            return retVal;
        }

        internal int GetProtectableMethodCount()
        {
            int retVal = 0;

            foreach (QuantumData qd in m_statList)
            {
                retVal += qd.ProtFirstCallDensity;
            }

            return retVal;
        }

        /// <summary>
        /// Counts slices in which the function was called, not total calls.
        /// </summary>
        internal int GetMethodWeight(int functionIndex)
        {
            int weight = 0;

            foreach (QuantumData qd in m_statList)
            {
                if (qd.FunctionCalled(functionIndex))
                {
                    weight++;
                }
            }

            return weight;
        }

        internal MethodData GetMethodData(int funcIndex)
        {
            MethodData mData = null;

            if (!m_indexMap.TryGetValue(funcIndex, out mData))
            {
                mData = null;
            }

            return mData;
        }

        /// <summary>
        /// First-call lists are built only after every slice is read, because Fill must see the
        /// slices in order.
        /// </summary>
        override internal void Read(BinaryReader reader)
        {
            int qCount = reader.ReadInt32();

            for (int i = 0; i < qCount; i++)
            {
                ReadQuantumData(reader, i);
            }

            Fill();
        }

        private void Fill()
        {
            Dictionary<int, bool> list = new Dictionary<int, bool>();

            foreach (QuantumData qd in m_statList)
            {
                qd.Fill(list);
            }
        }

        internal void ReadQuantumData(BinaryReader reader, int index)
        {
            QuantumData qd = new QuantumData(this, index);

            qd.Read(reader);

            // Slices with no calls are dropped, so stored slices keep their original index but not
            // their list position, and Write saves fewer slices than were read.
            if (qd.CallDensity != 0)
                m_statList.Add(qd);
        }

        override internal void Write(BinaryWriter writer)
        {
            int qdLength = m_statList.Count;

            writer.Write(qdLength);

            foreach (QuantumData qd in m_statList)
            {
                WriteQuantumData(writer, qd);
            }
        }

        internal void WriteQuantumData(BinaryWriter writer, QuantumData quantumData)
        {
            quantumData.Write(writer);
        }

        internal QuantumData[] Quantums
        {
            get
            {
                return m_statList.ToArray();
            }
        }
    }
}
