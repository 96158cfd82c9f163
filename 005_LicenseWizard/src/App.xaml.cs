/*
 * Starts the WPF wizard only when no other instance is found, then runs it while holding the
 * single-instance marker and releases the marker however Run ends. Startup sets the thread and UI
 * culture before any window appears and requests shutdown when required files are missing. The
 * dispatcher exception handler reports the error in a message box and closes the main window.
 */
using System;
using System.Windows;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;

namespace LicenseWizard
{
    public partial class App : System.Windows.Application
    {
        [STAThreadAttribute()]
        static void Main()
        {
            ApplicationInstanceEngine singleInstance = new ApplicationInstanceEngine();
            // A running instance was found, so this process exits before any App or window is
            // created.
            if (singleInstance.FindInstance())
                return;

            App app = new App();
            app.InitializeComponent();
            singleInstance.Initialize();

            try
            {
                app.Run();
            }
            catch { }
            finally
            {
                singleInstance.Release();
            }
        }

        /// <summary>
        /// defines language at start of application and checks that 
        /// all necessary libraries exist
        /// </summary>
        protected override void OnStartup(StartupEventArgs args)
        {
            // Runs before base.OnStartup, so that resources and windows use the chosen culture.
            LanguageEngine.DefineCurrentLanguage();

            // Shutdown only requests the end of the app, so execution still continues into
            // base.OnStartup.
            if (!CompletenessEngine.CheckNecessaryFilesExist())
                App.Current.Shutdown();

            base.OnStartup(args);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(string.Format(LicenseWizard.Properties.Resources.IDS_ER_UNHANDLED_ERROR_MESSAGE, e.Exception.Message),
                            LicenseWizard.Properties.Resources.IDS_ER_ERROR,
                            MessageBoxButton.OK, MessageBoxImage.Error);
            Application.Current.MainWindow.Close();
        }
    }
}
