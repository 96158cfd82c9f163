#region

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ClrProfilerManager.Data;

#endregion

namespace ClrProfilerManager.Xml
{
    /// <summary>
    /// Writes one list of profiled methods as a tree of data, assembly, module, nested type and
    /// method elements, in UTF-16.
    /// </summary>
    internal class ResultXmlWriter
    {
        private XmlTextWriter _writer;
        private ProfilerProjectData _statData;
        private List<MethodData> _funcList;

        public ResultXmlWriter(
            string fileName,
            ProfilerProjectData profilerProjectData,
            List<MethodData> funcList
        )
        {
            // Initialization
            _writer = new XmlTextWriter(fileName, Encoding.Unicode);
            _statData = profilerProjectData;
            _funcList = funcList;
        }

        internal void WriteXmlFile()
        {
            try
            {
                WriteStatData();
                _writer.Flush();
            }
            finally
            {
                _writer.Close();
            }
        }

        /// <summary>
        /// The list must be grouped by module: a new assembly and module pair is opened whenever
        /// the module changes, so a module seen twice apart gets two assembly elements.
        /// </summary>
        private void WriteStatData()
        {
            ModuleData module = null,
                prevModule = null;
            AssemblyData assemble = null;
            TypeData type = null;

            _writer.WriteStartElement("data");
            _writer.WriteString("\r\n");

            foreach (MethodData method in _funcList)
            {
                type = method.OwnerType;
                module = type.OwnerModule;

                // Check for a new module
                if (module != prevModule)
                {
                    // Closes the open module element and then its assembly element before starting
                    // the next pair.
                    if (prevModule != null)
                    {
                        EndPrevTag();
                        EndPrevTag();
                    }

                    assemble = module.OwnerAssembly;
                    BeginAssemblyTag(assemble.Name);
                    BeginModuleTag(module.Name, module.FilePath);
                }

                WriteMethodData(type.FullName, method.Name, method.Signature);
                prevModule = module;
            }

            // With an empty list only an empty data element is written.
            _writer.Flush();

            // Closes the last module and assembly, which the loop leaves open.
            if (prevModule != null)
            {
                EndPrevTag();
                EndPrevTag();
            }

            _writer.WriteEndElement();
        }

        private void BeginAssemblyTag(string assemblyName)
        {
            _writer.WriteStartElement("assembly");
            _writer.WriteAttributeString("name", assemblyName);
            _writer.WriteString("\r\n");
        }

        private void BeginModuleTag(string moduleName, string filePath)
        {
            _writer.WriteStartElement("module");
            _writer.WriteAttributeString("name", moduleName);
            _writer.WriteAttributeString("filePath", filePath);
            _writer.WriteString("\r\n");
        }

        /// <summary>
        /// Opens one type element per segment of a nested name and returns how many were opened, so
        /// the caller can close the same number.
        /// </summary>
        private int BeginTypeTag(string typeName)
        {
            // Nested type names use '/' between levels, e.g. "Ns.Outer/Inner" opens "Ns.Outer"
            // then "Inner" and returns 2; empty segments are dropped.
            string[] typeList = typeName.Split(
                new char[] {
                    '/'
                }, StringSplitOptions.RemoveEmptyEntries
            );

            if (typeList.Length == 1)
            {
                WriteTypeTag(typeName);
            }
            else
            {
                WriteTypeTag(typeList[0]);

                for (int i = 1; i < typeList.Length; i++)
                {
                    WriteTypeTag(typeList[i]);
                }
            }

            return typeList.Length;
        }

        private void WriteTypeTag(string typeName)
        {
            _writer.WriteStartElement("type");
            _writer.WriteAttributeString("name", typeName);
            _writer.WriteString("\r\n");
        }

        private void EndPrevTag()
        {
            _writer.WriteEndElement();
            _writer.WriteString("\r\n");
        }

        /// <summary>
        /// Every method gets its own chain of type elements, so two methods of one type write the
        /// type element twice.
        /// </summary>
        private void WriteMethodData(string typeName, string methodName, string signature)
        {
            int typeTagCount = BeginTypeTag(typeName);
            WriteMethodTag(methodName, signature);

            for (int i = 0; i < typeTagCount; i++)
            {
                EndPrevTag();
            }
        }

        /// <summary>
        /// The method element is always empty apart from a line break, and it is closed here.
        /// </summary>
        private void WriteMethodTag(string methodName, string signature)
        {
            _writer.WriteStartElement("method");
            _writer.WriteAttributeString("name", methodName);
            _writer.WriteAttributeString("signature", signature);
            _writer.WriteString("\r\n");
            _writer.WriteEndElement();
            _writer.WriteString("\r\n");
        }
    }
}
