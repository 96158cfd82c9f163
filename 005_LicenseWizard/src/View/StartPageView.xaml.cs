/*
 * Code-behind for the start page view; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseWizard.ViewModel;
using System.Windows.Media.Animation;


namespace LicenseWizard.View
{
    /// <summary>
    /// Interaction logic for StartPageView.xaml
    /// </summary>
    public partial class StartPageView : UserControl
    {
        public StartPageView()
        {
            InitializeComponent();
        }
    }
}
