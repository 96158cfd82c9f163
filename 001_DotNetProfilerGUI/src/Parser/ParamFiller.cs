/*
 * Turns the full process command line into session settings. It cuts off the program name, hands
 * the rest to ParamParser, and takes parameters until END. Each bare path is added to Assemblies,
 * and a /RESULTROUTE value becomes ResultFileRoute. Every path must be rooted and is expanded with
 * Path.GetFullPath, and each failure is thrown as an Exception with a resource message.
 */
using System;
using System.IO;

using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI.Parser {
    class ParamFiller {
        public ParamFiller(string commandLine) {
            string paramLine = GetArguments(commandLine);
            _paramParser = new ParamParser(paramLine);
        }

        private string GetArguments(string commandLine) {
            string retStr = null;
            int index = GetIndex(commandLine);

            // The remainder must have more than MIN_FILE_LENGTH characters. In a 20-character
            // line, index 17 leaves 3 characters and passes, while index 18 throws; Math.Min keeps
            // Substring valid when the index runs past the end.
            if (index < commandLine.Length - MIN_FILE_LENGTH) {
                retStr = commandLine.Substring(index);
            } else {
                throw new Exception(string.Format(Resources.IDS_ER_PARSER_WRONG_LINE,commandLine,commandLine.Substring(Math.Min(index, commandLine.Length))));
            }

            return retStr;
        }

        /// <summary>
        /// Returns where the arguments start. A quoted program name ends after its closing quote
        /// and an unquoted one at the next space, and the spaces after it are skipped. With an
        /// unclosed quote the result is Length + 1, which GetArguments rejects.
        /// </summary>
        private int GetIndex(string commandLine) {
            int i = 0;

            // skip leading spaces
            for (; i < commandLine.Length; i++) {
                if (commandLine[i] != SEPARATE_SYBMOL) break;
            }

            // quoted application name: look for the closing quote
            if (commandLine[i] == '"') {
                i++;
                for (; i < commandLine.Length; i++) {
                    if (commandLine[i] == '"') break;
                }
                i++;
            } else {
                // one word parameter
                for (; i < commandLine.Length; i++) {
                    if (commandLine[i] != SEPARATE_SYBMOL) break;
                }
                for (; i < commandLine.Length; i++) {
                    if (commandLine[i] == SEPARATE_SYBMOL) break;
                }
            }

            // trim unessesary symbols, showing the index of actual filename start
            while (i < commandLine.Length &&  commandLine[i] == SEPARATE_SYBMOL) {
                i++;
            }

            return i;
        }

        /// <summary>
        /// END is also passed to ProcessParam, where it falls through the switch, and the loop
        /// stops after it.
        /// </summary>
        public void Parse() {
            if (_paramParser != null) {
                Param curParam = null;
                do {
                    curParam = _paramParser.GetNextParam();
                    ProcessParam(curParam);
                } while (curParam.paramType != Param.EParamType.END);
            }
        }

        private void ProcessParam(Param param) {
            switch (param.paramType) {
                case Param.EParamType.NOT_PARAM:
                    Singleton<SessionSettings>.Instance.Assemblies.Add( TestRoute( param.paramString ) );
                    break;
                case Param.EParamType.RESULT_ROUTE:
                    // A repeated /RESULTROUTE replaces the earlier value.
                    Singleton<SessionSettings>.Instance.ResultFileRoute = TestRoute( param.paramArg );
                    break;
            }
        }

        private string TestRoute(string strRoute) {
            // unfortunatelly, Path.IsPathRooted() treat "123.ext" as RELATIVE route, which is really incorrect
            // I have not find any better test for relation. Just this.
            if (!Path.IsPathRooted(strRoute)) {
                throw new Exception(string.Format(Resources.IDS_ER_PARSER_RELATIVE_ROUTE,strRoute));
            }

            return Path.GetFullPath(strRoute);
        }

        private ParamParser _paramParser;

        private const char SEPARATE_SYBMOL = ' ';
        private const int MIN_FILE_LENGTH = 2;
    }
}
