/*
 * Keeps tbPN's bound project name current. Whenever tbPP's text or tbPN's text or enabled state
 * changes, the tbPN binding is pushed to its source so that its validation runs again.
 */
using System.Windows.Controls;


namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for RouteSelectPageView.xaml
    /// </summary>
    public partial class RouteSelectPageView : UserControl
    {
        public RouteSelectPageView()
        {
            InitializeComponent();
        }

        private void tbPP_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProjectNameSource();
        }

        private void tbPN_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            UpdateProjectNameSource();
        }

        /// <summary>
        /// All three handlers share this step, and it does nothing when Text is unbound.
        /// </summary>
        private void UpdateProjectNameSource()
        {
            var be = tbPN.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }

        private void tbPN_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProjectNameSource();
        }
    }
}
