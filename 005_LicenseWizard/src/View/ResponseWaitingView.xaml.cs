/*
 * Code-behind for the response waiting view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for ResponseWaitingView.xaml
    /// </summary>
    public partial class ResponseWaitingView : UserControl
    {
        public ResponseWaitingView()
        {
            InitializeComponent();
        }
    }
}
