/*
 * Defines the binary records of a snapshot file for the project, an assembly, a module, a type and
 * a method. Each record's Write starts with WriteType and its Read starts with CheckType. The
 * fields follow in exactly the same order and width on both sides, so any change to one side must
 * be repeated on the other. Exts provides the string encoding every record uses: a 32-bit byte
 * count followed by UTF-16 little-endian bytes. ProjectData also collects details of the current
 * machine when it is created, so a snapshot records the operating system, runtime and processor
 * type it came from.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;


namespace ClrProfilerManager.Data
{
    #region EXCEPTIONS
    /// <summary>
    /// The test expects this type when the stored type marker of the project record is altered; the
    /// expected type is kept but no message is set.
    /// </summary>
    class InvalidSnapshotUnitException : Exception
    {
        private ESnapShotUnitType _expectedType;

        public InvalidSnapshotUnitException(ESnapShotUnitType expType)
        {
            _expectedType = expType;
        }
    }
    #endregion
    //use string to remove encoding problem
    class Exts
    {
        private static Encoding encoding = System.Text.Encoding.Unicode;
        
        /// <summary>
        /// The prefix counts bytes, not characters: "ab" is stored as 4 followed by four bytes. The
        /// bytes are decoded back with the same UTF-16 encoding.
        /// </summary>
        internal static String ReadString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            byte[] rawBytes = reader.ReadBytes(length);

            return encoding.GetString(rawBytes);
        }
        internal static void WriteString(BinaryWriter writer, String str)
        {
            // A null string is rejected because the format has no null marker; an empty string is
            // stored as a zero length with no bytes.
            if (str == null)
                throw new ArgumentException("str");

            byte[] rawBytes = encoding.GetBytes(str);
            writer.Write(rawBytes.Length);
            writer.Write(rawBytes);
        }
       
    }
    /// <summary>
    /// Project header record: environment strings, application launch settings and the number of
    /// assembly records that follow in the file.
    /// </summary>
    class ProjectData : SnapshotUnit
    {
        //SYSTEM_INFO contains a union. A union must have an explicit layout. 
        //An offset, therefore, must be explicitly provided.
        [StructLayout(LayoutKind.Explicit)]
        private struct SystemInfoUnion
        {
            /// <summary>
            /// Both fields start at byte 0, so the low 16 bits of dwOemId and
            /// wProcessorArchitecture share storage on little-endian machines, and wReserved holds
            /// the upper 16 bits.
            /// </summary>
            [FieldOffset(0)]
            internal uint dwOemId;          // This is a union of a DWORD and a struct containing 2 WORDs.
            [FieldOffset(0)]
            internal ushort wProcessorArchitecture;
            [FieldOffset(2)]
            internal ushort wReserved;
        }
        /// <summary>
        /// Sequential layout keeps the fields in the native declaration order; the IntPtr fields
        /// make the struct larger in a 64-bit process than in a 32-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_INFO 
        {
            private SystemInfoUnion uSysInfo;
            private uint dwPageSize;
            private IntPtr lpMinimumApplicationAddress;
            private IntPtr lpMaximumApplicationAddress;
            private IntPtr dwActiveProcessorMask;
            internal uint dwNumberOfProcessors;
            internal uint dwProcessorType;
            private uint dwAllocationGranularity;
            private ushort dwProcessorLevel;
            private ushort dwProcessorRevision;
        }
        // env data
        private String _osVersion;
        private String _frameworkVersion;
        private String _cpuFreq;
        private String _cpuArch;


        //////////////////////////////////////////////////////////////////////////////////
        // profiler data
        private StartUpProfilerData _startUpData;

        //////////////////////////////////////////////////////////////////////////////////
        // project data
        private int _sAssemblyDataCount;//easy to serialize

        internal ProjectData():base(ESnapShotUnitType.PROJECT_DATA)
        {}
        // kernel32 GetSystemInfo, served here by the stand-in in stubs/ProfilerKernel.
        private static void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo)
        {
            lpSystemInfo.dwNumberOfProcessors = (uint)Environment.ProcessorCount;
            lpSystemInfo.dwProcessorType = ProfilerKernelStub.Kernel32System.ProcessorType;
        }

        /// <summary>
        /// Keeps a reference to startUpData, so later changes to it still appear when the header is
        /// written.
        /// </summary>
        internal static ProjectData Create(StartUpProfilerData startUpData, int assemblyCount)
        {
            ProjectData pd = new ProjectData();
            pd._startUpData = startUpData;
            pd._sAssemblyDataCount = assemblyCount;

            pd.FillEnvData();

            return pd;
        }
        private void FillEnvData()
        {
            SYSTEM_INFO sysInfo = new SYSTEM_INFO();

            _osVersion = Environment.OSVersion.ToString();
            _frameworkVersion = Environment.Version.ToString();

            GetSystemInfo(ref sysInfo);

            // The frequency is a fixed literal, not a measured value.
            _cpuFreq = "something";
            // The processor type number is stored as its decimal text.
            _cpuArch = sysInfo.dwProcessorType.ToString();
        }
        /// <summary>
        /// Reads the type marker, four environment strings and then the launch block, matching
        /// Write field for field.
        /// </summary>
        internal override void Read(System.IO.BinaryReader reader)
        {
            CheckType(reader);

            ReadEnvData(reader);
            ReadStartUpData(reader);
        }
        private void ReadEnvData(System.IO.BinaryReader reader)
        {
            _osVersion = Exts.ReadString(reader);
            _frameworkVersion = Exts.ReadString(reader);
            _cpuFreq = Exts.ReadString(reader);
            _cpuArch = Exts.ReadString(reader);
        }
        private void ReadStartUpData(BinaryReader reader)
        {
            // The application type comes first because it decides which StartUpProfilerData
            // subclass Create builds.
            EApplicationType appType = (EApplicationType)reader.ReadInt32();
            _startUpData = StartUpProfilerData.Create(appType);

            _startUpData.ProfilerMode = (EProfilerMode)reader.ReadInt32();
            _startUpData.ObjectName = Exts.ReadString(reader);
            _startUpData.ProfilerWorkDir = Exts.ReadString(reader);

            // Only desktop launches carry the executable path and arguments; the write side uses
            // the same switch, so both sides agree on the record length.
            switch (_startUpData.AppType)
            {
                case EApplicationType.DESKTOP_APP:
                    DesktopAppStartUpData desktopStartUp = _startUpData as DesktopAppStartUpData;
                    desktopStartUp.ExeFileRoute = Exts.ReadString(reader);
                    desktopStartUp.CommandLineArgs = Exts.ReadString(reader);
                    break;
            }

            // The assembly count is the last field of the launch block on both sides.
            _sAssemblyDataCount = reader.ReadInt32();
        }

        internal override void Write(System.IO.BinaryWriter writer)
        {
            WriteType(writer);

            WriteEnvData(writer);            
            WriteStartUpData(writer);
                
        }
        private void WriteEnvData(BinaryWriter writer)
        {
            Exts.WriteString(writer, _osVersion);
            Exts.WriteString(writer, _frameworkVersion);
            Exts.WriteString(writer, _cpuFreq);
            Exts.WriteString(writer, _cpuArch);
        }
        /// <summary>
        /// Layout: Int32 application type, Int32 profiler mode, object name, work directory,
        /// executable path and arguments for desktop launches only, then Int32 assembly count.
        /// WriteString rejects null, so ExeFileRoute must be set before a desktop header is
        /// written.
        /// </summary>
        private void WriteStartUpData(BinaryWriter writer)
        {
            writer.Write((int)_startUpData.AppType);
            writer.Write((int)_startUpData.ProfilerMode);
            Exts.WriteString(writer, _startUpData.ObjectName);
            Exts.WriteString(writer, _startUpData.ProfilerWorkDir);

            switch (_startUpData.AppType)
            {
                case EApplicationType.DESKTOP_APP:
                    DesktopAppStartUpData desktopStartUp = _startUpData as DesktopAppStartUpData;
                    Exts.WriteString(writer, desktopStartUp.ExeFileRoute);
                    Exts.WriteString(writer, desktopStartUp.CommandLineArgs);
                    break;
            }

            writer.Write(_sAssemblyDataCount);
        }
        internal int AssemblyDataCount
        {
            get { return _sAssemblyDataCount; }
            set { _sAssemblyDataCount = value; }
        }

        ///////////////////////////////////////////////////////////////////////////////////
    }
    /// <summary>
    /// Assembly header record; the reader uses the name to find the loaded assembly and the module
    /// count to know how many module records follow.
    /// </summary>
    class SAssemblyData : SnapshotUnit
    {
        // assembly data
        private String _manifestFilePath;
        private String _assemblyName;
        /// <summary>
        /// SnapShotWriter sets this to 0 in startup mode, so readers expect no module records for
        /// the assembly.
        /// </summary>
        private int _sModuleDataCount;//easy to serialize
        private int _totalMethodCount;
        private int _mainModuleIndex;

        internal SAssemblyData():base(ESnapShotUnitType.ASSEMBLY_DATA)
        {}

        /// <summary>
        /// Copies the path, name, counts and main module index from the live assembly at the moment
        /// of writing.
        /// </summary>
        internal static SAssemblyData Create(AssemblyData assemblyData)
        {
            SAssemblyData data = new SAssemblyData();
            data._manifestFilePath = assemblyData.ManifestFilePath;
            data._assemblyName = assemblyData.Name;
            data._sModuleDataCount = assemblyData.ModuleCount;
            data._totalMethodCount = assemblyData.MethodCount;
            data._mainModuleIndex = assemblyData.MainModuleIndex;

            return data;
        }
        internal override void Read(System.IO.BinaryReader reader)
        {
            CheckType(reader);

            _manifestFilePath = Exts.ReadString(reader);
            _assemblyName = Exts.ReadString(reader);
            _sModuleDataCount = reader.ReadInt32();
            _totalMethodCount = reader.ReadInt32();
            _mainModuleIndex = reader.ReadInt32();
            
         }
        internal override void Write(System.IO.BinaryWriter writer)
        {
            WriteType(writer);

            Exts.WriteString(writer, _manifestFilePath);
            Exts.WriteString(writer, _assemblyName);
            writer.Write(_sModuleDataCount);
            writer.Write(_totalMethodCount);
            writer.Write(_mainModuleIndex);
        }
        internal String ManifestFilePath
        {
            get { return _manifestFilePath; }
        }
        /// <summary>
        /// Holds AssemblyData.Name as captured by Create, and it is matched case-insensitively
        /// against the loaded assemblies when reading.
        /// </summary>
        internal String FullName
        {
            get { return _assemblyName; }
        }
        internal int ModuleDataCount
        {
            get { return _sModuleDataCount; }
            set { _sModuleDataCount = value; }
        }
        internal int MainModuleIndex
        {
            get { return _mainModuleIndex; }
        }
    }
    /// <summary>
    /// Module header record; its two counts say how many type records and then method records
    /// follow it.
    /// </summary>
    class SModuleData : SnapshotUnit
    {
        /////////////////////////////////////////////////////////////////
        // module data
        private int _moduleIndex;
        private String _moduleName;
        private int _sTypeDataCount;
        private int _sMethodDataCount;

        internal SModuleData():base(ESnapShotUnitType.MODULE_DATA)
        { }

        /// <summary>
        /// The counts cover profiled types and methods only, because SnapShotWriter writes records
        /// only for items whose IsProfiled is true. If these counts and the written records differ,
        /// the reader loses its place in the file.
        /// </summary>
        static internal SModuleData Create(ModuleData moduleData, int moduleIndex)
        {
            SModuleData data = new SModuleData();
            data._moduleIndex = moduleIndex;
            // The module's file path is stored as its name; the reader looks it up with
            // GetModuleByPath.
            data._moduleName = moduleData.FilePath;
            data._sTypeDataCount = moduleData.GetProfiledTypeCount();
            data._sMethodDataCount = moduleData.GetProfiledMethodCount();
                
            return data;
        }
        internal override void Read(System.IO.BinaryReader reader)
        {
            CheckType(reader);

            _moduleIndex = reader.ReadInt32();
            _moduleName = Exts.ReadString(reader);
            _sTypeDataCount = reader.ReadInt32();
            _sMethodDataCount = reader.ReadInt32();
        }
        internal override void Write(System.IO.BinaryWriter writer)
        {
            WriteType(writer);

            writer.Write(_moduleIndex);
            Exts.WriteString(writer, _moduleName);
            writer.Write(_sTypeDataCount);
            writer.Write(_sMethodDataCount);
        }
        internal int ModuleIndex
        {
            get { return _moduleIndex; }
        }
        internal String ModuleName
        {
            get { return _moduleName; }
        }
        internal int TypeDataCount
        {
            get { return _sTypeDataCount; }
        }
        internal int MethodDataCount
        {
            get { return _sMethodDataCount; }
        }
        /////////////////////////////////////////////////////////////////
    }
    /// <summary>
    /// Method statistics record: five Int32 fields and ten Int64 fields, so 20 + 80 = 100 bytes
    /// follow the type marker.
    /// </summary>
    class SMethodData : SnapshotUnit
    {
        /// <summary>
        /// Index into the method graph; the reader registers the resolved method under it.
        /// </summary>
        private int _index;
        /// <summary>
        /// Metadata token that the reader resolves inside the module record this entry follows.
        /// </summary>
        private int _metadataToken;
        private int _callCount;
        private int _exceptionThrownCount;
        private int _intervalMaxCallCount;
        private Int64 _totalMaxTime;
        private Int64 _totalAverTime;
        private Int64 _totalMinTime;
        private Int64 _totalMaxCount;
        private Int64 _totalAverCount;
        private Int64 _totalMinCount;
        private Int64 _pureMaxCount;
        private Int64 _pureAverCount;
        private Int64 _pureMinCount;

        private Int64 _freqCount;


        internal SMethodData() : base(ESnapShotUnitType.METHOD_DATA)
        { }
        internal override void Read(System.IO.BinaryReader reader)
        {
            CheckType(reader);

            //read class member
            _index = reader.ReadInt32();
            _metadataToken = reader.ReadInt32();
            _callCount = reader.ReadInt32();
            _exceptionThrownCount = reader.ReadInt32();
            _intervalMaxCallCount = reader.ReadInt32();
            _totalMaxTime = reader.ReadInt64();
            _totalAverTime = reader.ReadInt64();
            _totalMinTime = reader.ReadInt64();
            _totalMaxCount = reader.ReadInt64();
            _totalAverCount = reader.ReadInt64();
            _totalMinCount = reader.ReadInt64();
            _pureMaxCount = reader.ReadInt64();
            _pureAverCount = reader.ReadInt64();
            _pureMinCount = reader.ReadInt64();
            _freqCount = reader.ReadInt64();
        }
        internal override void Write(System.IO.BinaryWriter writer)
        {
            WriteType(writer);

            writer.Write(_index);
            writer.Write(_metadataToken);
            writer.Write(_callCount);
            writer.Write(_exceptionThrownCount);
            writer.Write(_intervalMaxCallCount);
            writer.Write(_totalMaxTime);
            writer.Write(_totalAverTime);
            writer.Write(_totalMinTime);
            writer.Write(_totalMaxCount);
            writer.Write(_totalAverCount);
            writer.Write(_totalMinCount);
            writer.Write(_pureMaxCount);
            writer.Write(_pureAverCount);
            writer.Write(_pureMinCount);
            writer.Write(_freqCount);
        }
        internal int MdToken
        {
            get { return _metadataToken; }
        }
        internal int Index
        {
            get { return _index; }
        }
    }
    /// <summary>
    /// Type allocation record: five Int32 fields, one byte and one UInt16, so 23 bytes follow the
    /// type marker.
    /// </summary>
    class STypeData : SnapshotUnit
    {
        int _metadataToken;
        int _objectAllocated;
        int _maxIntervalObjectCount;
        int _averIntervalObjectCount;
        int _objectSurvivedCount;
        /// <summary>
        /// The byte and UInt16 widths are part of the file format; changing either field's type
        /// moves every later byte.
        /// </summary>
        byte _maxObjectTime;
        ushort _objectDistribution;

        internal STypeData()
            : base( ESnapShotUnitType.TYPE_DATA)
        { }

        internal override void Read(System.IO.BinaryReader reader)
        {
            CheckType(reader);

            _metadataToken = reader.ReadInt32();
            _objectAllocated = reader.ReadInt32();
            _maxIntervalObjectCount = reader.ReadInt32();
            _averIntervalObjectCount = reader.ReadInt32();
            _objectSurvivedCount = reader.ReadInt32();
        	_maxObjectTime = reader.ReadByte();
        	_objectDistribution = reader.ReadUInt16();
        }
        internal override void Write(System.IO.BinaryWriter writer)
        {
            WriteType(writer);

            writer.Write(_metadataToken);
            writer.Write(_objectAllocated);
            writer.Write(_maxIntervalObjectCount);
            writer.Write(_averIntervalObjectCount);
            writer.Write(_objectSurvivedCount);
        	writer.Write(_maxObjectTime);
        	writer.Write(_objectDistribution);
        }
        internal int MdToken
        {
            get { return _metadataToken; }
        }
    }
}
