namespace LicenseWizard.View
{
    /// <summary>
    /// The fields of a software dongle (DongleSPFieldsViewModel) on the dongle properties page.
    /// </summary>
    public partial class DongleSPFieldsView
    {
        public DongleSPFieldsView()
        {
            InitializeComponent();
        }
    }
}
