/*
 * Wraps a dongle serial as an optional command-line switch that starts unused unless the
 * two-argument constructor says otherwise.
 */
using System;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class USOption : DongleSerial, IOption
    {
        public USOption(uint dongleSerial) : this(false, dongleSerial)
        {
        }

        public USOption(bool used, uint serial) : base(serial)
        {
            Used = used;
        }

        public bool Used
        {
            get;
            set;
        }

        public bool Enabled
        {
            get
            {
                // The serial can be edited only while masks are not automatic and the option is
                // used.
                return (!Model.Engine.Singleton<LicenseWizardModel>.Instance.Project.ProjectType.MaskAuto && Used);
            }
        }

        public string GetCommandLine()
        {
            if (!Used)
            {
                return String.Empty;
            }

            // Serial is printed as uppercase hex, so 255 becomes 0xFF.
            return String.Format(" {0}0x{1:X}", ResourcesPattern.IDS_MODEL_OPTION_US, Serial);
        }
    }
}
