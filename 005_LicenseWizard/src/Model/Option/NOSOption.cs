namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class NOSOption: IWidgetOption
    {
        private readonly License _owner;

        #region Methods
        public NOSOption(License owner) : this(false, owner) { }
        public NOSOption(bool used, License owner)      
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
        /// <summary>
        /// Emitted when the option is NOT used, so checking it drops the flag.
        /// </summary>
        public string GetCommandLine() { return Used ? string.Empty : string.Format(" {0}", Resources.IDS_MODEL_OPTION_NOS); }
        #endregion
    }
}
