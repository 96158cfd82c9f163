namespace DotNetProfilerGUI.Parser {
    class Param {
        public enum EParamType {
            /// <summary>
            /// Anything that does not start with '/' is taken as an assembly path.
            /// </summary>
            NOT_PARAM = 0,  // e.g. file name without '/' in command line
            RESULT_ROUTE,
            /// <summary>
            /// Returned when no tokens remain; it ends the parse loop.
            /// </summary>
            END
        }

        public EParamType paramType;
        public string paramString;
        public string paramArg;

        public Param() {

        }
    }
}
