using System.Windows.Controls;


namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for UpdatePageView.xaml
    /// </summary>
    public partial class UpdatePageView : UserControl
    {
        /// <summary>
        /// Update page behaviour is defined in XAML bindings.
        /// </summary>
        public UpdatePageView()
        {
            InitializeComponent();
        }
    }
}
