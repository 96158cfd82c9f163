/*
 * Serializes a ProfilerProjectData to a file in the order SnapShotReader expects: signature,
 * project header, optionally the method graph, then one header per assembly. In full mode each
 * assembly header is followed by its modules, and each module by the records for its profiled
 * types and then its profiled methods. In startup mode the graph is skipped and every assembly
 * reports zero modules, which keeps the file self-consistent. Write opens the file and emits
 * everything; Close flushes and closes the stream, so the two are called as a pair.
 */
using System;
using System.IO;

namespace ClrProfilerManager.Data
{
    class SnapShotWriter
    {
        /// <summary>
        /// Must match the signature SnapShotReader checks; the test alters one of its characters to
        /// provoke a format error.
        /// </summary>
        private const String _signature = "olerysc";

        private String _filePath;
        private ProfilerProjectData _profilerData;

        private BinaryWriter _writer;

        private bool _bFullMode;

        internal SnapShotWriter(String filePath, ProfilerProjectData profilerData, bool bFullMode)
        {
            _filePath = filePath;
            _profilerData = profilerData;
            _bFullMode = bFullMode;
        }
        internal void Write()
        {
            FileStream fs = File.OpenWrite(_filePath);
            _writer = new BinaryWriter(fs);

            WriteFile();
        }

        internal void Close()
        {
            _writer.Flush();
            _writer.Close();
            _filePath = null;
        }

        private void WriteFile()
        {
            // start up data
            WriteSignature();
            // ProfilerProjectData.ProjectData must be set before this point, for example by
            // CreateProjectData.
            WriteProjectData();
            if(_bFullMode)
                WriteMethodGraph();

            foreach (AssemblyData data in _profilerData.AssemblyDataList)
                WriteAssemblyData(data);
        }
        private void WriteSignature()
        {
            Exts.WriteString(_writer, _signature);
        }
        // start up data
        private void WriteProjectData()
        {
            ProjectData data = _profilerData.ProjectData;
            data.Write(_writer);
        }
        private void WriteMethodGraph()
        {
            DynamicMethodStat methodStat = _profilerData.DynamicMethodStat;
            methodStat.Write(_writer);
        }
        private void WriteAssemblyData(AssemblyData assemblyData)
        {
            SAssemblyData sAssemblyData = SAssemblyData.Create(assemblyData);

            // Zeroing the count before writing tells any reader that no module records follow this
            // assembly.
            if (!_bFullMode)
                sAssemblyData.ModuleDataCount = 0;

            sAssemblyData.Write(_writer);

            if (_bFullMode)
            {
                int moduleDataCount = sAssemblyData.ModuleDataCount;

                // The module index is its position in the Modules enumeration, starting at 0.
                int index = 0;
                foreach (ModuleData moduleData in assemblyData.Modules)
                {
                    WriteModuleData(moduleData, index);
                    index++;
                }
            }
        }
        private void WriteModuleData(ModuleData moduleData, int index)
        {
            SModuleData sModuleData = SModuleData.Create(moduleData, index);
            sModuleData.Write(_writer);

            int typeDataCount = sModuleData.TypeDataCount;
            // Each loop writes only profiled items, matching the counts that SModuleData.Create
            // stored just above.
            if (typeDataCount != 0)
            {
                foreach (TypeData data in moduleData.Types)
                {
                    if(data.IsProfiled)
                        WriteTypeData(data);
                }
            }


            int methodDataCount = sModuleData.MethodDataCount;
            if (methodDataCount != 0)
            {
                foreach (MethodData data in moduleData.Methods)
                {
                    if(data.IsProfiled)
                        WriteMethodData(data);
                }
            }
        }
        private void WriteTypeData(TypeData typeData)
        {
            // Writes the statistics record already attached to the type, for example by a previous
            // read.
            STypeData sTypeData = typeData.StatData;
            sTypeData.Write(_writer);
        }
        private void WriteMethodData(MethodData methodData)
        {
            SMethodData sMethodData = methodData.StatData;
            sMethodData.Write(_writer);
        }
    }
}
