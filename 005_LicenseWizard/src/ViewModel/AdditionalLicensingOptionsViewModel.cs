/*
 * Binds the additional licensing options of the project's selected license to a wizard page: the
 * UI, UV, UM, US and UN options, two algorithm options, license time and launch counters, and a
 * license URL. Used flags are set in place on the existing option object. Value setters build a
 * new option object, usually carrying the current Used flag, and assign it to the license. Used
 * setters notify themselves and the properties computed from them, while value setters notify
 * nothing. The three group visibility flags are the only state kept in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Option;

namespace LicenseWizard.ViewModel
{
    class AdditionalLicensingOptionsViewModel : PageViewModelBase
    {
        /// <summary>
        /// Wraps a UM mask bit number for display in a selection list. Two instances are equal when
        /// their Mask values match, so the new instance returned by OptionUMMask can match an
        /// element of the separately built OptionUMMaskVariants list.
        /// </summary>
        public class OptionMask
        {
            public OptionMask(uint maskBit) { Mask = maskBit; }
            /// <summary>
            /// Renders the bit number followed by its single-bit binary pattern, padded on the left
            /// with zeros so that the pattern is UMOption.Upper + 1 digits wide. For Mask 3, 2^3 =
            /// 8 gives "1000", which is padded to the full width and printed as "3(0…01000)".
            /// </summary>
            public override string ToString()
            {
                ushort maskBase = (ushort)(Math.Pow(2, Mask));
                string sMask = Convert.ToString(maskBase, 2);

                StringBuilder sb = new StringBuilder();
                sb.Append('0', (int)(UMOption.Upper + 1 - (uint)sMask.Length));
                return Mask.ToString() + "(" + sb.Append(sMask) + ")";
            }
            public uint Mask { get; private set; }
            public override bool Equals(object obj)
            {
                return obj is OptionMask && Mask == ((OptionMask)obj).Mask;
            }
            public override int GetHashCode()
            {
                return Mask.GetHashCode();
            }
        }

        public AdditionalLicensingOptionsViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base (licenseProject, flipPageCommand)
        {
    
        }

        public License SelectedLicense
        {
            get { return _licenseProject.Project.SelectedLicense; }
        }

        /// <summary>
        /// The mask-related options are shown only when a first dongle is used and
        /// EDongleModelHelper.SPUsed is false for its model.
        /// </summary>
        public bool MaskAttachedOptionsVisible { get { return _licenseProject.Project.ProjectType.FirstDongleUsed 
            && !EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel); } }

        /// <summary>
        /// Besides its own change, this setter notifies OptionUIValueEnabled, which is computed
        /// from this flag, and OptionUIEnabled, so the page re-evaluates both.
        /// </summary>
        public bool OptionUIUsed
        {
            get { return SelectedLicense.OptionUI.Used; }
            set 
            {
                SelectedLicense.OptionUI.Used = value;
                OnPropertyChanged("OptionUIUsed");
                OnPropertyChanged("OptionUIValueEnabled");
                OnPropertyChanged("OptionUIEnabled");
            }
        }

        /// <summary>
        /// The ID field is editable only when the option allows editing and the option is switched
        /// on.
        /// </summary>
        public bool OptionUIValueEnabled
        {
            get { return SelectedLicense.OptionUI.EditEnabled && OptionUIUsed; }
        }

        public bool OptionUIEnabled { get { return SelectedLicense.OptionUI.Enabled; } }

        /// <summary>
        /// Setting the ID replaces the UIOption with a new one that holds the current Used flag and
        /// the new ID; no change notification is raised.
        /// </summary>
        public uint OptionUIID
        {
            get { return SelectedLicense.OptionUI.ID; }
            set
            {
                SelectedLicense.OptionUI = new UIOption(OptionUIUsed, value);
            }
        }

        public bool OptionUVUsed
        {
            get { return SelectedLicense.OptionUV.Used; }
            set
            {
                SelectedLicense.OptionUV.Used = value;
                OnPropertyChanged("OptionUVUsed");
            }
        }


        public uint OptionUVVersion
        {
            get { return SelectedLicense.OptionUV.Version; }
            set
            {
                SelectedLicense.OptionUV = new UVOption(OptionUVUsed, value);
            }
        }

        public bool OptionUMUsed
        {
            get { return SelectedLicense.OptionUM.Used; }
            set
            {
                SelectedLicense.OptionUM.Used = value;
                OnPropertyChanged("OptionUMUsed");
            }
        }

        /// <summary>
        /// UM can be enabled only when at least one mask bit variant exists; with none, the
        /// selector stays disabled.
        /// </summary>
        public bool OptionUMEnabled { get { return SelectedLicense.OptionUM.MaskBitVariants.Count() > 0; } }

        /// <summary>
        /// Every read builds a new list of freshly created OptionMask wrappers.
        /// </summary>
        public IEnumerable<OptionMask> OptionUMMaskVariants
        {
            get
            {
                return SelectedLicense.OptionUM.MaskBitVariants.Select((uint maskBit) =>
                {
                    return new OptionMask(maskBit);
                }).ToList();
            }
        }

        /// <summary>
        /// The getter wraps the stored bit in a new OptionMask each time. The setter replaces the
        /// UMOption, keeps the current Used flag, and reads value.Mask, so it needs a non-null
        /// selection.
        /// </summary>
        public OptionMask OptionUMMask
        {
            get
            {
                return new OptionMask(SelectedLicense.OptionUM.MaskBit);
            }
            set
            {
                SelectedLicense.OptionUM = new UMOption(OptionUMUsed, value.Mask);
            }
        }

        public bool OptionUSUsed
        {
            get { return SelectedLicense.OptionUS.Used; }
            set
            {
                SelectedLicense.OptionUS.Used = value;
                OnPropertyChanged("OptionUSUsed");
                // OptionUSValueEnabled is notified as well, so the view re-reads it after Used
                // changes.
                OnPropertyChanged("OptionUSValueEnabled");
            }
        }

        public bool OptionUSValueEnabled { get { return SelectedLicense.OptionUS.Enabled; } }

        public uint OptionUSSerial
        {
            get { return SelectedLicense.OptionUS.Serial; }
            set
            {
                SelectedLicense.OptionUS = new USOption(OptionUSUsed, value);
            }
        }

        public bool OptionUNUsed
        {
            get { return SelectedLicense.OptionUN.Used; }
            set 
            {
                SelectedLicense.OptionUN.Used = value;
                OnPropertyChanged("OptionUNUsed");
                OnPropertyChanged("OptionUNValueEnabled");
            }
        }

        public bool OptionUNValueEnabled { get { return SelectedLicense.OptionUN.Enabled; } }

        public uint OptionUNApplicationNumber
        {
            get { return SelectedLicense.OptionUN.ApplicationNumber; }
            set
            {
                SelectedLicense.OptionUN = new UNOption(OptionUNUsed, value);
            }
        }


        /// <summary>
        /// This group visibility flag lives only in this view model and is not stored in the
        /// license.
        /// </summary>
        private bool _firstAlgoritmsOptionsVisible = true;
        public bool FirstAlgoritmsOptionsVisible {
            get { return _firstAlgoritmsOptionsVisible; }
            set 
            {
                // While HasErrors is true the stored value does not change, but the notification
                // is still raised, so a bound view re-reads and shows the unchanged value again.
                if (!HasErrors) _firstAlgoritmsOptionsVisible = value;
                OnPropertyChanged("FirstAlgoritmsOptionsVisible");
            }
        }

        /// <summary>
        /// Always false, so the first algorithm's options are reported as hidden whatever the
        /// license.
        /// </summary>
        public bool OptionFirstAlgorithmVisible { get { return false; } }
        public uint OptionFirstAlgorithmNumber
        {
            get { return SelectedLicense.OptionFirstAlgorithm.AlgorithmNumber; }
            set
            {
                // Builds a new AlgorithmOption from the current one with the new number and the
                // current algorithm type.
                SelectedLicense.OptionFirstAlgorithm = new AlgorithmOption(SelectedLicense.OptionFirstAlgorithm, value,
                    SelectedLicense.OptionFirstAlgorithm.AlgorithmType);
            }
        }

        /// <summary>
        /// The permitted EQuestionSize values are exposed as integers, and the setter below casts
        /// the chosen integer back to EQuestionSize.
        /// </summary>
        public IEnumerable<int> OptionFirstAlgorithmQuestionSizes { get { return SelectedLicense.OptionFirstAlgorithm.PermittedQuestionSizes.Select((EQuestionSize eqs) => { return (int)eqs; }).ToList(); } }
        public int OptionFirstAlgorithmQuestionSize
        {
            get { return (int)SelectedLicense.OptionFirstAlgorithm.QuestionSize; }
            set
            {
                SelectedLicense.OptionFirstAlgorithm = new AlgorithmOption(SelectedLicense.OptionFirstAlgorithm, SelectedLicense.OptionFirstAlgorithm.AlgorithmNumber,
                    SelectedLicense.OptionFirstAlgorithm.AlgorithmType, (EQuestionSize)value);
            }
        }

        private bool _secondAlgoritmsOptionsVisible = true;
        public bool SecondFirstAlgoritmsOptionsVisible
        {
            get { return _secondAlgoritmsOptionsVisible; }
            set
            {
                if (!HasErrors) _secondAlgoritmsOptionsVisible = value;
                OnPropertyChanged("SecondFirstAlgoritmsOptionsVisible");
            }
        }

        public bool OptionSecondAlgorithmVisible { get { return SelectedLicense.OptionSecondAlgorithm.Visible; } }
        public uint OptionSecondAlgorithmNumber
        {
            get { return SelectedLicense.OptionSecondAlgorithm.AlgorithmNumber; }
            set
            {
                // Unlike the first algorithm, changing the number also resets the algorithm type
                // to the default EDongleModelHelper gives for the second dongle's model.
                SelectedLicense.OptionSecondAlgorithm = new AlgorithmOption(SelectedLicense.OptionSecondAlgorithm, value,
                    EDongleModelHelper.DefaultAlgorithmType(_licenseProject.Project.SecondDongle.DongleModelType));
            }
        }

        public IEnumerable<int> OptionSecondAlgorithmQuestionSizes { get { return SelectedLicense.OptionSecondAlgorithm.PermittedQuestionSizes.Select((EQuestionSize eqs) => { return (int)eqs; }).ToList(); } }
        public int OptionSecondAlgorithmQuestionSize
        {
            get { return (int)SelectedLicense.OptionSecondAlgorithm.QuestionSize; }
            set
            {
                SelectedLicense.OptionSecondAlgorithm = new AlgorithmOption(SelectedLicense.OptionSecondAlgorithm, SelectedLicense.OptionSecondAlgorithm.AlgorithmNumber,
                    SelectedLicense.OptionSecondAlgorithm.AlgorithmType, (EQuestionSize)value);
            }
        }

        private bool _countersAttachedOptionsVisible = true;
        public bool CountersAttachedOptionsVisible
        {
            get { return _countersAttachedOptionsVisible; }
            set
            {
                if (!HasErrors) _countersAttachedOptionsVisible = value;
                OnPropertyChanged("CountersAttachedOptionsVisible");
            }
        }

        public bool OptionLicenseTimeVisible { get { return SelectedLicense.OptionLicenseTime.Visible; } }

        public bool OptionLicenseTimeEnabled { get { return SelectedLicense.OptionLicenseTime.Enabled; } }

        public bool OptionLicenseTimeUsed
        {
            get { return SelectedLicense.OptionLicenseTime.Used; }
            // Also notifies EnableLicenseURL and OptionLicenseURLUsed, because both are computed
            // from the time and counter Used flags.
            set
            {
                SelectedLicense.OptionLicenseTime.Used = value;
                OnPropertyChanged("OptionLicenseTimeUsed");
                OnPropertyChanged("EnableLicenseURL");
                OnPropertyChanged("OptionLicenseURLUsed");
            }
        }

        public uint OptionLicenseTimeDays
        {
            get { return SelectedLicense.OptionLicenseTime.Days; }
            set
            {
                // Replaces the time option with a new one built from the current Used flag, the
                // license and the day count.
                SelectedLicense.OptionLicenseTime = new LicenseTimeOption(OptionLicenseTimeUsed, SelectedLicense, value);
            }
        }

        public bool OptionLicenseCounterVisible { get { return SelectedLicense.OptionLicenseCounter.Visible; } }

        public bool OptionLicenseCounterEnabled { get { return SelectedLicense.OptionLicenseCounter.Enabled; } }

        public bool OptionLicenseCounterUsed
        {
            get { return SelectedLicense.OptionLicenseCounter.Used; }
            // Raises the same notifications as the license time setter, for the same reason.
            set
            {
                SelectedLicense.OptionLicenseCounter.Used = value;
                OnPropertyChanged("OptionLicenseCounterUsed");
                OnPropertyChanged("EnableLicenseURL");
                OnPropertyChanged("OptionLicenseURLUsed");
            }
        }
        public uint OptionLicenseCounterLaunches
        {
            get { return SelectedLicense.OptionLicenseCounter.Counter; }
            set
            {
                // Replaces the counter option with a new one built from the current Used flag, the
                // license and the launch count.
                SelectedLicense.OptionLicenseCounter = new LicenseCounterOption(OptionLicenseCounterUsed, SelectedLicense, value);
            }
        }

        /// <summary>
        /// True when the launch counter, the license time, or both are used.
        /// </summary>
        public bool EnableLicenseURL { get { return SelectedLicense.OptionLicenseCounter.Used || SelectedLicense.OptionLicenseTime.Used; } }
        public bool OptionLicenseURLVisible { get { return SelectedLicense.OptionLicenseURL.Visible; } }
        public bool OptionLicenseURLUsed
        {
            get
            {
                // The effective flag needs both the stored URL flag and at least one of counter or
                // time. For example, with the URL used, the counter switched off and time never
                // used, the result is false. The stored flag stays true, though, so switching the
                // counter back on shows the URL as used again.
                return SelectedLicense.OptionLicenseURL.Used &&
                (SelectedLicense.OptionLicenseCounter.Used || SelectedLicense.OptionLicenseTime.Used);
            }
            set
            {
                SelectedLicense.OptionLicenseURL.Used = value;
                OnPropertyChanged("OptionLicenseURLUsed");
            }
        }

        public string OptionLicenseURLTarget
        {
            get { return SelectedLicense.OptionLicenseURL.URL; }
            // The new LicenseURL gets the effective flag from OptionLicenseURLUsed. With neither
            // counter nor time used, it is created with Used false even if the stored flag was
            // true.
            set { SelectedLicense.OptionLicenseURL = new LicenseURL(OptionLicenseURLUsed, SelectedLicense, value); }
        }
    }
}
