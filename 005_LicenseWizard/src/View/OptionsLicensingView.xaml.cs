using System.Windows;
using System.Windows.Controls;
using LicenseWizard.View.Helpers;

namespace LicenseWizard.View
{
    /// <summary>
    /// The licensing tab of the application page (OptionsLicensingViewModel).
    /// </summary>
    public partial class OptionsLicensingView : UserControl
    {
        public OptionsLicensingView()
        {
            InitializeComponent();
        }

        private void ErroneousTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BindingHelper.UpdateBindingWhenEnabledChanged(sender as FrameworkElement, TextBox.TextProperty, e);
        }
    }
}
