/*
 * Code-behind for the project properties page. Checking the box pushes the template name to its
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using LicenseWizard.ViewModel;
using Microsoft.Win32;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model;
using LicenseWizard.Properties;

namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for ProjectPropertiesPageView.xaml
    /// </summary>
    public partial class ProjectPropertiesPageView : UserControl
    {
        public ProjectPropertiesPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UpdateSource reruns the binding's validation on tbTemplateName, so errors show as soon
        /// as the box is checked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var be = tbTemplateName.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }
    }
}
