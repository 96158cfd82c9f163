/*
 * Binds the main window to a new wizard view model and, when the window closes, tries to save the
 * current project, keeping the window open if that save fails.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.ViewModel;

namespace LicenseWizard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        LicenseWizardViewModel _licenseWizardViewModel;

        public MainWindow()
        {
            InitializeComponent();

            _licenseWizardViewModel = new LicenseWizardViewModel();
            DataContext = _licenseWizardViewModel;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            LicenseProject project = LicenseWizardModel.Instance.Project;
            // With no loaded project there is nothing to save, so closing goes ahead.
            if (project == null)
                return;

            if (EEnvironmentMode.eReplication == LicenseWizardModel.Instance.CurrentEnvironmentMode)
                return; // silent mode

            // A false result cancels the close, leaving the window open with the project unsaved.
            if (!SaveProjectEngine.SaveProject(project, true))
            {
                e.Cancel = true;
            }
        }
    }
}
