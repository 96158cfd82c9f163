/*
 * A flag option, off unless set, that emits a fixed switch. It is visible when the current project
 * uses a first dongle and the owning license is in PE format.
 */
using System;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class VOption : IWidgetOption
    {
        private readonly License _owner;

        public VOption(License owner) : this(false, owner)
        {
        }

        public VOption(bool used, License owner)
        {
            Used = used;
            // _owner is read by Visible on each access.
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

                return (projectTemplate.FirstDongleUsed && _owner.PEFormat);
            }
        }

        /// <summary>
        /// Only Used decides the output; Visible is not consulted.
        /// </summary>
        public string GetCommandLine()
        {
            if (!Used)
            {
                return String.Empty;
            }

            return String.Format(" {0}", ResourcesPattern.IDS_MODEL_OPTION_V);
        }
    }
}
