namespace LicenseWizard.Model.Option
{
    using System;
    using System.IO;
    using LicenseWizard.Model.Engine;
    using Resources = LicenseWizard.Properties.Resources;

    /// <summary>
    /// Like FileNumberQuestion, but errors propagate to the caller and a failed file stays
    /// selected.
    /// </summary>
    internal class FileNumberResponse
    {
        private FileBase _file = null;
        private string _numberResponse = String.Empty;
        #region Properties
        public string NumberResponse { get { return _numberResponse; } }
        public string Route { get { return _file == null ? String.Empty : _file.Route; } }
        #endregion

        #region Methods
        public FileNumberResponse() { }
        public void Select(string fileRoute) 
        {
            _file = new FileBase(fileRoute);
            GetNumberFromFile();
        }
        private void GetNumberFromFile()
        {
            if ( !_file.Exists() )
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            try
            {
                _numberResponse = File.ReadAllText(Route);
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }

            if (String.IsNullOrEmpty(_numberResponse))
                throw new Exception(Resources.IDS_ER_ENGINE_MASK_NR_IS_EMPTY);

            // Oversized content reuses the empty-response message.
            const int maxLength = 65535;
            if (maxLength < _numberResponse.Length)
                throw new Exception(Resources.IDS_ER_ENGINE_MASK_NR_IS_EMPTY);
        }
        #endregion
    }
}
