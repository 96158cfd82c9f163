namespace LicenseWizard.Model.Option
{
    using System;
    using LicenseWizard.Model.Engine;
    using Resources = LicenseWizard.Properties.Resources;

    public class LicenseCounterOption : IWidgetOption
    {
        #region Static
        public static readonly uint DefaultCounter = 10;
        private static readonly uint _upper = 100;
        private static readonly uint _lower = 1;
        #endregion

        #region State
        private readonly License _owner;
        private bool _used;
        #endregion
        #region Properties
        public uint Counter { get; private set; }
        #endregion
        #region IWidgetOption implementation
        /// <summary>
        /// Counts as used only while the owner's DCA option is used, whatever was set here.
        /// </summary>
        public bool Used { get { return _used && _owner.OptionDCA.Used; } set { _used = value; } }
        public bool Enabled { get { return _owner.OptionDCA.Used; } }
        public bool Visible 
        { 
            get 
            {
                ProjectType dongleTemplate = Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                return dongleTemplate.FirstDongleUsed && EDongleModelHelper.ECC160Present(dongleTemplate.FirstDongleModel) && _owner.OptionDCA.Visible;
            } 
        }
        #endregion

        #region IOption
        public string GetCommandLine() { return Used ? string.Format(" {0}{1}", Resources.IDS_MODEL_OPTION_LICENSE_COUNTER, Counter) : string.Empty; }
        #endregion

        #region Methods

        public LicenseCounterOption(License owner) : this(false, owner) { }
        public LicenseCounterOption(bool used, License owner) : this(used, owner, DefaultCounter) { }
        public LicenseCounterOption(bool used, License owner, uint counter)
        {
            Used = used;
            _owner = owner;

            // Valid range is 1 to 100; out-of-range values throw only when used, otherwise fall
            // back to 10.
            if (_lower > counter || _upper < counter)
            {
                // Used reads the owner's DCA option, assigned just above, so the owner must be set
                // before this check.
                if (Used)
                {
                    throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
                }
                counter = DefaultCounter;
            }
            Counter = counter;
        }
        #endregion
    }
}
