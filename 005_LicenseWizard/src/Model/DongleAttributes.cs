/*
 * Defines value types for dongle attributes and GVD data. The small wrapper classes check a
 * numeric attribute against a fixed range in their constructor and throw ArgumentException with a
 * localized range message when it falls outside; their parameterless constructors use the lower
 * bound, zero. GVDSerialNumber normalises user input into fixed groups and, once the input is
 * complete, passes it to VirtualDongleEngine for checking. DongleGVDFields pre-fills its many
 * editable options from the saved application settings, falling back to resource placeholders,
 * while GeneralFields carries the same five identity numbers raw and unchecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LicenseWizard.Properties;

namespace LicenseWizard.Model
{
    public class DongleID
    {
        /// <summary>
        /// The bounds span the whole uint range, so any uint is accepted; the default ID is 0.
        /// </summary>
        private static readonly uint _upper = UInt32.MaxValue;
        private static readonly uint _lower = UInt32.MinValue;

        public static readonly uint DefaultValue = _lower;

        public DongleID() : this(DefaultValue) { }

        public DongleID(uint id)
        {
            if (_lower > id || _upper < id)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
            }

            ID = id;
        }

        public uint ID { get; protected set; }
    }

    public class DongleSerial
    {
        /// <summary>
        /// Serial must fit 16 bits, 0 to 65535, so DongleSerial(70000) throws ArgumentException.
        /// </summary>
        private static readonly uint _upper = UInt16.MaxValue;
        private static readonly uint _lower = UInt16.MinValue;
        
        public DongleSerial() : this(_lower) { }

        public DongleSerial(uint serial)
        {
            if (_lower > serial || _upper < serial)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
            }

            Serial = serial;
        }

        public uint Serial { get; protected set; }
    }

    public class DongleVersion
    {
        /// <summary>
        /// Version must fit a byte, 0 to 255. Unlike in the other wrappers, these bounds are
        /// public, so callers can show or check them.
        /// </summary>
        public static readonly uint Upper = Byte.MaxValue;
        public static readonly uint Lower = Byte.MinValue;

        public DongleVersion() : this(Lower) { }

        public DongleVersion(uint version)
        {
            if (Lower > version || Upper < version)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, Lower, Upper));
            }

            Version = version;
        }

        public uint Version { get; protected set; }
    }

    public class DongleMask
    {
        /// <summary>
        /// Mask must fit 16 bits, 0 to 65535.
        /// </summary>
        private static readonly uint _upper = UInt16.MaxValue;
        private static readonly uint _lower = UInt16.MinValue;

        public DongleMask() : this(_lower) { }

        public DongleMask(uint mask)
        {
            if (_lower > mask || _upper < mask)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
            }

            Mask = mask;
        }

        /// <summary>
        /// Binary form with no leading zeros: Mask 5 gives "101", and Mask 0 gives "0".
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(Mask, 2);
        }

        /// <summary>
        /// Parses the binary text that ToString produces, so FromString("101") yields Mask 5.
        /// Characters other than 0 and 1 raise FormatException, reported as ArgumentException with
        /// the illegal-characters message. A value wider than 16 bits overflows UInt16 and is
        /// reported as ArgumentException with the range message.
        /// </summary>
        public static DongleMask FromString(String maskBinaryString)
        {
            try
            {
                return new DongleMask(Convert.ToUInt16(maskBinaryString, 2));
            }
            catch (FormatException)
            {
                throw new ArgumentException(Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS);
            }
            catch (OverflowException)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
            }
        }

        public uint Mask { get; protected set; }
    }

    public class DongleApplicationNumber
    {
        /// <summary>
        /// Application number must fit a byte, 0 to 255.
        /// </summary>
        private static readonly uint _upper = Byte.MaxValue;
        private static readonly uint _lower = Byte.MinValue;
        
        public DongleApplicationNumber() : this(_lower) { }

        public DongleApplicationNumber(uint applicationNumber)
        {
            if (_lower > applicationNumber || _upper < applicationNumber)
            {
                throw new ArgumentException(String.Format(Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
            }

            ApplicationNumber = applicationNumber;
        }

        public uint ApplicationNumber { get; protected set; }
    }

    public class GVDSerialNumber
    {
        /// <summary>
        /// A complete serial is PartsCount groups of PartNumbersCount characters joined by
        /// PartsDelimiter: 10 × 6 + 9 = 69 characters.
        /// </summary>
        public static readonly uint      PartsCount		   = 10;
        public static readonly uint      PartNumbersCount  = 6;
        public static readonly Char      PartsDelimiter    = '-';

        public GVDSerialNumber() : this(string.Empty) { }
        /// <summary>
        /// Null or empty input yields an empty FullSerial with no validation. Any other input must
        /// be complete and valid, otherwise FormatSerialNumber throws and no object is built.
        /// </summary>
        public GVDSerialNumber(String serialNumber)
        {
            FullSerial = String.IsNullOrEmpty(serialNumber)
                ? String.Empty
                : FormatSerialNumber(serialNumber, true);
        }

        /// <summary>
        /// Strips every delimiter from the input and regroups the allowed characters (ASCII letters
        /// and digits, #, $, + and _) into blocks of six, so partial input can be reformatted as it
        /// is typed. Case is kept as entered, and any other character throws a plain Exception.
        /// </summary>
        public static String FormatSerialNumber(String inputSequence, Boolean throwIfIncomplete)
        {
            String result = String.Empty;
            Int32 count = 0;
            foreach(Char ch in inputSequence)
            {
                if(ch == PartsDelimiter) { continue; }
                else if( ch >= '0' && ch <= '9' ||
                    ch >= 'A' && ch <= 'Z' ||
                    ch >= 'a' && ch <= 'z' ||
                    ch == '#' || ch == '$' || ch == '+' || ch == '_')
                {
                    // count holds the number of characters in the current block, so a character
                    // arriving at count 6 opens a new block. Trace for "ABC-DEFGH": the dash is
                    // skipped, A to F fill the first block, then G arrives with count 6 and is
                    // written as "-G", giving "ABCDEF-GH".
                    if(count == PartNumbersCount) { result += PartsDelimiter.ToString() + ch; count = 0; }
                    else { result += ch; }
                    count += 1;
                }
                else { throw new Exception(Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS); }
            }

            // The serial is complete only at exactly 69 characters. Input with more than 60
            // allowed characters also fails this test: 61 characters form 11 blocks and 71
            // characters in all.
            Boolean bSerialInputFinished = result.Length == PartNumbersCount * PartsCount + PartsDelimiter.ToString().Length * (PartsCount - 1);
            // With throwIfIncomplete false, a partial result is returned unvalidated; only a
            // complete serial is passed to VirtualDongleEngine.CheckSerialNumber.
            if (throwIfIncomplete && !bSerialInputFinished)
            {
                throw new Exception(Resources.IDS_MODEL_GVD_SERIAL_NUMBER_INCOMPLETE);
            }

            if (bSerialInputFinished)
            {
                Engine.VirtualDongleEngine.CheckSerialNumber(result);
            }

            return result;
        }

        public String FullSerial {get; private set;}
    }

    public class GVDProduct
    {
        /// <summary>
        /// SerialNumbers is copied with ToList, so later changes to the passed sequence do not show
        /// here; a null sequence throws ArgumentNullException.
        /// </summary>
        public GVDProduct(String name, Int32 number, IEnumerable<String> serialNumbers, Boolean isDemo)
        {
            Name = name;
            Number = number;
            SerialNumbers = serialNumbers.ToList();
            IsDemo = isDemo;
        }

        public String Name { get; private set; }
        public Int32 Number { get; private set; }
        public IEnumerable<String> SerialNumbers { get; private set; }
        public Boolean IsDemo { get; private set; }
    }

	public class GVDTrialFields
	{
        public GVDTrialFields()
        {
            UseTrialGVD = false;
            MasterSerialNumber = String.Empty;
            MasterProductName = String.Empty;
            MasterProductNumber = UInt32.MaxValue;
        }
        public Boolean UseTrialGVD {get; set;}
        public String MasterSerialNumber {get; set;}
        public String MasterProductName {get; set;}
        public UInt32 MasterProductNumber {get; set;}
	};

    public class DongleGVDFields
    {
        /// <summary>
        /// Starts with an empty serial number.
        /// </summary>
        public DongleGVDFields() : this(new GVDSerialNumber()) { }
	    /// <summary>
	    /// Seeds each field from the most recently saved application settings, the Latest entries
	    /// of Settings.Default. Developer product name, name, company and e-mail fall back to
	    /// resource placeholders when the setting is null or empty. The user fields always start as
	    /// the placeholder, and the activation server URL falls back to a resource default. The
	    /// serial number object is stored as passed, not copied.
	    /// </summary>
	    public DongleGVDFields(GVDSerialNumber serialNum)
        {
            SerialNumber = serialNum;
            TrialProductInfo = new GVDTrialFields();
            DeveloperProductName	= String.IsNullOrEmpty(Settings.Default.LatestVDProductName)
                            ? Resources.IDS_MODEL_GVD_PRODUCT_NOT_SPECIFIED : Settings.Default.LatestVDProductName;
            DeveloperName			= String.IsNullOrEmpty(Settings.Default.LatestVDDeveloperName)
                            ? Resources.IDS_MODEL_GVD_FIELD_NOT_SPECIFIED : Settings.Default.LatestVDDeveloperName;
            DeveloperCompany		= String.IsNullOrEmpty(Settings.Default.LatestVDDeveloperCo)
                            ? Resources.IDS_MODEL_GVD_FIELD_NOT_SPECIFIED : Settings.Default.LatestVDDeveloperCo;
            DeveloperEMail			= String.IsNullOrEmpty(Settings.Default.LatestVDDeveloperEMail)
                            ? Resources.IDS_MODEL_GVD_FIELD_NOT_SPECIFIED : Settings.Default.LatestVDDeveloperEMail;
            UserName			= Resources.IDS_MODEL_GVD_FIELD_NOT_SPECIFIED;
            UserCompany		= Resources.IDS_MODEL_GVD_FIELD_NOT_SPECIFIED;

            ActivationServerURL     = Settings.Default.LatestVDServerURL;
		    if(String.IsNullOrEmpty(ActivationServerURL))
            {
                ActivationServerURL  = Resources.IDS_MODEL_VD_SERVER_URL;
            }
            
            // Proxy settings are copied as saved, with no fallback, so empty settings stay empty.
            UseProxy			    = Settings.Default.LatestVDUseProxy;
            ProxyAddress			= Settings.Default.LatestVDProxyAddress;
            ProxyLogin				= Settings.Default.LatestVDProxyLogin;
            ProxyPassword			= Settings.Default.LatestVDProxyPassword;
            FirstActivationTime     = DateTime.MinValue;

            // Hardware binding options come in pairs: each Bind flag has a matching AllowReplace
            // flag, and both are restored from settings independently.
            BindCpu					= Settings.Default.LatestBindCpu;
            AllowReplaceCpu         = Settings.Default.LatestAllowReplaceCpu;
            BindHdd					= Settings.Default.LatestBindHdd;
            AllowReplaceHdd         = Settings.Default.LatestAllowReplaceHdd;
            BindDvd					= Settings.Default.LatestBindDvd;
            AllowReplaceDvd         = Settings.Default.LatestAllowReplaceDvd;
            BindOs					= Settings.Default.LatestBindOs;
            AllowReplaceOs          = Settings.Default.LatestAllowReplaceOs;
            BindMotherboard         = Settings.Default.LatestBindMotherboard;
            AllowReplaceMotherboard = Settings.Default.LatestAllowReplaceMotherboard;
            BindMacAddress	        = Settings.Default.LatestBindMacAddress;
            AllowReplaceMacAddress  = Settings.Default.LatestAllowReplaceMacAddress;
		    
            // Convert.ToByte throws if the saved setting cannot be converted to a byte in 0 to
            // 255, and then construction fails.
            MaxNumberPcComponentsAllowedForChange = Convert.ToByte(Settings.Default.LatestMaxNumberPcComponentsAllowedForChange);
            DriverOnlyMode                        = Settings.Default.LatestDriverMode;
            PreventRunningVm                      = Settings.Default.LatestPreventRunningVm;
            PreventCopyingVm                      = Settings.Default.LatestPreventCopyingVm;
            TimeFromInetOrOs		              = Settings.Default.LatestTimeFromInetOrOs;
            TimeFromInetOnly		              = Settings.Default.LatestTimeFromInetOnly;
            TimeFromOsOnly			              = Settings.Default.LatestTimeFromOsOnly;
            TimeBackProtection                    = Settings.Default.LatestTimeBackProtection;
        }

        public GVDSerialNumber			SerialNumber				        {get; set;}
	    public GVDTrialFields			TrialProductInfo		            {get; set;}

        public String					DeveloperName			            {get; set;}
        public String					DeveloperCompany			        {get; set;}
        public String					DeveloperProductName	            {get; set;}
	    public String					DeveloperEMail			            {get; set;}

        public String					UserName					        {get; set;}
        public String					UserCompany				            {get; set;}

        public String					ActivationServerURL	                {get; set;}
	    public Boolean                  UseProxy			                {get; set;}
        public String                   ProxyAddress                        {get; set;}
        public String                   ProxyLogin                          {get; set;}
        public String                   ProxyPassword                       {get; set;}
	    public DateTime                 FirstActivationTime                 {get; set;}

        public Boolean					BindCpu				                {get; set;}
        public Boolean                  AllowReplaceCpu                     {get; set;}
        
        public Boolean					BindHdd				                {get; set;}
        public Boolean                  AllowReplaceHdd                     {get; set;}

        public Boolean					BindDvd				                {get; set;}
        public Boolean                  AllowReplaceDvd                     {get; set;}
        
        public Boolean					BindOs				                {get; set;}
        public Boolean                  AllowReplaceOs                      {get; set;}
        
        public Boolean					BindMotherboard	                    {get; set;}
        public Boolean                  AllowReplaceMotherboard             {get; set;}
        
        public Boolean					BindMacAddress		                {get; set;}
        public Boolean                  AllowReplaceMacAddress              {get; set;}
        
        public Byte					    MaxNumberPcComponentsAllowedForChange {get; set;}

        public Boolean                  DriverOnlyMode                      {get; set;}

        public Boolean                  PreventRunningVm                    {get; set;}
        public Boolean                  PreventCopyingVm                    {get; set;}

	    public Boolean                  TimeFromInetOrOs                    {get; set;}
	    public Boolean                  TimeFromInetOnly                    {get; set;}
	    public Boolean                  TimeFromOsOnly                      {get; set;}
	    public Boolean                  TimeBackProtection                  {get; set;}

	    public static readonly UInt32 MaxLength = 260;
    }

    /// <summary>
    /// Raw identity numbers with read-only accessors, not range-checked like the wrapper classes
    /// above. As a struct it is copied by value, and default(GeneralFields) has all five values at
    /// zero.
    /// </summary>
    public struct GeneralFields
    {
        private UInt32 _id;
        private UInt32 _serial;
        private UInt32 _version;
        private UInt32 _mask;
        private UInt32 _appNumber;

        public GeneralFields(UInt32 id, UInt32 serial, UInt32 version, UInt32 mask, UInt32 appNumber)
        {
            _id = id;
            _serial = serial;
            _version = version;
            _mask = mask;
            _appNumber = appNumber;
        }

        public UInt32 Id { get { return _id; } }
        public UInt32 Serial { get { return _serial; } }
        public UInt32 Version { get { return _version; } }
        public UInt32 Mask { get { return _mask; } }
        public UInt32 AppNumber { get { return _appNumber; } }
     
    }
}
