/*
 * Code-behind for the dongle general fields view; it passes enabled-state changes of a text box to
 * BindingHelper together with the Text property.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseWizard.View.Helpers;

namespace LicenseWizard.View
{
    public partial class DongleGeneralFieldsView
    {
        public DongleGeneralFieldsView()
        {
            InitializeComponent();
        }

        private void ErroneousTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event args are forwarded so the helper gets the old and new enabled values.
            BindingHelper.UpdateBindingWhenEnabledChanged(sender as FrameworkElement, TextBox.TextProperty, e);
        }
    }
}
