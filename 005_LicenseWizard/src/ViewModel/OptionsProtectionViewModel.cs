/*
 * Backs the protection tab for one License. Its properties read and write that license's option
 * objects, and most setters replace an option with a new instance built from the current sibling
 * property values plus the new one. LaunchUtility disables the parent page and the close button,
 * stores a new ProfilerLoaderThreadEngine on the shared LicenseWizardModel singleton and starts
 * it. Each Exited handler restores that state and, on success, adopts the utility's default output
 * file if it exists. Browse commands save the chosen path to user Settings and assign it through
 * the route property, so its validation and change notification run.
 */
using System;
using System.Collections.Generic;
using LicenseWizard.Model;
using LicenseWizard.Model.Option;
using System.Windows.Input;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;
using System.Windows;
using LicenseWizard.Model.Engine.Threading;
using System.IO;

namespace LicenseWizard.ViewModel
{
    /// <summary>
    /// Holds the PIW, PRC, PER and CFP option groups of the license given to the constructor. The
    /// parent page is disabled as a whole while an external utility runs.
    /// </summary>
    internal class OptionsProtectionViewModel : OptionsViewModel
    {
        /// <summary>
        /// Shared model taken from the singleton; LaunchUtility stores the running thread engine on
        /// it.
        /// </summary>
        private LicenseWizardModel _licenseProject;
        private License _license;
        /// <summary>
        /// Its AllEnabled flag is cleared while a utility runs and set again by the Exited
        /// handlers. It also receives IsMainWindowFocused, but only when it is an
        /// ApplicationSelectPageViewModel.
        /// </summary>
        private PageViewModelBase _parentPage;

        public OptionsProtectionViewModel(License license, PageViewModelBase parentPage)
            : base(Properties.Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_PROTECTION_TAB)
        {
            _license = license;

            _parentPage = parentPage;

            _licenseProject = Model.Engine.Singleton<LicenseWizardModel>.Instance;
        }


        #region OverridedUtilityMethods

        /// <summary>
        /// Write-only pass-through. The value reaches the parent only when the parent is an
        /// ApplicationSelectPageViewModel; for any other page type the assignment is dropped.
        /// </summary>
        private bool IsMainWindowFocused
        {
            set
            {
                ApplicationSelectPageViewModel parentPage = _parentPage as ApplicationSelectPageViewModel;

                if (parentPage != null)
                {
                    parentPage.IsMainWindowFocused = value;
                }
            }
        }

        /// <summary>
        /// Shared launch path for all three utilities. Focus and the close button are turned off
        /// before the engine starts, and the handler is attached before CallAsync begins the
        /// asynchronous run. The new engine replaces whatever was stored in
        /// _licenseProject._threadEngine before.
        /// </summary>
        private void LaunchUtility(string route, string cmdLine, ExitedEventHandler handler)
        {
            IsMainWindowFocused = false;

            DisableSystemButtonsEngine.SetCloseButtonState(false);

            _licenseProject._threadEngine = new ProfilerLoaderThreadEngine();

            (_licenseProject._threadEngine as ProfilerLoaderThreadEngine).ExitedEvent += handler;

            (_licenseProject._threadEngine as ProfilerLoaderThreadEngine).CallAsync(route, cmdLine);
        }

        #endregion


        // LICENSE PROTECTION OPTIONS

        #region ImportWalkerOptions

        public bool OptionPIWVisible
        {
            get { return _license.OptionPIW.Visible; }
        }

        /// <summary>
        /// Toggles Used on the existing option in place and raises no change notification, unlike
        /// the other PIW setters, which swap in a new PIWOption.
        /// </summary>
        public bool OptionPIWUsed
        {
            get
            {
                return _license.OptionPIW.Used;
            }
            set
            {
                _license.OptionPIW.Used = value;
            }
        }


        public bool OptionPIWAutoSelect
        {

            get
            {
                return _license.OptionPIW.SelectAutomatic;
            }
            // Rebuilds the option. The sibling getters read the current option before the
            // constructor runs, so every other setting carries over and only SelectAutomatic
            // changes.
            set
            {
                _license.OptionPIW = new PIWOption(OptionPIWUsed, _license, value, OptionPIWPercent, OptionPIWCount, OptionPIWFileRoute, false);
            }
        }

        public uint OptionPIWPercent
        {
            get
            {
                return _license.OptionPIW.Percent;
            }
            set
            {
                _license.OptionPIW = new PIWOption(OptionPIWUsed, _license, OptionPIWAutoSelect, value, OptionPIWCount, OptionPIWFileRoute, false);

            }
        }

