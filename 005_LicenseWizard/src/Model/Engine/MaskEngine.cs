/*
 * Builds a protection mask, a list of typed fields held by an ITorlavikMaskEngine2 object, from
 * the current license project, and saves its dump to the project's mask file. CreateMask(bool,
 * bool, bool) drives the flow: in update mode it first reads the remote-update password field from
 * a mask extracted for the project's number-question, then builds a blank mask for the dongle
 * model, inserts one or more algorithm fields per license, and fills the LMS table, the numeric
 * and string fields, the locks and that stored password. It can also emit a virtual-dongle
 * template from the same engine object. LoadOldVersionDeterminants goes the other way, reading
 * determinants back from a saved mask into the licenses. Every step works on the shared
 * _maskEngine field, so the private methods only make sense after a mask has been created or
 * loaded into it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using GRDMASKLib;
using LicenseWizard.Model.Adapter;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;
using LicenseWizard.Model;

namespace LicenseWizard.Model.Engine
{
	internal partial class MaskEngine
	{
		/// <summary>
		/// Field type codes: GetLastFieldPos compares them with each field's GetType(), and
		/// InsertFieldAt uses them for the kind of field being added.
		/// </summary>
		private static readonly int GRDMF_TYPE_ALGORITHM = 5;

		private static readonly int GRDMF_TYPE_PIAT = 6;

		private static readonly int GRDMF_TYPE_LMS = 7;

		private static readonly int GRDMF_TYPE_FREEMEMORY = 13;

		private static readonly int GRDMF_TYPE_REMUPDPWD = 16;

		/// <summary>
		/// Positions of the numeric header fields; in a virtual mask they sit after the string
		/// fields, so SetGeneralFieldsValues adds VIRTUAL_DONGLE_STRING_FIELDS_COUNT to them.
		/// </summary>
		private static readonly int FN_APPLICATION_NUMBER = 0;

		private static readonly int FN_VERSION = 1;

		private static readonly int FN_SERIAL_NUMBER = 2;

		private static readonly int FN_MASK = 3;

		private static readonly int FN_LAN_RESOURCE = 5;

		private static readonly int VIRTUAL_DONGLE_STRING_FIELDS_COUNT = 8;

		/// <summary>
		/// Positions 0 to 7 of the string fields that SetVDSpecialFieldsValues fills, used only
		/// when the mask type is DT_VIRTUAL.
		/// </summary>
		private static readonly int GVDFN_DEVELOPER_NAME = 0;

		private static readonly int GVDFN_DEVELOPER_COMPANY = 1;

		private static readonly int GVDFN_DEVELOPER_PRODUCT_NAME = 2;

		private static readonly int GVDFN_USER_NAME = 3;

		private static readonly int GVDFN_USER_COMPANY = 4;

		private static readonly int GVDFN_ACTIVATION_SERVER_URL = 5;

		private static readonly int GVDFN_DEVELOPER_EMAIL = 6;

		private static readonly int GVDFN_SERIAL_NUMBER = 7;

		/// <summary>
		/// Mask type codes: GetMaskType picks one per dongle model, and LoadOldVersionDeterminants
		/// compares them with the MASK_OPTION_DONGLE_MODEL option read from a loaded mask.
		/// </summary>
		private static readonly int DT_STEALTH2NET = 3;

		private static readonly int DT_STEALTH3NET = 5;

		private static readonly int DT_SIGN = 7;

		private static readonly int DT_CODE = 8;

		private static readonly int DT_VIRTUAL = 9;

		private static readonly int DT_TIME = 16391;

		private static readonly int DT_CODE_TIME = 16392;

		/// <summary>
		/// Flags combined with a bitwise OR into the second argument of CreateBlankMask in
		/// CreateMask.
		/// </summary>
		private static readonly int grdgf_ProtectTime = 1;

		private static readonly int grdgf_HID = 2;

		private static readonly int grdgf_WINUSB = 16;

		/// <summary>
		/// Algorithm codes passed as the last argument of InsertFieldAt for algorithm fields.
		/// </summary>
		private static readonly int rs_algo_Sim64 = 5;

		private static readonly int rs_algo_ECC160 = 12;

		private static readonly int rs_algo_AES128 = 13;

		/// <summary>
		/// Free-memory threshold in CheckAvailableDongleMemory; models without ECC160 use a quarter
		/// of it.
		/// </summary>
		private static readonly int ApproxAlgorithmSize = 100;

		/// <summary>
		/// Format values for the LMS field that GetLMSFieldPointer inserts for Net2 models and for
		/// the network SP model.
		/// </summary>
		private static readonly int STII_MASK_FORMAT = 0;

		private static readonly int STIII_MASK_FORMAT = 8;

		private static readonly int LMS_DATA_SIZE = 2;

		/// <summary>
		/// Option identifiers for ITorlavikMemAlgorithm.SetOption; their second argument is either
		/// a counter, a pointer to unmanaged data, or 0.
		/// </summary>
		private static readonly int ALG_OPTION_GP_DEC = 2;

		private static readonly int ALG_OPTION_ACTIVATION = 16;

		private static readonly int ALG_OPTION_DEACTIVATION = 32;

		private static readonly int ALG_OPTION_INACTIVE = 128;

		private static readonly int ALG_OPTION_PUBLICKEY_ECC160 = 32768;

		private static readonly int ALG_OPTION_GENERATE_DETERMINANT = 65536;

		private static readonly int ALG_OPTION_BIRTHTIME = 262144;

		private static readonly int ALG_OPTION_DEATHTIME = 524288;

		private static readonly int ALG_OPTION_LIFETIME = 1048576;

		/// <summary>
		/// Option identifiers read with GetMaskOption.
		/// </summary>
		private static readonly int MASK_OPTION_DONGLE_MODEL = 2;

		private static readonly int MASK_OPTION_ALG_COUNT = 5;

		private static readonly int MASK_OPTION_LMS_ADS = 14;

		/// <summary>
		/// Parameter identifiers for SetSPParameter, all written in CreateTemplate.
		/// </summary>
		private static readonly int SP_DRIVER_ONLY = 34;

		private static readonly int SP_BIND_VM = 35;

		private static readonly int SP_PREVENT_VM_COPYING = 36;

		private static readonly int SP_HARDWARE_BIND_MASK = 37;

		private static readonly int SP_MAX_HARDWARE_CHANGE_NUMBER = 38;

		private static readonly int SP_TIME_FROM_INET_ONLY = 39;

		private static readonly int SP_TIME_FROM_SYSTEM_ONLY = 40;

		private static readonly int SP_TIME_BACK_PROTECTION = 41;

		/// <summary>
		/// Byte sizes used when inserting ECC160 fields and when reading determinants back with
		/// GetKeyOrData.
		/// </summary>
		private static readonly int GrdECC160_PUBLIC_KEY_SIZE = 40;

		private static readonly int GrdECC160_DETERMINANT_SIZE = 20;

		private static readonly int ReversibleDeterminantSize = 16;

		/// <summary>
		/// Offset from the last GRDMF_TYPE_PIAT field to the field LoadOldVersionDeterminants reads
		/// the signature determinant from.
		/// </summary>
		private static readonly int DSA_ALGORITHM_PIAT_DISPLACEMENT = 9;

		/// <summary>
		/// Integer flags passed as the last argument of SetOption and to GenerateNewPasswords.
		/// </summary>
		private static readonly int TRUE = 1;

		private static readonly int FALSE = 0;

		/// <summary>
		/// Taken from the singleton model when this object is constructed, so a project loaded into
		/// the model afterwards is not seen by this instance.
		/// </summary>
		private LicenseProject _project = Singleton<LicenseWizardModel>.Instance.Project;

		/// <summary>
		/// When true the engine generates new determinants and they are copied into the license
		/// options; when false the determinants stored in the options are written into the mask.
		/// </summary>
		private bool _generateDeterminants;

		/// <summary>
		/// Passed on as the final-value flag for counters and time options; time options get it
		/// only when the license actually uses time.
		/// </summary>
		private bool _finalCounterValues;

		/// <summary>
		/// True when the project's number-question file holds a non-empty value; only then is the
		/// remote-update password carried over from the existing mask.
		/// </summary>
		private bool _updateMode;

		/// <summary>
		/// Remote-update password data read by LoadTRUDeterminant and written back by SetTRU; it
		/// outlives the engine object that LoadTRUDeterminant creates.
		/// </summary>
		private Array _determinantTRU;

		/// <summary>
		/// Replaced by a new engine in CreateMask, LoadTRUDeterminant and
		/// LoadOldVersionDeterminants; every other method works on whichever engine was assigned
		/// last.
		/// </summary>
		private ITorlavikMaskEngine2 _maskEngine;

		public MaskEngine()
		{
		}

		/// <summary>
		/// Public entry point; the mask must be fully built before CreateTemplate reads its locks
		/// and dongle dump, and SaveMaskToFile saves whatever the engine holds at the end.
		/// </summary>
		public void CreateMask(bool generateDeterminants, bool finalCounterValues, bool createTemplate)
		{
			this._generateDeterminants = generateDeterminants;
			this._finalCounterValues = finalCounterValues;
			this._updateMode = !string.IsNullOrEmpty(this._project.NQFile.NumberQuestion);
			// Obsolete models are skipped here and in SetTRU with the same test, so
			// _determinantTRU is only read when it will be written.
			if ((!this._updateMode ? false : !EDongleModelHelper.Obsolete(this._project.FirstDongle.DongleModelType)))
			{
				// This creates and discards a temporary engine; only _determinantTRU survives into
				// the new mask built by the next call.
				this.LoadTRUDeterminant(this._project.NQFile);
			}
			this.CreateMask();
			if (createTemplate)
			{
				this.CreateTemplate();
			}
			this.SaveMaskToFile();
		}

		/// <summary>
		/// Reads the saved mask file and copies each license's 16-byte determinant from its
		/// recorded algorithm field back into OptionFirstAlgorithm.
		/// </summary>
		public void LoadOldVersionDeterminants()
		{
			this._maskEngine = (ITorlavikMaskEngine2)(new TorlavikMaskEngine());
			Array array = DumpStringConverter.String2Dump(LoadMaskFileEngine.LoadMask((new FileMask(this._project.ProjectRoute)).Route));
			this._maskEngine.CreateFromMaskDump(array);
			int num;
			// The dongle-model option of the loaded mask, compared below with the DT_ codes rather
			// than taken from the project.
			this._maskEngine.GetMaskOption(MaskEngine.MASK_OPTION_DONGLE_MODEL, out num);
			foreach (License license in this._project.Licenses)
			{
				ITorlavikMemAlgorithm maskField = (ITorlavikMemAlgorithm)this.GetMaskField(license.OptionFirstAlgorithm.MaskFieldNumber);
				maskField.GetKeyOrData(0, MaskEngine.ReversibleDeterminantSize, out array);
				license.OptionFirstAlgorithm = new AlgorithmOption(license.OptionFirstAlgorithm, DumpStringConverter.Dump2String((byte[])array));
			}
			// Only the signature-capable mask types carry the ECC160 field; one 20-byte
			// determinant is read from it and given to every license that uses signing.
			if ((MaskEngine.DT_SIGN == num || MaskEngine.DT_TIME == num || MaskEngine.DT_CODE_TIME == num ? true : MaskEngine.DT_CODE == num))
			{
				int lastFieldPos = this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_PIAT) + MaskEngine.DSA_ALGORITHM_PIAT_DISPLACEMENT;
				ITorlavikMemAlgorithm maskField1 = (ITorlavikMemAlgorithm)this.GetMaskField(lastFieldPos);
				maskField1.GetKeyOrData(0, MaskEngine.GrdECC160_DETERMINANT_SIZE, out array);
				foreach (License license1 in this._project.Licenses)
				{
					if (!license1.OptionSign.Used)
					{
						continue;
					}
					license1.OptionSign = new SIGNOption(license1.OptionSign.Used, license1, license1.OptionSign.ECC160AlgorithmNumber, license1.OptionSign.AlgorithmPublicKey, DumpStringConverter.Dump2String((byte[])array));
				}
			}
		}

		/// <summary>
		/// Converts the engine's binary mask dump to its string form and writes it, tagged with the
		/// dongle model name, to the project's mask file.
		/// </summary>
		private void SaveMaskToFile()
		{
			Array array;
			this._maskEngine.GetMaskDump(out array);
			LoadMaskFileEngine.SaveMask((new FileMask(this._project.ProjectRoute)).Route, this._project.FirstDongle.DongleModelNameWOPorts, DumpStringConverter.Dump2String((byte[])array));
		}

		/// <summary>
		/// Builds the virtual-dongle template file from the finished mask, and must run after
		/// SetLocks because it passes WriteLock and ReadLock on.
		/// </summary>
		private void CreateTemplate()
		{
			uint num = 0;
			byte num1 = 0;
			// Hardware binding mask: bits 0 to 5 select the components to bind and bits 16 to 21
			// allow each one to be replaced; binding CPU and HDD and allowing an HDD change gives
			// 1 | 2 | 1 << 17 = 131075.
			num = num | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindCpu) | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindHdd) << 1 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindDvd) << 2 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindOs) << 3 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindMotherboard) << 4 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.BindMacAddress) << 5 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceCpu) << 16 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceHdd) << 17 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceDvd) << 18 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceOs) << 19 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceMotherboard) << 20 | Convert.ToUInt32(this._project.FirstDongle.GVDFields.AllowReplaceMacAddress) << 21;
			num1 = this._project.FirstDongle.GVDFields.MaxNumberPcComponentsAllowedForChange;
			// A template with no binding and no replacement bit set is refused before any engine
			// call.
			if (num == 0)
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_TEMPLATE_CREATION + Environment.NewLine);
			}
			int num2 = 0;
			int num3 = 0;
			try
			{
				// Algorithm count and LMS option are read here and handed to the template writer
				// as its last two arguments.
				this._maskEngine.GetMaskOption(MaskEngine.MASK_OPTION_ALG_COUNT, out num2);
				this._maskEngine.GetMaskOption(MaskEngine.MASK_OPTION_LMS_ADS, out num3);
			}
			catch (Exception exception)
			{
				Exception exception1 = exception;
				throw new Exception(string.Concat(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_TEMPLATE_CREATION, Environment.NewLine, exception1.Message));
			}
			// Separate flag word for the template file, e.g. PreventRunningVm plus
			// TimeBackProtection gives 4 | 64 = 68; the same settings also go to the engine below
			// as 1/0 parameters.
			uint num4 = 0;
			if (this._project.FirstDongle.GVDFields.PreventRunningVm)
			{
				num4 = num4 | 4;
			}
			if (this._project.FirstDongle.GVDFields.DriverOnlyMode)
			{
				num4 = num4 | 8;
			}
			if (this._project.FirstDongle.GVDFields.TimeFromInetOnly)
			{
				num4 = num4 | 16;
			}
			if (this._project.FirstDongle.GVDFields.TimeFromOsOnly)
			{
				num4 = num4 | 32;
			}
			if (this._project.FirstDongle.GVDFields.TimeBackProtection)
			{
				num4 = num4 | 64;
			}
			this._maskEngine.SetSPParameter(MaskEngine.SP_HARDWARE_BIND_MASK, (int)num);
			this._maskEngine.SetSPParameter(MaskEngine.SP_MAX_HARDWARE_CHANGE_NUMBER, (int)num1);
			this._maskEngine.SetSPParameter(MaskEngine.SP_BIND_VM, (this._project.FirstDongle.GVDFields.PreventRunningVm ? 1 : 0));
			this._maskEngine.SetSPParameter(MaskEngine.SP_PREVENT_VM_COPYING, (this._project.FirstDongle.GVDFields.PreventCopyingVm ? 1 : 0));
			this._maskEngine.SetSPParameter(MaskEngine.SP_DRIVER_ONLY, (this._project.FirstDongle.GVDFields.DriverOnlyMode ? 1 : 0));
			this._maskEngine.SetSPParameter(MaskEngine.SP_TIME_FROM_INET_ONLY, (this._project.FirstDongle.GVDFields.TimeFromInetOnly ? 1 : 0));
			this._maskEngine.SetSPParameter(MaskEngine.SP_TIME_FROM_SYSTEM_ONLY, (this._project.FirstDongle.GVDFields.TimeFromOsOnly ? 1 : 0));
			this._maskEngine.SetSPParameter(MaskEngine.SP_TIME_BACK_PROTECTION, (this._project.FirstDongle.GVDFields.TimeBackProtection ? 1 : 0));
			// The preallocated buffer is replaced by the out argument of GetDongleDump.
			Array array = new byte[200000];
			try
			{
				this._maskEngine.GetDongleDump(out array);
			}
			catch (Exception exception2)
			{
				Exception exception3 = exception2;
				throw new Exception(string.Concat(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_TEMPLATE_CREATION, Environment.NewLine, exception3.Message));
			}
			VirtualDongleEngine.CreateTemplate((new FileTorlavikVirtualDongleTemplate(this._project.ProjectRoute)).Route, array, num, num1, num4, this._project.FirstDongle.GVDFields.DeveloperCompany, this._project.FirstDongle.GVDFields.DeveloperName, this._project.FirstDongle.GVDFields.DeveloperProductName, this._project.FirstDongle.GVDFields.UserCompany, this._project.FirstDongle.GVDFields.UserName, this._project.FirstDongle.GVDFields.ActivationServerURL, this._project.FirstDongle.GVDFields.DeveloperEMail, (uint)this._maskEngine.WriteLock, (uint)this._maskEngine.ReadLock, (uint)num2, (uint)num3);
		}

		/// <summary>
		/// Creates a fresh engine, starts a blank mask for the model and then fills it; the order
		/// matters because the later steps locate fields by type and position in what the earlier
		/// steps produced.
		/// </summary>
		private void CreateMask()
		{
			this._maskEngine = (ITorlavikMaskEngine2)(new TorlavikMaskEngine());
			int num = 0;
			// Only WinUSB and HID modes add a connection flag; other modes leave it 0.
			if (this._project.DongleMode == DongleModeEnum.WinUsbMode)
			{
				if ((this._project.FirstDongle.FeaturesSupportFlag & Dongle.FeaturesFlagsSupportValue) != Dongle.FeaturesFlagsSupportValue)
				{
					throw new Exception(global::LicenseWizard.Properties.Resources.IDS_DONGLE_DOES_NOT_SUPPORT_WINUSB);
				}
				num = MaskEngine.grdgf_WINUSB;
			} else if (this._project.DongleMode == DongleModeEnum.HidMode)
			{
				num = MaskEngine.grdgf_HID;
			}
			// For a model that uses time in WinUSB mode the flags are grdgf_ProtectTime |
			// grdgf_WINUSB = 1 | 16 = 17.
			this._maskEngine.CreateBlankMask(this.GetMaskType(), (EDongleModelHelper.TimeUsed(this._project.FirstDongle.DongleModelType) ? MaskEngine.grdgf_ProtectTime : 0) | num);
			this.InsertAlgorithmes();
			// Only network models get an LMS table.
			if (EDongleModelHelper.NetUsed(this._project.FirstDongle.DongleModelType))
			{
				this.InsertLMSTable();
			}
			this.SetGeneralFieldsValues();
			// GetMaskType is evaluated again here; the string fields exist only in virtual masks.
			if (MaskEngine.DT_VIRTUAL == this.GetMaskType())
			{
				this.SetVDSpecialFieldsValues();
			}
			this.SetLocks();
			this.SetTRU();
		}

		/// <summary>
		/// Throws before an insert when the engine reports less free memory than the estimate: 100
		/// for models with ECC160, 100 / 4 = 25 otherwise.
		/// </summary>
		private void CheckAvailableDongleMemory()
		{
			int maxAlgorithmesNumber = (EDongleModelHelper.ECC160Present(this._project.FirstDongle.DongleModelType) ? MaskEngine.ApproxAlgorithmSize : MaskEngine.ApproxAlgorithmSize / 4);
			if (maxAlgorithmesNumber > this._maskEngine.GetFreeMemSize())
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_NOT_ENOUGH_MEMORY);
			}
		}

		/// <summary>
		/// Inserts each license's algorithm fields just in front of the last free-memory field,
		/// advancing the position so the fields stay in license order.
		/// </summary>
		private void InsertAlgorithmes()
		{
			int insertPos = this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_FREEMEMORY);
			// Models whose default algorithm type is 0 get Sim64 algorithms, all others AES128.
			int algType = ((int)EDongleModelHelper.DefaultAlgorithmType(this._project.FirstDongle.DongleModelType) == 0 ? MaskEngine.rs_algo_Sim64 : MaskEngine.rs_algo_AES128);
			int maskType = this.GetMaskType();
			ITorlavikMemDump determinantField = null;
			foreach (License license in this._project.Licenses)
			{
				this.CheckAvailableDongleMemory();
				// The first field of every license is always inserted, and its technical number is
				// stored in OptionFirstAlgorithm so the license can be matched to the field later.
				this._maskEngine.InsertFieldAt(insertPos++, MaskEngine.GRDMF_TYPE_ALGORITHM, MaskEngine.ReversibleDeterminantSize, algType, out determinantField);
				license.OptionFirstAlgorithm = new AlgorithmOption(license.OptionFirstAlgorithm, (uint)determinantField.GetTechNum(), EDongleModelHelper.DefaultAlgorithmType(this._project.FirstDongle.DongleModelType));
				this.SetAlgorithmOptions((ITorlavikMemAlgorithm)determinantField, license);

				// A license that signs gets a second, ECC160 field, but only for the
				// signature-capable mask types; for the others the sign option is left unchanged.
				if (license.OptionSign.Used)
				{
					if ((MaskEngine.DT_SIGN == maskType || MaskEngine.DT_TIME == maskType || MaskEngine.DT_CODE_TIME == maskType || MaskEngine.DT_CODE == maskType || MaskEngine.DT_VIRTUAL == maskType))
					{
						this.CheckAvailableDongleMemory();
						this._maskEngine.InsertFieldAt(insertPos++, MaskEngine.GRDMF_TYPE_ALGORITHM, MaskEngine.GrdECC160_PUBLIC_KEY_SIZE, MaskEngine.rs_algo_ECC160, out determinantField);
						license.OptionSign = new SIGNOption(license.OptionSign, (uint)determinantField.GetTechNum());
						this.SetECCAlgorithmOptions((ITorlavikMemAlgorithm)determinantField, license);
					}
				}
				if (license.OptionDCA.Used)
				{
					// The DCA field is added for PE-format licenses, or for other licenses while
					// DCAOption.AlreadyInitialized is false; the technical number is stored in
					// AlgNum afterwards.
					if (license.PEFormat || !DCAOption.AlreadyInitialized)
					{
						this.CheckAvailableDongleMemory();
						this._maskEngine.InsertFieldAt(insertPos++, MaskEngine.GRDMF_TYPE_ALGORITHM, MaskEngine.ReversibleDeterminantSize, algType, out determinantField);
						this.SetDCAAlgorithmOptions((ITorlavikMemAlgorithm)determinantField, license);
						license.OptionDCA.AlgNum = (uint)determinantField.GetTechNum();
					}
				}
			}
		}

		/// <summary>
		/// Configures a DCA field: name, question size, determinant (generated or restored),
		/// activation and deactivation enabled, new passwords, the inactive flag and the counter.
		/// </summary>
		private void SetDCAAlgorithmOptions(ITorlavikMemAlgorithm algorithm, License license)
		{
			algorithm.SetName(license.Name);
			algorithm.SetQuestionSize((int)license.OptionDCA.AlgQuestionSize);
			// In generate mode the engine creates the determinant and its 16 bytes are read back
			// into the license option as a string.
			if (this._generateDeterminants)
			{
				algorithm.SetOption(MaskEngine.ALG_OPTION_GENERATE_DETERMINANT, 0, MaskEngine.TRUE);
				Array array = null;
				algorithm.GetKeyOrData(0, MaskEngine.ReversibleDeterminantSize, out array);
				license.OptionDCA.AlgDeterminant = DumpStringConverter.Dump2String((byte[])array);
			}
			else
			{
				Array array1 = DumpStringConverter.String2Dump(license.OptionDCA.AlgDeterminant);
				algorithm.SetKeyOrData(0, array1);
			}
			algorithm.SetOption(MaskEngine.ALG_OPTION_ACTIVATION, 0, MaskEngine.TRUE);
			algorithm.SetOption(MaskEngine.ALG_OPTION_DEACTIVATION, 0, MaskEngine.TRUE);
			algorithm.GenerateNewPasswords(MaskEngine.FALSE);
			algorithm.SetOption(MaskEngine.ALG_OPTION_INACTIVE, 0, (license.ThisLicenseIsActive ? MaskEngine.FALSE : MaskEngine.TRUE));
			// The DCA count goes in as the counter value; whether it is final follows
			// _finalCounterValues.
			algorithm.SetOption(MaskEngine.ALG_OPTION_GP_DEC, (int)license.OptionDCA.Count, (this._finalCounterValues ? MaskEngine.TRUE : MaskEngine.FALSE));
		}

		/// <summary>
		/// Configures a license's first algorithm field, whose options depend on the mask type.
		/// </summary>
		private void SetAlgorithmOptions(ITorlavikMemAlgorithm algorithm, License license)
		{
			algorithm.SetName(license.Name);
			algorithm.SetQuestionSize((int)license.OptionFirstAlgorithm.QuestionSize);
			this.SetAlgorithmDeterminant(algorithm, license.OptionFirstAlgorithm, license);
			int maskType = this.GetMaskType();
			// Stealth2/Net2 masks get no activation options; there an inactive license instead
			// receives a random 16-byte key in place of the determinant just set.
			if (MaskEngine.DT_STEALTH2NET != maskType)
			{
				algorithm.SetOption(MaskEngine.ALG_OPTION_ACTIVATION, 0, MaskEngine.TRUE);
				algorithm.SetOption(MaskEngine.ALG_OPTION_DEACTIVATION, 0, MaskEngine.TRUE);
				algorithm.GenerateNewPasswords(MaskEngine.FALSE);
				algorithm.SetOption(MaskEngine.ALG_OPTION_INACTIVE, 0, (license.ThisLicenseIsActive ? MaskEngine.FALSE : MaskEngine.TRUE));
			} else if (!license.ThisLicenseIsActive)
			{
				byte[] numArray = new byte[MaskEngine.ReversibleDeterminantSize];
				using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
				{
					random.GetBytes(numArray);
				}
				algorithm.SetKeyOrDataSize(MaskEngine.ReversibleDeterminantSize);
				algorithm.SetKeyOrData(0, numArray);
			}
			// Time options apply only to time, code-time and virtual masks; BirthByDate picks a
			// birth/death date pair, otherwise a relative lifetime is used.
			if ((MaskEngine.DT_TIME == maskType || MaskEngine.DT_CODE_TIME == maskType) || MaskEngine.DT_VIRTUAL == maskType)
			{
				if (!license.OptionTime.BirthByDate)
				{
					this.SetGrdLifeTimeOption(algorithm, license);
				} else
				{
					this.SetGrdTimeOption(algorithm, license);
				}
			}
		}

		/// <summary>
		/// Chooses between engine-generated and stored determinants; the option's type decides
		/// between the 16-byte reversible size for AlgorithmOption and the 20-byte ECC160 size
		/// otherwise.
		/// </summary>
		private void SetAlgorithmDeterminant(ITorlavikMemAlgorithm algorithm, IAlgorithmContainedOption option, License license)
		{
			Array array;
			if (this._generateDeterminants)
			{
				algorithm.SetOption(MaskEngine.ALG_OPTION_GENERATE_DETERMINANT, 0, MaskEngine.TRUE);
				array = null;
				// The generated key is read back at the size matching the option type and written
				// into the matching license option.
				algorithm.GetKeyOrData(0, (option is AlgorithmOption ? MaskEngine.ReversibleDeterminantSize : MaskEngine.GrdECC160_DETERMINANT_SIZE), out array);
				if (!(option is AlgorithmOption))
				{
					license.OptionSign = new SIGNOption(license.OptionSign.Used, license, license.OptionSign.ECC160AlgorithmNumber, license.OptionSign.AlgorithmPublicKey, DumpStringConverter.Dump2String((byte[])array));
				} else
				{
					license.OptionFirstAlgorithm = new AlgorithmOption(license.OptionFirstAlgorithm, DumpStringConverter.Dump2String((byte[])array));
				}
			} else
			{
				// Restore path: the stored string determinant is converted to bytes and written
				// into the field.
				Array array1 = DumpStringConverter.String2Dump(option.AlgorithmDeterminant);
				algorithm.SetKeyOrData(0, array1);
				if (!(option is AlgorithmOption))
				{
					// For non-AlgorithmOption options the stored public key is also passed, as 40
					// bytes copied into unmanaged memory whose address goes in the option's second
					// argument.
					byte[] numArray = DumpStringConverter.String2Dump(license.OptionSign.AlgorithmPublicKey);
					IntPtr intPtr = Marshal.AllocHGlobal(MaskEngine.GrdECC160_PUBLIC_KEY_SIZE);
					Marshal.Copy(numArray, 0, intPtr, MaskEngine.GrdECC160_PUBLIC_KEY_SIZE);
					algorithm.SetOption(MaskEngine.ALG_OPTION_PUBLICKEY_ECC160, (int)intPtr, MaskEngine.TRUE);
				}
			}
		}

		/// <summary>
		/// Sets a relative lifetime given as years, months and days, packed into a TGrdLifeTime and
		/// passed by unmanaged pointer.
		/// </summary>
		private void SetGrdLifeTimeOption(ITorlavikMemAlgorithm algorithm, License license)
		{
			MaskEngine.TGrdLifeTime tGrdLifeTime;
			tGrdLifeTime = new MaskEngine.TGrdLifeTime()
			{
				lifeTime = new MaskEngine.TGrdTime()
				{
					bYear = (byte)license.OptionTime.Years,
					bMonth = (byte)license.OptionTime.Monthes,
					bDay = (byte)license.OptionTime.Days
				}
			};
			MaskEngine.TGrdLifeTime tGrdLifeTime1 = tGrdLifeTime;
			// The structure is copied into unmanaged memory for the call and the block is freed
			// right after SetOption.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(tGrdLifeTime1));
			Marshal.StructureToPtr(tGrdLifeTime1, intPtr, false);
			algorithm.SetOption(MaskEngine.ALG_OPTION_LIFETIME, (int)intPtr, (license.OptionTime.Used && this._finalCounterValues ? MaskEngine.TRUE : MaskEngine.FALSE));
			Marshal.FreeHGlobal(intPtr);
		}

		/// <summary>
		/// Writes birth and death dates as two separate options, each through its own unmanaged
		/// block that is freed after its call.
		/// </summary>
		private void SetGrdTimeOption(ITorlavikMemAlgorithm algorithm, License license)
		{
			IntPtr intPtr = this.CreateGrdTimeStruct(license.OptionTime.BirthDate);
			algorithm.SetOption(MaskEngine.ALG_OPTION_BIRTHTIME, (int)intPtr, (license.OptionTime.Used && this._finalCounterValues ? MaskEngine.TRUE : MaskEngine.FALSE));
			Marshal.FreeHGlobal(intPtr);
			intPtr = this.CreateGrdTimeStruct(license.OptionTime.DeathDate);
			algorithm.SetOption(MaskEngine.ALG_OPTION_DEATHTIME, (int)intPtr, (license.OptionTime.Used && this._finalCounterValues ? MaskEngine.TRUE : MaskEngine.FALSE));
			Marshal.FreeHGlobal(intPtr);
		}

		/// <summary>
		/// Returns an unmanaged copy of a TGrdTime holding the date only, with the year stored as
		/// an offset from 2000 (2000 + n becomes n); the caller must free it with
		/// Marshal.FreeHGlobal.
		/// </summary>
		private IntPtr CreateGrdTimeStruct(DateTime date)
		{
			MaskEngine.TGrdTime tGrdTime = new MaskEngine.TGrdTime()
			{
				bYear = (byte)(date.Year - 2000),
				bMonth = (byte)date.Month,
				bDay = (byte)date.Day
			};
			MaskEngine.TGrdTime tGrdTime1 = tGrdTime;
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(tGrdTime1));
			Marshal.StructureToPtr(tGrdTime1, intPtr, false);
			return intPtr;
		}

		/// <summary>
		/// Fills the network licensing table: a module for the dongle resource, then one module per
		/// license numbered in license order.
		/// </summary>
		private void InsertLMSTable()
		{
			ITorlavikMemLMS lMSFieldPointer = this.GetLMSFieldPointer();
			// Stealth2 models have no LMS field, so nothing is written for them.
			if (lMSFieldPointer == null)
			{
				return;
			}
			lMSFieldPointer.SetName(global::LicenseWizard.Properties.Resources.IDS_MODEL_MASK_LMS_NAME);

			int index;

			for (index = 0; index < lMSFieldPointer.GetModuleCount(); index++)
			{
				lMSFieldPointer.RemoveModule(index);
			}

			// Finds the largest ModuleValue among the licenses, or 0 when there are none or all
			// are 0.
			int maxModuleNumber = 0;
			foreach (License license in this._project.Licenses)
			{
				if ((long)license.OptionMN.ModuleValue < maxModuleNumber)
				{
					continue;
				}
				maxModuleNumber = (int)license.OptionMN.ModuleValue;
			}
			// Models other than the two Net2 models take the maximum as a resource module in the
			// table, and Net2 models write it to the LAN resource number field.
			if ((EDongleModel.eNet2LPT == this._project.FirstDongle.DongleModelType ? false : EDongleModel.eNet2USB != this._project.FirstDongle.DongleModelType))
			{
				lMSFieldPointer.AddModule(maxModuleNumber, global::LicenseWizard.Properties.Resources.IDS_MODEL_MASK_DONGLE_RESOURCE_MODULE_NAME);
			} else
			{
				(this.GetMaskField(MaskEngine.FN_LAN_RESOURCE) as ITorlavikMemNumber).SetNumber(0, maxModuleNumber);
			}
			byte num = 0;

			foreach (License license1 in this._project.Licenses)
			{
				lMSFieldPointer.AddModule((int)license1.OptionMN.ModuleValue, license1.Name);
				// Each license records the position of its module in creation order, starting at
				// 0.
				license1.OptionMN.SetCreatedModuleNumber(num);
				num = (byte)(num + 1);
			}
		}

		/// <summary>
		/// Returns the LMS field to fill: an existing one for the USB 3-generation models, a new
		/// one inserted before the free-memory field for Net2 and the network SP model, and null
		/// for Stealth2.
		/// </summary>
		private ITorlavikMemLMS GetLMSFieldPointer()
		{
			ITorlavikMemDump maskField = null;
			EDongleModel dongleModelType = this._project.FirstDongle.DongleModelType;
			switch (dongleModelType)
			{
				case EDongleModel.eStealth3USB:
				case EDongleModel.eNet3USB:
				case EDongleModel.eTimeUSB:
				case EDongleModel.eSignUSB:
				case EDongleModel.eTimeNetUSB:
				case EDongleModel.eSignNetUSB:
				case EDongleModel.eCodeTimeUSB:
				case EDongleModel.eCodeUSB:
				case EDongleModel.eCodeNetUSB:
				{
					maskField = this.GetMaskField(this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_LMS));
					break;
				}
				case EDongleModel.eNet2LPT:
				case EDongleModel.eNet2USB:
				{
					int lastFieldPos = this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_FREEMEMORY);
					this._maskEngine.InsertFieldAt(lastFieldPos, MaskEngine.GRDMF_TYPE_LMS, MaskEngine.LMS_DATA_SIZE, MaskEngine.STII_MASK_FORMAT, out maskField);
					break;
				}
				case EDongleModel.eSPNetDongle:
				{
					this._maskEngine.InsertFieldAt(this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_FREEMEMORY), MaskEngine.GRDMF_TYPE_LMS, MaskEngine.LMS_DATA_SIZE, MaskEngine.STIII_MASK_FORMAT, out maskField);
					break;
				}
				case EDongleModel.eStealth2LPT:
				case EDongleModel.eStealth2USB:
				{
					break;
				}
				default:
				{
					// Any model not listed, the two non-network SP models among them, is rejected
					// here.
					throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_UNKNOWN_DONGLE);
				}
			}
			return (ITorlavikMemLMS)maskField;
		}

		/// <summary>
		/// Writes application number, version, serial and mask from the first dongle into the four
		/// numeric fields, e.g. the serial goes to field 2, or 2 + 8 = 10 in a virtual mask.
		/// </summary>
		private void SetGeneralFieldsValues()
		{
			Dongle firstDongle = this._project.FirstDongle;
			bool maskType = MaskEngine.DT_VIRTUAL == this.GetMaskType();
			int vIRTUALDONGLESTRINGFIELDSCOUNT = MaskEngine.VIRTUAL_DONGLE_STRING_FIELDS_COUNT;
			(this.GetMaskField((maskType ? MaskEngine.FN_APPLICATION_NUMBER + vIRTUALDONGLESTRINGFIELDSCOUNT : MaskEngine.FN_APPLICATION_NUMBER)) as ITorlavikMemNumber).SetNumber(0, (int)firstDongle.ApplicationNumber.ApplicationNumber);
			(this.GetMaskField((maskType ? MaskEngine.FN_VERSION + vIRTUALDONGLESTRINGFIELDSCOUNT : MaskEngine.FN_VERSION)) as ITorlavikMemNumber).SetNumber(0, (int)firstDongle.DongleVersion.Version);
			(this.GetMaskField((maskType ? MaskEngine.FN_SERIAL_NUMBER + vIRTUALDONGLESTRINGFIELDSCOUNT : MaskEngine.FN_SERIAL_NUMBER)) as ITorlavikMemNumber).SetNumber(0, (int)firstDongle.DongleSerial.Serial);
			(this.GetMaskField((maskType ? MaskEngine.FN_MASK + vIRTUALDONGLESTRINGFIELDSCOUNT : MaskEngine.FN_MASK)) as ITorlavikMemNumber).SetNumber(0, (int)firstDongle.DongleMask.Mask);
		}

		/// <summary>
		/// Writes the virtual-dongle developer, user, server, e-mail and serial strings into string
		/// fields 0 to 7.
		/// </summary>
		private void SetVDSpecialFieldsValues()
		{
			Dongle firstDongle = this._project.FirstDongle;
			(this.GetMaskField(MaskEngine.GVDFN_DEVELOPER_NAME) as ITorlavikMemString).SetString(firstDongle.GVDFields.DeveloperName);
			(this.GetMaskField(MaskEngine.GVDFN_DEVELOPER_COMPANY) as ITorlavikMemString).SetString(firstDongle.GVDFields.DeveloperCompany);
			(this.GetMaskField(MaskEngine.GVDFN_DEVELOPER_PRODUCT_NAME) as ITorlavikMemString).SetString(firstDongle.GVDFields.DeveloperProductName);
			(this.GetMaskField(MaskEngine.GVDFN_USER_NAME) as ITorlavikMemString).SetString(firstDongle.GVDFields.UserName);
			(this.GetMaskField(MaskEngine.GVDFN_USER_COMPANY) as ITorlavikMemString).SetString(firstDongle.GVDFields.UserCompany);
			(this.GetMaskField(MaskEngine.GVDFN_ACTIVATION_SERVER_URL) as ITorlavikMemString).SetString(firstDongle.GVDFields.ActivationServerURL);
			(this.GetMaskField(MaskEngine.GVDFN_DEVELOPER_EMAIL) as ITorlavikMemString).SetString(firstDongle.GVDFields.DeveloperEMail);
			(this.GetMaskField(MaskEngine.GVDFN_SERIAL_NUMBER) as ITorlavikMemString).SetString(firstDongle.GVDFields.SerialNumber.FullSerial);
		}

		/// <summary>
		/// Uses the engine's recommended write and read locks; a zero for either is treated as an
		/// internal error.
		/// </summary>
		private void SetLocks()
		{
			int num = 0;
			int num1 = 0;
			this._maskEngine.GetRecommendedLocks(out num, out num1);
			if (num == 0 || num1 == 0)
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
			}
			this._maskEngine.WriteLock = num;
			this._maskEngine.ReadLock = num1;
		}

		/// <summary>
		/// Copies the saved remote-update password into the last REMUPDPWD field of the new mask,
		/// under the same update-mode and non-obsolete condition as in CreateMask.
		/// </summary>
		private void SetTRU()
		{
			if ((!this._updateMode ? true : EDongleModelHelper.Obsolete(this._project.FirstDongle.DongleModelType)))
			{
				return;
			}
			ITorlavikMemDump maskField = this.GetMaskField(this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_REMUPDPWD));
			maskField.SetData(this._determinantTRU);
		}

		/// <summary>
		/// Extracts the existing mask for the number-question into the project's mask file, loads
		/// it into a new engine and reads the data of its last REMUPDPWD field.
		/// </summary>
		private void LoadTRUDeterminant(FileNumberQuestion fileNumberQuestion)
		{
			if (string.IsNullOrEmpty(fileNumberQuestion.NumberQuestion))
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_NQ_IS_EMPTY);
			}
			FileMask fileMask = new FileMask(this._project.ProjectRoute);
			GrdUtilEngine.ExtractMaskFromDB(fileMask.Route, fileNumberQuestion.NumberQuestion);
			this._maskEngine = (ITorlavikMaskEngine2)(new TorlavikMaskEngine());
			Array array = DumpStringConverter.String2Dump(LoadMaskFileEngine.LoadMask(fileMask.Route));
			this._maskEngine.CreateFromMaskDump(array);
			ITorlavikMemDump maskField = this.GetMaskField(this.GetLastFieldPos(MaskEngine.GRDMF_TYPE_REMUPDPWD));
			maskField.GetData(out this._determinantTRU);
		}

		/// <summary>
		/// Scans backwards from the last field and returns the index of the last field of the given
		/// type; an empty mask or a type that is not found throws.
		/// </summary>
		private int GetLastFieldPos(int fieldType)
		{
			int count = this._maskEngine.GetCount();
			if (count == 0)
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
			}
			int num = 0;
			while (num != fieldType)
			{
				count--;
				if (0 > count)
				{
					throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
				}
				ITorlavikMemDump maskField = this.GetMaskField(count);
				num = maskField.GetType();
			}
			return count;
		}

		/// <summary>
		/// Turns both an engine exception and a null result into the same internal-error exception,
		/// so callers always get a field or an exception.
		/// </summary>
		private ITorlavikMemDump GetMaskField(int fieldPos)
		{
			ITorlavikMemDump torlavikMemDump = null;
			try
			{
				this._maskEngine.GetField(fieldPos, out torlavikMemDump);
			}
			catch (Exception)
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
			}
			if (torlavikMemDump == null)
			{
				throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
			}
			return torlavikMemDump;
		}

		/// <summary>
		/// Maps the first dongle's model to a DT_ mask type, e.g. both Sign models give DT_SIGN; an
		/// unlisted model throws.
		/// </summary>
		private int GetMaskType()
		{
			int num = 0;
			switch (this._project.FirstDongle.DongleModelType)
			{
				case EDongleModel.eStealth2LPT:
				case EDongleModel.eNet2LPT:
				case EDongleModel.eStealth2USB:
				case EDongleModel.eNet2USB:
				{
					num = MaskEngine.DT_STEALTH2NET;
					break;
				}
				case EDongleModel.eStealth3USB:
				case EDongleModel.eNet3USB:
				{
					num = MaskEngine.DT_STEALTH3NET;
					break;
				}
				case EDongleModel.eSignUSB:
				case EDongleModel.eSignNetUSB:
				{
					num = MaskEngine.DT_SIGN;
					break;
				}
				case EDongleModel.eTimeUSB:
				case EDongleModel.eTimeNetUSB:
				{
					num = MaskEngine.DT_TIME;
					break;
				}
				case EDongleModel.eCodeTimeUSB:
				{
					num = MaskEngine.DT_CODE_TIME;
					break;
				}
				case EDongleModel.eCodeUSB:
				case EDongleModel.eCodeNetUSB:
				{
					num = MaskEngine.DT_CODE;
					break;
				}
				case EDongleModel.eSPDongle:
				case EDongleModel.eSPTimeDongle:
				case EDongleModel.eSPNetDongle:
				{
					num = MaskEngine.DT_VIRTUAL;
					break;
				}
				default:
				{
					throw new Exception(global::LicenseWizard.Properties.Resources.IDS_ER_ENGINE_MASK_INTERNAL);
				}
			}
			return num;
		}

		/// <summary>
		/// Unmanaged layout for the lifetime option: a TGrdTime followed by two bytes that stay 0
		/// here.
		/// </summary>
		private struct TGrdLifeTime
		{
			public MaskEngine.TGrdTime lifeTime;

			public byte state;

			public byte reserved;
		}

		/// <summary>
		/// Six single-byte fields in declaration order; the code only ever fills day, month and
		/// year, leaving the time-of-day bytes at 0.
		/// </summary>
		private struct TGrdTime
		{
			public byte bSeconds;

			public byte bMinute;

			public byte bHour;

			public byte bDay;

			public byte bMonth;

			public byte bYear;
		}
	}
}
