/*
 * A flag option, off by default, that emits a fixed switch when used.
 */
using System;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class UseNetAsLocalOption : IWidgetOption
    {
        public UseNetAsLocalOption()
        {
            Used = false;
        }

        /// <summary>
        /// Only Used is checked here; visibility is not considered.
        /// </summary>
        public string GetCommandLine()
        {
            if (!Used)
            {
                return string.Empty;
            }

            return String.Format(" {0}", ResourcesPattern.IDS_MODEL_OPTION_USE_NET_AS_LOCAL);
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
                // Visible only for local protection with a first dongle whose model
                // EDongleModelHelper.NetUsed rejects; the project must already be set.
                return projectTemplate.LocalProtection && projectTemplate.FirstDongleUsed && !EDongleModelHelper.NetUsed(projectTemplate.FirstDongleModel);
            }
        }
    }
}
