/*
 * Starts the profiler GUI as a single-instance Windows Forms application. Main first sets the
 * language and records in the shared SessionSettings whether the command line selects command-line
 * mode. It then hands the main form to SingleInstanceApplication. That class uses the Visual Basic
 * application framework with IsSingleInstance set, so a second launch is routed to the running
 * instance's StartupNextInstance event, whose handler shows an error.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using DotNetProfilerGUI.Properties;
using DotNetProfilerGUI.Parser;

namespace DotNetProfilerGUI
{
    public class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        SingleInstanceApplication()
        {
            IsSingleInstance = true;
 
        }
        public static void Run(Form f, StartupNextInstanceEventHandler startupHandler)
        {
            SingleInstanceApplication app = new SingleInstanceApplication();
            app.MainForm = f;
            app.StartupNextInstance += startupHandler;
            app.Run(Environment.GetCommandLineArgs());
        }
    } 

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            LanguageEngine.DefineCurrentLanguage();
            Singleton<SessionSettings>.Instance.IsCmdLineMode = CommandLineEngine.AnalyseCommandLine(args);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SingleInstanceApplication.Run(new MainFrm(), StartupNextInstanceHandler);
        }

        static void StartupNextInstanceHandler(object sender, StartupNextInstanceEventArgs e)
        {
            MessageBox.Show(Resources.IDS_ER_ONLY_ONE_INSTANCE_OF_APP, Resources.IDS_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
