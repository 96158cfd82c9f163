/*
 * Backs a WPF page that edits dongle licence fields and writes each bound value straight into the
 * shared DongleGVDFields object. The product and serial number come either from a loaded
 * serial-number file (file input mode) or from typed input. Hardware binding, replacement, VM
 * guard and time-source setters cross-update one another and raise change notifications so
 * dependent controls re-read their state. Several getters also change state as they are read: the
 * Enabled flags and the replacement-count list. GetSPFields runs at the end: it validates, stores
 * the choices in application settings and returns a new fields object built from the chosen serial
 * number.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using Properties = LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
	/// <summary>
	/// Setters report bad input by throwing an Exception with a localized message, so callers must
	/// expect exceptions from plain property assignments.
	/// </summary>
	internal class DongleSPFieldsViewModel : ViewModelBase
	{
		/// <summary>
		/// The model every property reads and writes. GetSPFields replaces it, so later reads see
		/// the replacement object.
		/// </summary>
		private DongleGVDFields _gvdFields;

		#region Constructor
		/// <summary>
		/// _gvdFields must be assigned first, because loading the file sets
		/// AvailableMasterProducts, and that cascades into writes to _gvdFields.TrialProductInfo.
		/// </summary>
		public DongleSPFieldsViewModel(DongleGVDFields spFields)
		{
			_gvdFields = spFields;

			_gvdSerialNumber = _gvdFields.SerialNumber.FullSerial;
			bool isGSPLoadedSuccessfully = false;

			// The last file that loaded successfully is reloaded quietly (showMessage false), so a
			// stale path only falls back to the placeholder list and shows no error.
			if (!String.IsNullOrEmpty(Properties.Settings.Default.LatestVDGSPFileRoute))
			{
				isGSPLoadedSuccessfully = GVDLoadGSPFromSelectedFile(Properties.Settings.Default.LatestVDGSPFileRoute, false);
			}

			// If the load failed, the list holds just the Empty placeholder, so First() below and
			// the combo boxes always have one item to show.
			if (!isGSPLoadedSuccessfully)
			{
				GVDLoadedProducts = new List<GVDProductViewModel> { GVDProductViewModel.Empty };
			}

			// The setter also picks the product's first serial and sets the trial flags, so a
			// default selection exists even in manual mode.
			GVDSelectedProduct = GVDLoadedProducts.First();

			GVDProductFileInputMode = Properties.Settings.Default.LatestVDSerialFileInputMode;
			// In file mode, when the incoming dongle serial appears in a loaded product, that
			// product and serial replace the default first-item selection.
			if (GVDProductFileInputMode && !string.IsNullOrEmpty(_gvdSerialNumber))
			{
				if (isGSPLoadedSuccessfully)
				{
					GVDProductViewModel selectedGspProduct = GVDLoadedProducts.FirstOrDefault(p => p.SerialNumbers.Contains(_gvdSerialNumber));
					if (selectedGspProduct != null)
					{
						GVDSelectedProduct = selectedGspProduct;
						GVDSelectedSerialNumber = _gvdSerialNumber;
					}					
				}
			}

			// A non-empty stored password means the user chose to keep it earlier; GetSPFields
			// saves the password only while this is true.
			SaveGVDProxyPassword = !string.IsNullOrEmpty(Properties.Settings.Default.LatestVDProxyPassword);
		}
		#endregion // Constructor

		#region Validation
		/// <summary>
		/// The check fails only in file mode while the selected serial is still the "not loaded"
		/// placeholder text, the value the Empty product supplies. Manual mode is always valid
		/// here.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return (Properties.Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_NOT_LOADED != this.GVDSelectedSerialNumber) || !GVDProductFileInputMode;
			}
		}

		/// <summary>
		/// Throws rather than returning a result. The emptiness check can be turned off for
		/// optional fields, and the length check tests against DongleGVDFields.MaxLength. Example:
		/// a MaxLength of 50 rejects a 51-character value with a message naming the range 0 to 50.
		/// </summary>
		private void CheckGVDValue(string strValue, bool checkIfEmpty = true, bool checkLength = true)
		{
			if (checkIfEmpty && String.IsNullOrEmpty(strValue))
			{
				throw new Exception(Properties.Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
			}

			if (checkLength && (strValue.Length > (uint)DongleGVDFields.MaxLength))
			{
				throw new Exception(String.Format(Properties.Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, 0, DongleGVDFields.MaxLength));
			}
		}
		#endregion // Validation

		#region GVD product and serial number
		public bool GVDProductFileInputMode { get; set; }

		/// <summary>
		/// A new RelayCommand is built on each read. It can run only in file input mode.
		/// </summary>
		public ICommand GVDLoadGSPFileCommand
		{
			get
			{
				return new RelayCommand<object>(o => GVDLoadGSPFile(),
										o => GVDProductFileInputMode);
			}
		}

		/// <summary>
		/// Shows a single-file open dialog that starts at the last used path. The stored route
		/// changes only if the chosen file yields at least one product.
		/// </summary>
		private void GVDLoadGSPFile()
		{
			var files = FileOpenDlgEngine.OpenFile(Properties.Resources.IDS_MODEL_FILE_DIALOG_TITLE_SERIAL_NUMBERS,
												   Properties.Resources.IDS_MODEL_FILTER_GSP,
												   Properties.Settings.Default.LatestVDGSPFileRoute,
												   Properties.Resources.IDS_MODEL_EXTENSION_GSP, false);

			if (files.Count > 0 && GVDLoadGSPFromSelectedFile(files[0].Route))
			{
				// Reload re-reads the stored settings first, so the Save below writes the stored
				// values plus the new route.
				Properties.Settings.Default.Reload();
				Properties.Settings.Default.LatestVDGSPFileRoute = files[0].Route;
				Properties.Settings.Default.Save();

				// GVDLoadedProducts has a plain private setter, so the notification for the new
				// list must be raised by hand here.
				OnPropertyChanged("GVDLoadedProducts");

				GVDSelectedProduct = GVDLoadedProducts.First();
			}
		}

		/// <summary>
		/// Replaces the product list with wrapped file entries and rebuilds the master candidates.
		/// Returns true only when the file produced at least one product.
		/// </summary>
		private bool GVDLoadGSPFromSelectedFile(string gspFileRoute, bool showMessage = true)
		{
			GVDLoadedProducts = SerialNumbersFileEngine.LoadFromFile(gspFileRoute, showMessage).Select(p => new GVDProductViewModel(p)).ToList();

			bool isLoaded = GVDLoadedProducts.Any();

			// Master candidates are the non-demo products, falling back to all products when every
			// one is a demo. Example: [Demo A, B, C] gives [B, C], and [Demo A] gives [Demo A].
			AvailableMasterProducts = GVDLoadedProducts.Where(p => !p.IsDemo);

			if (!AvailableMasterProducts.Any())
			{
				AvailableMasterProducts = GVDLoadedProducts;
			}

			return isLoaded;
		}

        /// <summary>
        /// Gives a one-item placeholder list when no product is selected, so the serial combo box
        /// is never bound to null.
        /// </summary>
        public IEnumerable<string> GVDLoadedSerialNumbers
        {
            get
            {
                if (this.GVDSelectedProduct == null)
                    return new[] { Properties.Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_NOT_LOADED };

                return GVDSelectedProduct.SerialNumbers;
            }
        }

		private IEnumerable<GVDProductViewModel> _availableMasterProducts;
		private GVDProductViewModel _gvdSelectedProduct;
		private GVDProductViewModel _selectedMasterProduct;
		private IEnumerable<string> _masterSerialNumbers;

		public IEnumerable<GVDProductViewModel> GVDLoadedProducts { get; private set; }

		public string GVDSelectedSerialNumber { get; set; }

		/// <summary>
		/// The order matters: the serial list is refreshed before its first entry is chosen.
		/// Assigning null only stores and notifies, and leaves the serial and trial info untouched.
		/// </summary>
		public GVDProductViewModel GVDSelectedProduct
		{
			get { return _gvdSelectedProduct; }
			set
			{
                _gvdSelectedProduct = value;
                OnPropertyChanged("GVDSelectedProduct");
		        if (_gvdSelectedProduct != null)
		        {
                    OnPropertyChanged("GVDLoadedSerialNumbers");
		            GVDSelectedSerialNumber = _gvdSelectedProduct.SerialNumbers.First();
                    OnPropertyChanged("GVDSelectedSerialNumber");
                    // A demo product marks the licence as trial and needs a master product. The
                    // first non-demo entry is chosen, or the first entry if all are demos, and its
                    // first serial is copied. For a non-demo product, any earlier master info is
                    // left as it was.
                    _gvdFields.TrialProductInfo.UseTrialGVD = _gvdSelectedProduct.IsDemo;
		            if (_gvdFields.TrialProductInfo.UseTrialGVD)
		            {
                        var masterProduct = GVDLoadedProducts.FirstOrDefault(p => !p.IsDemo);
                        if (masterProduct == null)
                        {
                            masterProduct = GVDLoadedProducts.First();
                        }
                        _gvdFields.TrialProductInfo.MasterProductName = masterProduct.Product.Name;
                        _gvdFields.TrialProductInfo.MasterProductNumber = (uint)masterProduct.Product.Number;
                        _gvdFields.TrialProductInfo.MasterSerialNumber = masterProduct.Product.SerialNumbers.First();
                        // The master serial has already been set to this product's first serial,
                        // so the MasterSerialNumbers setter finds it in the list and keeps it.
                        SelectedMasterProduct = masterProduct;
		            }
		        }
			}
		}

		/// <summary>
		/// An empty sequence is swapped for the Empty placeholder, so SelectedMasterProduct always
		/// gets an item. With the placeholder, its null Product skips the trial-info writes.
		/// </summary>
		public IEnumerable<GVDProductViewModel> AvailableMasterProducts
		{
			get { return _availableMasterProducts; }
			private set
			{
				_availableMasterProducts = value;

				if (!_availableMasterProducts.Any())
				{
					_availableMasterProducts = new[] { GVDProductViewModel.Empty };
				}

				SelectedMasterProduct = _availableMasterProducts.FirstOrDefault();

				OnPropertyChanged("AvailableMasterProducts");
			}
		}

		/// <summary>
		/// Copies the master's name and number into the trial info, then refreshes the master
		/// serial list. A null value or a placeholder with no Product changes only the selection.
		/// </summary>
		public GVDProductViewModel SelectedMasterProduct
		{
			get { return _selectedMasterProduct; }
			set
			{
				_selectedMasterProduct = value;

				if (_selectedMasterProduct != null && _selectedMasterProduct.Product != null)
				{
					_gvdFields.TrialProductInfo.MasterProductName = _selectedMasterProduct.Product.Name;
					_gvdFields.TrialProductInfo.MasterProductNumber = (uint)_selectedMasterProduct.Product.Number;

					MasterSerialNumbers = _selectedMasterProduct.SerialNumbers;
				}

				OnPropertyChanged("SelectedMasterProduct");
			}
		}

		/// <summary>
		/// The current master serial is kept if the new list contains it; otherwise the first
		/// serial of the new list takes its place.
		/// </summary>
		public IEnumerable<string> MasterSerialNumbers
		{
			get { return _masterSerialNumbers; }
			private set
			{
				_masterSerialNumbers = value;
				OnPropertyChanged("MasterSerialNumbers");

				if (!_masterSerialNumbers.Contains(SelectedMasterSerial))
				{
					SelectedMasterSerial = _masterSerialNumbers.First();
				}
			}
		}

		/// <summary>
		/// Has no backing field: the value lives in _gvdFields.TrialProductInfo. The getter returns
		/// empty only while _gvdFields is null.
		/// </summary>
		public string SelectedMasterSerial
		{
			get
			{
				if (_gvdFields == null) return string.Empty;
				return _gvdFields.TrialProductInfo.MasterSerialNumber;
			}

			set
			{
				_gvdFields.TrialProductInfo.MasterSerialNumber = value;
				OnPropertyChanged("SelectedMasterSerial");
			}
		}

		private string _gvdSerialNumber;
		/// <summary>
		/// Typing is accepted only in manual mode. The value is formatted and stored first, then
		/// the raw input is checked for emptiness only, with no length limit. In file mode the
		/// change notification still fires, so the view falls back to the stored value.
		/// </summary>
		public string GVDSerialNumber
		{
			get { return _gvdSerialNumber; }
			set
			{
				if (!GVDProductFileInputMode)
				{
					_gvdSerialNumber = Model.GVDSerialNumber.FormatSerialNumber(value, false);
					CheckGVDValue(value, true, false);
				}

				OnPropertyChanged("GVDSerialNumber");
			}
		}

		private uint _programNumber;
		/// <summary>
		/// In file mode with a real product selected, the number comes from that product and
		/// _programNumber is ignored. In manual mode the typed value is passed through
		/// DongleApplicationNumber before it is stored.
		/// </summary>
		public uint ProductNumber
		{
			get
			{
				if (!GVDProductFileInputMode || GVDSelectedProduct == null || GVDSelectedProduct.Product == null)
				{
					return _programNumber;
				}

				return (uint)GVDSelectedProduct.Product.Number;
			}
			set
			{
				if (!GVDProductFileInputMode)
				{
					_programNumber = new DongleApplicationNumber(value).ApplicationNumber;
				}
				else
				{
					_programNumber = value;
				}
                
				OnPropertyChanged("ProductNumber");
			}
		}

		/// <summary>
		/// In file mode the input is dropped, and the notification makes the view show the stored
		/// name again. GetSPFields takes the name from the selected product in that mode.
		/// </summary>
		public string GVDDeveloperProductName
		{
			get
			{
				return _gvdFields.DeveloperProductName;
			}
			set
			{
				if (!GVDProductFileInputMode)
				{
					CheckGVDValue(value);
					_gvdFields.DeveloperProductName = value;
				}
				OnPropertyChanged("GVDDeveloperProductName");
			}
		}
		#endregion // GVD product and serial number

		#region General attributes

		/// <summary>
		/// Each general attribute must be non-empty and within MaxLength. A failed check throws
		/// before the model is touched.
		/// </summary>
		public string GVDDeveloperName
		{
			get
			{
				return _gvdFields.DeveloperName;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.DeveloperName = value;
				OnPropertyChanged("GVDDeveloperName");
			}
		}

		public string GVDDeveloperCompany
		{
			get
			{
				return _gvdFields.DeveloperCompany;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.DeveloperCompany = value;
				OnPropertyChanged("GVDDeveloperCompany");
			}
		}

		public string GVDDeveloperEMail
		{
			get
			{
				return _gvdFields.DeveloperEMail;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.DeveloperEMail = value;
				OnPropertyChanged("GVDDeveloperEMail");
			}
		}

		public string GVDServerURL
		{
			get
			{
				return _gvdFields.ActivationServerURL;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.ActivationServerURL = value;
				OnPropertyChanged("GVDServerURL");
			}
		}
		#endregion // General attributes

		#region Advanced fields

		/// <summary>
		/// Raises no change notification. The proxy fields below read this flag only when their own
		/// values are set.
		/// </summary>
		public bool GVDUseProxy
		{
			get
			{
				return _gvdFields.UseProxy;
			}
			set
			{
				_gvdFields.UseProxy = value;
			}
		}

		/// <summary>
		/// The address is validated only while the proxy is enabled. It is stored in both cases, so
		/// a value entered with the proxy off is kept unchecked.
		/// </summary>
		public string GVDProxyURL
		{
			get
			{
				return _gvdFields.ProxyAddress;
			}
			set
			{
				if (GVDUseProxy)
				{
					CheckGVDValue(value);
				}
				_gvdFields.ProxyAddress = value;
			}
		}

		public string GVDProxyLogin
		{
			get
			{
				return _gvdFields.ProxyLogin;
			}
			// Login and password may be empty, but while the proxy is on they are still
			// length-checked. The false argument turns off only the emptiness check.
			set
			{
				if (GVDUseProxy)
				{
					CheckGVDValue(value, false);
				}
				_gvdFields.ProxyLogin = value;
			}
		}

		public bool SaveGVDProxyPassword { get; set; }

		public string GVDProxyPassword
		{
			get
			{
				return _gvdFields.ProxyPassword;
			}
			set
			{
				if (GVDUseProxy)
				{
					CheckGVDValue(value, false);
				}
				_gvdFields.ProxyPassword = value;
			}
		}

		private ICommand _proxyPasswordChangedCommand;
		/// <summary>
		/// Built once and cached, unlike the other commands. WPF's PasswordBox.Password is not a
		/// dependency property, so the view sends the change event here.
		/// </summary>
		public ICommand GVDProxyPasswordChangedCommand
		{
			get
			{
				return _proxyPasswordChangedCommand ?? (_proxyPasswordChangedCommand = new RelayCommand<RoutedEventArgs>(GVDProxyPasswordChanged));
			}
		}

		/// <summary>
		/// Reads the password from the event source. Any other source type is ignored.
		/// </summary>
		private void GVDProxyPasswordChanged(RoutedEventArgs args)
		{
			var passwordBox = args.Source as PasswordBox;

			if (passwordBox != null)
			{
				GVDProxyPassword = passwordBox.Password;
			}
		}

		public string GVDUserName
		{
			get
			{
				return _gvdFields.UserName;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.UserName = value;
				OnPropertyChanged("GVDUserName");
			}
		}

		public string GVDUserCompany
		{
			get
			{
				return _gvdFields.UserCompany;
			}
			set
			{
				CheckGVDValue(value);
				_gvdFields.UserCompany = value;
				OnPropertyChanged("GVDUserCompany");
			}
		}
		#endregion // Advanced fields

		#region Hardware bindings

		/// <summary>
		/// Replacement makes sense only with at least two bound components. Example: with only CPU
		/// bound the count is 1 and this returns true, so every "allow replace" option is disabled.
		/// </summary>
		private bool NotEnoughComponentsChosenForEnableReplace()
		{
			int chosenComponentsToBind = 0;

			if (GVDBindCpu) 
				chosenComponentsToBind++;
			
			if (GVDBindHdd) 
				chosenComponentsToBind++;
			
			if (GVDBindDvd) 
				chosenComponentsToBind++;
			
			if (GVDBindOs) 
				chosenComponentsToBind++;
			
			if (GVDBindMotherboard)
				chosenComponentsToBind++;
			
			if (GVDBindMacAddress)
				chosenComponentsToBind++;

			if (chosenComponentsToBind < 2)
			{
				return true;
			}

			return false;
		}
         
		public bool GVDBindCpu
		{
			get
			{
				return _gvdFields.BindCpu;
			}
			set
			{
				// Unbinding a component first clears its replace permission. Every Enabled flag is
				// then re-announced, because the bound count decides all of them.
				if (value == false)
				{
					GVDAllowReplaceCpu = false;
				}

				_gvdFields.BindCpu = value;
				OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
                OnPropertyChanged("GVDAllowReplaceOsEnabled");
                OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}

		public bool GVDAllowReplaceCpu
		{
			get
			{
				return _gvdFields.AllowReplaceCpu;
			}
			set
			{
				_gvdFields.AllowReplaceCpu = value;
				OnPropertyChanged("GVDAllowReplaceCpu");

				// A change in permissions changes how many components may be replaced, so the list
				// and the chosen maximum are re-read.
				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}


		/// <summary>
		/// Reading has a side effect: whenever this returns false, it also clears
		/// GVDAllowReplaceCpu. The other five Enabled getters follow the same pattern, so a binding
		/// refresh can reset permissions.
		/// </summary>
		public bool GVDAllowReplaceCpuEnabled
		{
			get
			{
				if (GVDBindCpu == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceCpu = false;
					return false;
				}

				return true;
			}
		}

		public bool GVDBindHdd
		{
			get
			{
				return _gvdFields.BindHdd;
			}
			set
			{				
				if (value == false)
				{
					GVDAllowReplaceHdd = false;
				}

				_gvdFields.BindHdd = value;
				OnPropertyChanged("GVDBindHdd");
                OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
                OnPropertyChanged("GVDAllowReplaceOsEnabled");
                OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}

		public bool GVDAllowReplaceHdd
		{
			get
			{
				return _gvdFields.AllowReplaceHdd;
			}
			set
			{
				_gvdFields.AllowReplaceHdd = value;
				OnPropertyChanged("GVDAllowReplaceHdd");

				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}

		public bool GVDAllowReplaceHddEnabled
		{
			get
			{
				if (GVDBindHdd == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceHdd = false;
					return false;
				}

				return true;
			}
		}
		
		public bool GVDBindDvd
		{
			get
			{
				return _gvdFields.BindDvd;
			}
			set
			{
				if (value == false)
				{
					GVDAllowReplaceDvd = false;
				}

				_gvdFields.BindDvd = value;
				OnPropertyChanged("GVDBindDvd");
                OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
                OnPropertyChanged("GVDAllowReplaceOsEnabled");
                OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}

		public bool GVDAllowReplaceDvd
		{
			get
			{
				return _gvdFields.AllowReplaceDvd;
			}
			set
			{
				_gvdFields.AllowReplaceDvd = value;
				OnPropertyChanged("GVDAllowReplaceDvd");

				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}

		public bool GVDAllowReplaceDvdEnabled
		{
			get
			{
				if (GVDBindDvd == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceDvd = false;
					return false;
				}

				return true;
			}
		}

		public bool GVDBindOs
		{
			get
			{
				return _gvdFields.BindOs;
			}
			set
			{
				if (value == false)
				{
					GVDAllowReplaceOs = false;
				}

				_gvdFields.BindOs = value;
				OnPropertyChanged("GVDBindOs");
                OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
                OnPropertyChanged("GVDAllowReplaceOsEnabled");
                OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}

		public bool GVDAllowReplaceOs
		{
			get
			{
				return _gvdFields.AllowReplaceOs;
			}
			set
			{
				_gvdFields.AllowReplaceOs = value;
				OnPropertyChanged("GVDAllowReplaceOs");

				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}

		public bool GVDAllowReplaceOsEnabled
		{
			get
			{
				if (GVDBindOs == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceOs = false;
					return false;
				}

				return true;
			}
		}

		public bool GVDBindMotherboard
		{
			get
			{
				return _gvdFields.BindMotherboard;
			}
			set
			{
				if (value == false)
				{
					GVDAllowReplaceMotherboard = false;
				}

				_gvdFields.BindMotherboard = value;
				OnPropertyChanged("GVDBindMotherboard");
                OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
                OnPropertyChanged("GVDAllowReplaceOsEnabled");
                OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}

		public bool GVDAllowReplaceMotherboard
		{
			get
			{
				return _gvdFields.AllowReplaceMotherboard;
			}
			set
			{
				_gvdFields.AllowReplaceMotherboard = value;
				OnPropertyChanged("GVDAllowReplaceMotherboard");

				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}

		public bool GVDAllowReplaceMotherboardEnabled
		{
			get
			{
				if (GVDBindMotherboard == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceMotherboard = false;
					return false;
				}

				return true;
			}
		}

		public bool GVDBindMacAddress
		{
			get
			{
				return _gvdFields.BindMacAddress;
			}
			set
			{
				if (value == false)
				{
					GVDAllowReplaceMacAddress = false;
				}

				_gvdFields.BindMacAddress = value;
				OnPropertyChanged("GVDBindMacAddress");
                OnPropertyChanged("GVDBindCpu");
                OnPropertyChanged("GVDAllowReplaceCpuEnabled");
                OnPropertyChanged("GVDAllowReplaceHddEnabled");
                OnPropertyChanged("GVDAllowReplaceDvdEnabled");
			    OnPropertyChanged("GVDAllowReplaceOsEnabled");
			    OnPropertyChanged("GVDAllowReplaceMotherboardEnabled");
			    OnPropertyChanged("GVDAllowReplaceMacAddressEnabled");
			}
		}
		
		public bool GVDAllowReplaceMacAddress
		{
			get
			{
				return _gvdFields.AllowReplaceMacAddress;
			}
			set
			{
				_gvdFields.AllowReplaceMacAddress = value;
				OnPropertyChanged("GVDAllowReplaceMacAddress");

				OnPropertyChanged("MaxComponentsToReplaceList");
				OnPropertyChanged("GVDMaxNumberPcComponentsAllowedForChange");
			}
		}

		public bool GVDAllowReplaceMacAddressEnabled
		{
			get
			{
				if (GVDBindMacAddress == false || NotEnoughComponentsChosenForEnableReplace())
				{
					GVDAllowReplaceMacAddress = false;
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// True when none of the six components is bound. GetSPFields rejects that case.
		/// </summary>
		private bool NotChosenAnyPcComponentsToBind()
		{
			if (GVDBindCpu || GVDBindHdd || GVDBindDvd || GVDBindOs || GVDBindMotherboard || GVDBindMacAddress)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when any of the six replace permissions is set. GetSPFields uses it to catch
		/// permissions left without a maximum.
		/// </summary>
		public bool ThereAreComponentsAllowedForChange()
		{
			if (GVDAllowReplaceCpu || GVDAllowReplaceHdd || GVDAllowReplaceDvd || GVDAllowReplaceOs || GVDAllowReplaceMotherboard || GVDAllowReplaceMacAddress)
			{
				return true;
			}

			return false;
		}
		#endregion // Hardware bindings

		#region Hardware substitution

		// Maximal number of components allowed for replace
		public IList<byte> MaxComponentsToReplaceList
		{
			// Builds the choices 0 to n-1 for n allowed components, and lowers the stored maximum
			// when it exceeds the top choice. Example: with 3 allowed the list is {0,1,2}, and a
			// stored 3 becomes 2. With 0 or 1 allowed the list is {0} and any positive maximum
			// becomes 0.
			get
			{
				// Computing components allowed for change
				byte numComponentsToReplace = 0;

				if (GVDAllowReplaceCpu) 
					numComponentsToReplace++;
				
				if (GVDAllowReplaceHdd) 
					numComponentsToReplace++;
				
				if (GVDAllowReplaceDvd) 
					numComponentsToReplace++;
				
				if (GVDAllowReplaceOs)
					numComponentsToReplace++;
				
				if (GVDAllowReplaceMotherboard)
					numComponentsToReplace++;
				
				if (GVDAllowReplaceMacAddress)
					numComponentsToReplace++;

				// Computing acceptable drop values
				IList<byte> numMaxComponentsAllowedToReplaceList = new List<byte> { 0 };

				for (byte i = 1; i < numComponentsToReplace; i++)
				{
					numMaxComponentsAllowedToReplaceList.Add(i);
				}

				if ((GVDMaxNumberPcComponentsAllowedForChange > 0) && (GVDMaxNumberPcComponentsAllowedForChange > numMaxComponentsAllowedToReplaceList.Count - 1)) 
				{
					GVDMaxNumberPcComponentsAllowedForChange = (byte)(numMaxComponentsAllowedToReplaceList.Count - 1);
				}

				return numMaxComponentsAllowedToReplaceList;
			}
		}

		public byte GVDMaxNumberPcComponentsAllowedForChange
		{
			get
			{
				return _gvdFields.MaxNumberPcComponentsAllowedForChange;
			}
			// Stores without clamping; the list getter above keeps the value in range when it is
			// read.
			set
			{
				_gvdFields.MaxNumberPcComponentsAllowedForChange = value;
				OnPropertyChanged("MaxNumberPcComponentsAllowedForChange");
			}
		}
		#endregion // Hardware substitution

		#region Driver Only Mode

		public bool GVDDriversOnly
		{
			get
			{
				return _gvdFields.DriverOnlyMode;
			}
			set
			{
				_gvdFields.DriverOnlyMode = value;
				OnPropertyChanged("GVDDriversOnly");
			}
		}
		#endregion // Driver Only Mode

		#region VM Guard
		
		public bool GVDPreventRunningVm
		{
			get
			{
				return _gvdFields.PreventRunningVm;
			}
			// Running and copying protection exclude each other. Turning on running protection
			// clears copying protection, and the copying checkbox's Enabled state is re-announced.
			set
			{
				_gvdFields.PreventRunningVm = value;
				
				if (value) 
				{
					GVDPreventCopyingVm = false;
				}
	
				OnPropertyChanged("GVDPreventRunningVm");
				OnPropertyChanged("GVDPreventCopyingVm");
                OnPropertyChanged("GVDPreventCopyingVmEnabled");
			}
		}

		public bool GVDPreventCopyingVm
		{
			get
			{
				return _gvdFields.PreventCopyingVm;
			}
			// Copying protection needs CPU and motherboard bound and not replaceable. The bind
			// setters do not clear permissions when set to true, so they are cleared here
			// explicitly.
			set
			{
				_gvdFields.PreventCopyingVm = value;
				
				if (value) 
				{
					GVDBindCpu = true;         // Force binding to CPU
					GVDBindMotherboard = true; // Force binding to motherboard
					GVDAllowReplaceCpu = false;
					GVDAllowReplaceMotherboard = false;
				}

				OnPropertyChanged("GVDPreventCopyingVm");
				OnPropertyChanged("GVDBindCpu");
				OnPropertyChanged("GVDBindMotherboard");
				OnPropertyChanged("GVDAllowReplaceCpu");
				OnPropertyChanged("GVDAllowReplaceMotherboard");
			}
		}

		public bool GVDPreventCopyingVmEnabled // "Prevent running/copying VM" are mutually exclusive, so
		{                                      // either of them must disable another one
			get
			{
				return !GVDPreventRunningVm;
			}
		}

		#endregion // VM Guard

		#region Time Hack Protection

		/// <summary>
		/// Time-back protection is derived from the source flags and written straight to the model,
		/// which skips the confirmation prompt in GVDTimeBackProtection. When this flag is turned
		/// off, protection follows the remaining choice: off for internet-only, on for OS-only.
		/// Turning it on from off switches protection on.
		/// </summary>
		public bool GVDTimeFromInetOrOs
		{
			get 
			{
				return _gvdFields.TimeFromInetOrOs;
			}
			set 
			{
				if (value == false)
				{
					if (GVDTimeFromInetOnly)
					{
						_gvdFields.TimeBackProtection = false; 
					}

					if (GVDTimeFromOsOnly) 
					{
						_gvdFields.TimeBackProtection = true; 
					}
				}

				if (value == true) 
				{
					if (_gvdFields.TimeFromInetOrOs == false)
					{
						_gvdFields.TimeBackProtection = true;
					}
				}

				_gvdFields.TimeFromInetOrOs = value;
				OnPropertyChanged("GVDTimeFromInetOrOs");
				OnPropertyChanged("GVDTimeBackProtection");
			}
		}

		/// <summary>
		/// Internet-only time turns protection off, and leaving it turns protection on.
		/// </summary>
		public bool GVDTimeFromInetOnly
		{
			get 
			{
				return _gvdFields.TimeFromInetOnly;
			}
			set 
			{
				if (value) 
				{
					// TimeBackProtection disabled by local INet time
					_gvdFields.TimeBackProtection = false; 
				}
				else 
				{
					// TimeBackProtection enabled by OS time
					_gvdFields.TimeBackProtection = true; 
				}

				_gvdFields.TimeFromInetOnly = value;
				OnPropertyChanged("GVDTimeFromInetOnly");
				OnPropertyChanged("GVDTimeBackProtection");
			}
		}

		public bool GVDTimeFromOsOnly
		{
			get 
			{
				return _gvdFields.TimeFromOsOnly;
			}
			// Protection stays on if OS-only is being set or the combined source is still active.
			// Otherwise it is turned off.
			set 
			{
				if (value || GVDTimeFromInetOrOs) 
				{
					_gvdFields.TimeBackProtection = true;
				}
				else 
				{
					_gvdFields.TimeBackProtection = false;
				}

				_gvdFields.TimeFromOsOnly = value;
				OnPropertyChanged("GVDTimeFromOsOnly");
				OnPropertyChanged("GVDTimeBackProtection");
			}
		}

		public bool GVDTimeBackProtection
		{
			get 
			{
				return _gvdFields.TimeBackProtection;
			}
			// Only switching off asks for confirmation. Answering No keeps protection on, and
			// setting true stores it at once with no prompt.
			set 
			{
                bool temp = value;
				if ((temp == false) && (MessageBox.Show(Properties.Resources.IDS_VIEW_PAGE_DONGLE_SP_SPECIAL_FIELDS_TIME_BACK_PROTECTION_DISABLED_MSG,
													    Properties.Resources.IDS_CUSTOM_ATTENTION,
														MessageBoxButton.YesNo,
														MessageBoxImage.Asterisk) == MessageBoxResult.No)) 
				{
                    temp = true;
				}
                _gvdFields.TimeBackProtection = temp;
				OnPropertyChanged("GVDTimeBackProtection");
			}
		}
		#endregion // Time Hack Protection

		#region Restore defaults
		public ICommand GVDRestoreDefaults
		{
			get
			{
				// A new command is built on each read and has no can-execute condition.
				return new RelayCommand<object>(o => RestoreDefaults());
			}
		}

		/// <summary>
		/// Bind flags are set before permissions. Unbinding DVD, OS and MAC already clears their
		/// permissions, and the explicit clears cover CPU, HDD and motherboard, which stay bound.
		/// </summary>
		private void RestoreDefaults()
		{
			// Hardware bindings
			GVDBindCpu = true;
			GVDBindHdd = true;
			GVDBindDvd = false;
			GVDBindOs = false;
			GVDBindMotherboard = true;
			GVDBindMacAddress = false;

			// Hardware replacement
			GVDAllowReplaceCpu = false;
			GVDAllowReplaceHdd = false;
			GVDAllowReplaceDvd = false;
			GVDAllowReplaceOs = false;
			GVDAllowReplaceMotherboard = false;
            GVDAllowReplaceMacAddress = false;

			OnPropertyChanged("GVDBindCpu");
			OnPropertyChanged("GVDBindHdd");
			OnPropertyChanged("GVDBindDvd");
			OnPropertyChanged("GVDBindOs");
			OnPropertyChanged("GVDBindMotherboard");
			OnPropertyChanged("GVDBindMacAddress");

			OnPropertyChanged("GVDAllowReplaceCpu");
			OnPropertyChanged("GVDAllowReplaceHdd");
			OnPropertyChanged("GVDAllowReplaceDvd");
			OnPropertyChanged("GVDAllowReplaceOs");
			OnPropertyChanged("GVDAllowReplaceMotherboard");
			OnPropertyChanged("GVDAllowReplaceMacAddress");

			// Zero is valid for any permission set, because the list always contains 0.
			GVDMaxNumberPcComponentsAllowedForChange = 0;
	
			OnPropertyChanged("MaxNumberPcComponentsAllowedForChange");
			// Driver-only mode
			GVDDriversOnly = false;
			OnPropertyChanged("GVDDriversOnly");

			// Protection section
			// VM Guard 
			GVDPreventRunningVm = false;
            OnPropertyChanged("GVDPreventRunningVm");

			// Running protection is cleared first, so setting copying to false runs with neither
			// guard active.
			GVDPreventCopyingVm = false;
            OnPropertyChanged("GVDPreventCopyingVm");

			// Time Hack Protection
			GVDTimeFromInetOrOs = true;
			OnPropertyChanged("GVDTimeFromInetOrOs");

			// Setting true skips the confirmation dialog, so a restore never prompts.
			GVDTimeBackProtection = true;
			OnPropertyChanged("GVDTimeBackProtection");
		}
		#endregion // Restore defaults

		/// <summary>
		/// Text values go into the in-memory settings first. The hardware rules are then enforced,
		/// the bindings are stored and saved, and finally a new fields object is built. A throw
		/// before Save leaves the saved settings unchanged, and the next Reload drops the pending
		/// values.
		/// </summary>
		public DongleGVDFields GetSPFields()
		{
			Properties.Settings.Default.Reload();

			Properties.Settings.Default.LatestVDDeveloperName = GVDDeveloperName;
			Properties.Settings.Default.LatestVDDeveloperCo = GVDDeveloperCompany;
			// In file mode the stored name is the selected product's, because manual product-name
			// input is ignored in that mode.
			Properties.Settings.Default.LatestVDProductName = GVDProductFileInputMode ? GVDSelectedProduct.Product.Name : GVDDeveloperProductName;
			Properties.Settings.Default.LatestVDDeveloperEMail = GVDDeveloperEMail;
			Properties.Settings.Default.LatestVDUserName = GVDUserName;
			Properties.Settings.Default.LatestVDUserCo = GVDUserCompany;

			Properties.Settings.Default.LatestVDServerURL = GVDServerURL;
			Properties.Settings.Default.LatestVDUseProxy = GVDUseProxy;
			Properties.Settings.Default.LatestVDProxyAddress = GVDProxyURL;
			Properties.Settings.Default.LatestVDProxyLogin = GVDProxyLogin;
			// The password is stored only when the user chose to keep it; otherwise an empty
			// string replaces any earlier one.
			Properties.Settings.Default.LatestVDProxyPassword = SaveGVDProxyPassword ? GVDProxyPassword : string.Empty;

			Properties.Settings.Default.LatestVDSerialFileInputMode = GVDProductFileInputMode;

			if (NotChosenAnyPcComponentsToBind())
			{
				throw new Exception(Properties.Resources.IDS_ER_VALIDATION_NO_HARDWARE_CHOSEN_TO_BIND);
			}

			// Applies the copying-protection rules again, because bindings may have changed after
			// the option was switched on.
			if (GVDPreventCopyingVm)
			{
				GVDBindCpu = true;         // Force binding to CPU
				GVDBindMotherboard = true; // Force binding to motherboard
				GVDAllowReplaceCpu = false;
				GVDAllowReplaceMotherboard = false;
			}

			// Permissions with a maximum of zero would allow nothing, so the user is told and
			// every permission is cleared before saving.
			if (ThereAreComponentsAllowedForChange() && GVDMaxNumberPcComponentsAllowedForChange == 0)
			{
				MessageBox.Show(Properties.Resources.IDS_INFO_MSG_NO_MAXIMAL_PC_COMPONENTS_CHOSEN_FOR_SUBSTITUION, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);

				GVDAllowReplaceCpu = false;
				GVDAllowReplaceHdd = false;
				GVDAllowReplaceDvd = false;
				GVDAllowReplaceOs = false;
				GVDAllowReplaceMotherboard = false;
				GVDAllowReplaceMacAddress = false;
			}
                        
			Properties.Settings.Default.LatestBindCpu = GVDBindCpu;
			Properties.Settings.Default.LatestAllowReplaceCpu = GVDAllowReplaceCpu;

			Properties.Settings.Default.LatestBindHdd = GVDBindHdd;
			Properties.Settings.Default.LatestAllowReplaceHdd = GVDAllowReplaceHdd;

			Properties.Settings.Default.LatestBindDvd = GVDBindDvd;
			Properties.Settings.Default.LatestAllowReplaceDvd = GVDAllowReplaceDvd;

			Properties.Settings.Default.LatestBindOs = GVDBindOs;
			Properties.Settings.Default.LatestAllowReplaceOs = GVDAllowReplaceOs;

			Properties.Settings.Default.LatestBindMotherboard = GVDBindMotherboard;
			Properties.Settings.Default.LatestAllowReplaceMotherboard = GVDAllowReplaceMotherboard;

			Properties.Settings.Default.LatestBindMacAddress = GVDBindMacAddress;
			Properties.Settings.Default.LatestAllowReplaceMacAddress = GVDAllowReplaceMacAddress;

			Properties.Settings.Default.LatestMaxNumberPcComponentsAllowedForChange = this.GVDMaxNumberPcComponentsAllowedForChange.ToString();

			Properties.Settings.Default.LatestDriverMode = GVDDriversOnly;

			Properties.Settings.Default.LatestPreventRunningVm = GVDPreventRunningVm;
			Properties.Settings.Default.LatestPreventCopyingVm = GVDPreventCopyingVm;

			Properties.Settings.Default.LatestTimeFromInetOrOs = GVDTimeFromInetOrOs;
			Properties.Settings.Default.LatestTimeFromInetOnly = GVDTimeFromInetOnly;
			Properties.Settings.Default.LatestTimeFromOsOnly = GVDTimeFromOsOnly;
			Properties.Settings.Default.LatestTimeBackProtection = GVDTimeBackProtection;

			Properties.Settings.Default.Save();

			GVDTrialFields trialInfo = _gvdFields.TrialProductInfo;

            // This check runs after Save, so the settings are already stored when an empty manual
            // serial is rejected.
            if (!GVDProductFileInputMode && string.IsNullOrEmpty(GVDSerialNumber))
            {
                throw new Exception(Properties.Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
            }

			// The returned object is built from the serial number only, either the file selection
			// or the typed value. Only the proxy password and trial info are carried over, and it
			// becomes the new _gvdFields.
			_gvdFields = new DongleGVDFields(new GVDSerialNumber(GVDProductFileInputMode ? GVDSelectedSerialNumber : GVDSerialNumber)) { ProxyPassword = GVDProxyPassword, TrialProductInfo = trialInfo };

			return _gvdFields;
		}

		/// <summary>
		/// Wraps a file product for display. A null Product marks the "not loaded" placeholder, and
		/// every getter then returns placeholder values instead of throwing.
		/// </summary>
		public class GVDProductViewModel
		{
			public GVDProductViewModel(GVDProduct product)
			{
				Product = product;
			}

			public GVDProduct Product { get; private set; }

			public string Name
			{
				get
				{
					if (Product == null)
					{
						return Properties.Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_NOT_LOADED;
					}

					// Combines the product name and number through a localized format string.
					return string.Format(Properties.Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_PRODUCT_FORMAT, Product.Name, Product.Number);
				}
			}

			public IEnumerable<string> SerialNumbers
			{
				get
				{
					if (Product == null)
					{
						return new List<string>{ Properties.Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_NOT_LOADED };
					}

					return Product.SerialNumbers;
				}
			}

			public bool IsDemo
			{
				get
				{
					if (Product == null)
					{
						return false;
					}

					return Product.IsDemo;
				}
			}

			/// <summary>
			/// A single shared placeholder instance, used when no file products are available.
			/// </summary>
			public static readonly GVDProductViewModel Empty = new GVDProductViewModel(null);
		}
	}
}
