namespace LicenseWizard.ViewModel
{
    /// <summary>
    /// Base of the option tabs of the application page; Header is the tab title.
    /// </summary>
    public class OptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Position of each tab in ApplicationSelectPageViewModel.OptionCollection.
        /// </summary>
        public enum EOptionsTabPosition
        {
            eLicensing = 0,
            eProtection = 1,
            eService = 2
        }

        public OptionsViewModel(string header)
        {
            Header = header;
        }

        public string Header { get; private set; }
    }
}
