using ExclusionUtility.Properties;
using Microsoft.VisualBasic.ApplicationServices;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;

namespace ExclusionUtility
{
    /// <summary>
    /// Entry point. The process returns 0 on success and MainReturnValue_Error (1) when argument
    /// parsing fails or an exception escapes the form.
    /// </summary>
    internal static class Program
    {
        private const int MainReturnValue_Error = 1;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for OLE features such as the clipboard
        /// and drag-and-drop.
        /// </summary>
        [STAThreadAttribute]
        private static int Main()
        {
            int mainReturnvalue = 0;
            Settings settings = null;

            AppInitializer.Initialize();

            string stringCommand = Environment.CommandLine;
            // A true result means parsing failed. The user has already seen an error message and
            // settings is null.
            bool result = parseArgumentsIni(stringCommand, out settings);
            if (!result)
            {
                try
                {
                    MainFormController mainFormController = new MainFormController(settings);

                    // These calls must come before the first window is created, otherwise
                    // SetCompatibleTextRenderingDefault throws. MainForm is built only in the Run
                    // arguments below.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    // StartupNextInstance is passed as the handler for a later launch while this
                    // copy is still running.
                    SingleInstanceApplication.Run(
                        new MainForm(mainFormController),
                        new StartupNextInstanceEventHandler(StartupNextInstance));
                }
                catch (Exception)
                {
                    // Any exception from the message loop becomes exit code 1 without a message.
                    mainReturnvalue = MainReturnValue_Error;
                }
            }
            else
            {
                mainReturnvalue = MainReturnValue_Error;
            }
            return mainReturnvalue;
        }

        /// <summary>
        /// A repeated launch shows a warning, and BringToForeground activates the window that is
        /// already open.
        /// </summary>
        private static void StartupNextInstance(object sender,
            StartupNextInstanceEventArgs e)
        {
            MessageBox.Show(ForegroundWindow.Instance, Resources.ONE_COPY_WARNING);
            e.BringToForeground = true;
        }

        /// <summary>
        /// Each item is quoted and followed by a space, so {a, b c} gives "a" "b c" with a trailing
        /// space.
        /// </summary>
        private static string getStringValueForParams(ReadOnlyCollection<string> readOnlyListParams)
        {
            StringBuilder strBuilder = new StringBuilder();
            foreach (string str in readOnlyListParams)
            {
                strBuilder.Append("\"");
                strBuilder.Append(str);
                strBuilder.Append("\" ");
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Returns the first open MainForm, or null when none is open.
        /// </summary>
        private static MainForm findMainForm()
        {
            MainForm result = null;
            FormCollection formCol = Application.OpenForms;
            foreach (Form f in formCol)
            {
                if (f is MainForm)
                {
                    result = (MainForm)f;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false on success and true on any failure, with settings null in that case. The
        /// specific parser exceptions are caught before the general Exception.
        /// </summary>
        private static bool parseArgumentsIni(string stringParam, out Settings settings)
        {
            bool result = false;
            try
            {
                SettingsParser cmdArgsParser = new SettingsParser(stringParam);
                cmdArgsParser.Parse();
                settings = cmdArgsParser.GetSettings();
            }
            catch (ParserExceptionParamMissing e)
            {
                result = true;
                settings = null;
                MessageBox.Show(Resources.PARAM_MISSING_ERROR + e.GetMessage(),
                    Resources.MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ParserExceptionInvalidParam e)
            {
                result = true;
                settings = null;
                MessageBox.Show(Resources.INVALID_PARAM_ERROR + e.GetMessage(),
                    Resources.MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                result = true;
                settings = null;
                MessageBox.Show(Resources.UNKNOWN_PARSER_ERROR,
                    Resources.MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

    }

    public enum EModeType
    {
        Obfuscator,
        CodeObfuscator_Inclusion,
        CodeObfuscator_Exclusion,
        Protector_Inclusion,
        Protector_Exclusion,
        /// <summary>
        /// With this mode, Check always returns false and SetContextType leaves the context as it
        /// is.
        /// </summary>
        NotSelected
    };

    public enum ESymbolType
    {
        Unprintable,
        Symbolic,
        Digital,
        Symbolic_Digital
    };

    public enum EObjectPicture
    {
        Project,
        Assembly,
        Module,
        Class,
        Field,
        Method,
        Property,
        Event
    };

    public enum EParamType
    {
        /// <summary>
        /// NOT_PARAM is a token with no leading '/'. END means the input has no more tokens.
        /// </summary>
        NOT_PARAM,
        PRT_IN,
        PRT_EX,
        OBF_EX,
        CODE_OBF_EXC,
        CODE_OBF_INC,
        RESULT_ROUTE,
        END
    };
}
