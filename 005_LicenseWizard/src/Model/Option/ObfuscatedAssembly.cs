namespace LicenseWizard.Model.Option
{
    using LicenseWizard.Model.Adapter;
    using Resources = LicenseWizard.Properties.Resources;

    internal class ObfuscatedAssembly : FileBase, IObfuscatedAssemblyDescription
    {       
        public ObfuscatedAssembly(string assemblyRoute, License license)
            :base(assemblyRoute)
        {
            OwnerLicense = license;
        }
        #region Properties
        private License OwnerLicense { get; set; }
        #endregion
        #region IOption implementation
        public bool Used { get { return true;} set { throw new System.Exception(Resources.IDS_ER_SET_NOT_IMPLEMENTED); } }
        public string GetCommandLine()
        {
            string result = OwnerLicense.GetObfuscatorCommandLine();
            result += string.Format(" \"{0}\"", _fileRoute);
            return result;
        }
        #endregion
    }
}
