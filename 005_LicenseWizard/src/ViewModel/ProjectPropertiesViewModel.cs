/*
 * Lets the user edit a project type's settings: local protection, automatic mask programming,
 * primary and secondary dongle models and their use, SP dongle creation, name and icon. Every
 * editable property reads from the single _projectType field. Each setter builds a fresh
 * ProjectType from the current getters with one value swapped in, then calls NotifyUpdate so that
 * bound controls re-read every derived value. If that construction throws, the old _projectType
 * stays and only the edited property is re-announced, so the control shows the stored value again.
 * FlipNext can save the result as a new template and then hands it to the license model.
 */
using LicenseWizard.Model;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.Engine;
using LicenseWizard.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Interop;

namespace LicenseWizard.ViewModel
{
    public class ProjectPropertiesViewModel : PageViewModelBase
    {
        public ProjectPropertiesViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {
            // Starts from the model's current ProjectTemplate; edits replace this field and reach
            // the model only in FlipNext.
            _projectType = _licenseProject.ProjectTemplate;

            // якщо проект було вибрано зі списку про застарілу модель, 
            // відкриваємо додаткові налаштування
            if (EDongleModelHelper.Obsolete(_projectType.FirstDongleModel)
                && !LicenseWizardModel.ExtendedSettingsAvailable)
            {
                LicenseWizardModel.ExtendedSettingsAvailable = true; // відкриваємо додаткові налаштування у разі потреби
            }
        }

        /// <summary>
        /// Re-announces every property derived from _projectType, because one change can alter
        /// others: turning MaskProgrammingAuto on, for example, changes CanUsePrimaryDongle, clears
        /// UseSecondaryDongle and can change CanCreateSPDongle.
        /// </summary>
        private void NotifyUpdate()
        {
            OnPropertyChanged("ProtectionType");

            OnPropertyChanged("MaskProgrammingAuto");

            OnPropertyChanged("AvailablePrimaryDongleModels");
            OnPropertyChanged("CanUsePrimaryDongle");
            OnPropertyChanged("UsePrimaryDongle");
            OnPropertyChanged("PrimaryDongleModel");

            OnPropertyChanged("AvailableSecondaryDongleModels");
            OnPropertyChanged("CanUseSecondaryDongle");
            OnPropertyChanged("UseSecondaryDongle");
            OnPropertyChanged("SecondaryDongleModel");

            OnPropertyChanged("SelectedProjectImage");

            OnPropertyChanged("CreateSPDongle");
            OnPropertyChanged("CanCreateSPDongle");

            OnPropertyChanged("ServerManualDonglesEnabled");
        }

        /// <summary>
        /// The settings being edited; each setter replaces this object as a whole, and nothing in
        /// this class modifies it in place.
        /// </summary>
        private ProjectType _projectType;

        // захищено ключем
        public bool ProtectionType
        {
            get
            {
                return _projectType.LocalProtection;
            }
            set
            {
                try
                {
                    // The getters passed here still read the old _projectType, because the field
                    // changes only when this assignment completes.
                    _projectType = new ProjectType(
                        TemplateName,
                        value,
                        MaskProgrammingAuto,
                        UsePrimaryDongle,
                        PrimaryDongleModel.Model,
                        UseSecondaryDongle,
                        SecondaryDongleModel.Model,
                        CreateSPDongle,
                        SelectedProjectImage.ResourceName);
                    NotifyUpdate();
                }
                catch (Exception)
                {
                    // Construction failed, so _projectType is unchanged; re-announcing the
                    // property makes the bound control read back the old value.
                    OnPropertyChanged("ProtectionType");
                }
            }
        }

        // програмування маски - автоматичне
        public bool MaskProgrammingAuto
        {
            get
            {
                return _projectType.MaskAuto;
            }
            set
            {
                try
                {
                    // Turning automatic mask programming on clears secondary dongle use, and
                    // turning it off clears SP dongle creation: value true with UseSecondaryDongle
                    // true passes false for secondary use, and value false with CreateSPDongle
                    // true passes false for it.
                    _projectType = new ProjectType(
                        TemplateName,
                        ProtectionType,
                        value,
                        UsePrimaryDongle,
                        PrimaryDongleModel.Model,
                        !value && UseSecondaryDongle,
                        SecondaryDongleModel.Model,
                        value && CreateSPDongle,
                        SelectedProjectImage.ResourceName);
                    NotifyUpdate();
                }
                catch (Exception)
                {
                    OnPropertyChanged("MaskProgrammingAuto");
                }
            }
        }

