namespace LicenseWizard.Model.Option
{
    public class OPOption : IWidgetOption
    {
        private bool _used;
        private readonly ObfuscationGroup _owner;
        
        #region Methods
        public OPOption(bool used, ObfuscationGroup owner)        
        {
            _used = used;
            _owner = owner;
        }             
        #endregion
        #region IWidgetOption
        public bool Used { get { return _used && _owner.ObfuscateSymbols.Used; } set { _used = value; } }
        public bool Visible { get { return _owner.ObfuscateSymbols.Used; } }
        #endregion
        #region IOption
        public string GetCommandLine() { return Used ? string.Format(" {0}", Properties.Resources.IDS_MODEL_OPTION_OP) : string.Empty; }
        #endregion
    }
}
