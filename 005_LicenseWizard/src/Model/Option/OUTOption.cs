namespace LicenseWizard.Model.Option
{
    using System.IO;
    using Resources = LicenseWizard.Properties.Resources;

    /// <summary>
    /// Points at the result folder under the project directory rather than a file.
    /// </summary>
    internal class OUTOption : FileBase, IOption
    {
        public OUTOption(string projectFileRoute)
            : base(string.Format("{0}{1}{2}", Path.GetDirectoryName(projectFileRoute), Path.DirectorySeparatorChar, Resources.IDS_MODEL_PATH_RESULT))
        { }

        #region Properties
        public bool Used { get { return true; } set { throw new System.Exception(Resources.IDS_ER_SET_NOT_IMPLEMENTED); } }
        #endregion
        private string Name { get { return string.Empty;} }
        private string NameClear { get { return string.Empty;} }
        private string Extension { get { return string.Empty;} }
        private string ExtensionClear { get { return string.Empty; } }

        #region Methods
        /// <summary>
        /// Checks for a directory, since the route names a folder.
        /// </summary>
        public bool Exists() { return Directory.Exists(_fileRoute); }
        #endregion
        #region IOption implementation
        /// <summary>
        /// Switch and path are quoted together, so the path may hold spaces.
        /// </summary>
        public string GetCommandLine() { return string.Format(" \"{0}{1}\"", Resources.IDS_MODEL_OPTION_OUT, _fileRoute); }
        #endregion
    }
}
