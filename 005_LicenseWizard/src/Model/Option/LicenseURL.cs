namespace LicenseWizard.Model.Option
{
    using System;
    using IO = System.IO;
    using LicenseWizard.Properties;

    public class LicenseURL : IWidgetOption
    {
        private static readonly int _URLMinLength = 4;
        private static readonly int _URLMaxLength = 1000;
        #region State
        private bool _used;
        private readonly License _owner;        
        #endregion
        #region Properties
        public string URL { get; private set; }
        #endregion

        #region IWidgetOption implementation
        /// <summary>
        /// Only used when licence time or licence counter is used as well.
        /// </summary>
        public bool Used { get { return _used && (_owner.OptionLicenseTime.Used || _owner.OptionLicenseCounter.Used); } set { _used = value; } }
        public bool Visible { get { return _owner.OptionLicenseTime.Visible || _owner.OptionLicenseCounter.Visible; } }
        #endregion
        #region IOption implementation 
        public string GetCommandLine() 
        {
            // Quoted so a URL with spaces stays one argument.
            return Used ? string.Format(" \"{0}{1}\"", Resources.IDS_MODEL_OPTION_LICENSE_URL, URL) : string.Empty; 
        }
        #endregion
        #region Methods

        public LicenseURL(License owner) : this(false, owner, string.Empty) { }        
        public LicenseURL(bool used, License owner, string URL)
        {
            _used = used;
            _owner = owner;
            // Null or empty takes the default URL; anything else must be 4 to 1000 characters.
            if (string.IsNullOrEmpty(URL ))
                this.URL = Resources.IDS_MODEL_LICENSE_URL_DEFAULT;
            else
            {
                if (_URLMinLength > URL.Length || _URLMaxLength < URL.Length )
                    throw new ArgumentException(Resources.IDS_ER_VALIDATION_URL);
                this.URL = URL;
            }
        }    
        #endregion
    }
}
