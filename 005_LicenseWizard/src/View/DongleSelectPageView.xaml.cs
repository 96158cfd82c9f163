/*
 * Code-behind for the dongle select page; it only loads its XAML-defined content.
 */
namespace LicenseWizard.View
{
    public partial class DongleSelectPageView
    {
        public DongleSelectPageView()
        {
            InitializeComponent();
        }
    }
}
