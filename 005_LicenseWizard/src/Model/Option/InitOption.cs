namespace LicenseWizard.Model.Option
{
    internal class InitOption : IOption
    {
        /// <summary>
        /// Static, so the init switch appears once across all instances until SetInit resets it.
        /// </summary>
        private static bool _initPerformed = false;
        public static void SetInit() { _initPerformed = false; }
        
        #region IOption implementation
        public bool Used { get { return true; } set { throw new System.Exception(Properties.Resources.IDS_ER_SET_NOT_IMPLEMENTED); } }
        public string GetCommandLine() 
        {
            if (!_initPerformed)
            {
                // The first call flips the flag, so only the first command line built after a
                // reset carries the switch.
                _initPerformed = true;
                return string.Format(" {0}", Properties.Resources.IDS_MODEL_OPTION_INIT);
            }
            return string.Empty;
        }
        #endregion
    }
}