        /// <summary>
        /// Entry for a dongle model combo box; the parameterless form is a sentinel that unlocks
        /// extended settings when picked, instead of naming a model.
        /// </summary>
        public class DongleModelItemViewModel
        {
            public DongleModelItemViewModel(EDongleModel dm)
            {
                Model = dm;
                ShowAllModels = false;
            }

            public DongleModelItemViewModel()
                : this(EDongleModel.eNone)
            {
                ShowAllModels = true;
            }

            public EDongleModel Model { get; private set; }

            public bool ShowAllModels { get; private set; }

            public override string ToString()
            {
                return ShowAllModels ? Resources.IDS_VIEW_PAGE_PROJECT_PROPERTIES_SHOW_ALL_MODELS : EDongleModelHelper.GetName(Model);
            }

            /// <summary>
            /// Compares Model only, so a freshly built PrimaryDongleModel matches the list entry
            /// for the same model; the sentinel holds eNone and therefore equals a real eNone item.
            /// </summary>
            public override bool Equals(object obj)
            {
                var dmivm = obj as DongleModelItemViewModel;
                return dmivm != null && dmivm.Model == Model;
            }

            /// <summary>
            /// Hashes Model alone to stay consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return Model.GetHashCode();
            }
        }

        // перелік доступних моделей електронних ключів основного типу
        public IEnumerable<DongleModelItemViewModel> AvailablePrimaryDongleModels
        {
            get
            {
                // The sentinel is appended last and disappears once extended settings are on, so
                // this list must be re-announced after that switch.
                var result = _projectType.AvailablePrimaryDongleModels.Select(dm => new DongleModelItemViewModel(dm)).ToList();
                // якщо ми ще не в розширеному режимі, додаємо елемент для його відкриття
                if (!LicenseWizardModel.ExtendedSettingsAvailable)
                {
                    result.Add(new DongleModelItemViewModel()); // символізує сам елемент відкриття розширених налаштувань
                }
                return result;
            }
        }

        public bool CanUsePrimaryDongle
        {
            get
            {
                // A primary dongle can be chosen only without local protection and with automatic
                // mask programming.
                return !ProtectionType && MaskProgrammingAuto;
            }
        }

        public bool UsePrimaryDongle
        {
            get
            {
                return _projectType.FirstDongleUsed;
            }
            set
            {
                try
                {
                    _projectType = new ProjectType(
                        TemplateName,
                        ProtectionType,
                        MaskProgrammingAuto,
                        value,
                        PrimaryDongleModel.Model,
                        UseSecondaryDongle,
                        SecondaryDongleModel.Model,
                        CreateSPDongle,
                        SelectedProjectImage.ResourceName);
                    NotifyUpdate();
                }
                catch (Exception)
                {
                    OnPropertyChanged("UsePrimaryDongle");
                }
            }
        }

        public DongleModelItemViewModel PrimaryDongleModel
        {
            get
            {
                // Returns a new wrapper on each call, so bindings rely on Equals rather than on
                // reference identity.
                return new DongleModelItemViewModel(_projectType.FirstDongleModel);
            }
            set
            {
                // Skips null and reselection of the current model; because the sentinel holds
                // eNone, picking it while the current model is eNone is also skipped here.
                if (value == null || value.Equals(PrimaryDongleModel))
                    return;

                try
                {
                    // Picking the sentinel only turns extended settings on and leaves _projectType
                    // as it is; NotifyUpdate below then rebuilds the list without the sentinel and
                    // re-reads the current model.
                    if (value.ShowAllModels)
                        LicenseWizardModel.ExtendedSettingsAvailable = true;
                    else
                    {
                        // A new primary model resets the secondary model to the first one allowed
                        // for it; if none is returned, First throws and the catch keeps the old
                        // settings.
                        var newSecondaryDongleModel = ProjectType.GetSecondaryDongleModels(value.Model).First();

                        // Secondary use survives only when the new secondary model is not eNone,
                        // and SP dongle creation is on exactly when mask programming is automatic
                        // and SPUsed is true for the new model.
                        _projectType = new ProjectType(
                            TemplateName,
                            ProtectionType,
                            MaskProgrammingAuto,
                            UsePrimaryDongle,
                            value.Model,
                            UseSecondaryDongle && (newSecondaryDongleModel != EDongleModel.eNone),
                            newSecondaryDongleModel,
                            MaskProgrammingAuto && EDongleModelHelper.SPUsed(value.Model),
                            SelectedProjectImage.ResourceName);
                    }

                    NotifyUpdate();
                }
                catch (Exception)
                {
                    OnPropertyChanged("PrimaryDongleModel");
                }
            }
        }

