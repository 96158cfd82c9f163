/*
 * Wizard page that takes a response file and uses it to complete a remote update. Browse asks the
 * engine to fill the shared FileNumberResponse, then raises change notifications so the file route
 * and response text refresh. Complete hands that same object to the engine. On success it shows a
 * message, logs a success event and moves to the next page. On any exception it shows the error
 * and replaces the response with an empty one. Going back logs an error event before the base
 * navigation runs. Neither command can run while the model reports an active process.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
    internal class ResponseWaitingPageModel : PageViewModelBase
    {
        /// <summary>
        /// Holds the response that both commands use. Browse fills it, Complete consumes it, and a
        /// failed Complete replaces it.
        /// </summary>
        private FileNumberResponse _fileResponse = new FileNumberResponse();
        #region Constructors

        public ResponseWaitingPageModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {
        }

        #endregion

        #region Properties

        public ICommand BrowseCommand
        {
            get
            {
                // A new RelayCommand is built on every read, so the binding's CanExecute always
                // checks the current state of the model.
                return new RelayCommand<object>(p => Browse(p), p => CanBrowse(p));
            }
        }

        public ICommand CompleteCommand
        {
            get
            {
                return new RelayCommand<object>(p => Complete(p), p => CanComplete(p));
            }
        }

        public string ResponseFileRoute
        {
            get { return _fileResponse.Route; }
        }

        public string ResponseText
        {
            get { return _fileResponse.NumberResponse; }
        }

        #endregion

        #region Method

        private void Browse(object obj)
        {
            CompleteRemoteUpdateEngine.OpenResponseFile(_fileResponse);
            OnPropertyChanged("ResponseFileRoute");
            OnPropertyChanged("ResponseText");
        }

        private void Complete(object obj)
        {
            try
            {
                CompleteRemoteUpdateEngine.CompleteRemoteUpdate(_fileResponse);
                MessageBox.Show(Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_MSG,
                    Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE, MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                _licenseProject.Project.ProtectionLog.Add(new ProtectionEvent() { 
                     EventText = Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE, 
                     EventState = ProtectionEvent.EProtectionEventState.eSuccess
                });
                FlipNext(obj);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Hand);
                // After a failure the response is discarded, so the route becomes empty again and
                // CanComplete stays false until the user browses again.
                _fileResponse = new FileNumberResponse();
                OnPropertyChanged("ResponseFileRoute");
                OnPropertyChanged("ResponseText");
            }
        }

        private bool CanBrowse(object obj)
        {
            return !_licenseProject.ProcessActive;
        }

        private bool CanComplete(object obj)
        {
            // Completion needs an idle model and a chosen file. A null or empty Route disables the
            // command.
            return (!_licenseProject.ProcessActive) && (!string.IsNullOrEmpty(_fileResponse.Route));
        }

        protected override void FlipBack(object obj)
        {
            // Leaving backwards is recorded as an error event, using the same title text as the
            // success entry.
            _licenseProject.Project.ProtectionLog.Add(new ProtectionEvent()
            {
                EventText = Resources.IDS_ENGINE_COMPLETE_TRU_SUCCESS_TITLE,
                EventState = ProtectionEvent.EProtectionEventState.eError
            });
            base.FlipBack(obj);
        }
        #endregion
    }
}
