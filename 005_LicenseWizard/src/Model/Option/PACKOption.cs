namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class PACKOption : IWidgetOption
    {
        #region Fields
        private readonly License _owner;                      
        #endregion

        #region Methods
        /// <summary>
        /// Chaining sets _owner first; the packing default then follows dongle use and PE format.
        /// </summary>
        public PACKOption(License owner) : this(false, owner) 
        {
            ProjectType dongleType = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
            Used = dongleType.FirstDongleUsed && _owner.PEFormat;
        }
        public PACKOption(bool used, License owner)
        {
            Used = used;
            _owner = owner;
        }                
        #endregion

        #region IWidgetOption implementation
        public bool Used { get; set; }
        public bool Visible
        {
            get
            {
                ProjectType dongleType = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                return dongleType.FirstDongleUsed && _owner.PEFormat;
            }
        }
        #endregion

        #region IOption implementation
        public string GetCommandLine()
        {            
            // Emitted only when used, unlike IDEN and NOS which emit when unused.
            return !Used ? string.Empty : string.Format(" {0}", Resources.IDS_MODEL_OPTION_PACK);
        }
        #endregion
    }
}