        // перелік доступних моделей електронних ключів додаткового типу
        public IEnumerable<DongleModelItemViewModel> AvailableSecondaryDongleModels
        {
            get
            {
                // Secondary choices follow the current primary model; when there are none, a
                // single eNone entry keeps the list non-empty.
                var result = ProjectType.GetSecondaryDongleModels(PrimaryDongleModel.Model).Select(dm => new DongleModelItemViewModel(dm)).ToList();
                if (!result.Any())
                {
                    result.Add(new DongleModelItemViewModel(EDongleModel.eNone));
                }
                return result;
            }
        }

        // визначає, чи можна використовувати додатковий електронний ключ
        public bool CanUseSecondaryDongle
        {
            get
            {
                // Reads the stored secondary model, which the primary model setter resets; eNone
                // means no secondary dongle can be used.
                return SecondaryDongleModel.Model != EDongleModel.eNone;
            }
        }

        // визначає, чи використовується додатковий електронний ключ
        public bool UseSecondaryDongle
        {
            get
            {
                return _projectType.SecondDongleUsed;
            }
            set
            {
                try
                {
                    _projectType = new ProjectType(
                        TemplateName,
                        ProtectionType,
                        MaskProgrammingAuto,
                        UsePrimaryDongle,
                        PrimaryDongleModel.Model,
                        value,
                        SecondaryDongleModel.Model,
                        CreateSPDongle,
                        SelectedProjectImage.ResourceName);
                    NotifyUpdate();
                }
                catch (Exception)
                {
                    OnPropertyChanged("UseSecondaryDongle");
                }
            }
        }

        // модель додаткового електронного ключа
        public DongleModelItemViewModel SecondaryDongleModel
        {
            get
            {
                return new DongleModelItemViewModel(_projectType.SecondDongleModel);
            }
            set
            {
                if (value == null)
                    return;

                try
                {
                    // This setter does not check the value against AvailableSecondaryDongleModels.
                    _projectType = new ProjectType(
                        TemplateName,
                        ProtectionType,
                        MaskProgrammingAuto,
                        UsePrimaryDongle,
                        PrimaryDongleModel.Model,
                        UseSecondaryDongle,
                        value.Model,
                        CreateSPDongle,
                        SelectedProjectImage.ResourceName);
                    NotifyUpdate();
                }
                catch (Exception)
                {
                    OnPropertyChanged("SecondaryDongleModel");
                }
            }
        }

        public bool CanCreateSPDongle
        {
            get
            {
                // Auto mask on, primary dongle used and SPUsed true for its model gives true;
                // dropping any one of these gives false.
                return MaskProgrammingAuto && UsePrimaryDongle && EDongleModelHelper.SPUsed(PrimaryDongleModel.Model);
            }
        }

        public bool CreateSPDongle
        {
            get
            {
                return _projectType.CreateSPDongle;
            }
            set
            {
                // Only replaces _projectType and raises no change notification.
                _projectType = new ProjectType(
                    TemplateName,
                    ProtectionType,
                    MaskProgrammingAuto,
                    UsePrimaryDongle,
                    PrimaryDongleModel.Model,
                    UseSecondaryDongle,
                    SecondaryDongleModel.Model,
                    value,
                    SelectedProjectImage.ResourceName);
            }
        }

        private IEnumerable<IProjectTypeDescription> _availableTemplates;

        /// <summary>
        /// Loaded on first use and cached for the life of this view model, so the duplicate-name
        /// check compares against that first snapshot.
        /// </summary>
        private IEnumerable<IProjectTypeDescription> AvailableTemplates
        {
            get
            {
                if (_availableTemplates == null)
                {
                    _availableTemplates = LoadProjectTypesEngine.LoadProjectTypes();
                }

                return _availableTemplates;
            }
        }

