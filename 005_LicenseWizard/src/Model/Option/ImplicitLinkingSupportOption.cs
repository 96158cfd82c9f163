namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class ImplicitLinkingSupportOption : IWidgetOption
    {
        #region Fields
        private readonly License _owner;      
        #endregion

        #region Methods
        /// <summary>
        /// Chaining assigns _owner first, so this body can read PEFormat; the chained Used value is
        /// then overwritten.
        /// </summary>
        public ImplicitLinkingSupportOption(License owner) : this(false, owner) 
        {
            ProjectType dongleType = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
            Used = dongleType.FirstDongleUsed && _owner.PEFormat;
        }
        public ImplicitLinkingSupportOption(bool used, License owner)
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
            return !Used ? string.Empty : string.Format(" {0}", Resources.IDS_MODEL_OPTION_IMPLICIT_LINKING_SUPPORT);
        }
        #endregion
    }
}
