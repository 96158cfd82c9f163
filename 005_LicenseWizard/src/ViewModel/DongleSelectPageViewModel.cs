/*
 * Wizard page where the user picks a primary dongle, and a secondary one when the project needs
 * it, from dongles found by a background search in DongleSearchCommandEngine. The available lists
 * filter the found dongles by the project's model types and, in HID mode, by feature support bits.
 * When a search completes, the handler reselects the dongles whose IDs were last remembered.
 * FlipNext writes the selections into the project in a way that depends on environment mode and
 * MaskAuto, validates them and restores the previous dongles if validation fails. The engine's
 * event handlers are detached through DestroyEngine only when the page is actually left.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.Engine;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using LicenseWizard;

namespace LicenseWizard.ViewModel
{
    public class DongleSelectPageViewModel : PageViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Runs the search; its three events are subscribed in the constructor and removed in
        /// DestroyEngine.
        /// </summary>
        private DongleSearchCommandEngine _searchEngine;
        /// <summary>
        /// Numeric IDs to reselect after a search: seeded from the project's dongles and updated
        /// whenever a non-null dongle is selected.
        /// </summary>
        private uint _firstDongleID;
        private uint _secondDongleID;

        public ICommand SearchCommand
	    {
	        get { return _searchEngine.SearchCommand; }
	    }

		public DongleSelectPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
			: base(licenseProject, flipPageCommand)
        {
            _firstDongleID = _licenseProject.Project.FirstDongle.DongleNumericID;
            _secondDongleID = _licenseProject.Project.SecondDongle.DongleNumericID;

            // Selections stay empty until a search completes; assigning null here keeps the seeded
            // IDs, because the setters record only non-null values.
            SelectedPrimaryDongle = null;
            SelectedSecondaryDongle = null;

		    _searchEngine = new DongleSearchCommandEngine(licenseProject);
            _searchEngine.ProcessCompletedEvent += _searchEngine_ProcessCompletedEvent;
            _searchEngine.DoWorkEvent += _searchEngine_DoWorkEvent;
            _searchEngine.ProgressChangedEvent += _searchEngine_ProgressChangedEvent;
        }

        /// <summary>
        /// Picks the dongle with the remembered ID, otherwise the first one listed. Example:
        /// remembered ID 0x1234 with 0x1111 and 0x1234 found selects 0x1234; if only 0x1111 is
        /// found, it is selected. Each access to the Available properties reruns their filters.
        /// </summary>
        void _searchEngine_ProcessCompletedEvent(object sender, AsyncCompletedEventArgs args)
        {
            if (AvailablePrimaryDongles != null && AvailablePrimaryDongles.Any())
            {
                SelectedPrimaryDongle = AvailablePrimaryDongles.FirstOrDefault(d => d.DongleNumericID == _firstDongleID) ??
                                   AvailablePrimaryDongles.First() as Dongle;
            }
            else
            {
		        SelectedPrimaryDongle = null;
            }

            if (AvailableSecondaryDongles != null && AvailableSecondaryDongles.Any())
            {
                SelectedSecondaryDongle = AvailableSecondaryDongles.FirstOrDefault(d => d.DongleNumericID == _secondDongleID) ??
                                   AvailableSecondaryDongles.First() as Dongle;
            }
            else
            {
		        SelectedSecondaryDongle = null;
            }

            // The selection setters raise no notifications themselves, so the selections, lists,
            // progress and Enabled are all announced here once the search ends.
            OnPropertyChanged("SelectedSecondaryDongle");
            OnPropertyChanged("SelectedPrimaryDongle");
            
		    OnPropertyChanged("Enabled");
		    OnPropertyChanged("ProgressPercent");
		    OnPropertyChanged("AvailablePrimaryDongles");
		    OnPropertyChanged("AvailableSecondaryDongles");
		    OnPropertyChanged("UnavailableDongles");

		    // Makes WPF re-query CanExecute, so CanFlipNext and CanFlipBack pick up the new
		    // ProcessActive state and selections.
		    CommandManager.InvalidateRequerySuggested();
        }

        void _searchEngine_DoWorkEvent(object sender, DoWorkEventArgs args)
        {
            // Reading Enabled also switches the wait cursor, so this notification starts the busy
            // cursor when the search work begins.
            OnPropertyChanged("Enabled");
            CommandManager.InvalidateRequerySuggested();
        }

        void _searchEngine_ProgressChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            OnPropertyChanged("ProgressPercent");
        }

        #endregion

        #region UI methods
		/// <summary>
		/// Keeps the current project dongles so they can be restored if CheckSelectedDongles fails.
		/// </summary>
		protected override void FlipNext(object obj)
		{
            Dongle firstDongle = _licenseProject.Project.FirstDongle;
            Dongle secondDongle = _licenseProject.Project.SecondDongle;
		
            // Over-protect mode takes only the model type and ID from the selection and keeps
            // every other part of the project's existing dongle. A null selection leaves that
            // dongle unchanged.
            if (EEnvironmentMode.eOverProtect == _licenseProject.CurrentEnvironmentMode)
            {
                if (null != SelectedPrimaryDongle)
                {
                    _licenseProject.Project.FirstDongle = new Dongle(SelectedPrimaryDongle.DongleModelType,
                        new DongleID(SelectedPrimaryDongle.DongleNumericID),
                        new DongleSerial(firstDongle.DongleSerial.Serial),
                        new DongleVersion(firstDongle.DongleVersion.Version),
                        new DongleMask(firstDongle.DongleMask.Mask),
                        new DongleApplicationNumber(firstDongle.ApplicationNumber.ApplicationNumber),
                        firstDongle.MaxNetRes,
                        firstDongle.GeneralFields,
                        firstDongle.GVDFields,
                        firstDongle.FeaturesSupportFlag);
                }

                if (null != SelectedSecondaryDongle)
                {
                    _licenseProject.Project.SecondDongle = new Dongle(SelectedSecondaryDongle.DongleModelType,
                        new DongleID(SelectedSecondaryDongle.DongleNumericID),
                        new DongleSerial(secondDongle.DongleSerial.Serial),
                        new DongleVersion(secondDongle.DongleVersion.Version),
                        new DongleMask(secondDongle.DongleMask.Mask),
                        new DongleApplicationNumber(secondDongle.ApplicationNumber.ApplicationNumber),
                        secondDongle.MaxNetRes,
                        secondDongle.GeneralFields,
                        secondDongle.GVDFields,
                        secondDongle.FeaturesSupportFlag);
                }
		    }
		    else if (EEnvironmentMode.eUpdate == _licenseProject.CurrentEnvironmentMode
                || !_licenseProject.Project.ProjectType.MaskAuto)
		    {
                // In update mode or without automatic mask, the selected dongle is used as is, or
                // a default Dongle when nothing is selected.
                _licenseProject.Project.FirstDongle = null != SelectedPrimaryDongle ? SelectedPrimaryDongle as Dongle : new Dongle();
                _licenseProject.Project.SecondDongle = null != SelectedSecondaryDongle ? SelectedSecondaryDongle as Dongle : new Dongle();
		    }
		    else // _licenseProject.Project.ProjectType.MaskAuto
		    {
		        // Under automatic mask, the merge applies only if the project's dongle already has
		        // a non-default ID. The merged dongle takes model, ID, MaxNetRes and GeneralFields
		        // from the selection and keeps serial, version, mask, application number, GVD
		        // fields and flags from the project. Otherwise the selection replaces the dongle
		        // outright.
		        if (null != SelectedPrimaryDongle && firstDongle.DongleNumericID != DongleID.DefaultValue)
		        {

                    _licenseProject.Project.FirstDongle = new Dongle(SelectedPrimaryDongle.DongleModelType,
                            new DongleID(SelectedPrimaryDongle.DongleNumericID),
                            new DongleSerial(firstDongle.DongleSerial.Serial),
                            new DongleVersion(firstDongle.DongleVersion.Version),
                            new DongleMask(firstDongle.DongleMask.Mask),
                            new DongleApplicationNumber(firstDongle.ApplicationNumber.ApplicationNumber),
                            ((Dongle)SelectedPrimaryDongle).MaxNetRes,
                            ((Dongle)SelectedPrimaryDongle).GeneralFields,
                            firstDongle.GVDFields,
                            firstDongle.FeaturesSupportFlag);
		        }
		        else
		        {
		            _licenseProject.Project.FirstDongle = null != SelectedPrimaryDongle ? SelectedPrimaryDongle as Dongle : new Dongle();
		        }

                if (null != SelectedSecondaryDongle && secondDongle.DongleNumericID != DongleID.DefaultValue)
                {
                    _licenseProject.Project.SecondDongle = new Dongle(SelectedSecondaryDongle.DongleModelType,
                             new DongleID(SelectedSecondaryDongle.DongleNumericID),
                             new DongleSerial(secondDongle.DongleSerial.Serial),
                             new DongleVersion(secondDongle.DongleVersion.Version),
                             new DongleMask(secondDongle.DongleMask.Mask),
                             new DongleApplicationNumber(secondDongle.ApplicationNumber.ApplicationNumber),
                             ((Dongle)SelectedSecondaryDongle).MaxNetRes,
                             ((Dongle)SelectedSecondaryDongle).GeneralFields,
                             secondDongle.GVDFields,
                             secondDongle.FeaturesSupportFlag);
                }
                else
                {
                    _licenseProject.Project.SecondDongle = null != SelectedSecondaryDongle ? SelectedSecondaryDongle as Dongle : new Dongle();
                }
		    }

		    // Dongle-dependent options are rebuilt before the check; on failure both dongles are
		    // restored and the page stays, with the search engine still attached.
		    CheckProjectOptionsEngine.RecreateDongleDependentOptions();

		    if (!CheckProjectOptionsEngine.CheckSelectedDongles())
		    {
		        _licenseProject.Project.FirstDongle = firstDongle;
                _licenseProject.Project.SecondDongle = secondDongle;
		        return;
		    }

		    // Detached only when leaving forward, so handlers of a page that is gone stop
		    // receiving search events.
		    DestroyEngine();

		    base.FlipNext(obj);
		}

		protected override void FlipBack(object obj)
		{
            // A false result from the save keeps the page open and the engine attached.
            if (!SaveProjectEngine.SaveProject(_licenseProject.Project, true)) return;

            DestroyEngine();

		    base.FlipBack(obj);
		}

		protected override bool CanFlipNext(object obj)
		{
            // Needs no search running, a primary selection, and a secondary one only when the
            // project uses a second dongle.
            return !_licenseProject.ProcessActive && (
                null != SelectedPrimaryDongle &&
                (!NeedSecondaryDongle || ((null != SelectedSecondaryDongle))));
		}

		protected override bool CanFlipBack(object obj)
		{
            return !_licenseProject.ProcessActive;
		}

	    private void DestroyEngine()
	    {
	        _searchEngine.ProcessCompletedEvent -= _searchEngine_ProcessCompletedEvent;
	        _searchEngine.DoWorkEvent -= _searchEngine_DoWorkEvent;
	        _searchEngine.ProgressChangedEvent -= _searchEngine_ProgressChangedEvent;

	        _searchEngine.DestroyDongleSearchEngine();
	    }

	    private IEnumerable<IDongleDescription> FoundDongles
	    {
	        get
	        {
	            // A null search result becomes an empty list so the filters below can run without
	            // null checks.
	            return _licenseProject.FoundDongles == null ? 
                        new List<IDongleDescription>() : 
                        _licenseProject.FoundDongles.Dongles.Cast<IDongleDescription>();
	        }
	    }

        /// <summary>
        /// Combo index 0 becomes the value of EDongleInterface.eLibrary; indices 1 and 2 pass
        /// through unchanged.
        /// </summary>
        private int SelectDongleMode2EnumValue(int s)
        {
            return s == 0 ? (int)EDongleInterface.eLibrary : s;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Null when the first dongle is unused. Dongles must match FirstDongleModel; in HID mode
        /// every bit of Dongle.FeaturesFlagsSupportValue must also be set in the dongle's
        /// FeaturesSupportFlag. The result is lazy and is recomputed on each access.
        /// </summary>
        public IEnumerable<IDongleDescription> AvailablePrimaryDongles
        {
            get
            {
                IEnumerable<IDongleDescription> availableDongles = null;

		        if (_licenseProject.Project.ProjectType.FirstDongleUsed)
		        {
                    var mode = SelectDongleMode2EnumValue(SelectDongleMode);

                    availableDongles = FoundDongles.Where(dongle =>
                            dongle.DongleModelType == _licenseProject.Project.ProjectType.FirstDongleModel &&
		                    (mode != (int)EDongleInterface.eHID ||
		                     (mode == (int)EDongleInterface.eHID &&
		                      (((Dongle) dongle).FeaturesSupportFlag & Dongle.FeaturesFlagsSupportValue) ==
		                      Dongle.FeaturesFlagsSupportValue))
                    );

		            // SP time-dongle projects also accept plain SP dongles; ToList is needed
		            // because Where yields a read-only sequence.
		            if (EDongleModel.eSPTimeDongle == _licenseProject.Project.ProjectType.FirstDongleModel)
		            {
                        var list = availableDongles.ToList();
		                list.AddRange(FoundDongles.Where(dongle => dongle.DongleModelType == EDongleModel.eSPDongle));

                        availableDongles = list;
		            }
		        }

                return availableDongles;            
            }
        }

        /// <summary>
        /// Null when no second dongle is used; HID feature bits are not checked here.
        /// </summary>
        public IEnumerable<IDongleDescription> AvailableSecondaryDongles
        {
            get
            {
		        if (_licenseProject.Project.ProjectType.SecondDongleUsed)
		        {
		            return FoundDongles.Where(dongle => dongle.DongleModelType == _licenseProject.Project.ProjectType.SecondDongleModel);
                }

                return null;
            }
        }

		/// <summary>
		/// A dongle is listed if its model matches neither used model, or if it matches a used
		/// model but HID mode is selected and it lacks the required feature bits. The cast is
		/// reached only in HID mode because of short-circuiting. For SP time-dongle projects, SP
		/// dongles are then removed, since AvailablePrimaryDongles offers them.
		/// </summary>
		public IEnumerable<IDongleDescription> UnavailableDongles
		{
			get
			{
				var dongles = new List<IDongleDescription>();

                var mode = SelectDongleMode2EnumValue(SelectDongleMode);

				dongles.AddRange(FoundDongles.Where(dongle =>
					(!_licenseProject.Project.ProjectType.FirstDongleUsed || dongle.DongleModelType != _licenseProject.Project.ProjectType.FirstDongleModel) &&
					(!_licenseProject.Project.ProjectType.SecondDongleUsed || dongle.DongleModelType != _licenseProject.Project.ProjectType.SecondDongleModel) ||
					((_licenseProject.Project.ProjectType.FirstDongleUsed && dongle.DongleModelType == _licenseProject.Project.ProjectType.FirstDongleModel) ||
					(_licenseProject.Project.ProjectType.SecondDongleUsed && dongle.DongleModelType == _licenseProject.Project.ProjectType.SecondDongleModel)) &&
                    (mode == (int)EDongleInterface.eHID &&
		                      !((((Dongle) dongle).FeaturesSupportFlag & Dongle.FeaturesFlagsSupportValue) ==
		                        Dongle.FeaturesFlagsSupportValue))
				));

                if (EDongleModel.eSPTimeDongle == _licenseProject.Project.ProjectType.FirstDongleModel)
                {
                    dongles.RemoveAll(dongle => dongle.DongleModelType == EDongleModel.eSPDongle);
                }

				return dongles;
			}
		}

        private IDongleDescription _selectedPrimaryDongle;

        /// <summary>
        /// No change notification is raised; the completion handler raises it after setting this.
        /// </summary>
        public IDongleDescription SelectedPrimaryDongle
        {
            get
            {
                return _selectedPrimaryDongle;
            }
            set
            {
                _selectedPrimaryDongle = value;

                // Remember primary dongle ID
                if (SelectedPrimaryDongle != null)
                {
                    _firstDongleID = SelectedPrimaryDongle.DongleNumericID;
                }
            }
        }

        private IDongleDescription _selectedSecondaryDongle;

        public IDongleDescription SelectedSecondaryDongle
        {
            get
            {
                return _selectedSecondaryDongle;
            }
            set
            {
                _selectedSecondaryDongle = value;

                // Remember secondary dongle ID
                if (SelectedSecondaryDongle != null)
                {
                    _secondDongleID = SelectedSecondaryDongle.DongleNumericID;
                }
            }
        }

        public bool NeedSecondaryDongle
        {
            get { return _licenseProject.Project.ProjectType.SecondDongleUsed; }
        }

        /// <summary>
        /// Mode choice is offered only outside over-protect mode, with automatic mask, for models
        /// where EDongleModelHelper.DongleModeUsed is true.
        /// </summary>
        public bool CanChooseDongleMode
        {
            get
            {
                return EEnvironmentMode.eOverProtect != _licenseProject.CurrentEnvironmentMode &&
                       _licenseProject.Project.ProjectType.MaskAuto &&
                       EDongleModelHelper.DongleModeUsed(_licenseProject.Project.ProjectType.FirstDongleModel);
            }
        }

        /// <summary>
        /// Stored directly on the project; the filters read it through SelectDongleMode2EnumValue,
        /// and changing it raises no notification here.
        /// </summary>
        public int SelectDongleMode
		{
			get { return _licenseProject.Project.DongleMode; }
			set { _licenseProject.Project.DongleMode = value; }
		}

		/// <summary>
		/// A new list on each read, with WinUSB, GrdDriver and HID at indices 0, 1 and 2.
		/// </summary>
		public IList<string> DongleModeItems
		{
			get
			{
				IList<string> items = new List<string>();
				items.Add(LicenseWizard.Properties.Resources.IDS_DONGLE_MODE_WINUSB);
				items.Add(LicenseWizard.Properties.Resources.IDS_DONGLE_MODE_GRDDRIVER);
				items.Add(LicenseWizard.Properties.Resources.IDS_DONGLE_MODE_HID);
				return items;
			}
		}

        public uint ProgressPercent
        {
            get { return _searchEngine.ProgressPercent; }
        }

        public bool Enabled
        {
            get
            {
                var enabled = !_licenseProject.ProcessActive;
                // Side effect: every read sets or clears the application-wide wait cursor to match
                // the search state.
                Mouse.OverrideCursor = enabled ? null : Cursors.Wait;
                
                return enabled;
            }
        }

	    public string BackButtonTitle
	    {
	        get
	        {
                // Outside over-protect mode, Back leads to the main page; in over-protect mode it
                // leads to task selection.
                if (EEnvironmentMode.eOverProtect != _licenseProject.CurrentEnvironmentMode)
                    return Properties.Resources.IDS_VIEW_PAGE_GO_MAIN_BUTTON;

	            return Properties.Resources.IDS_VIEW_PAGE_GO_SELECT_TASK_BUTTON;
	        }
	    }
        #endregion
    }
}
