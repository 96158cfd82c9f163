/*
 * Code-behind for the service options view. It pushes the config path text box to its source so
 * that its validation runs again.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseWizard.View.Helpers;

namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for OptionsServiceView.xaml
    /// </summary>
    public partial class OptionsServiceView : UserControl
    {
        public OptionsServiceView()
        {
            InitializeComponent();
        }

        private void ErroneousTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // update binding only if there are some validation errors
            BindingHelper.UpdateBindingWhenEnabledChanged(sender as FrameworkElement, TextBox.TextProperty, e);
        }

        /// <summary>
        /// A selection change re-pushes tbOptionRCSConfigPath's text, so its validation runs again
        /// against the new choice.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var be = tbOptionRCSConfigPath.GetBindingExpression(TextBox.TextProperty);
            // The expression is null when Text has no binding.
            if (be != null)
            {
                be.UpdateSource();
            }
        }
    }
}
