namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class IDENOption : IWidgetOption
    {
        private readonly License _owner;

        #region Methods
        public IDENOption(License owner) : this(false, owner) { }
        public IDENOption(bool used, License owner)      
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
        /// The switch is emitted when the option is NOT used, so checking it removes the flag.
        /// </summary>
        public string GetCommandLine() { return Used ? string.Empty : string.Format(" {0}", Resources.IDS_MODEL_OPTION_IDEN); }
        #endregion
    }
}
