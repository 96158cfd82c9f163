/*
 * Wraps a dongle application number as a command-line option whose use and editability depend on
 * the first dongle model of the current project.
 */
using System;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class UNOption : DongleApplicationNumber, IOption
    {
        /// <summary>
        /// The option starts as used exactly when the project's first dongle model passes SPUsed.
        /// </summary>
        public UNOption(uint dongleApplicationNumber) : this(EDongleModelHelper.SPUsed(Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleModel), dongleApplicationNumber)
        {
        }

        public UNOption(bool used, uint applicationNumber) : base(applicationNumber)
        {
            Used = used;
        }

        private bool _used;
        public bool Used
        {
            // For such models Used reports true whatever was stored, so the switch is always
            // emitted; _used matters only for other models.
            get 
            { 
                return EDongleModelHelper.SPUsed(Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleModel) ? true : _used; 
            }
            set 
            {
                _used = value;
            }
        }

        public bool Enabled
        {
            get
            {
                // The number can be edited only when the model does not pass SPUsed, masks are not
                // automatic and the option is in use.
                return (!EDongleModelHelper.SPUsed(Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleModel) && !Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType.MaskAuto && Used);
            }
        }
        
        public string GetCommandLine()
        {
            if (!Used)
            {
                return String.Empty;
            }

            return String.Format(" {0}0x{1:X}", ResourcesPattern.IDS_MODEL_OPTION_UN, ApplicationNumber);
        }
    }
}
