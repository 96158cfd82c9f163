/*
 * Offers tasks for a loaded license project: OverProtect, replication, update, making a copy,
 * editing it and closing it. The constructor reloads the project from its stored route, so
 * LicenseWizardModel.Project must already hold that route. OverProtect, replication and update are
 * enabled only for a closed project, and update also requires CodeUsed to be false for the first
 * dongle model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
    class TaskSelectPageViewModel : PageViewModelBase
    {
        public TaskSelectPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand) : base(licenseProject, flipPageCommand) 
        {
            // Any error from loading propagates out of the constructor.
            LoadProjectEngine.LoadProjectFromFile(licenseProject.Project.ProjectRoute);
        }

        public String ProjectName
        {
            get 
            { 
                return _licenseProject.Project.ProjectFile.Name; 
            }
        }

        public ICommand OverProtectCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { FlipPage(EFlipCause.eFlipTaskOverProtect); }, (o) => { return IsProjectClosed; }); 
            }
        }

        public ICommand ReplicationCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { FlipPage(EFlipCause.eFlipTaskReplication); }, (o) => { return IsProjectClosed; }); 
            }
        }

        public ICommand UpdateCommand
        {
            get
            {
                // Update needs both a closed project and CanUpdate.
                return new RelayCommand<object>((o) => { FlipPage(EFlipCause.eFlipTaskUpdate); }, (o) => { return IsProjectClosed && CanUpdate; }); 
            }
        }

        public ICommand CreateCopyCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { CreateProjectCopy(); });
            }
        }

        public ICommand OpenEditCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { OpenEditProject(); });
            }
        }

        public bool IsProjectClosed
        {
            get
            {
                return _licenseProject.Project.ClosedProject;
            }
        }

        public bool CanUpdate
        {
            get
            {
                // True when CodeUsed is false for the project's first dongle model.
                return !LicenseWizard.Model.EDongleModelHelper.CodeUsed(_licenseProject.Project.ProjectType.FirstDongleModel);
            }
        }

        public bool IsVirtualDongleUsed
        {
            get
            {
                return LicenseWizard.Model.EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel);
            }
        }

        public ICommand CloseProjectCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { CloseProject(); });
            }
        }

        private void CloseProject()
        {
            // Only an OK answer lets the project be closed.
            if (MessageBoxResult.OK != MessageBox.Show(Resources.IDS_VIEW_PAGE_TASK_SELECT_CLOSE_PROJECT_WARNING, Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                return;

            _licenseProject.Project.ClosedProject = true;
            // The flag is set before saving so that the closed state is written out;
            // IsProjectClosed is then re-announced for bindings.
            SaveProjectEngine.SaveProject(_licenseProject.Project, false);
            OnPropertyChanged("IsProjectClosed");
        }

        private void CreateProjectCopy()
        {
            // A copy starts neither finished nor closed, while OpenEditProject below clears only
            // the finished flag and keeps the closed state.
            _licenseProject.Project.FinishedProject = false;
            _licenseProject.Project.ClosedProject = false;
            FlipPage(EFlipCause.eFlipTaskCreateCopy);
        }

        private void OpenEditProject()
        {
            _licenseProject.Project.FinishedProject = false;
            FlipPage(EFlipCause.eFlipTaskOpenEdit);
        }
    }
}
