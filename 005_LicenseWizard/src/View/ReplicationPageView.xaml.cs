/*
 * Code-behind for the replication page view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for ReplicationPageView.xaml
    /// </summary>
    public partial class ReplicationPageView : UserControl
    {
        public ReplicationPageView()
        {
            InitializeComponent();
        }
    }
}
