/*
 * Backs a wizard page that lists the project's licenses (applications) and shows option tabs for
 * the selected one. Selection lives on the shared project model rather than in this object, so the
 * license choice and the tab index carry over between page instances. SelectedLicense and
 * SelectedChildItem exclude each other, and every change of SelectedLicense rebuilds
 * OptionCollection while keeping the current tab. The add, remove and replace commands change the
 * project through engine classes and then re-select a license. FlipNext checks time options and
 * dongle algorithms before it moves on, and FlipBack may save the project and clears the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
	public class ApplicationSelectPageViewModel : PageViewModelBase
	{
#region Ctor

		#region Main constructor

		public ApplicationSelectPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
			: base(licenseProject, flipPageCommand)
		{
			// The flag is static and no code here sets it back to false. OR-ing in "not
			// over-protect mode" marks the warning as already shown in every other mode, so
			// OnLoadedCommand warns only in over-protect mode and only once per process.
			OverProtectWarningShown |= (EEnvironmentMode.eOverProtect != licenseProject.CurrentEnvironmentMode);

			SaveChangedOptions = false;

			// Must exist before the selection logic below, because both the SelectedLicense setter
			// and UpdateLicenseOptions clear and refill it.
			OptionCollection = new ObservableCollection<OptionsViewModel>();

			// Forces the only visible tab when one tab is hidden, and otherwise restores the tab
			// saved on the project. If both tabs are hidden, the licensing tab wins.
			if (false == ProtectingOptionsVisible)
			{
				SelectedTabIndex =
					(int)OptionsViewModel.EOptionsTabPosition.eLicensing;
			}
			else if (false == LicensingOptionsVisible)
			{
				SelectedTabIndex =
					(int)OptionsViewModel.EOptionsTabPosition.eProtection;
			}
			else
			{
				SelectedTabIndex = _licenseProject.Project.SelectedTabIndex;
			}

			// Assigning the first license goes through the setter, which already calls
			// UpdateLicenseOptions. The else branch still builds the tabs, or clears them when
			// nothing is selected.
			if (null == SelectedLicense
				&& 0 < _licenseProject.Project.Licenses.Count)
			{
				SelectedLicense = _licenseProject.Project.Licenses.First();
			}
			else
			{
				UpdateLicenseOptions();
			}
		}

		#endregion

		#endregion

		#region OptionCollection

		public ObservableCollection<OptionsViewModel> OptionCollection
		{
			get;
			private set;
		}

		#endregion

		#region SelectedTabChanged

		public ICommand SelectedTabChanged
		{
			get
			{
				return new RelayCommand<Object>(
					OnSelectedTabChanged,
					obj => (CanChangeSelectedTab()));
			}
		}

		private void OnSelectedTabChanged(Object obj)
		{
			if (SelectedTabIndex != _licenseProject.Project.SelectedTabIndex)
				_licenseProject.Project.SelectedTabIndex = SelectedTabIndex;
		}

		/// <summary>
		/// This CanExecute has a side effect. When validation errors exist and the view's index has
		/// moved away from the saved one, it snaps the index back and notifies the view. Example:
		/// saved tab 0, the user clicks tab 1 with HasErrors true, so the index returns to 0 and
		/// the result is false.
		/// </summary>
		private bool CanChangeSelectedTab()
		{
			if(HasErrors && SelectedTabIndex != _licenseProject.Project.SelectedTabIndex)
			{
				SelectedTabIndex = _licenseProject.Project.SelectedTabIndex;
				OnPropertyChanged("SelectedTabIndex");
			}
			return false == HasErrors;
		}

		/// <summary>
		/// The setter raises no change notification, so any code that changes this property calls
		/// OnPropertyChanged("SelectedTabIndex") itself.
		/// </summary>
		public UInt32 SelectedTabIndex
		{
			get;
			set;
		}

		#endregion

		#region AddLicenseCommand

		public ICommand AddLicenseCommand
		{
			get
			{
				return new RelayCommand<Object>(
					AddLicense,
					CanAddLicense);
			}
		}

		/// <summary>
		/// Passes null to the engine and then selects the last license in the list. Setting null
		/// first leaves the page with no selection when the list is empty.
		/// </summary>
		private void AddLicense(Object obj)
		{
			AddLicensesEngine engine =
				new AddLicensesEngine(_licenseProject.Project);
			engine.AddApp(null);
			SelectedLicense = null;
			if (0 < _licenseProject.Project.Licenses.Count)
				SelectedLicense = _licenseProject.Project.Licenses.Last();

			// In a project without local protection, a PE-format license switches both the
			// project's saved tab and the view's tab to protection.
			if (null != SelectedLicense && SelectedLicense.PEFormat && !_licenseProject.Project.ProjectType.LocalProtection)
			{
				_licenseProject.Project.SelectedTabIndex =
					(uint)OptionsViewModel.EOptionsTabPosition.eProtection;
				SelectedTabIndex = _licenseProject.Project.SelectedTabIndex;
				OnPropertyChanged("SelectedTabIndex");
			}
		}

		/// <summary>
		/// EditOptionsOnly mirrors FinishedProject, so licenses can be added only while the project
		/// is unfinished.
		/// </summary>
		public bool CanUserAddLicense { get { return (EditOptionsOnly == false); } }

		private bool CanAddLicense(Object obj)
		{
			return (CanUserAddLicense && false == HasErrors);
		}

		#endregion

		public ICommand AddApplicationCommand
		{
			get { return new RelayCommand<Object>(AddApp, CanAddApp); }
		}

		/// <summary>
		/// Only a License argument reaches the engine; any other argument is passed as null. When a
		/// License was given and errors are present afterwards, the current selection is kept.
		/// </summary>
		private void AddApp(Object obj)
		{
			AddLicensesEngine engine = new AddLicensesEngine(_licenseProject.Project);
			engine.AddApp(obj as License);
			if(obj as License != null && HasErrors)
			{
				return;
			}
			SelectedLicense = null;
			if (_licenseProject.Project.Licenses.Count > 0)
				SelectedLicense = _licenseProject.Project.Licenses.Last();

			if (SelectedLicense != null && SelectedLicense.PEFormat && !_licenseProject.Project.ProjectType.LocalProtection)
			{
				_licenseProject.Project.SelectedTabIndex =
					(uint)OptionsViewModel.EOptionsTabPosition.eProtection;
				SelectedTabIndex = _licenseProject.Project.SelectedTabIndex;
				OnPropertyChanged("SelectedTabIndex");
			}
		}

		public bool CanAddApplication
		{
			get { return !EditOptionsOnly; }
		}

		/// <summary>
		/// With a License argument, validation errors are ignored, but a PE-format license is
		/// refused in a local-protection project. Without one, errors block the command. Example:
		/// PEFormat true and LocalProtection true give false.
		/// </summary>
		private bool CanAddApp(Object obj)
		{
			License lic = (obj as License);
			bool res = lic != null ? CanAddApplication : CanAddApplication && !HasErrors;
			if(lic != null)
			{
				res &= !(lic.PEFormat && _licenseProject.Project.ProjectType.LocalProtection);
			}
			return res;
		}

		public ICommand RemoveApplicationCommand
		{
			get { return new RelayCommand<Object>(RemoveSelectedApp, CanRemoveApp); }
		}

		/// <summary>
		/// Asks for confirmation only when the argument is a FileBase, and Cancel stops the
		/// removal. After that, a License is removed from the project, or a ProtectedModule is
		/// detached from every license that lists it as a child.
		/// </summary>
		private void RemoveSelectedApp(Object obj)
		{
			FileBase selectedFile = (obj as FileBase);
			if (null != selectedFile)
			{
				if(MessageBoxResult.OK != MessageBox.Show(string.Format(Resources.IDS_VIEW_PAGE_APPLICATION_DELETE_FILE_WARNING, selectedFile.Name),
					Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
				{
					return;
				}
			}

			License selectedLicense = obj as License;
			if (null != selectedLicense)
			{
				_licenseProject.Project.RemoveLicense(selectedLicense);
				// Checks the selection after removal and picks the first remaining application
				// only when the project no longer has one.
				if (null == SelectedLicense && 0 < Applications.Count)
					SelectedLicense = Applications.First();
			}
			else
			{
				ProtectedModule licenseChildModule = obj as ProtectedModule;
				if (null != licenseChildModule)
				{
					foreach (License license in
						Applications.Where(license => license.ChildModules.Contains(licenseChildModule)))
					{
						license.RemoveDependentModule(licenseChildModule);
					}
				}
			}
		}

		public bool CanRemoveApplication
		{
			get { return (EditOptionsOnly == false); }
		}

		private bool CanRemoveApp(Object obj)
		{
			return (CanRemoveApplication);
		}

		public ICommand ReplaceApplicationCommand
		{
			get { return new RelayCommand<Object>(ReplaceApp, CanReplaceApp); }
		}

		public bool CanReplaceApplication
		{
			// Replacing is offered only in over-protect mode.
			get { return (EEnvironmentMode.eOverProtect == _licenseProject.CurrentEnvironmentMode); }
		}

		/// <summary>
		/// The position is captured before the replacement so that the entry now at the same index
		/// is selected. An index of -1 leaves the selection unchanged. For a child module, each
		/// owning license is handled in turn, so with several owners the last one's replacement
		/// ends up selected.
		/// </summary>
		private void ReplaceApp(Object obj)
		{
			ReplaceLicensesEngine engine = new ReplaceLicensesEngine(_licenseProject.Project);
			if (obj is License)
			{
				int index = _licenseProject.Project.Licenses.IndexOf(obj as License);
				engine.ReplaceApp(obj as License, null);
				if (0 <= index)
				{
					SelectedLicense = _licenseProject.Project.Licenses[index];
				}
			}
			else
			{
				if (obj is ProtectedModule)
				{
					ProtectedModule licenseChildModule = obj as ProtectedModule;
					foreach (License license in
						Applications.Where(license => license.ChildModules.Contains(licenseChildModule)))
					{
						Int32 index = license.ChildModules.IndexOf(licenseChildModule);
						engine.ReplaceApp(licenseChildModule, license);
						SelectedChildItem = license.ChildModules[index];
					}
				}
			}
		}

		private bool CanReplaceApp(Object obj)
		{
			return (CanReplaceApplication && HasErrors == false);
		}

		/// <summary>
		/// Backing field for SelectedChildItem. It is held here, not on the project.
		/// </summary>
		private ProtectedModule _selectedChildItem;

		/// <summary>
		/// Filled on the first read of Applications and reused afterwards.
		/// </summary>
		private ReadOnlyObservableCollection<License> _applications;

		#region ShowDongleGeneralFieldsCommand

		public ICommand ShowDongleGeneralFieldsCommand
		{
			get
			{
				// Opens the dongle general fields page. It is blocked while validation errors
				// exist.
				return new RelayCommand<object>(
					obj => FlipPage(EFlipCause.eFlipDongleGeneralFields),
					(optionsModalWindow) => !HasErrors);
			}
		}

		#endregion

		#region OnLoadedCommand

		private static bool OverProtectWarningShown { get; set; }
		/// <summary>
		/// Runs on page load. Its CanExecute turns false once the static flag is set, so the
		/// warning is shown at most once.
		/// </summary>
		public ICommand OnLoadedCommand
		{
			get
			{
				return new RelayCommand<object>(
					obj => {
						if (!OverProtectWarningShown)
						{
							MessageBox.Show(Resources.IDS_VIEW_PAGE_APPLICATION_OVERPROTECT_WARNING, Resources.IDS_ER_WARNING, MessageBoxButton.OK, MessageBoxImage.Warning);
							OverProtectWarningShown = true;
						}
					},
					obj => (!OverProtectWarningShown));
			}
		}

		#endregion

		protected override bool CanFlipNext(Object obj)
		{
			// Moving forward also needs at least one license.
			return (base.CanFlipNext(obj)
				&& 0 < _licenseProject.Project.Licenses.Count);
		}

		protected override void FlipNext(Object obj)
		{
			// Checks only licenses whose time option is used. A license fails when its expiry date
			// has passed, or when it has no expiry date but its start date shifted by
			// Years/Monthes/Days is already past. The first failing license is reported and the
			// page stays.
			foreach (License license in _licenseProject.Project.Licenses.Where(l => l.OptionTime.Used))
			{
				TimeOption option = license.OptionTime;
				if (option.DeathByDate && option.DeathDate < DateTime.Now
					|| !option.DeathByDate && option.BirthByDate &&
					TimeOption.ShiftFromDate(option.BirthDate, option.Years, option.Monthes, option.Days) < DateTime.Now)
				{
					MessageBox.Show(string.Format(
						Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_INCORRECT_DATES_FORMAT,
						license.Name), Resources.IDS_ER_ERROR, MessageBoxButton.OK);
					return;
				}
			}
			if (!_licenseProject.Project.ProjectType.MaskAuto)
			{
				// Maps algorithm number to question size to a pass flag. The flag is set to false
				// before the check and true after, so an exception leaves it false. A failed pair
				// is not tried again, which gives one error per failing pair, while a pair that
				// passed is checked again for each license that repeats it.
				Dictionary<uint, Dictionary<EQuestionSize, bool>> checkInfo = new Dictionary<uint, Dictionary<EQuestionSize, bool>>();
				IEnumerable<AlgorithmOption> firstAlgOptions = _licenseProject.Project.Licenses.Select(lic => lic.OptionFirstAlgorithm);
				if (_licenseProject.Project.ProjectType.FirstDongleUsed)
				{
					foreach (AlgorithmOption algOption in firstAlgOptions)
					{
						try
						{
							if (!checkInfo.Keys.Contains(algOption.AlgorithmNumber))
							{
								checkInfo.Add(algOption.AlgorithmNumber, new Dictionary<EQuestionSize, bool>());
							}
							if (!checkInfo[algOption.AlgorithmNumber].Keys.Contains(algOption.QuestionSize)
								|| checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize])
							{
								checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize] = false;
								DongleSearchEngine.CheckDongleAlgorithm(_licenseProject.Project.FirstDongle,
									algOption.AlgorithmNumber, algOption.QuestionSize);
								checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize] = true;
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(string.Format(Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_LICENSING_ALGORITHM_ERROR_FORMAT, algOption.AlgorithmNumber, ex.Message), Resources.IDS_ER_ERROR, MessageBoxButton.OK);
						}
					}
				}
				// If the first dongle is unused, the map is empty and this is false.
				bool firstAlgorithmsFailed = checkInfo.Values.Any(algCombinations => algCombinations.Values.Any(passTest => !passTest));
				
				// Cleared so that the second dongle's results are judged apart from the first's.
				checkInfo.Clear();
				IEnumerable<AlgorithmOption> secondAlgOptions = _licenseProject.Project.Licenses.Select(lic => lic.OptionSecondAlgorithm);
				if (_licenseProject.Project.ProjectType.SecondDongleUsed)
				{
					foreach (AlgorithmOption algOption in secondAlgOptions)
					{
						try
						{
							if (!checkInfo.Keys.Contains(algOption.AlgorithmNumber))
							{
								checkInfo.Add(algOption.AlgorithmNumber, new Dictionary<EQuestionSize, bool>());
							}
							if (!checkInfo[algOption.AlgorithmNumber].Keys.Contains(algOption.QuestionSize)
								|| checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize])
							{
								checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize] = false;
								DongleSearchEngine.CheckDongleAlgorithm(_licenseProject.Project.SecondDongle,
									algOption.AlgorithmNumber, algOption.QuestionSize);
								checkInfo[algOption.AlgorithmNumber][algOption.QuestionSize] = true;
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(string.Format(Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_LICENSING_ALGORITHM_ERROR_FORMAT, algOption.AlgorithmNumber, ex.Message), Resources.IDS_ER_ERROR, MessageBoxButton.OK);
						}
					}
				}
				bool secondAlgorithmsFailed = checkInfo.Values.Any(algCombinations => algCombinations.Values.Any(passTest => !passTest));
				// Errors for both dongles have already been shown at this point, and the page
				// stays put if either failed.
				if (firstAlgorithmsFailed || secondAlgorithmsFailed)
				{
					return;
				}
			}

			base.FlipNext(obj);
		}

		protected override void FlipBack(Object obj)
		{
			// Saves when asked to, or when the back button reads as going to the main page. The
			// check compares against the same resource string that BackButtonTitle returns.
			if( true == SaveChangedOptions ||
				Resources.IDS_VIEW_PAGE_GO_MAIN_BUTTON == BackButtonTitle)
			{
				SaveProjectEngine.SaveProject(_licenseProject.Project, false);
			}
			// Clears the shared selection so that later pages start without one.
			_licenseProject.Project.SelectedLicense = null;
			base.FlipBack(obj);
		}

		#region BackCommandTitle

		/// <summary>
		/// Create/open mode with neither dongle gives "go main". Over-protect mode with a first
		/// dongle whose model uses SP and CreateSPDongle set gives "select task". Every other case
		/// gives plain "back". FlipBack depends on this text.
		/// </summary>
		public string BackButtonTitle
		{
			get
			{
				if( ( ( EEnvironmentMode.eCreateProject == _licenseProject.CurrentEnvironmentMode)
					||(EEnvironmentMode.eOpenProject == _licenseProject.CurrentEnvironmentMode) )
					&& false == _licenseProject.Project.ProjectType.FirstDongleUsed
					&& false == _licenseProject.Project.ProjectType.SecondDongleUsed )
				{
					return Resources.IDS_VIEW_PAGE_GO_MAIN_BUTTON;
				}
				if( ( EEnvironmentMode.eOverProtect == _licenseProject.CurrentEnvironmentMode)
					&& _licenseProject.Project.ProjectType.FirstDongleUsed
					&& EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel)
					&& _licenseProject.Project.ProjectType.CreateSPDongle )
				{
					return Resources.IDS_VIEW_PAGE_GO_SELECT_TASK_BUTTON;
				}
				return Resources.IDS_VIEW_PAGE_BACK_BUTTON;
			}
		}

		#endregion

		#region SelectedLicense

		/// <summary>
		/// Stored on the project and shared with other pages. The setter makes no equality check,
		/// so every assignment rebuilds the option tabs and notifies, and a non-null value clears
		/// the child selection.
		/// </summary>
		public License SelectedLicense
		{
			get
			{
				return _licenseProject.Project.SelectedLicense; 
			}
			set
			{
				_licenseProject.Project.SelectedLicense = value;
				if (value != null)
					SelectedChildItem = null;
				UpdateLicenseOptions();
				OnPropertyChanged("SelectedLicense");
			}
		}

		#endregion

		#region SelectedLicenseCodeProtectionDisabled

		public Boolean SelectedLicenseCodeProtectionDisabled
		{
			get
			{
				return (null != SelectedLicense)
					? SelectedLicense.CodeProtectionDisabled
					: false;
			}
		}

		#endregion

		#region NextButtonVisible

		public Boolean NextButtonVisible
		{
			// Hidden only in replication mode.
			get { return (EEnvironmentMode.eReplication != _licenseProject.CurrentEnvironmentMode); }
		}

		#endregion

		#region MessageTextChangeButtonVisible

		public Boolean MessageTextChangeButtonVisible
		{
			get
			{
				// Hidden in both replication and update modes.
				return (EEnvironmentMode.eReplication != _licenseProject.CurrentEnvironmentMode && EEnvironmentMode.eUpdate != _licenseProject.CurrentEnvironmentMode);
			}
		}

		#endregion

		#region SelectedLicenseName

		public String SelectedLicenseName
		{
			get
			{
				return (null != SelectedLicense
					? SelectedLicense.Name
					: String.Empty);
			}
		}

		#endregion

		#region SelectedChildItem

		public ProtectedModule SelectedChildItem
		{
			get 
			{
				return _selectedChildItem; 
			}
			// Setting a non-null module clears SelectedLicense. Setting null leaves the license
			// selection alone.
			set
			{
				if (value != null)
				{
					SelectedLicense = null;
				}
				_selectedChildItem = value;
				OnPropertyChanged("SelectedChildItem");
			}
		}

		#endregion

		#region Applications

		public ReadOnlyObservableCollection<License> Applications
		{
			get
			{
				if (null == _applications)
					_applications = _licenseProject.Project.Licenses;

				return _applications;
			}
		}

		#endregion

		#region EditOptionsOnly

		public Boolean EditOptionsOnly
		{
			// A finished project allows only option editing, with no add or remove.
			get { return (_licenseProject.Project.FinishedProject); }
		}

		#endregion

		#region SaveChangedOptions

		public Boolean SaveChangedOptions
		{
			get;
			set;
		}

		#endregion

		#region DongleModeSaveChangesButtonsVisible

		public Boolean DongleModeSaveChangesButtonsVisible
		{
			get
			{
				// Only replication mode shows the dongle-mode save buttons.
				return (EEnvironmentMode.eReplication == _licenseProject.CurrentEnvironmentMode);
			}
		}

		#endregion

		#region IsDongleModeAvailable

		public Boolean IsDongleModeAvailable
		{
			get
			{
				// Also requires that the helper reports dongle mode for the first dongle model.
				return DongleModeSaveChangesButtonsVisible && 
					EDongleModelHelper.DongleModeUsed(_licenseProject.Project.ProjectType.FirstDongleModel);
			}
		}

		#endregion

		#region ShowDongleGeneralFieldsButtonVisible

		public Boolean ShowDongleGeneralFieldsButtonVisible
		{
			get
			{
				return (EEnvironmentMode.eOverProtect != _licenseProject.CurrentEnvironmentMode);
			}
		}
		#endregion

		#region LicensingOptionsVisible

		public Boolean LicensingOptionsVisible
		{
			get
			{
				// Needs the first dongle in use, together with an unfinished project or
				// replication or update mode.
				return (_licenseProject.Project.ProjectType.FirstDongleUsed
					&&(false == _licenseProject.Project.FinishedProject
						|| EEnvironmentMode.eReplication == _licenseProject.CurrentEnvironmentMode
						|| EEnvironmentMode.eUpdate == _licenseProject.CurrentEnvironmentMode));
			}
		}

		#endregion

		#region AdditionalLicensingOptionsCommand

		public ICommand AdditionalLicensingOptionsCommand
		{
			get
			{
				return new RelayCommand<Object>(
					obj => FlipPage(EFlipCause.eFlipAdditionalLicensingOptions),
					obj => (null != SelectedLicense));
			}
		}

		#endregion
		
		#region AdditionalLicensingOptionsVisible

		public Boolean AdditionalLicensingOptionsVisible
		{
			get
			{
				// Excluding replication and update reduces this to first dongle used and project
				// unfinished.
				return (LicensingOptionsVisible
					&& EEnvironmentMode.eReplication != _licenseProject.CurrentEnvironmentMode
					&& EEnvironmentMode.eUpdate != _licenseProject.CurrentEnvironmentMode);
			}
		}

		#endregion

		#region ProtectingOptionsVisible

		public Boolean ProtectingOptionsVisible
		{
			get
			{
				// Hidden only for a finished project outside over-protect mode.
				return (false == _licenseProject.Project.FinishedProject
					||EEnvironmentMode.eOverProtect == _licenseProject.CurrentEnvironmentMode);
			}
		}

		#endregion

		#region AdditionalAutoprotectionOptionsVisible

		public Boolean AdditionalAutoprotectionOptionsVisible
		{
			get
			{
				// Shown only for a PE-format license in a local-protection project, which is the
				// same pairing that CanAddApp refuses.
				return (ProtectingOptionsVisible
					&& null != SelectedLicense
					&& SelectedLicense.PEFormat
					&& _licenseProject.Project.ProjectType.LocalProtection);
			}
		}

		#endregion

		#region AdditionalAutoprotectionOptionsCommand

		public ICommand AdditionalAutoprotectionOptionsCommand
		{
			get
			{
				return new RelayCommand<Object>(
					obj => FlipPage(EFlipCause.eFlipAdditionalProtectingOptions),
					obj => (null != SelectedLicense));
			}
		}

		#endregion

		#region ViewCommandLineCommand

		public ICommand ViewCommandLineCommand
		{
			get
			{
				// Needs a license argument and no validation errors.
				return new RelayCommand<License>(
					ViewCommandLine,
					(lic) => null != lic && !HasErrors);
			}
		}

		private void ViewCommandLine(License lic)
		{
			MessageBox.Show(lic.GetCommandLine(true), Resources.IDS_VIEW_PAGE_APPLICATION_SELECT_CMD_LINE);
			DCAOption.Reset();
		}

		#endregion

		#region MessageTextChangeCommand

		public ICommand MessageTextChangeCommand
		{
			get
			{
				return new RelayCommand<Object>(
					obj => FlipPage(EFlipCause.eFlipChangeMessageText),
					obj => (_licenseProject.Project.Licenses.Any()));
			}
		}

		#endregion

		private void UpdateLicenseOptions()
		{
			OnPropertyChanged("SelectedLicenseName");
			OnPropertyChanged("SelectedLicenseCodeProtectionDisabled");

			// The tab index is saved before Clear and restored after the three option view models
			// are added, so rebuilding for a new license keeps the user on the same tab. With no
			// license selected, the collection stays empty.
			UInt32 index = SelectedTabIndex;
			OptionCollection.Clear();
			if (SelectedLicense != null)
			{
				OptionCollection.Add(new OptionsLicensingViewModel(SelectedLicense));
				OptionCollection.Add(new OptionsProtectionViewModel(SelectedLicense, this));
				OptionCollection.Add(new OptionsServiceViewModel(SelectedLicense));
			}
			SelectedTabIndex = index;
			OnPropertyChanged("SelectedTabIndex");
		}

		#region IsMainWindowFocused

		private bool _isMainWindowFocused;
		public bool IsMainWindowFocused
		{
			get { return _isMainWindowFocused; }
			// Notifies on every assignment, even when the value does not change.
			set { _isMainWindowFocused = value; OnPropertyChanged("IsMainWindowFocused"); }
		}

		#endregion
    }
}