        public uint OptionPIWCount
        {
            get
            {
                return _license.OptionPIW.Count;
            }
            set
            {
                _license.OptionPIW = new PIWOption(OptionPIWUsed, _license, OptionPIWAutoSelect, OptionPIWPercent, value, OptionPIWFileRoute, false);

            }
        }

        public string OptionPIWFileRoute
        {
            get
            {
                return _license.OptionPIW.PIWRoute;
            }
            set
            {
                // While PIW is used and not auto-selected, a file is required. A null or empty
                // value throws before the option is replaced, so the model keeps its previous
                // route.
                if (OptionPIWUsed && !OptionPIWAutoSelect && String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
                }

                _license.OptionPIW = new PIWOption(OptionPIWUsed, _license, OptionPIWAutoSelect, OptionPIWPercent, OptionPIWCount, value, false);
                // The route is also set from code (the browse dialog and the exit handler), so the
                // notification is what updates the view in those cases.
                OnPropertyChanged("OptionPIWFileRoute");
            }
        }

        //PIW Launch Command
        public ICommand LaunchImportWalkerCommand
        {
            get
            {
                // Each get builds a new RelayCommand, and no can-execute delegate is passed.
                return new RelayCommand<object>(o => LaunchImportWalker());
            }
        }

        /// <summary>
        /// Disables the parent page first. An exception from building the command line or starting
        /// the utility is shown in a message box instead of propagating.
        /// </summary>
        public void LaunchImportWalker()
        {
            _parentPage.AllEnabled = false;
            try
            {
                LaunchUtility(BinRoutes.NativeProfilerGUI.Route, ImportWalkerCommandLineEngine.CreateCommandLine(_license), ImportWalkerExited);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs when the utility finishes. Success means no Error and a UserState that unboxes to
        /// 0. Only then may the main window take focus again, and the default PIW file is assigned
        /// if it exists. Otherwise the message shows args.Error, or, when Error is null, the
        /// UserState formatted into the launch error text; a UserState of 3 puts 3 into that text.
        /// The close button and the page are re-enabled in both cases.
        /// </summary>
        private void ImportWalkerExited(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            //Allow user to destroyed main window
            DisableSystemButtonsEngine.SetCloseButtonState(true);

            _parentPage.AllEnabled = true;

            if (args.Error == null && (int)args.UserState == 0)
            {
                // The existence check leaves the current route untouched when the utility did not
                // produce the default file.
                if (File.Exists(this._license.OptionPIW.GetDefaultPIWRoute()))
                {
                    // Assigned through the property so the empty check and the change notification
                    // apply.
                    OptionPIWFileRoute = this._license.OptionPIW.GetDefaultPIWRoute();
                }

                //lets line know that now, finally, can focus main window
                IsMainWindowFocused = true;
            }
            else
            {
                MessageBox.Show(args.Error == null ? string.Format(Resources.IDS_ER_UTILITY_LAUNCH, (int)args.UserState) : args.Error.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // AllEnabled changed outside any input event, so WPF is asked to re-query CanExecute
            // on commands.
            CommandManager.InvalidateRequerySuggested();
        }

        //PIW Buttons
        public ICommand OptionPIWBrowseKeyFile
        {
            get
            {
                return new RelayCommand<object>(OptionPIWOpenKeyFile);
            }
        }

        /// <summary>
        /// The dialog starts from the last PIW route kept in Settings. An empty list means nothing
        /// was chosen, and nothing changes.
        /// </summary>
        private void OptionPIWOpenKeyFile(object obj)
        {
            List<Model.Option.FileBase> files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_IMPORT_WALKER_PIW, Resources.IDS_MODEL_FILTER_PIW, Settings.Default.LatestPIWFileRoute, Resources.IDS_MODEL_EXTENSION_PIW, false);


            if (files.Count == 0)
            {
                return;
            }

            // Reload rereads the persisted settings before this one value is changed and saved, so
            // Save writes back the stored values rather than any unsaved in-memory ones.
            Settings.Default.Reload();
            Settings.Default.LatestPIWFileRoute = files[0].Route;
            Settings.Default.Save();


            // Only the first returned file is used.
            OptionPIWFileRoute = files[0].Route;
        }

        #endregion

        #region NativeAndGppOptions

        public bool OptionPRCVisible
        {
            get
            {
                return _license.OptionPRC.Visible;
            }
        }

        /// <summary>
        /// Derived from the PRC state: true only when the option is used and not auto-selected.
        /// Setting it assigns the opposite to OptionPRCAutoSelect, so true makes SelectAutomatic
        /// false. That is why the used and auto-select setters also announce PRCLoadFromFile. This
        /// setter never changes Used.
        /// </summary>
        public bool PRCLoadFromFile
        {
            get
            {
                return OptionPRCUsed && !OptionPRCAutoSelect;
            }
            set
            {
                OptionPRCAutoSelect = !value;
            }
        }

        public bool OptionPRCVisibleExtra
        {
            get
            {
                return _license.OptionPRC.VisibleExtra;
            }
        }

        public bool OptionPRCUsed
        {
            get
            {
                return _license.OptionPRC.Used;
            }
            // Used is changed in place, then both it and the derived PRCLoadFromFile are
            // announced.
            set
            {

                _license.OptionPRC.Used = value;

                OnPropertyChanged("PRCLoadFromFile");
                OnPropertyChanged("OptionPRCUsed");
            }
        }


        public bool OptionPRCAutoSelect
        {

            get
            {
                return _license.OptionPRC.SelectAutomatic;
            }
            // Rebuilds the PRC option from the current sibling values with the new
            // SelectAutomatic, then announces the derived and the direct property.
            set
            {
                _license.OptionPRC = new PRCOption(OptionPRCUsed, _license, value, OptionPRCPercent, OptionPRCFileRoute, false);

                OnPropertyChanged("PRCLoadFromFile");
                OnPropertyChanged("OptionPRCAutoSelect");
            }
        }

        public uint OptionPRCPercent
        {
            get
            {
                return _license.OptionPRC.Percent;
            }
            set
            {
                // Rebuilds the option so that only Percent changes; no notification is raised.
                _license.OptionPRC = new PRCOption(OptionPRCUsed, _license, OptionPRCAutoSelect, value, OptionPRCFileRoute, false);
            }
        }

        public string OptionPRCFileRoute
        {
            get
            {
                return _license.OptionPRC.PRCRoute;
            }
            set
            {
                // Same rule as the PIW route: the file is required while PRC is used and not
                // auto-selected. A failing value leaves the model unchanged.
                if (OptionPRCUsed && !OptionPRCAutoSelect && String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
                }

                _license.OptionPRC = new PRCOption(OptionPRCUsed, _license, OptionPRCAutoSelect, OptionPRCPercent, value, false);
                OnPropertyChanged("OptionPRCFileRoute");
            }
        }

        //PRC Launch Command
        public ICommand LaunchNativeProfilerCommand
        {
            get
            {
                return new RelayCommand<object>(o => LaunchNativeProfiler());
            }
        }
        /// <summary>
        /// Same flow as LaunchImportWalker, with the command line built by
        /// NativeProfilerCommandLineEngine and NativeProfilerExited as the completion handler.
        /// </summary>
        private void LaunchNativeProfiler()
        {
            _parentPage.AllEnabled = false;
            try
            {
                LaunchUtility(BinRoutes.NativeProfilerGUI.Route, NativeProfilerCommandLineEngine.CreateCommandLine(_license), this.NativeProfilerExited);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Mirror of ImportWalkerExited for the PRC option. On success, the default PRC file is
        /// adopted when it exists on disk.
        /// </summary>
        private void NativeProfilerExited(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {

            //Allow user to destroyed main window
            DisableSystemButtonsEngine.SetCloseButtonState(true);

            _parentPage.AllEnabled = true;

            if (args.Error == null && (int)args.UserState == 0)
            {
                if (File.Exists(this._license.OptionPRC.GetDefaultPRCRoute()))
                {
                    OptionPRCFileRoute = this._license.OptionPRC.GetDefaultPRCRoute();
                }

                //lets line know that now, finally, can focus main window
                IsMainWindowFocused = true;
            }
            else
            {
                MessageBox.Show(args.Error == null ? string.Format(Resources.IDS_ER_UTILITY_LAUNCH, (int)args.UserState) : args.Error.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        //PRC Buttons
        public ICommand OptionPRCBrowseKeyFile
        {
            get
            {
                return new RelayCommand<object>(OptionPRCOpenKeyFile);
            }
        }

        private void OptionPRCOpenKeyFile(object obj)
        {
            List<Model.Option.FileBase> files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_PROFILER_PRC, Resources.IDS_MODEL_FILTER_PRC, Settings.Default.LatestPRCFileRoute, Resources.IDS_MODEL_EXTENSION_PRC, false);

            if (files.Count == 0)
            {
                return;
            }

            Settings.Default.Reload();
            Settings.Default.LatestPRCFileRoute = files[0].Route;
            Settings.Default.Save();
            
            OptionPRCFileRoute = files[0].Route;
            // Unlike the PIW browse, this also asks WPF to re-query commands after the route
            // changes.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region CodeProtectionOptions

        public bool OptionPERVisible
        {
            get { return _license.OptionPER.Visible; }
        }

        public bool OptionPERUsed
        {
            get
            {
                return _license.OptionPER.Used;
            }
            // PER is changed in place. OptionCFPUsed and the parent's
            // SelectedLicenseCodeProtectionDisabled are then announced so bindings that depend on
            // PER are read again. OptionPERUsed itself is not announced.
            set
            {
                _license.OptionPER.Used = value;
                OnPropertyChanged("OptionCFPUsed");
                _parentPage.OnPropertyChanged("SelectedLicenseCodeProtectionDisabled");
            }
        }

        public uint OptionPERPercent
        {
            get
            {
                return _license.OptionPER.Percent;
            }
            set
            {
                // PEROption is rebuilt from the current Used flag and the new percent.
                _license.OptionPER = new PEROption(OptionPERUsed, _license, value);
            }
        }

        public bool OptionCFPUsed
        {
            get
            {
                return _license.OptionCFP.Used;
            }
            set
            {
                _license.OptionCFP.Used = value;
            }
        }

        public string OptionCFPFileRoute
        {
            get
            {
                return _license.OptionCFP.CFPRoute;
            }
            // Unlike the PIW and PRC routes, this setter makes no empty check before rebuilding
            // the CFP option.
            set
            {
                _license.OptionCFP = new CFPOption(OptionCFPUsed, _license, value);
                OnPropertyChanged("OptionCFPFileRoute");
            }
        }

        //LaunchDotnet
        public ICommand LaunchDotNetProfilerCommand
        {
            get
            {
                return new RelayCommand<object>(o => LaunchDotNetProfiler());
            }
        }

        /// <summary>
        /// Launches the DotNetProfilerGUI binary with a command line from
        /// DotNetProfilerCommandLineEngine. Errors are handled the same way as for the other two
        /// utilities.
        /// </summary>
        private void LaunchDotNetProfiler()
        {
            _parentPage.AllEnabled = false;
            try
            {
                LaunchUtility(BinRoutes.DotNetProfilerGUI.Route, DotNetProfilerCommandLineEngine.CreateCommandLine(_license), this.DotNetProfilerExited);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Mirror of the other Exited handlers for the CFP option. The default CFP file is assigned
        /// only on success and only if it exists.
        /// </summary>
        private void DotNetProfilerExited(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {

            //Allow user to destroyed main window
            DisableSystemButtonsEngine.SetCloseButtonState(true);

            _parentPage.AllEnabled = true;

            if (args.Error == null && (int)args.UserState == 0)
            {
                if (File.Exists(this._license.OptionCFP.GetDefaultCFPRoute()))
                {
                    OptionCFPFileRoute = this._license.OptionCFP.GetDefaultCFPRoute();
                }

                //lets line know that now, finally, can focus main window
                IsMainWindowFocused = true;
            }
            else
            {
                MessageBox.Show(args.Error == null ? string.Format(Resources.IDS_ER_UTILITY_LAUNCH, (int)args.UserState) : args.Error.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        #region LaunchGppOptions
        //GPP Buttons
        public ICommand OptionCFPBrowseKeyFile
        {
            get
            {
                return new RelayCommand<object>(o => OptionCFPOpenKeyFile());
            }
        }

        /// <summary>
        /// The dialog is seeded from LatestCFPFileRoute. A cancelled dialog returns early;
        /// otherwise the setting is reloaded, updated and saved, and the first file goes through
        /// OptionCFPFileRoute.
        /// </summary>
        private void OptionCFPOpenKeyFile()
        {
            List<Model.Option.FileBase> files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_PROFILER_CFP, Resources.IDS_MODEL_FILTER_GPP, Settings.Default.LatestCFPFileRoute, Resources.IDS_MODEL_EXTENSION_GPP, false);

            if (files.Count == 0)
            {
                return;
            }

            Settings.Default.Reload();
            Settings.Default.LatestCFPFileRoute = files[0].Route;
            Settings.Default.Save();
            
            OptionCFPFileRoute = files[0].Route;
        }


        #endregion
        #endregion
    }
}
