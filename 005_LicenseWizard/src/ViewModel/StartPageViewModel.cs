/*
 * Drives the wizard's first page, where the user opens a license project through a file dialog or
 * from the available projects list, starts from a project template, deletes templates, or
 * completes remote updates. Each path that starts work first resets the LicenseWizardModel
 * singleton, and on success calls FlipPage with a cause that selects the next page. The lists and
 * the counter are read from their engines on every get, so raising a property change is enough to
 * refresh them.
 */
using System;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;
using System.Collections.Generic;
using System.Windows;
using LicenseWizard.Model.Option;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LicenseWizard.ViewModel
{
    public class StartPageViewModel : PageViewModelBase
    {
        public ICommand OpenProjectCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { OpenProject(); });
            }
        }

        private void OpenProject()
        {
            // The dialog returns a list of chosen files; an empty list leaves the page as it is,
            // and otherwise only the first route is used.
            var resultOpen = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_LICENSE_PROJECT, Resources.IDS_MODEL_FILTER_PPR, Properties.Settings.Default.LatestProjectFileRoute, Resources.IDS_MODEL_EXTENSION_PPR, false);
            if (resultOpen.Count == 0 || !LoadProject(resultOpen[0].Route))
                return;

            FlipPage(EFlipCause.eFlipExistingProjectOpened);
        }

        private Boolean LoadProject(String projectRoute)
        {
            try
            {
                // Resets first so that nothing from an earlier project mixes with the loaded one.
                Singleton<LicenseWizardModel>.Instance.Reset();
                LoadProjectEngine.LoadProjectFromFile(projectRoute);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                // Resets again to drop whatever a partial load left, removes the failing route
                // from the available projects and re-announces that list so the entry disappears.
                Singleton<LicenseWizardModel>.Instance.Reset();
                LoadAvailableProjectsEngine.RemoveProject(projectRoute);
                OnPropertyChanged("AvailableProjects");
                return false;
            }
        }

        public IEnumerable<IProjectTypeDescription> AvailableProjectTypes
        {
            get
            {
                return LoadProjectTypesEngine.LoadProjectTypes();
            }
        }

        public ICommand RemoveTemplateCommand
        {
            get
            {
                return new RelayCommand<object>(RemoveSelectedTemplate, CanRemoveSelectedTemplate);
            }
        }

        private void RemoveSelectedTemplate(object obj)
        {
            ProjectType templateToDelete = obj as ProjectType;

            // Only ProjectType items are removed, and only after the user answers OK.
            if (templateToDelete == null || MessageBoxResult.OK != MessageBox.Show(String.Format(Resources.IDS_VIEW_PAGE_START_DELETE_TEMPLATE_WARNING, templateToDelete.ProjectTypeName), Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                return;

            LoadProjectTypesEngine.RemoveProjectType(templateToDelete);
            OnPropertyChanged("AvailableProjectTypes");
        }

        private Boolean CanRemoveSelectedTemplate(object obj)
        {
            ProjectType templateToDelete = obj as ProjectType;

            // The command is disabled for null, for objects other than ProjectType and for empty
            // templates.
            return templateToDelete != null && !templateToDelete.IsEmpty;
        }

        #region Select project template
        public ICommand SelectProjectTemplateCommand
        {
            get
            {
                return new RelayCommand<object>(ProjectTemplateSelected);
            }
        }

        private void ProjectTemplateSelected(object obj)
        {
            if (obj is RoutedEventArgs)
            {
                // Expects the routed event to come from a Selector and acts on its current
                // selection.
                var source = ((RoutedEventArgs)obj).Source as Selector;
                var selectedItem = source.SelectedItem;
                if (selectedItem != null)
                {
                    // A project item opens that project; if loading fails, the template branch
                    // runs only when the item is also a template description.
                    if (selectedItem is IProjectToLoadDescription && LoadProject(((IProjectToLoadDescription)selectedItem).Route))
                        FlipPage(EFlipCause.eFlipExistingProjectOpened);
                    else if (selectedItem is IProjectTypeDescription)
                    {
                        Singleton<LicenseWizardModel>.Instance.Reset();
                        // The cast requires template items to be ProjectType; the empty template
                        // flips with its own cause.
                        _licenseProject.ProjectTemplate = (ProjectType)selectedItem;
                        FlipPage(_licenseProject.ProjectTemplate.IsEmpty ? EFlipCause.eFlipEmptyProjectTemplateSelected : EFlipCause.eFlipProjectTemplateSelected);
                    }
                }
            }
        }
        #endregion

        #region Complete remote update
        public ICommand CompleteRemoteUpdateCommand
        {
            get
            {
                return new RelayCommand<object>((o) => { PerformRemoteUpdate(); });
            }
        }

        private void PerformRemoteUpdate()
        {
            try
            {
                LicenseWizard.Model.Engine.CompleteRemoteUpdateEngine.PerformRemoteUpdate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Re-announced whether or not the update succeeded, so the counter is re-read from its
            // engine.
            OnPropertyChanged("UnclosedRemoteUpdates");
        }

        public ICommand LoadedCommand
        {
            get
            {
                return new RelayCommand<object>(Loaded);
            }
        }

        private void Loaded(object obj)
        {
            // Clears the shared model each time this command runs.
            Singleton<LicenseWizardModel>.Instance.Reset();
        }

        public IEnumerable<IProjectToLoadDescription> AvailableProjects
        {
            get
            {
                return LoadAvailableProjectsEngine.LoadAvailableProjects();
            }
        }

        public uint UnclosedRemoteUpdates
        {
            get
            {
                return LoadTRUCounterEngine.TRUCounterValue();
            }
        }
        #endregion

        public StartPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand) : base(licenseProject, flipPageCommand) { }
    }
}
