/*
 * At startup, registers a handler that shows the full text of any unhandled exception in a message
 * box, then sets the localization culture from the saved language choice.
 */
using System;
using System.Windows;

namespace LanvoNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Subscribed before the language lookup, so an exception thrown from it also reaches
            // the message box.
            AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            Model.LanguageEngine.DefineCurrentLanguage();
        }

        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ExceptionObject.ToString());
        }
    }
}
