using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace ExclusionUtility
{
    /// <summary>
    /// A second launch raises StartupNextInstance in the running copy instead of opening another
    /// window.
    /// </summary>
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
}