        public String TemplateName
        {
            get
            {
                return _projectType.ProjectTypeName;
            }
            set
            {
                // With SaveAsTemplate set, a name equal after ToLower to a non-empty existing
                // template's name ("Demo" against "demo") is rejected with ArgumentException
                // before anything changes. Empty templates are ignored by this check.
                if (SaveAsTemplate && AvailableTemplates.Any(template => !template.IsEmpty && template.ProjectTypeName.ToLower() == value.ToLower()))
                    throw new ArgumentException(Properties.Resources.IDS_MODEL_PROJECT_TYPE_TEMPLATE_NAME_EXIST);

                // Passes the stored image name directly rather than
                // SelectedProjectImage.ResourceName, which is null when the stored name matches
                // none of AvailableProjectIcons.
                _projectType = new ProjectType(
                    value,
                    ProtectionType,
                    MaskProgrammingAuto,
                    UsePrimaryDongle,
                    PrimaryDongleModel.Model,
                    UseSecondaryDongle,
                    SecondaryDongleModel.Model,
                    CreateSPDongle,
                    _projectType.ProjectTypeImageResourceName);
            }
        }

        /// <summary>
        /// Raises no notification; it affects the name check only when TemplateName is next set,
        /// and it decides in FlipNext whether the result is saved.
        /// </summary>
        public Boolean SaveAsTemplate { get; set; }

        /// <summary>
        /// Icon choice identified by ResourceName alone, so equality ignores the bitmap.
        /// </summary>
        public struct ProjectTypeImage
        {
            public String ResourceName { get; set; }
            public System.Windows.Media.Imaging.BitmapSource ResourceImage { get; set; }

            public override bool Equals(object obj)
            {
                return (obj is ProjectTypeImage) ? ResourceName == ((ProjectTypeImage)obj).ResourceName : false;
            }

            public override int GetHashCode()
            {
                return ResourceName.GetHashCode();
            }
        }

        public ProjectTypeImage SelectedProjectImage
        {
            get
            {
                // With no matching name, the default struct is returned, with a null ResourceName
                // and a null image.
                return AvailableProjectIcons.FirstOrDefault(i => i.ResourceName == _projectType.ProjectTypeImageResourceName);
            }
            set
            {
                _projectType = new ProjectType(
                    TemplateName,
                    ProtectionType,
                    MaskProgrammingAuto,
                    UsePrimaryDongle,
                    PrimaryDongleModel.Model,
                    UseSecondaryDongle,
                    SecondaryDongleModel.Model,
                    CreateSPDongle,
                    value.ResourceName);
                // Only this property is re-announced, since no other getter depends on the icon.
                OnPropertyChanged("SelectedProjectImage");
            }
        }

        private List<ProjectTypeImage> _availableProjectIcons;

        public IEnumerable<ProjectTypeImage> AvailableProjectIcons
        {
            get
            {
                // Built once: for each index from 0 up to ProjectTypeIconResourceCount, the plain
                // icon name is stored as ResourceName, which is what ProjectType keeps, while the
                // color variant is loaded for display.
                if (_availableProjectIcons == null)
                {
                    _availableProjectIcons = new List<ProjectTypeImage>();
                    for (int i = 0; i < ProjectType.ProjectTypeIconResourceCount; ++i)
                    {
                        var imgResource = String.Format(ProjectType.ProjectTypeIconResourceFormat, i);
                        var colorImgResource = String.Format(ProjectType.ProjectTypeColorIconResourceFormat, i);
                        // The color resource must exist as a Bitmap, since a null result would
                        // fail in GetHbitmap below.
                        var img = (System.Drawing.Bitmap)Properties.Resources.ResourceManager.GetObject(colorImgResource);
                        // The GDI bitmap is converted through an HBITMAP into a WPF BitmapSource
                        // that the view can bind to.
                        _availableProjectIcons.Add(new ProjectTypeImage
                        {
                            ResourceName = imgResource,
                            ResourceImage = Imaging.CreateBitmapSourceFromHBitmap(img.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions())
                        });
                    }
                }
                return _availableProjectIcons;
            }
        }

        /// <summary>
        /// If saving as a template fails, the error is shown and the page stays put, leaving the
        /// model's ProjectTemplate unchanged.
        /// </summary>
        protected override void FlipNext(object obj)
        {
            if (SaveAsTemplate)
            {
                try
                {
                    LoadProjectTypesEngine.AddNewProjectType(_projectType);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            _licenseProject.ProjectTemplate = _projectType;

            base.FlipNext(obj);
        }

        /// <summary>
        /// Fixed at true, independent of _projectType.
        /// </summary>
        public bool ServerManualDonglesEnabled
        {
            get
            {
                return true;
            }
        }
    }
}
