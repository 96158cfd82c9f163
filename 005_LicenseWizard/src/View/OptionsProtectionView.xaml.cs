using System.Windows;
using System.Windows.Controls;
using LicenseWizard.View.Helpers;
using LicenseWizard.ViewModel;

namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for OptionsProtectionView.xaml
    /// </summary>
    public partial class OptionsProtectionView : UserControl
    {
        /// <summary>
        /// The view holds no state of its own; validation and visibility rules live in the XAML
        /// bindings and OptionsProtectionViewModel.
        /// </summary>
        public OptionsProtectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-evaluates the text binding when the box is enabled or disabled, so its error template
        /// matches the new state.
        /// </summary>
        private void ErroneousTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // update binding only if there are some validation errors
            BindingHelper.UpdateBindingWhenEnabledChanged(sender as FrameworkElement, TextBox.TextProperty, e);
        }

        private void tbOptionPRCForServerFileRoute_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {   // refresh the binding when the box becomes visible. I need it to get the error template.
            var be = tbOptionPRCForServerFileRoute.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                // Only pushes the value when the extra PRC option is shown, so a hidden field
                // never raises a validation error.
                if (DataContext is OptionsProtectionViewModel &&
                    (DataContext as OptionsProtectionViewModel).OptionPRCVisibleExtra)
                {
                    // UpdateSource reruns validation on the current text, which makes the error
                    // template appear as soon as the box is shown.
                    be.UpdateSource();
                }
            }
        }
    }
}
