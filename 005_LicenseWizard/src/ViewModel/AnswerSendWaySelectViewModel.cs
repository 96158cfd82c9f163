/*
 * Offers two ways to hand over the answer file produced for the project: preparing a letter for it
 * through SendMailEngine, or saving a copy through a save dialog. After either, the wizard moves
 * to the next page. If EDongleModelHelper.SPUsed is true for the first dongle model, the virtual
 * dongle template file and its letter texts are used; otherwise the number answer file is used.
 * Both commands are disabled while a process is active in the model. Saving also stores the chosen
 * path in user settings as the starting point for the next dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Option;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
    class AnswerSendWaySelectViewModel : PageViewModelBase
    {
        #region Конструктор

        public AnswerSendWaySelectViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {
        }

        #endregion

        /// <summary>
        /// A new RelayCommand is created on each read, and its can-execute check blocks it while
        /// _licenseProject.ProcessActive is true.
        /// </summary>
        public ICommand SendByMailCommand
        {
            get
            {
                return new RelayCommand<object>(SendByMail,
                        (object o) => { return !_licenseProject.ProcessActive; });
            }
        }

        private void SendByMail(object obj)
        {
            if (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel))
            {
                SendMailEngine.PrepareLetter(Properties.Resources.IDS_VIEW_PAGE_ANSWER_LETTER_VD_TEMPLATE_TITLE,
                    Properties.Resources.IDS_VIEW_PAGE_ANSWER_LETTER_VD_TEMPLATE_BODY,
                    new FileTorlavikVirtualDongleTemplate(_licenseProject.Project.ProjectRoute).Route);
            }
            else
            {
                SendMailEngine.PrepareLetter(Properties.Resources.IDS_VIEW_PAGE_ANSWER_LETTER_TITLE,
                    Properties.Resources.IDS_VIEW_PAGE_ANSWER_LETTER_BODY,
                    new FileNumberAnswer(_licenseProject.Project.ProjectRoute).Route);
            }


            // Moves on to the next page regardless of what PrepareLetter did.
            FlipNext(obj);
        }


        public ICommand SaveToFileCommand
        {
            get
            {
                return new RelayCommand<object>(SaveToFile,
                        (object o) => { return !_licenseProject.ProcessActive; });
            }
        }

        private void SaveToFile(object obj)
        {
            // The page turns only when SaveAnswerFile reports that a target file was chosen.
            if (SaveAnswerFile())
            {
                FlipNext(obj);
            }
        }

        private bool SaveAnswerFile()
        {
            bool res = false;

            // The dialog starts from the path last stored for this kind of file, or from the
            // project's own file when no path has been stored yet.
            FileBase answerFile = EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel)
                ? FileSaveDlgEngine.SaveFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_NUMBER_ANSWER, Resources.IDS_MODEL_FILTER_GRDVD,
                string.IsNullOrEmpty(Properties.Settings.Default.LatestVDTemplateFileRoute)
                ? new FileTorlavikVirtualDongleTemplate(_licenseProject.Project.ProjectRoute).Route
                : Properties.Settings.Default.LatestVDTemplateFileRoute, Resources.IDS_MODEL_EXTENSION_GRDVD)
                : FileSaveDlgEngine.SaveFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_NUMBER_ANSWER, Resources.IDS_MODEL_FILTER_TXT,
                string.IsNullOrEmpty(Properties.Settings.Default.LatestTRUAnswerFileRoute)
                ? new FileNumberAnswer(_licenseProject.Project.ProjectRoute).Route
                : Properties.Settings.Default.LatestTRUAnswerFileRoute, Resources.IDS_MODEL_EXTENSION_TXT);

            // A null result means no file was chosen; in that case nothing is stored or copied and
            // false is returned.
            if (answerFile != null)
            {
                // Settings are reloaded before the path is written, which drops any unsaved
                // in-memory changes before Save.
                Properties.Settings.Default.Reload();
                string answerFileOriginRoute;
                if (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel))
                {
                    Properties.Settings.Default.LatestVDTemplateFileRoute = answerFile.Route;
                    answerFileOriginRoute = new FileTorlavikVirtualDongleTemplate(_licenseProject.Project.ProjectRoute).Route;
                }
                else
                {
                    Properties.Settings.Default.LatestTRUAnswerFileRoute = answerFile.Route;
                    answerFileOriginRoute = new FileNumberAnswer(_licenseProject.Project.ProjectRoute).Route;
                }

                Properties.Settings.Default.Save();
                try
                {
                    // The copy is skipped when the chosen path equals the source path under a
                    // case-sensitive string comparison. Otherwise any existing target is
                    // overwritten.
                    if (string.Compare(answerFileOriginRoute, answerFile.Route) != 0)
                        System.IO.File.Copy(answerFileOriginRoute, answerFile.Route, true);

                    // A success entry is added to the project's protection log only in the SPUsed
                    // case.
                    if (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel))
                    {
                        _licenseProject.Project.ProtectionLog.Add(new ProtectionEvent()
                        {
                            EventText = Properties.Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE,
                            EventState = ProtectionEvent.EProtectionEventState.eSuccess
                        });
                    }
                }
                catch (Exception e)
                {
                    // The error is shown and, in the SPUsed case, logged with the eError state.
                    // The method still returns true, so SaveToFile turns the page even after a
                    // failed copy.
                    MessageBox.Show(e.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                    if (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel))
                    {
                        _licenseProject.Project.ProtectionLog.Add(new ProtectionEvent()
                        {
                            EventText = Properties.Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE,
                            EventState = ProtectionEvent.EProtectionEventState.eError
                        });
                    }
                }
                res = true;
            }

            return res;
        }
    }
}
