/*
 * Exposes one license's options (time limit, DCA, first algorithm, signature, login mode and
 * module number) as bindable properties for a licensing tab. Getters read the option objects held
 * by the license. Most setters build a whole new option object from the current values with one
 * field changed, then raise change notices for the properties that depend on it. Visibility and
 * enabled flags combine each option's own flags with the environment mode and project settings of
 * the shared wizard model singleton. Some setters check their input and throw ArgumentException
 * with a resource message.
 */
namespace LicenseWizard.ViewModel
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using LicenseWizard.Model;
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Model.Option;

    using Properties;

    #endregion

    /// <summary>
    /// Passes the licensing tab title resource to the base view model; all state lives in the
    /// license and the shared model, not in this class.
    /// </summary>
    internal class OptionsLicensingViewModel : OptionsViewModel
    {
        #region Fields

        /// <summary>
        /// Captured once from the singleton in the constructor; its CurrentEnvironmentMode and
        /// Project are read again on every getter call, so those values are never cached here.
        /// </summary>
        private LicenseWizardModel _licenseProject;
        /// <summary>
        /// Every getter and setter reads or replaces an option object on this license.
        /// </summary>
        private License _license;

        #endregion

        #region Constructors

        public OptionsLicensingViewModel(License license) : base(Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_LICENSING_TAB)
        {
            _license = license;
            _licenseProject = Singleton<LicenseWizardModel>.Instance;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only in replication or update mode.
        /// </summary>
        public bool LicenseIsActiveVisible
        {
            get
            {
                return _licenseProject.CurrentEnvironmentMode == EEnvironmentMode.eReplication || _licenseProject.CurrentEnvironmentMode == EEnvironmentMode.eUpdate;
            }
        }

        public bool LicenseIsActive
        {
            get
            {
                return _license.ThisLicenseIsActive;
            }

            set
            {
                _license.ThisLicenseIsActive = value;
            }
        }

        public bool OptionTimeVisible
        {
            get
            {
                return _license.OptionTime.Visible;
            }
        }

        public bool OptionTimeUsed
        {
            get
            {
                return _license.OptionTime.Used;
            }

            set
            {
                _license.OptionTime.Used = value;
            }
        }

        /// <summary>
        /// Picks the birth-mode list by whether SP is used for the first dongle model of the
        /// project type: the plain list when not, the virtual list when it is.
        /// </summary>
        public IEnumerable<string> OptionTimeBirthVariants
        {
            get
            {
                if (!EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel))
                {
                    return TimeOption.BirthModeVariants;
                }

                return TimeOption.BirthModeVirtualVariants;
            }
        }

        public IEnumerable<string> OptionTimeDeathVariants
        {
            get { return TimeOption.DeathModeVariants; }
        }

        /// <summary>
        /// Maps BirthByDate to a combo index, 1 for by date and 0 otherwise. The setter ignores
        /// negative values and treats any positive value as by date, so setting 2 stores by date
        /// and the getter then returns 1.
        /// </summary>
        public int OptionTimeBirthMode
        {
            get
            {
                return OptionTimeBirthByDate ? 1 : 0;
            }

            set
            {
                if (value < 0) return;

                // The other fields are read through this view model's getters before the option is
                // replaced, so all current time settings carry over into the new TimeOption.
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    value > 0,
                    OptionTimeDeathByDate,
                    OptionTimeBirthDate,
                    OptionTimeDeathDate,
                    OptionTimeYears,
                    OptionTimeMonthes,
                    OptionTimeDays
                );
                // The by-date flags and dates are read from the replaced option object, so the
                // view must be told to read them again.
                OnPropertyChanged("OptionTimeBirthByDate");
                OnPropertyChanged("OptionTimeBirthDate");
                OnPropertyChanged("OptionTimeDeathByDate");
                OnPropertyChanged("OptionTimeDeathMode");
            }
        }

        /// <summary>
        /// Same index mapping as the birth mode: negative values are ignored, any positive value
        /// means by date, and the option is rebuilt with the other current fields.
        /// </summary>
        public int OptionTimeDeathMode
        {
            get
            {
                return OptionTimeDeathByDate ? 1 : 0;
            }

            set
            {
                if(value < 0) return;

                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    value > 0,
                    OptionTimeBirthDate,
                    OptionTimeDeathDate,
                    OptionTimeYears,
                    OptionTimeMonthes,
                    OptionTimeDays
                );
                OnPropertyChanged("OptionTimeDeathByDate");
                OnPropertyChanged("OptionTimeDeathDate");
            }
        }
        
        /// <summary>
        /// Read-only; it changes only through the birth mode setter, which replaces the whole
        /// option.
        /// </summary>
        public bool OptionTimeBirthByDate
        {
            get { return _license.OptionTime.BirthByDate; }
        }

        public bool OptionTimeDeathByDate
        {
            get { return _license.OptionTime.DeathByDate; }
        }

        /// <summary>
        /// The setter stores the new option first and then checks the interval, so the license
        /// already holds the new birth date when the exception is thrown.
        /// </summary>
        public DateTime OptionTimeBirthDate
        {
            get
            {
                return _license.OptionTime.BirthDate;
            }

            set
            {
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    OptionTimeDeathByDate,
                    value,
                    OptionTimeDeathDate,
                    OptionTimeYears,
                    OptionTimeMonthes,
                    OptionTimeDays
                );

                // The check applies only when the end is set by date. An end date equal to the new
                // birth date also throws, because the test uses <=.
                if (OptionTimeDeathByDate && OptionTimeDeathDate <= value)
                {
                    throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_TIME_INTERVAL_NEGATIVE));
                }

                // Notifies the partner date so the view checks it again against the new birth
                // date.
                OnPropertyChanged("OptionTimeDeathDate");
            }
        }

        /// <summary>
        /// Mirror of the birth date setter: the new option is stored, then an end date on or before
        /// a by-date birth date throws.
        /// </summary>
        public DateTime OptionTimeDeathDate
        {
            get
            {
                return _license.OptionTime.DeathDate;
            }

            set
            {
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    OptionTimeDeathByDate,
                    OptionTimeBirthDate,
                    value,
                    OptionTimeYears,
                    OptionTimeMonthes,
                    OptionTimeDays
                );

                if (OptionTimeBirthByDate && value <= OptionTimeBirthDate)
                {
                    throw new ArgumentException(string.Format(Resources.IDS_ER_VALIDATION_TIME_INTERVAL_NEGATIVE));
                }

                OnPropertyChanged("OptionTimeBirthDate");
            }
        }

        /// <summary>
        /// Years, months and days setters rebuild the option with the other current fields; they do
        /// no range check and raise no change notice here.
        /// </summary>
        public uint OptionTimeYears
        {
            get
            {
                return _license.OptionTime.Years;
            }

            set
            {
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    OptionTimeDeathByDate,
                    OptionTimeBirthDate,
                    OptionTimeDeathDate,
                    value,
                    OptionTimeMonthes,
                    OptionTimeDays
                );
            }
        }

        public uint OptionTimeMonthes
        {
            get
            {
                return _license.OptionTime.Monthes;
            }

            set
            {
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    OptionTimeDeathByDate,
                    OptionTimeBirthDate,
                    OptionTimeDeathDate,
                    OptionTimeYears,
                    value,
                    OptionTimeDays
                );
            }
        }

        public uint OptionTimeDays
        {
            get
            {
                return _license.OptionTime.Days;
            }

            set
            {
                _license.OptionTime = new TimeOption(
                    OptionTimeUsed, _license,
                    OptionTimeBirthByDate,
                    OptionTimeDeathByDate,
                    OptionTimeBirthDate,
                    OptionTimeDeathDate,
                    OptionTimeYears,
                    OptionTimeMonthes,
                    value
                );
            }
        }
        
        public bool OptionDCAVisible
        {
            get
            {
                return _license.OptionDCA.Visible;
            }
        }

        public bool OptionDCAUsed
        {
            get
            {
                return _license.OptionDCA.Used;
            }

            set
            {
                _license.OptionDCA.Used = value;
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when the mode is neither update
        /// nor replication, or when DCA is already used. In update mode with DCA unused it is
        /// false.
        /// </summary>
        public bool OptionDCAEnabled
        {
            get
            {
                return EEnvironmentMode.eUpdate != _licenseProject.CurrentEnvironmentMode && EEnvironmentMode.eReplication != _licenseProject.CurrentEnvironmentMode || OptionDCAUsed;
            }
        }

        public bool OptionDCAValueVisible
        {
            get
            {
                return _license.OptionDCA.VisibleExtra;
            }
        }

        /// <summary>
        /// The setter does nothing unless the extra DCA value is visible. It rebuilds DCAOption
        /// from the current Used flag and AlgDeterminant plus the new count.
        /// </summary>
        public uint OptionDCACount
        {
            get
            {
                return _license.OptionDCA.Count;
            }

            set
            {
                if (OptionDCAValueVisible)
                {
                    _license.OptionDCA = new DCAOption(OptionDCAUsed, _license, value, _license.OptionDCA.AlgDeterminant);
                }
            }
        }

        /// <summary>
        /// Unlike the count, the algorithm number and question size are written into the existing
        /// option object in place.
        /// </summary>
        public uint OptionDCAAlgNum
        {
            get
            {
                return _license.OptionDCA.AlgNum;
            }

            set
            {
                _license.OptionDCA.AlgNum = value;
            }
        }

        /// <summary>
        /// Exposed as an int for binding; the setter casts the int back to EQuestionSize without a
        /// range check.
        /// </summary>
        public int OptionDCAAlgQuestionSize
        {
            get
            {
                return (int)_license.OptionDCA.AlgQuestionSize;
            }

            set
            {
                _license.OptionDCA.AlgQuestionSize = (EQuestionSize)value;
            }
        }

        /// <summary>
        /// A fixed list of four sizes, eQS8 to eQS64, converted to their integer values.
        /// </summary>
        public IEnumerable<int> OptionDCAAlgQuestionSizes
        {
            get
            {
                var eqsizes = new[]
                              {
                                  EQuestionSize.eQS8, 
                                  EQuestionSize.eQS16, 
                                  EQuestionSize.eQS32, 
                                  EQuestionSize.eQS64
                              };

                return eqsizes.Select(eq => (int)eq);
            }
        }

        public bool OptionFirstAlgorithmVisible
        {
            get
            {
                return _license.OptionFirstAlgorithm.Visible;
            }
        }

        /// <summary>
        /// Builds a new two-entry dictionary of algorithm type to display text on each read.
        /// </summary>
        public IEnumerable<KeyValuePair<EAlgorithmType, string>> OptionFirstAlgorithmAvailableAlgNumbers
        {
            get
            {
                var algTypes = new Dictionary<EAlgorithmType, string>()
                    {
                        { EAlgorithmType.eGSII64, Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_LICENSING_ALGORITHM_GSII64 }, 
                        { EAlgorithmType.eAES128, Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_LICENSING_ALGORITHM_AES }, 
                    };                    

                return algTypes;
            }
        }

        /// <summary>
        /// Lists every EQuestionSize member as an int, whereas the DCA list above is fixed at four.
        /// </summary>
        public IEnumerable<int> OptionFirstAlgorithmQuestionSizes
        {
            get
            {
                var questionSizes = (Enum.GetValues(typeof(EQuestionSize)) as IEnumerable<EQuestionSize>)
                            .Select(eqs => (int)eqs).ToList();

                return questionSizes;
            }
        }

        /// <summary>
        /// Rebuilds AlgorithmOption from the current option, number and type, with the new question
        /// size.
        /// </summary>
        public int OptionFirstAlgorithmAlgQuestionSize
        {
            get
            {
                return (int)_license.OptionFirstAlgorithm.QuestionSize;
            }
            set
            {
                _license.OptionFirstAlgorithm = new AlgorithmOption(_license.OptionFirstAlgorithm, _license.OptionFirstAlgorithm.AlgorithmNumber, _license.OptionFirstAlgorithm.AlgorithmType, (EQuestionSize)value);
            }
        }

        /// <summary>
        /// Uses the three-argument overload, so no question size is passed when the type changes.
        /// </summary>
        public EAlgorithmType OptionFirstAlgorithmAlgType
        {
            get
            {
                return _license.OptionFirstAlgorithm.AlgorithmType;
            }
            set
            {
                _license.OptionFirstAlgorithm = new AlgorithmOption(_license.OptionFirstAlgorithm, _license.OptionFirstAlgorithm.AlgorithmNumber, value);
            }
        }

        public uint OptionFirstAlgorithmNumber
        {
            get
            {
                return _license.OptionFirstAlgorithm.AlgorithmNumber;
            }
            set
            {
                _license.OptionFirstAlgorithm = new AlgorithmOption(_license.OptionFirstAlgorithm, value, _license.OptionFirstAlgorithm.AlgorithmType);
            }
        }

        /// <summary>
        /// Hidden in replication and update modes whatever the option's own Visible flag says.
        /// </summary>
        public bool OptionSignVisible
        {
            get
            {
                return _licenseProject.CurrentEnvironmentMode != EEnvironmentMode.eReplication && _licenseProject.CurrentEnvironmentMode != EEnvironmentMode.eUpdate && _license.OptionSign.Visible;
            }
        }

        public bool OptionSignVisibleExtra
        {
            get
            {
                return _license.OptionSign.VisibleExtra;
            }
        }

        public bool OptionSignUsed
        {
            get
            {
                return _license.OptionSign.Used;
            }

            set
            {
                _license.OptionSign.Used = value;
            }
        }

        /// <summary>
        /// The getter returns the ECC160 algorithm number as text. The setter does nothing unless
        /// signing is used and its extra fields are visible.
        /// </summary>
        public string OptionSignAlgoritmNumber
        {
            get
            {
                return _license.OptionSign.ECC160AlgorithmNumber.ToString();
            }

            set
            {
                if (OptionSignUsed && OptionSignVisibleExtra)
                {
                    // The empty check runs only when MaskAuto is off. With MaskAuto on, an empty
                    // string reaches TryParse, fails, and throws the illegal-characters message
                    // instead.
                    if (!_licenseProject.Project.ProjectType.MaskAuto && String.IsNullOrEmpty(value))
                    {
                        throw new ArgumentException(Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
                    }

                    uint newValue;
                    // Any text that is not a uint throws, so both "12a" and "-1" give the
                    // illegal-characters error.
                    if (!uint.TryParse(value, out newValue))
                    {
                        throw new ArgumentException(Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS);
                    }
                    
                    _license.OptionSign = new SIGNOption(_license.OptionSign, newValue);
                    OnPropertyChanged("OptionSignAlgoritmNumber");
                }
            }
        }

        /// <summary>
        /// Has the same Used and VisibleExtra guard as the algorithm number; outside it, the
        /// assigned path is dropped.
        /// </summary>
        public string OptionSignPublicKeyFile
        {
            get
            {
                return _license.OptionSign.AlgorithmPublicKeyFileRoute;
            }

            set
            {
                if (OptionSignUsed && OptionSignVisibleExtra)
                {
                    _license.OptionSign = new SIGNOption(_license.OptionSign, value);
                    OnPropertyChanged("OptionSignPublicKeyFile");
                }
            }
        }

        /// <summary>
        /// Returns a new RelayCommand on every read, bound to the file-open handler below.
        /// </summary>
        public ICommand OptionSignBrowseKeyFile
        {
            get
            {
                return new RelayCommand<object>(OptionSignOpenKeyFile);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens a single-file dialog starting from the last saved key path. It returns at once
        /// when nothing is chosen.
        /// </summary>
        private void OptionSignOpenKeyFile(object obj)
        {
            var opened = FileOpenDlgEngine.OpenFile(
                Resources.IDS_MODEL_FILE_DIALOG_TITLE_SIGN_KEY,
                Resources.IDS_MODEL_FILTER_KEY,
                Settings.Default.LatestSIGNPublicKeyFileRoute,
                Resources.IDS_MODEL_EXTENSION_KEY,
                false
            );

            if (opened.Count == 0) return;

            // Сохранили выбранный путь
            Settings.Default.Reload();
            Settings.Default.LatestSIGNPublicKeyFileRoute = opened[0].Route;
            Settings.Default.Save();

            // Assigns through the property so the sign guard and notice apply; when signing is not
            // used the path is still saved in settings but not in the license.
            OptionSignPublicKeyFile = opened[0].Route;
        }

        public bool OptionLoginModeVisible
        {
            get
            {
                return _license.OptionLoginMode.Visible;
            }
        }

        public bool OptionLoginModeEnabled
        {
            get
            {
                return _license.OptionLoginMode.Enabled;
            }
        }

        /// <summary>
        /// Variants can be changed in every mode except update.
        /// </summary>
        public bool OptionLoginModeVariantsEnabled
        {
            get
            {
                return !(EEnvironmentMode.eUpdate == _licenseProject.CurrentEnvironmentMode);
            }
        }

        /// <summary>
        /// The variant list depends on the project's MaskAuto flag.
        /// </summary>
        public IEnumerable<string> OptionLoginModeVariants
        {
            get
            {
                if (!_licenseProject.Project.ProjectType.MaskAuto)
                {
                    return LoginModeOption.MaskManualVariants;
                }
                else
                {
                    return LoginModeOption.MaskAutoVariants;
                }
            }
        }

        /// <summary>
        /// The selected index is cast straight to ELoginMode, so the order of each variant list
        /// must match the enum values.
        /// </summary>
        public int OptionLoginModeVariant
        {
            get
            {
                return (int)_license.OptionLoginMode.Mode;
            }

            set
            {
                _license.OptionLoginMode = new LoginModeOption(_license, (ELoginMode)value);
            }
        }

        public bool OptionMNVisible
        {
            get
            {
                return _license.OptionMN.Visible;
            }
        }

        public bool OptionMNVisibleExtra
        {
            get
            {
                return _license.OptionMN.VisibleExtra;
            }
        }

        public bool OptionMNUsed
        {
            get
            {
                return _license.OptionMN.Used;
            }

            set
            {
                _license.OptionMN.Used = value;
            }
        }

        public bool OptionMNEnabled
        {
            get
            {
                return _license.OptionMN.Enabled;
            }
        }

        /// <summary>
        /// Rebuilds MNOption from the current Used flag and the new number only; the value setter
        /// below also passes the current number.
        /// </summary>
        public int OptionMNModuleNumber
        {
            get
            {
                return _license.OptionMN.ModuleNumber;
            }

            set
            {
                _license.OptionMN = new MNOption(OptionMNUsed, _license, value);
            }
        }

        public uint OptionMNModuleValue
        {
            get
            {
                return _license.OptionMN.ModuleValue;
            }

            set
            {
                _license.OptionMN = new MNOption(OptionMNUsed, _license, OptionMNModuleNumber, value);
            }
        }

        /// <summary>
        /// Returns null when MN is hidden or there are no items. For a non-general module number it
        /// looks for a matching item. If there is no match, or the number is the general one, it
        /// falls back to the first item, so a module number of 5 missing from the list shows the
        /// first entry.
        /// </summary>
        public OptionMN_LMSItem OptionMNSelectedLMSItem
        {
            get
            {
                OptionMN_LMSItem lmsItem = null;
                if (OptionMNVisible && OptionMNModuleLMSItems.Any())
                {
                    if (OptionMNModuleNumber != MNOption.GeneralLicenseModuleNumber)
                        lmsItem = OptionMNModuleLMSItems.FirstOrDefault(lmsi => lmsi.ModuleNumber == OptionMNModuleNumber);
                    
                    if (lmsItem == null)
                        lmsItem = OptionMNModuleLMSItems.First();
                }

                return lmsItem;
            }
            // A null selection leaves the option unchanged, but the change notice is still raised
            // so the view re-reads the getter's fallback.
            set
            {
                if (value != null)
                {
                    _license.OptionMN = new MNOption(
                        OptionMNUsed,
                        _license,
                        value.ModuleNumber,
                        value.ResourceCount
                    );
                }
                OnPropertyChanged("OptionMNSelectedLMSItem");
            }
        }

        /// <summary>
        /// Reads the first dongle's LMS modules from the singleton. If the general-license option
        /// is visible and used, only the general module entry is kept; otherwise every other module
        /// is kept. New item objects are built on every read.
        /// </summary>
        public IEnumerable<OptionMN_LMSItem> OptionMNModuleLMSItems
        {
            get
            {
                if (_license.OptionGeneralLicense.Visible && _license.OptionGeneralLicense.Used)
                    return Singleton<LicenseWizardModel>.Instance.Project.FirstDongle.LMSModules.Where(lmsItem => lmsItem.Key == MNOption.GeneralLicenseModuleNumber).Select(lmsItem => new OptionMN_LMSItem { ModuleNumber = lmsItem.Key, ResourceCount = lmsItem.Value }).ToList();
                else
                    return Singleton<LicenseWizardModel>.Instance.Project.FirstDongle.LMSModules.Where(lmsItem => lmsItem.Key != MNOption.GeneralLicenseModuleNumber).Select(lmsItem => new OptionMN_LMSItem() { ModuleNumber = lmsItem.Key, ResourceCount = lmsItem.Value }).ToList();
            }
        }

        /// <summary>
        /// A module number and its resource count for the module list and the selected item.
        /// </summary>
        public class OptionMN_LMSItem
        {
            public int ModuleNumber { get; set; }
            public uint ResourceCount { get; set; }

            /// <summary>
            /// Formats the display text from a resource string with the module number and resource
            /// count.
            /// </summary>
            public override string ToString()
            {
                return string.Format(Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_OPTION_MN_LMS_ITEM_TEXT, ModuleNumber, ResourceCount);
            }

            /// <summary>
            /// Equality compares only ModuleNumber and ignores ResourceCount, so items rebuilt on
            /// each list read still match the selected item.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is OptionMN_LMSItem)) return false;

                return ModuleNumber == ((OptionMN_LMSItem)obj).ModuleNumber;
            }

            /// <summary>
            /// Hashes the same field that Equals compares, keeping the two consistent.
            /// </summary>
            public override int GetHashCode()
            {
                return ModuleNumber.GetHashCode();
            }
        }

        #endregion
    }
}
