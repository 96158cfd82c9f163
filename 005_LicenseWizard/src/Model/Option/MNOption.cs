using System;
using System.Linq;

namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class MNOption : IWidgetOption
    {
        /// <summary>
        /// Module number reported while a general licence is used.
        /// </summary>
        public static int GeneralLicenseModuleNumber = -1;
        public static int DefaultModuleNumber = Dongle.MinModuleNumber;
        public static uint DefaultModuleResValue = Dongle.MinModuleResValue;

        private static readonly uint DefaultSPModuleResValue = 10;

        #region Fields

        private readonly License _owner;
        private int _moduleNumber;
        private uint _moduleValue;
        private bool _used;
        #endregion

        #region Constructors

        /// <summary>
        /// Used by default only for a network first dongle with an automatic mask.
        /// </summary>
        public MNOption(License owner) 
            : this(Singleton<LicenseWizardModel>.Instance.Project.ProjectType.MaskAuto && 
                Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleUsed && 
                EDongleModelHelper.NetUsed(Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleModel), 
                owner, 
                DefaultModuleNumber) {}

        public MNOption(bool used, License owner, Int32 moduleNumber)
            :this(used, 
                  owner, 
                  moduleNumber, 
                  EDongleModelHelper.SPUsed(Singleton<LicenseWizardModel>.Instance.Project.ProjectType.FirstDongleModel) ? 
                    DefaultSPModuleResValue : Singleton<LicenseWizardModel>.Instance.Project.FirstDongle.MaxNetRes)
        {}

        /// <summary>
        /// Field initialisers run before every constructor body, so both are available in the
        /// checks below.
        /// </summary>
        private readonly LicenseProject _project = Singleton<LicenseWizardModel>.Instance.Project;
        private readonly ProjectType _projectType = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
        
        public MNOption(bool used, License owner, int moduleNumber, uint moduleValue)
        {
            // Skipped while a project is being opened, so stored values load without range checks.
            if (EDongleModelHelper.NetUsed(_project.ProjectType.FirstDongleModel)
                && EEnvironmentMode.eProjectOpening != Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode)
            {

                // A stored general-licence number is replaced by the default before validation.
                if (moduleNumber == GeneralLicenseModuleNumber )
                    moduleNumber = MNOption.DefaultModuleNumber;

                if (_project.ProjectType.MaskAuto)
                {
                    if (Dongle.MinModuleNumber > moduleNumber || Dongle.MaxModuleNumber < moduleNumber)
                        throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, Dongle.MinModuleNumber, Dongle.MaxModuleNumber));

                    // Replication allows up to the dongle maximum; otherwise the first dongle's
                    // network maximum caps the value.
                    uint upperLimit = Singleton<LicenseWizardModel>.Instance.CurrentEnvironmentMode == EEnvironmentMode.eReplication ? Dongle.MaxModuleResValue : _project.FirstDongle.MaxNetRes;
                    if (Dongle.MinModuleResValue > moduleValue || upperLimit < moduleValue )
                        throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, Dongle.MinModuleResValue, upperLimit));
                }
                else
                {
                    // Manual mask: the number indexes the LMS module list and the value is taken
                    // from that entry, ignoring moduleValue.
                    if (_project.FirstDongle.LMSModules.Any(m => m.Key != GeneralLicenseModuleNumber))
                    {
                        // Valid index is the minimum module number up to count minus one.
                        if (Dongle.MinModuleNumber > moduleNumber || _project.FirstDongle.LMSModules.Count() <= moduleNumber)
                            throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, Dongle.MinModuleResValue, _project.FirstDongle.LMSModules.Count()));
                        moduleValue = _project.FirstDongle.LMSModules.ElementAt(moduleNumber).Value;
                    }
                }
            }
            ModuleNumber = moduleNumber;
            ModuleValue = moduleValue;
            Used = used;
            _owner = owner;
        }
        #endregion

        #region Properties

        public Int32 ModuleNumber
        {
            // A general licence reports -1 and the network maximum while the chosen values stay
            // stored.
            get { return _owner.OptionGeneralLicense.Used ? GeneralLicenseModuleNumber : _moduleNumber; }
            private set { _moduleNumber = value; }
        }

        public UInt32 ModuleValue
        {
            get { return _owner.OptionGeneralLicense.Used ? _project.FirstDongle.MaxNetRes : _moduleValue; }
            private set { _moduleValue = value; }
        }
        #endregion

        #region IWidgetOption implementation

        public Boolean Used
        {
            // A general licence forces the option on.
            get { return _owner.OptionGeneralLicense.Used || _used; }
            set { _used = value; }
        }

        public Boolean Enabled
        {
            get 
            { 
                return _owner.OptionGeneralLicense.Used ? 
                    false : _projectType.MaskAuto || _project.FirstDongle.LMSModules.Any(m=>(m.Key!=GeneralLicenseModuleNumber && m.Key!=0)); 
            }
        }
        public Boolean Visible 
        { 
            get 
            {
                // Visible and VisibleExtra are exclusive: manual mask uses the first, automatic
                // mask the second.
                return !_projectType.MaskAuto && _projectType.FirstDongleUsed && EDongleModelHelper.NetUsed(_projectType.FirstDongleModel);

            } 
        }

        public Boolean VisibleExtra
        {
            get
            {
                return _projectType.MaskAuto && _projectType.FirstDongleUsed && EDongleModelHelper.NetUsed(_projectType.FirstDongleModel);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Bypasses the range checks in the constructor.
        /// </summary>
        public void SetCreatedModuleNumber( int moduleNumber) { ModuleNumber = moduleNumber; }
        #endregion

        #region IOption implementation

        public string GetCommandLine()
        {
            return Used ? String.Format(" {0}{1}", Resources.IDS_MODEL_OPTION_MN, ModuleNumber) : String.Empty;
        }
        #endregion
    }
}
