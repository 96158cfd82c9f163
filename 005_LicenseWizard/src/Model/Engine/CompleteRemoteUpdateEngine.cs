/*
 * Lets the user pick a remote-update response text file, remembers its path in the settings, and
 * loads it into a FileNumberResponse. PerformRemoteUpdate also applies the loaded response through
 * GrdUtilEngine, decreases the TRU counter and shows a completion message.
 * OpenResponseFile(FileNumberResponse) only loads the file.
 */
using System.Windows;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Engine, содержащий методы для завершения процесса дистанционного обновления.
    /// </summary>
    internal static class CompleteRemoteUpdateEngine
    {
        public static void PerformRemoteUpdate() => OpenResponseFile(new FileNumberResponse(), true);
        public static void OpenResponseFile(FileNumberResponse fileResponse) => OpenResponseFile(fileResponse, false);

        /// <summary>
        /// The update is applied first and the TRU counter is decreased afterwards, so the counter
        /// changes only after the update call returns.
        /// </summary>
        public static void CompleteRemoteUpdate(FileNumberResponse fileResponse)
        {
            GrdUtilEngine.CompleteRemoteUpdate(fileResponse.NumberResponse);
            LoadTRUCounterEngine.DecreaseTRUCounter();
        }

        private static void OpenResponseFile(FileNumberResponse fileResponse, bool complete)
        {
            var filesNumberResponse = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_NUMBER_RESPONSE, Resources.IDS_MODEL_FILTER_TXT, Settings.Default.LatestTRUResponseFileRoute, Resources.IDS_MODEL_EXTENSION_TXT, false);
            // If the dialog returns no files, nothing changes; only the first file returned is
            // used.
            if (filesNumberResponse.Count > 0)
            {
                // Reload brings in the stored settings before this one value is changed, so Save
                // writes back the current values of the other settings.
                Settings.Default.Reload();
                Settings.Default.LatestTRUResponseFileRoute = filesNumberResponse[0].Route;
                Settings.Default.Save();
                fileResponse.Select(filesNumberResponse[0].Route);
                if (complete)
                {
                    CompleteRemoteUpdate(fileResponse);
                    MessageBox.Show(Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_MSG, Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
    }
}
