/*
 * Parses a snapshot file in the same order that SnapShotWriter produces it: signature, project
 * header, method graph, then for each assembly its header and modules, and for each module its
 * type records followed by its method records. Records are matched to assemblies already loaded
 * into ProfilerProjectData, first by assembly name, then by module path, and each type or method
 * is found by metadata token. Each type or method record is attached as its StatData, and each
 * method is also registered in the dynamic method statistics under its stored index. Read opens
 * the file and Close releases it, so the two are called as a pair.
 */
using System;

using System.IO;

namespace ClrProfilerManager.Data
{
    #region EXCEPTION
    /// <summary>
    /// Base type for the reader's failures, so callers can catch all of them with one handler.
    /// </summary>
    class InternalProfilerManagerException : Exception
    {
        public InternalProfilerManagerException():base()
        {}
    }
    class InvalidFileFormatException : InternalProfilerManagerException
    {
        public InvalidFileFormatException() : base()
        { }
    }
    class AssemblyNotFoundException : InternalProfilerManagerException
    {
        public AssemblyNotFoundException() : base()
        { }
    }
    class ModuleNotFoundException : InternalProfilerManagerException
    {
        public ModuleNotFoundException() : base()
        { }
    }
    #endregion
    class SnapShotReader
    {
        /// <summary>
        /// Must equal the string SnapShotWriter writes first; CheckHeader compares it exactly, so
        /// case matters.
        /// </summary>
        private const String _signaturePattern = "olerysc";

        private String _filePath;
        private BinaryReader _reader;
        private ProfilerProjectData _profilerData;
        private AssemblyData _curAssembly;
        private ModuleData _curModule;
        private DynamicMethodStat _curDynMetohdStat;

        /// <summary>
        /// The constructor always sets FILL, which keeps the project header from the file out of
        /// the session and requires the assemblies to be loaded already.
        /// </summary>
        private EReadMode _readMode;

        internal SnapShotReader(String filePath, ProfilerProjectData profilerData)
        {
            _filePath = filePath;
            _profilerData = profilerData;
            _readMode = EReadMode.FILL;
        }
        internal ProfilerProjectData Read()
        {
            FileStream fs = File.OpenRead(_filePath);
            _reader = new BinaryReader(fs);

            ReadFile();

            return _profilerData;
        }
        internal void Close()
        {
            _filePath = null;
            _reader.Close(); 
        }
        /// <summary>
        /// The method graph is read unconditionally, so only files written in full mode by
        /// ProfilerProjectData.Write fit this sequence.
        /// </summary>
        private void ReadFile()
        {
            bool bVaild = CheckHeader();
            if (!bVaild)
                throw new InvalidFileFormatException();

            // The assembly count stored in the header decides how many assembly records are read
            // after the graph.
            int assemblyCount = ReadProjectData();

            ReadMethodGraph();

            for(int i =0; i < assemblyCount; i++)
                ReadAssemblyData();
            
        }
        private bool CheckHeader()
        {
            String strLine = Exts.ReadString(_reader);
            return strLine.Equals(_signaturePattern);
        }
        private void ReadMethodGraph()
        {
            DynamicMethodStat dynMthodStat = new DynamicMethodStat();
            dynMthodStat.Read(_reader);
            _curDynMetohdStat = dynMthodStat;

            // Stored before any method record is read, because ReadMethodData adds map units to
            // this same object.
            _profilerData.DynamicMethodStat = dynMthodStat;
        }
        private int ReadProjectData()
        {
            ProjectData projectData = new ProjectData();
            projectData.Read(_reader);

            // In FILL mode the parsed header is discarded and only its assembly count is used.
            if (_readMode == EReadMode.CREATE)
                _profilerData.ProjectData = projectData;
            return projectData.AssemblyDataCount;
        }
        private void ReadAssemblyData()
        {
            SAssemblyData assemblyData = new SAssemblyData();
            assemblyData.Read(_reader);

            int moduleDataCount = assemblyData.ModuleDataCount;
            
            if (_readMode == EReadMode.FILL)
            {
                // Matched case-insensitively against AssemblyData.Name; an assembly in the file
                // but not loaded stops the whole read.
                _curAssembly = _profilerData.GetAssemblyByName(assemblyData.FullName);
                if (_curAssembly == null)
                    throw new AssemblyNotFoundException();
            }
            else if (_readMode == EReadMode.CREATE)
            {
                String filePath = assemblyData.ManifestFilePath;
                _curAssembly = _profilerData.AddAssembly(filePath);            
            }

            for(int i =0; i < moduleDataCount; i++)
                ReadModuleData();
        }
        private void ReadModuleData()
        {
            SModuleData moduleData = new SModuleData();
            moduleData.Read(_reader);

            // Falls back to searching for an assembly whose file route equals the module path; if
            // one is found, it becomes _curAssembly for the remaining modules of this record.
            _curModule = _curAssembly.GetModuleByPath(moduleData.ModuleName);
            if (_curModule == null)
                _curModule = TryFindModuleData(moduleData.ModuleName);
            if (_curModule == null)
                throw new ModuleNotFoundException();
            
            int typeDataCount = moduleData.TypeDataCount;
            int methodDataCount = moduleData.MethodDataCount;
            // Types come before methods because the writer emits them in that order and the
            // records carry no separate positions.
            for(int i =0; i < typeDataCount; i++)
                ReadTypeData();
            for(int i =0; i < methodDataCount; i++)
                ReadMethodData();
        }
        private ModuleData TryFindModuleData(String filePath)
        {
            ModuleData mdData = null;

            AssemblyData data = _profilerData.GetAssemblyByFilePath(filePath);
            if(data == null)
                throw new AssemblyNotFoundException();

            _curAssembly = data;
            mdData = data.GetModuleByPath(filePath);

            return mdData;
        }
        private void ReadTypeData()
        {
            STypeData typeData = new STypeData();
            typeData.Read(_reader);

            TypeData dataForTypeData = _curModule.ResolveType(typeData.MdToken);
            dataForTypeData.StatData = typeData;
        }
        private void ReadMethodData()
        {
            SMethodData methodData = new SMethodData();
            methodData.Read(_reader);

            // The token is resolved inside the current module, so the same token in another module
            // refers to a different method.
            MethodData dataForMethodData = _curModule.ResolveMethod(methodData.MdToken);
            dataForMethodData.StatData = methodData;

            // The index written by the profiler links this method to its entry in the method
            // graph.
            _curDynMetohdStat.AddMapUnit(methodData.Index, dataForMethodData); 
        }
    }
}
