using System;
using System.Windows.Forms;

using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI.Parser {
    /// <summary>
    /// Class that process command line
    /// </summary>
    internal static class CommandLineEngine {
        /// <summary>
        /// Analyses user command line and gathers appropriate info
        /// </summary>
        /// <param name="args">args array in application thread</param>
        /// <returns>true if console mode was choosen</returns>
        public static bool AnalyseCommandLine(string[] args) {
            // With no arguments the parser is skipped and the settings stay untouched.
            if (args.Length == 0) return false;

            // The raw command line is parsed instead of args, because ParamFiller needs the
            // quoting exactly as typed.
            string allLine = Environment.CommandLine;

            try {
                ParamFiller fillParams = new ParamFiller(allLine);
                fillParams.Parse();
            } catch (Exception ex) {
                MessageBox.Show( ex.Message, Resources.IDS_ERROR_TITLE , MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Any parse error ends the process after the message, so the caller never sees a
				// partial parse.
				Environment.Exit( 0 );
            }

            return true;
        }
    }
}
