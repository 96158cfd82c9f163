/*
 * Wraps a dongle version number as an optional command-line switch and range-checks it against the
 * current project when it is created.
 */
using System;
using System.Linq;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class UVOption : IOption
    {
        public UVOption(uint dongleVersion) : this(false, dongleVersion)
        {
        }

        public UVOption(bool used, uint version)
        {
            // While a project is being opened, the stored version is accepted unchecked; otherwise
            // it must lie between DongleVersion.Lower and an upper bound.
            if (EEnvironmentMode.eProjectOpening != Model.Engine.Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode)
            {
                uint lower = DongleVersion.Lower;
                uint upper = DongleVersion.Upper;

                LicenseProject project = Model.Engine.Singleton<LicenseWizardModel>.Instance.Project;

                // With automatic masks, each used dongle lowers the bound to its own version, so a
                // first dongle at version 3 makes a version of 4 throw.
                if (project.ProjectType.MaskAuto && project.ProjectType.FirstDongleUsed)
                {
                    upper = Math.Min(upper, project.FirstDongle.DongleVersion.Version);
                }

                if (project.ProjectType.MaskAuto && project.ProjectType.SecondDongleUsed)
                {
                    upper = Math.Min(upper, project.SecondDongle.DongleVersion.Version);
                }

                if (lower > version || upper < version)
                {
                    throw new ArgumentException(String.Format(ResourcesPattern.IDS_ER_VALIDATION_NOT_IN_RANGE, lower, upper));
                }
            }

            Used = used;
            Version = version;
        }

        public bool Used
        {
            get;
            set;
        }

        public uint Version
        {
            get;
            private set;
        }

        public string GetCommandLine()
        {
            if (!Used)
            {
                return String.Empty;
            }

            // The version is emitted as uppercase hex, and only when Used is set.
            return String.Format(" {0}0x{1:X}", ResourcesPattern.IDS_MODEL_OPTION_UV, Version);
        }
    }
}
