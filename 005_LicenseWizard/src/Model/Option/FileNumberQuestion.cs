namespace LicenseWizard.Model.Option
{
    using System;
    using System.Windows;
    using System.IO;
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    /// <summary>
    /// Holds the text of a question file chosen by the user; on any read or validation failure the
    /// error is shown and the selection is cleared.
    /// </summary>
    public class FileNumberQuestion
    {
        private FileBase _file = null;
        private string _numberQuestion = String.Empty;
        #region Properties
        public string NumberQuestion {get { return _numberQuestion; }}
        public string Route { get { return _file == null ? String.Empty : _file.Route; } }
        #endregion
                
        #region Methods
        public FileNumberQuestion() { }
        public void Select(string fileRoute)
        {
            _file = new FileBase(fileRoute);

            try
            {
                this.GetNumberFromFile();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                // Clearing the file makes Route report empty, so a failed selection never leaves a
                // stale path behind.
                _file = null;
            }
        }      
        private void GetNumberFromFile()
        {
            if ( !_file.Exists() )
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);

            try
            {
                _numberQuestion = File.ReadAllText(_file.Route);                
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }
            if (String.IsNullOrEmpty(_numberQuestion))
                throw new Exception(Resources.IDS_ER_ENGINE_MASK_NQ_IS_EMPTY);

            // Oversized content is rejected with the same message as empty content.
            const int maxLength = 65535;
            if (maxLength <_numberQuestion.Length)
                throw new Exception(Resources.IDS_ER_ENGINE_MASK_NQ_IS_EMPTY);
        }
        #endregion
    }
}
