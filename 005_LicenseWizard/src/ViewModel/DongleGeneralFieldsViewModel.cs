/*
 * Edits the general fields (version, mask, serial number, application number) of one dongle
 * without ever modifying a Dongle in place. Each property setter builds a new Dongle that copies
 * every other part of CurrentDongle, swaps in the one new value and passes null for the GVD fields
 * argument. It then raises change notification under the property's own name. Each Return-default
 * command resets one field to the matching value in CurrentDongle.GeneralFields by going through
 * that field's setter. DonglePropertiesPageViewModel.GetDongle reads CurrentDongle as the finished
 * result.
 */
using System;
using System.Windows;
using System.Windows.Input;

using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using WMessageBox = System.Windows.MessageBox;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel
{
	public class DongleGeneralFieldsViewModel : ViewModelBase
	{
		/// <summary>
		/// Stores the given reference as the starting dongle; setters replace CurrentDongle with
		/// new objects and do not alter the one passed in.
		/// </summary>
		public DongleGeneralFieldsViewModel(Dongle dongle)
		{
			CurrentDongle = dongle;
		}

		#region Commands

		/// <summary>
		/// Each read of the property creates a new RelayCommand; the reset goes through the
		/// DongleVersion setter, so the dongle is rebuilt and the view is notified.
		/// </summary>
		public ICommand ReturnDefaultDongleVersionCommand
		{
			get
			{
				return new RelayCommand<object>((_ =>
				{
					DongleVersion = CurrentDongle.GeneralFields.Version;
				}));
			}
		}

		public ICommand ReturnDefaultDongleMaskCommand
		{
			get
			{
				return new RelayCommand<object>((_ =>
				{
					// The stored mask is wrapped and formatted as text, then fed to the
					// DongleMaskString setter, which parses it back with DongleMask.FromString.
					DongleMaskString = new DongleMask(CurrentDongle.GeneralFields.Mask).ToString();
				}));
			}
		}

		public ICommand ReturnDefaultDongleSerialNumberCommand
		{
			get
			{
				return new RelayCommand<object>((_ =>
				{
					DongleSerialNumber = CurrentDongle.GeneralFields.Serial;
				}));
			}
		}

		public ICommand ReturnDefaultDongleApplicationNumberCommand
		{
			get
			{
				return new RelayCommand<object>((_ =>
				{
					DongleApplicationNumber = CurrentDongle.GeneralFields.AppNumber;
				}));
			}
		}

		#endregion
		#region Properties

		public string DongleModelName
		{
			get
			{
				return CurrentDongle.DongleModelName;
			}
		}

		public string DongleID
		{
			get
			{
				// Formats the numeric ID as uppercase hexadecimal with no prefix, for example 255
				// becomes "FF".
				return string.Format("{0:X}", CurrentDongle.DongleID.ID);
			}
		}

		public uint DongleVersion
		{
			get
			{
				return CurrentDongle.DongleVersion.Version;
			}
			set
			{
				// The ninth constructor argument (GVD fields) is null, so GVD fields held by the
				// previous CurrentDongle are not carried into the new one.
				CurrentDongle = new Dongle(CurrentDongle.DongleModelType,
										   CurrentDongle.DongleID,
										   CurrentDongle.DongleSerial,
										   new DongleVersion(value),
										   CurrentDongle.DongleMask,
										   CurrentDongle.ApplicationNumber,
										   CurrentDongle.MaxNetRes,
										   CurrentDongle.GeneralFields,
										   null,
										   CurrentDongle.FeaturesSupportFlag);

				OnPropertyChanged("DongleVersion");
			}
		}

		public string DongleMaskString
		{
			get
			{
				return CurrentDongle.DongleMask.ToString();
			}
			set
			{
				// Only the exact empty string is rejected here; any other text, including
				// malformed text, is passed on to DongleMask.FromString.
				if (string.Empty == value)
                    throw new ArgumentException(Properties.Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);

                CurrentDongle = new Dongle(CurrentDongle.DongleModelType,
                                           CurrentDongle.DongleID,
                                           CurrentDongle.DongleSerial,
                                           CurrentDongle.DongleVersion,
                                           DongleMask.FromString(value),
                                           CurrentDongle.ApplicationNumber,
                                           CurrentDongle.MaxNetRes,
                                           CurrentDongle.GeneralFields,
                                           null,
                                           CurrentDongle.FeaturesSupportFlag);

				OnPropertyChanged("DongleMaskString");
			}
		}

		public uint DongleSerialNumber
		{
			get
			{
                return CurrentDongle.DongleSerial.Serial;
			}
			set
			{
                CurrentDongle = new Dongle(CurrentDongle.DongleModelType,
                                           CurrentDongle.DongleID,
                                           new DongleSerial(value),
                                           CurrentDongle.DongleVersion,
                                           CurrentDongle.DongleMask,
                                           CurrentDongle.ApplicationNumber,
                                           CurrentDongle.MaxNetRes,
                                           CurrentDongle.GeneralFields,
                                           null,
                                           CurrentDongle.FeaturesSupportFlag);

				OnPropertyChanged("DongleSerialNumber");
			}
		}

		public uint DongleApplicationNumber
		{
			get
			{
				return CurrentDongle.ApplicationNumber.ApplicationNumber;
			}
			set
			{
                CurrentDongle = new Dongle(CurrentDongle.DongleModelType,
                                           CurrentDongle.DongleID,
                                           CurrentDongle.DongleSerial,
                                           CurrentDongle.DongleVersion,
                                           CurrentDongle.DongleMask,
                                           new DongleApplicationNumber(value),
                                           CurrentDongle.MaxNetRes, 
                                           CurrentDongle.GeneralFields,
                                           null,
                                           CurrentDongle.FeaturesSupportFlag);

				OnPropertyChanged("DongleApplicationNumber");
			}
		}

        /// <summary>
        /// Replaced by every setter above; read by the properties page once editing is done.
        /// </summary>
        public Dongle CurrentDongle { get; private set; }
		#endregion
    }
}
