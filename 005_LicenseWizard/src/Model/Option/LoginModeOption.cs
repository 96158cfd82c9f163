using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;
using System;

namespace LicenseWizard.Model.Option
{
    public class LoginModeOption: IWidgetOption
    {
        /// <summary>
        /// Entries follow the order workstations, handles, processes in both arrays.
        /// </summary>
        public static readonly string[] MaskManualVariants = new[] { Resources.IDS_MODEL_LOGIN_MODE_MM_WORKSTATIONS, Resources.IDS_MODEL_LOGIN_MODE_MM_HANDLES, Resources.IDS_MODEL_LOGIN_MODE_MM_PROCESSES };
        public static readonly string[] MaskAutoVariants = new[] { Resources.IDS_MODEL_LOGIN_MODE_MA_WORKSTATIONS, Resources.IDS_MODEL_LOGIN_MODE_MA_HANDLES, Resources.IDS_MODEL_LOGIN_MODE_MA_PROCESSES };

        #region Fileds
        private readonly License _owner;
        private ELoginMode _loginMode;
        private bool _used;

        #region Methods
        public LoginModeOption(License owner, ELoginMode loginMode = ELoginMode.eWorkstations)
        {
            _owner = owner;
            ProjectType dongleTemplate = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
            // Used is fixed at construction from the first dongle; its setter throws.
            _used = dongleTemplate.FirstDongleUsed && EDongleModelHelper.NetUsed(dongleTemplate.FirstDongleModel);
            Mode = loginMode;
        }
        #endregion
        #endregion
        #region Properties
        public ELoginMode Mode
        {
            // A general licence forces workstation mode, while the stored mode is kept for when it
            // is turned off.
            get { return _owner.OptionGeneralLicense.Used ? ELoginMode.eWorkstations : _loginMode; }
            private set { _loginMode = value; }
        }
        #endregion

        #region IWidgetOption implementation
        public bool Used { get { return _used; } set { throw new Exception(Resources.IDS_ER_SET_NOT_IMPLEMENTED); } }
        public bool Enabled { get { return !_owner.OptionGeneralLicense.Used; } }
        public bool Visible
        {
            get
            {
                ProjectType dongleTemplate = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                return dongleTemplate.FirstDongleUsed && EDongleModelHelper.NetUsed(dongleTemplate.FirstDongleModel);
            }
        }
        #endregion

        #region IOption implementation 
        private string ModeCommandLine
        {
            get
            {
                string result = string.Empty;

                // Reads the stored field, not Mode, so the general-licence override does not reach
                // the switch letter.
                switch (_loginMode)
                {
                case ELoginMode.eWorkstations:
                        result = "S";
                    break;
                case ELoginMode.eHandles:
                        result = "H";
                    break;
                case ELoginMode.eProcesses:
                        result = "P";
                    break;
                }
                return result;
            }
        }
        public string GetCommandLine()
        {
            return Used ? string.Format(" {0}{1}", Resources.IDS_MODEL_OPTION_LOGIN_MODE, ModeCommandLine) : string.Empty;
        }
        #endregion
    }
}
