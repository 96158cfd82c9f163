#region

using System.IO;
using ClrProfilerManager.Kernel;

#endregion

namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Base for a unit in a snapshot stream; each unit starts with its type as an int.
    /// </summary>
    abstract internal partial class SnapshotUnit
    {
        #region Class members

        protected ESnapShotUnitType _suType;

        #endregion

        abstract internal void Read(BinaryReader reader);
        abstract internal void Write(BinaryWriter writer);

        internal SnapshotUnit(ESnapShotUnitType suType)
        {
            _suType = suType;
        }

        /// <summary>
        /// Reads the type marker and throws when it does not match this unit's type, so a stream
        /// read out of order fails early.
        /// </summary>
        protected void CheckType(BinaryReader reader)
        {
            int intType = reader.ReadInt32();
            if ((ESnapShotUnitType) intType != _suType)
            {
                throw new InvalidSnapshotUnitException(_suType);
            }
        }

        protected void WriteType(BinaryWriter writer)
        {
            writer.Write((int) _suType);
        }

        internal ESnapShotUnitType Type
        {
            get
            {
                return _suType;
            }
        }
    }
}
