namespace LicenseWizard.Model.Option
{
    using System;
    using LicenseWizard.Model.Engine;
    using Resources = LicenseWizard.Properties.Resources;

    public class LicenseTimeOption : IWidgetOption
    {
        #region Static
        public static readonly uint DefaultDays = 14;
        private static readonly uint _upper = 100;
        private static readonly uint _lower = 1;
        #endregion

        #region Fileds
        private readonly License _owner;
        private bool _used;
        #endregion

        #region Properties
        public uint Days { get; private set; }
        #endregion

        #region IWidgetOption implementation
        /// <summary>
        /// In independent mode the owner's time option is ignored; otherwise both must be used.
        /// </summary>
        public bool Used { get { return IsIndependentOption ? _used : _used && _owner.OptionTime.Used; } set { _used = value; } }
        public bool Enabled { get { return IsIndependentOption || _owner.OptionTime.Used; } }
        private bool IsIndependentOption
        {
            get
            {
                ProjectType dongleTemplate = 
                    Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                // Independent means manual mask with a time-capable first dongle.
                return !dongleTemplate.MaskAuto 
                    && dongleTemplate.FirstDongleUsed 
                    && EDongleModelHelper.TimeUsed(dongleTemplate.FirstDongleModel);
            }
        }             
        public bool Visible 
        { 
            get 
            {
                ProjectType dongleTemplate = 
                Singleton<LicenseWizardModel>.Instance.Project.ProjectType;
                // && binds tighter than ||, so independent mode alone makes the option visible.
                return dongleTemplate.MaskAuto
                    && dongleTemplate.FirstDongleUsed
                    && EDongleModelHelper.TimeUsed(dongleTemplate.FirstDongleModel)
                    && _owner.OptionTime.Visible || IsIndependentOption;
            }
        }
        #endregion

        #region IOption
        public string GetCommandLine() { return Used ? string.Format(" {0}{1}", Resources.IDS_MODEL_OPTION_LICENSE_TIME, Days) : string.Empty; }
        #endregion

        #region Methods

        public LicenseTimeOption (License owner) : this (false, owner) { }
        public LicenseTimeOption(bool used, License owner) : this(used, owner, DefaultDays) { }
        public LicenseTimeOption(bool used, License owner, uint days)
        {
            Used = used;
            _owner = owner;

            // Range 1 to 100 days; outside it throws only when used, else becomes 14.
            if (_lower > days || _upper < days)
            {
                // With a dependent option, Used reads _owner, which is assigned just above.
                if (Used)
                {
                    throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
                }
                days = DefaultDays;
            }
            Days = days;
        }
        #endregion
    }
}
