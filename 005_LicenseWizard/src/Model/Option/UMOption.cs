/*
 * Models a dongle mask choice as one bit number from 0 to 15 and turns it into a command-line
 * switch. When masks are set automatically, MaskBitVariants offers only the bit numbers that the
 * current project's dongle masks allow.
 */
using System;
using System.Collections.Generic;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class UMOption : IOption
    {
        public static readonly uint Upper = 15;
        public static readonly uint Lower = 0;

        /// <summary>
        /// Starts unused at the lowest set bit of dongleMask, so 0x0C gives MaskBit 2 and Mask 4. A
        /// zero mask keeps MaskBit 0 but forces Mask back from 1 to 0.
        /// </summary>
        public UMOption(uint dongleMask) : this(false, LowerBit(dongleMask))
        {
            if (0 == dongleMask)
            {
                Mask = dongleMask;//не важно, чему равен LowerBit, главное, что сам Mask установлен на ноль
            }
        }

        public UMOption(bool used, uint maskBit)
        {
            Used = used;

            if (Lower > maskBit || Upper < maskBit)
            {
                throw new ArgumentException(string.Format(ResourcesPattern.IDS_ER_VALIDATION_NOT_IN_RANGE, Lower, Upper));
            }

            MaskBit = maskBit;
            Mask = (uint)Math.Pow(2, MaskBit);
        }

        public bool Used
        {
            get;
            set;
        }

        public uint MaskBit
        {
            get;
            private set;
        }

        /// <summary>
        /// Scans bits Lower through Upper-1, that is 0 to 14, and returns the first set one, or
        /// Lower when none is set.
        /// </summary>
        private static uint LowerBit(uint dongleMask)
        {
            for (uint i = Lower; i < Upper; ++i)
            {
                uint pow2 = 1U << (int)i;
                if (0 != (dongleMask & pow2))
                {
                    return i;
                }
            }
            return Lower;
        }

        public IEnumerable<uint> MaskBitVariants
        {
            get
            {
                List<uint> result = new List<uint>();

                // 2^16-1 is 0xFFFF, every bit from 0 to 15. Each dongle mask applied under
                // MaskAuto narrows it, so a first-dongle mask of 0x0005 yields variants 0 and 2,
                // and masks with no common bits yield an empty list.
                uint variantMask = (uint)Math.Pow(2, Upper + 1) - 1;

                LicenseProject project = Model.Engine.Singleton<LicenseWizardModel>.Instance.Project;

                if (project.ProjectType.SecondDongleUsed && project.ProjectType.MaskAuto)
                {
                    variantMask = variantMask & project.SecondDongle.DongleMask.Mask;
                }

                if (project.ProjectType.FirstDongleUsed && project.ProjectType.MaskAuto)
                {
                    variantMask = variantMask & project.FirstDongle.DongleMask.Mask;
                }
                
                for (uint i = Lower; i <= Upper; ++i)
                {
                    uint pow2 = 1U << (int)i;
                    if (0 != (variantMask & pow2))
                    {
                        result.Add(i);
                    }
                }

                return result;
            }
        }

        public uint Mask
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

            // Mask is printed as uppercase hex after the switch text, so bit 10 gives 0x400.
            return String.Format(" {0}0x{1:X}", ResourcesPattern.IDS_MODEL_OPTION_UM, Mask);
        }
    }
}
