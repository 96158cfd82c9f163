/*
 * Wizard page that chooses the master dongle and, for some models, a number question file for an
 * update. When the project's first dongle model is not obsolete, the constructor creates a dongle
 * search engine and subscribes to its completion, work and progress events. Otherwise there is no
 * engine and the search command is null. The engine's events raise change notifications and
 * re-query commands, so the dongle lists, progress and Enabled state refresh. When a search
 * completes, the earlier selection is kept by numeric ID if it is found again. Leaving the page in
 * either direction unsubscribes and destroys the engine. Going forward writes the selection into
 * FirstDongle. Going back saves first and stays on the page if saving fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
    internal class UpdatePageViewModel : PageViewModelBase
    {
        #region Fields

        /// <summary>
        /// Stays null when the dongle model was obsolete at construction.
        /// </summary>
        readonly DongleSearchCommandEngine _searchEngine;

        #endregion
        #region Methods

        #region CommandsMethods
        public ICommand SearchCommand
        {
            get
            {
                // A null command gives the bound control nothing to execute for obsolete models.
                if (false == CanSelectMasterDongle)
                    return null;
                return _searchEngine.SearchCommand;
            }

        }

        public ICommand BrowseCommand
        {
            get
            {
                // The command is rebuilt on each read, and its CanExecute follows Enabled, so
                // browsing is blocked while a process runs.
                return new RelayCommand<Object>(p => Browse(p),
                                                p => Enabled);
            }
        }

        private void Browse(Object obj)
        {
            System.Collections.Generic.List<FileBase> dlgResult = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_NUMBER_QUESTION,
                                                 Resources.IDS_MODEL_FILTER_TXT,
                                                 Settings.Default.LatestTRUQuestionFileRoute,
                                                 Resources.IDS_MODEL_EXTENSION_TXT,
                                                 false);
            // The first returned entry is stored as the latest question file route and selected in
            // the project. The route notification is raised even when nothing was chosen.
            if (dlgResult.Count != 0)
            {
                Settings.Default.Reload();
                Settings.Default.LatestTRUQuestionFileRoute = dlgResult[0].Route;
                Settings.Default.Save();
                _licenseProject.Project.NQFile.Select(dlgResult[0].Route);
            }
            OnPropertyChanged("NumberQuestionFileRoute");
        }

        #endregion
        public UpdatePageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand) : 
            base(licenseProject, flipPageCommand)
        {
            if (CanSelectMasterDongle)
            {
                _searchEngine = new DongleSearchCommandEngine(licenseProject);
                _searchEngine.ProcessCompletedEvent += _searchEngine_ProcessCompletedEvent;
                _searchEngine.DoWorkEvent += _searchEngine_DoWorkEvent;
                _searchEngine.ProgressChangedEvent += _searchEngine_ProgressChangedEvent;
            }
            // The selection starts from the project's current first dongle.
            SelectedDongle = _licenseProject.Project.FirstDongle;
        }
        
        void _searchEngine_ProcessCompletedEvent(object sender, AsyncCompletedEventArgs args)
        {
            // The previous selection is captured as a Dongle, which is null if it was not a
            // Dongle, so it can be matched against the new search results.
            var dongle = SelectedDongle as Dongle;
            OnPropertyChanged("AvailablePrimaryDongles");
            OnPropertyChanged("UnavailableDongles");
            OnPropertyChanged("ProgressPercent");
            OnPropertyChanged("Enabled");
            var dongles = AvailablePrimaryDongles;
            // Trace: if a dongle with numeric ID 7 was selected and is found again, it stays
            // selected. If it is not found, FirstOrDefault yields null and the first available
            // dongle is chosen instead.
            if(dongles.Count()>0)
            {
                if (dongle != null)
                {
                    SelectedDongle = dongles.FirstOrDefault(dng => dng.DongleNumericID == dongle.DongleNumericID);
                }
                if (SelectedDongle == null)
                {
                    SelectedDongle = dongles.First();
                }
            }
            else if(CanSelectMasterDongle)
            {
                // With no matching dongles the selection is cleared, which keeps CanFlipNext
                // false.
                SelectedDongle = null;
            }
            OnPropertyChanged("SelectedDongle");
            // Forces WPF to re-evaluate CanExecute for every command, so the navigation buttons
            // follow the new selection and idle state.
            CommandManager.InvalidateRequerySuggested();
        }

        void _searchEngine_DoWorkEvent(object sender, DoWorkEventArgs args)
        {
            // Raising Enabled also re-evaluates the wait cursor set in that getter.
            OnPropertyChanged("Enabled");
            CommandManager.InvalidateRequerySuggested();
        }

        void _searchEngine_ProgressChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            OnPropertyChanged("ProgressPercent");
        }

        protected override void FlipNext(object obj)
        {
            // The engine is torn down before the selection is copied into the project.
            DestroyEngine();
            if (SelectedDongle != null)
            {
                
                if (EEnvironmentMode.eUpdate == _licenseProject.CurrentEnvironmentMode)
                {
                    // In update mode only the DongleID comes from the selected dongle. Model,
                    // serial, version, mask, application number, network resources and field sets
                    // are kept from the current first dongle.
                    _licenseProject.Project.FirstDongle = new Dongle(_licenseProject.Project.FirstDongle.DongleModelType,
                        (SelectedDongle as Dongle).DongleID,
                        _licenseProject.Project.FirstDongle.DongleSerial, _licenseProject.Project.FirstDongle.DongleVersion,
                        _licenseProject.Project.FirstDongle.DongleMask, _licenseProject.Project.FirstDongle.ApplicationNumber,
                        _licenseProject.Project.FirstDongle.MaxNetRes, _licenseProject.Project.FirstDongle.GeneralFields,
                        _licenseProject.Project.FirstDongle.GVDFields,_licenseProject.Project.FirstDongle.FeaturesSupportFlag);

                }
                else
                {
                    _licenseProject.Project.FirstDongle = (SelectedDongle as Dongle);
                }
            }
            else
            {
                 // With no selection, the project gets a default Dongle.
                 _licenseProject.Project.FirstDongle = new Dongle();
            }
            base.FlipNext(obj);
        }

        protected override void FlipBack(object obj)
        {
            // If saving reports failure, the page stays and the engine is kept alive.
            if (!SaveProjectEngine.SaveProject(_licenseProject.Project, true))
                return;
            DestroyEngine();
            base.FlipBack(obj);
        }

        protected override bool CanFlipNext(object obj)
        {
            // Moving forward requires an idle model and a selected dongle. When a number question
            // file is needed, which is for non-SP models, its route must also not be empty.
            return Enabled&&(SelectedDongle!=null)
                   &&((!CanSelectNumberQuestionFile) || (NumberQuestionFileRoute != string.Empty));
        }


        protected override bool CanFlipBack(object obj)
        {
            return Enabled;
        }

        private void DestroyEngine()
        {
            // The guard is needed because no engine exists for obsolete models.
            if (_searchEngine != null)
            {
                _searchEngine.ProcessCompletedEvent -= _searchEngine_ProcessCompletedEvent;
                _searchEngine.DoWorkEvent -= _searchEngine_DoWorkEvent;
                _searchEngine.ProgressChangedEvent -= _searchEngine_ProgressChangedEvent;
                _searchEngine.DestroyDongleSearchEngine();
            }

        }
        #endregion

        #region Properties

        public IDongleDescription SelectedDongle { get; set; }

        public IEnumerable<IDongleDescription> AvailablePrimaryDongles
        {
            get
            {
                // The found dongles are split by whether their model type equals the project's
                // first dongle model. Both lists are null when there is no engine use or no search
                // result. Where is lazy, so the lists are re-filtered each time they are
                // enumerated.
                if (CanSelectMasterDongle && _licenseProject.FoundDongles != null)
                    return _licenseProject.FoundDongles.Dongles.Where(dongle => (dongle.DongleModelType == _licenseProject.Project.ProjectType.FirstDongleModel));
                return null;
            }
        }

        public IEnumerable<IDongleDescription> UnavailableDongles
        {
            get
            {
                if (CanSelectMasterDongle && _licenseProject.FoundDongles != null)
                    return _licenseProject.FoundDongles.Dongles.Where(dongle => !(dongle.DongleModelType == _licenseProject.Project.ProjectType.FirstDongleModel));
                return null;
            }
        }

        public string NumberQuestionFileRoute
        {
            get
            {
                return _licenseProject.Project.NQFile.Route;
            }

        }

        public UInt32 ProgressPercent
        {
            get
            {
                // Reports 0 when there is no search engine.
                if (_searchEngine == null)
                    return 0;
                return _searchEngine.ProgressPercent;
            }
        }

        public bool Enabled
        {
            get
            {
                bool enabled = !_licenseProject.ProcessActive;
                // Reading this property also sets the application-wide cursor: a wait cursor while
                // a process is active, otherwise the default.
                Mouse.OverrideCursor = enabled ? null : System.Windows.Input.Cursors.Wait;
                return enabled;
            }
        }

        public bool CanSelectMasterDongle
        {
            get
            {
                // Obsolete models cannot choose a master dongle, and no search engine is created
                // for them.
                return !_licenseProject.Project.ProjectType.FirstDongleModel.Obsolete();
            }
        }
        public bool CanSelectNumberQuestionFile
        {
            get
            {
                // SP models do not need a number question file.
                return !(_licenseProject.Project.ProjectType.FirstDongleModel.SPUsed());
            }
        }
        #endregion
    }
}
