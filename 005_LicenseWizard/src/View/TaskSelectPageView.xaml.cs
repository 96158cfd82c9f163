using System.Windows.Controls;


namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for TaskSelectPageView.xaml
    /// </summary>
    public partial class TaskSelectPageView : UserControl
    {
        /// <summary>
        /// Task choices are bound in XAML; no code-behind logic.
        /// </summary>
        public TaskSelectPageView()
        {
            InitializeComponent();
        }
    }
}
