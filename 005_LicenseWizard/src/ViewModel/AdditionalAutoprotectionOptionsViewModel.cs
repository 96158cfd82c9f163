/*
 * Exposes the additional autoprotection settings of the project's selected license to a wizard
 * page. Each access reads or writes straight through to that license's option objects, so the view
 * model holds no state of its own. Each option has a Visible flag. All options except ATR also
 * have a Used flag; ATR instead has a count, which is changed by replacing the whole option
 * object. No setter here raises a change notification.
 */
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Option;

namespace LicenseWizard.ViewModel
{
    class AdditionalAutoprotectionOptionsViewModel : PageViewModelBase
    {
        public AdditionalAutoprotectionOptionsViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {

        }

        /// <summary>
        /// The license is looked up again on every access, so if the project selects another
        /// license, every property below follows it without re-creating the view model.
        /// </summary>
        public License SelectedLicense
        {
            get { return _licenseProject.Project.SelectedLicense; }
        }

        public bool OptionATRVisible
        {
            get { return SelectedLicense.OptionATR.Visible; }

        }

        public uint OptionATRCount
        {
            get { return SelectedLicense.OptionATR.ATRCount; }
            // The count is not assigned in place. A new ATROption is built from the license and
            // the new value and replaces the old object, so any reference held to the previous
            // option object will not see the change.
            set
            {
                ATROption atrOption = new ATROption(SelectedLicense, value);
                SelectedLicense.OptionATR = atrOption;
            }
        }

        public bool OptionCENVisible { get { return SelectedLicense.OptionCEN.Visible; } }
        /// <summary>
        /// Unlike the ATR count, the Used setters change the existing option object in place.
        /// </summary>
        public bool OptionCENUsed
        {
            get { return SelectedLicense.OptionCEN.Used; }
            set { SelectedLicense.OptionCEN.Used = value; }
        }

        public bool OptionIDENVisible { get { return SelectedLicense.OptionIDEN.Visible; } }
        public bool OptionIDENUsed
        {
            get { return SelectedLicense.OptionIDEN.Used; }
            set { SelectedLicense.OptionIDEN.Used = value; }
        }

        public bool OptionVVisible { get { return SelectedLicense.OptionV.Visible; } }
        public bool OptionVUsed
        {
            get { return SelectedLicense.OptionV.Used; }
            set { SelectedLicense.OptionV.Used = value; }
        }

        public bool OptionNOSVisible { get { return SelectedLicense.OptionNOS.Visible; } }
        public bool OptionNOSUsed
        {
            get { return SelectedLicense.OptionNOS.Used; }
            set { SelectedLicense.OptionNOS.Used = value; }
        }

        public bool OptionPACKVisible { get { return SelectedLicense.OptionPACK.Visible; } }
        public bool OptionPACKUsed
        {
            get { return SelectedLicense.OptionPACK.Used; }
            set { SelectedLicense.OptionPACK.Used = value; }
        }

        public bool OptionCPAVisible { get { return SelectedLicense.OptionCPA.Visible; } }
        public bool OptionCPAUsed
        {
            get { return SelectedLicense.OptionCPA.Used; }
            set { SelectedLicense.OptionCPA.Used = value; }
        }

        public bool OptionILSVisible { get { return SelectedLicense.OptionILS.Visible; } }
        public bool OptionILSUsed
        {
            get { return SelectedLicense.OptionILS.Used; }
            set { SelectedLicense.OptionILS.Used = value; }
        }
    }
}
