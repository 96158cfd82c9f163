/*
 * Wizard page that chooses the project's location and GDPC storage option, then creates, copies or
 * reuses the project when moving forward. The constructor derives three flags from the environment
 * mode, and those flags decide every later step. Name and path edits rebuild the shared
 * _projectFile, which the route is read from. FlipNext creates the folder structure when needed,
 * then builds a new project or re-points a copied one. It assigns the GDPC option, may set an
 * empty SP dongle, and saves. Finally it records the latest paths in user settings before the base
 * navigation.
 */
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
    public class RouteSelectPageViewModel : PageViewModelBase
    {
        private bool _copyOrNew;
        private bool _opened;
        private bool _makeACopy;
        private string _openedProjectRoute = string.Empty;
        private ProjectFile _projectFile;
        private GdpcOption _gdpcOption;


        public RouteSelectPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {
            // Mode trace. eCreateProjectCopy gives _makeACopy, _opened and _copyOrNew all true.
            // eOpenProject gives only _opened true. Any other mode gives _opened false and
            // _copyOrNew true.
            _makeACopy = EEnvironmentMode.eCreateProjectCopy == _licenseProject.CurrentEnvironmentMode;
            _opened = EEnvironmentMode.eOpenProject == _licenseProject.CurrentEnvironmentMode ||
                      EEnvironmentMode.eCreateProjectCopy == _licenseProject.CurrentEnvironmentMode;
            _copyOrNew = _makeACopy || !_opened;
            string fileRoute;
            if (_copyOrNew)
            {
                // A new or copied project starts at the default route with a fresh GdpcOption that
                // has an empty storage name. Opening reuses the project's own route and its Gdpc.
                fileRoute = DefaultProjectRouteEngine.GetDefaultProjectRoute();
                _gdpcOption = new GdpcOption(_licenseProject.ProjectTemplate.FirstDongleUsed,"");
            }
            else
            {
               // The opened route is remembered so that unticking MakeACopy can restore it.
               fileRoute = _openedProjectRoute = _licenseProject.Project.ProjectRoute;
               _gdpcOption = _licenseProject.Project.Gdpc;
            }
            _projectFile = new ProjectFile(fileRoute);
        }

        protected override void FlipNext(object obj)
        {
            if (_copyOrNew)
            {
                // The existing project file is passed as the source only when a project is open,
                // which means a copy. A new project passes null. The third argument is the
                // negation of the template's LocalProtection.
                ProjectPathStructureCreateEngine.CreateProjectPathStructure(_opened ? _licenseProject.Project.ProjectFile:null, 
                    new ProjectFile(ProjectPath, ProjectName), !_licenseProject.ProjectTemplate.LocalProtection);
            }
            if (!_opened)
            {
                // A new project is built from the template at the chosen route. A copy keeps the
                // loaded project, points it at the new file, and marks every license active.
                _licenseProject.Project = CreateProjectEngine.CreateProject(_licenseProject.ProjectTemplate, ProjectRoute);
            }
            else
            {
                if (_makeACopy)
                {
                    _licenseProject.Project.ProjectFile = new ProjectFile(ProjectPath, ProjectName);
                    foreach (License lic in _licenseProject.Project.Licenses)
                    {
                        lic.ThisLicenseIsActive = true;
                    }
                }
            }
            // The GDPC option is assigned in every mode. It comes after project creation because a
            // new project replaces the previous object.
            _licenseProject.Project.Gdpc = _gdpcOption;

            // Only a new project whose first dongle model uses SP, and whose type asks for it,
            // gets an empty dongle. A net-capable model gets EmptySPNetDongle; any other gets
            // EmptySPTimeDongle.
            if (!_opened && (EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel)))
            {
                if (_licenseProject.Project.ProjectType.CreateSPDongle)
                {
                    _licenseProject.Project.FirstDongle = EDongleModelHelper.NetUsed(_licenseProject.Project.ProjectType.FirstDongleModel) ? Dongle.EmptySPNetDongle : Dongle.EmptySPTimeDongle;
                }
            }

            if (_copyOrNew)
            {
                // A plainly opened project, without a copy, is not saved here.
                SaveProjectEngine.SaveProject(_licenseProject.Project, false);
            }
            // Reload re-reads the stored settings first, so only the keys set below differ from
            // what is persisted.
            Settings.Default.Reload();
            Settings.Default.LatestGdpcStorageClearName = _gdpcOption.StorageNameClear;
            if (_copyOrNew)
            {
                Settings.Default.LatestProjectPath = ProjectPath;
                Settings.Default.LatestProjectFileRoute = ProjectRoute;
            }
            Settings.Default.Save();
            base.FlipNext(obj);
        }

        public ICommand BrowseFolderCommand
        {
            get
            {
                return new RelayCommand<object>(p => BrowseFolder());
            }
        }
        private void BrowseFolder()
        {
            // An empty result leaves the path as it was.
            string path = FolderBrowserDlgEngine.BrowseFolder(ProjectPath, true);
            if (path != (string.Empty))
            {
                try
                {
                    // The setter builds a new ProjectFile from the path. Any exception from that
                    // is shown to the user instead of being propagated.
                    ProjectPath = path;
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public string ProjectName
        {
            get
            {
                return _projectFile.NameClear;
            }
            set
            {
                // The name is trimmed and combined with the current path. In new or copy mode, a
                // name whose directory already exists throws ArgumentException. The new
                // _projectFile is assigned before that check, and no notifications are raised when
                // it throws.
                _projectFile = new ProjectFile(ProjectPath, value.Trim());
                if (_copyOrNew)
                {
                    if (System.IO.Directory.Exists(_projectFile.Dir))
                    {
                        throw new System.ArgumentException(Resources.IDS_ER_VALIDATION_PROJECT_ALREADY_EXISTS);
                    }
                }
                OnPropertyChanged("ProjectName");
                OnPropertyChanged("ProjectPath");
                OnPropertyChanged("ProjectRoute");
            }
        }

        public string ProjectPath
        {
            get
            {
                return _projectFile.ProjectPath;
            }
            set
            {
                // Keeps the current name and checks nothing about existence. Only the name setter
                // checks that.
                _projectFile = new ProjectFile(value, ProjectName);
                OnPropertyChanged("ProjectPath");
                OnPropertyChanged("ProjectRoute");
            }
        }
        
        public string ProjectRoute
        {
            get
            {
                return _projectFile.Route;
            }
        }


        public bool CopyVisible
        {
            // True only in plain open mode, so the copy choice is offered only when an existing
            // project is opened.
            get { return _opened && !(EEnvironmentMode.eCreateProjectCopy == _licenseProject.CurrentEnvironmentMode); }
        }

        public bool MakeACopy
        {
            get
            {
                return _makeACopy;
            }
            set
            {
                // Recomputes _copyOrNew from the new choice. Turning the copy on moves to the
                // default route. Turning it off while a project is open restores the remembered
                // route. RenameProjectEnabled is notified because it mirrors _copyOrNew.
                _makeACopy = value;
                _copyOrNew = _makeACopy || !_opened;
                if (value)
                {
                    _projectFile = new ProjectFile(DefaultProjectRouteEngine.GetDefaultProjectRoute());
                }
                else if (_opened)
                {
                    _projectFile = new ProjectFile(_openedProjectRoute);
                }
                OnPropertyChanged("RenameProjectEnabled");
                OnPropertyChanged("ProjectPath");
                OnPropertyChanged("ProjectRoute");
                OnPropertyChanged("ProjectName");
            }
        }

        public bool RenameProjectEnabled
        {
            get { return _copyOrNew; }
        }

        public bool GdpcOptionsVisible
        {
            get { return _gdpcOption.Visible; }
        }

        public bool GdpcOptionsEnabled
        {
            get { return _gdpcOption.Enabled; }
        }

        public bool UseGdpcStorage
        {
            get
            {
                return _gdpcOption.Used;   
            }
            set
            {
                // Changes the option in place and raises no notification.
                _gdpcOption.Used = value;
            }
        }

        public string GdpcStorage
        {
            get
            {
                return _gdpcOption.StorageNameClear;
            }
            set
            {
                // The trimmed name and the current Used flag form a new GdpcOption, which replaces
                // the old one.
                _gdpcOption = new GdpcOption(UseGdpcStorage, value.Trim());
                OnPropertyChanged("GdpcStorage");
            }
        }

        public string BackButtonTitle
        {
            get
            {
                // eCreateProject gets the plain back label and eCreateProjectCopy goes back to
                // task selection. Every other mode, including open, returns to the main page.
                switch (_licenseProject.CurrentEnvironmentMode)
                {
                    case EEnvironmentMode.eCreateProject:
                        return Resources.IDS_VIEW_PAGE_BACK_BUTTON; 
                    case EEnvironmentMode.eCreateProjectCopy:
                        return Resources.IDS_VIEW_PAGE_GO_SELECT_TASK_BUTTON;
                    default:
                        return Resources.IDS_VIEW_PAGE_GO_MAIN_BUTTON;
                }
            }
        }
    }
}
