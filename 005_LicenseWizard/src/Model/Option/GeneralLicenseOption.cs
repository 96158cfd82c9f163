namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Properties;
    using LicenseWizard.Model.Engine;

    public class GeneralLicenseOption : IWidgetOption
    {
        #region Fields
        private readonly License _owner = null;                      
        #endregion

        #region IWidgetOption implementation
        public bool Used { get; set; }
        /// <summary>
        /// For a PE licence with local protection the option is always hidden; otherwise it needs a
        /// network dongle as the first dongle.
        /// </summary>
        public bool Visible
        {
            get
            {
                ProjectType ptype = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                if (!_owner.PEFormat || !ptype.LocalProtection )
                    return ptype.FirstDongleUsed && EDongleModelHelper.NetUsed(ptype.FirstDongleModel);
                return false;
            }
        }
        #endregion

        #region IOption implementation
        /// <summary>
        /// Contributes no switch itself; other options read Used to override module number and
        /// login mode.
        /// </summary>
        public string GetCommandLine() { return string.Empty; }
        #endregion

        #region Methods
        public GeneralLicenseOption(License owner) : this(false, owner) { }
        public GeneralLicenseOption(bool used, License owner)
        {
            Used = used;
            _owner = owner;
        }                
        #endregion
    }
}
