/*
 * A flag option that emits a fixed switch and is shown only for a locally protected PE-format
 * license whose first dongle is a USB model.
 */
using System;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class USBDongleControlOption : IWidgetOption
    {
        private readonly License _owner;

        public USBDongleControlOption(License owner)
        {
            // _owner must be assigned before Visible is read, because Visible dereferences it; the
            // option starts used exactly when it is visible.
            _owner = owner;

            Used = Visible;
        }

        public USBDongleControlOption(bool used, License owner)
        {
            Used = used;

            _owner = owner;
        }

        public bool Used
        {
            get;
            set;
        }

        public bool Visible
        {
            get 
            {
                ProjectType projectTemplate = Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType;

                return (projectTemplate.FirstDongleUsed && EDongleModelHelper.USBUsed(projectTemplate.FirstDongleModel) && _owner.PEFormat && projectTemplate.LocalProtection);
            }
        }

        /// <summary>
        /// Only Used is checked here, not Visible.
        /// </summary>
        public string GetCommandLine()
        {
            if (!Used)
            {
                return String.Empty;
            }

            return String.Format(" {0}", ResourcesPattern.IDS_MODEL_OPTION_USB_DONGLE_CONTROL);
        }
    }
}
