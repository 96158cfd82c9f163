/*
 * Code-behind for the additional licensing options view; when a text box is enabled or disabled,
 * it refreshes the box's text from its binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LicenseWizard.View
{
    public partial class AdditionalLicensingOptionsView
    {
        public AdditionalLicensingOptionsView()
        {
            InitializeComponent();
        }

        private void ErroneousTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);
            // Only a box with a Text binding is refreshed; UpdateTarget re-reads the source value
            // into the box.
            if (expression != null)
            {
                expression.UpdateTarget();
            }
        }
    }
}
