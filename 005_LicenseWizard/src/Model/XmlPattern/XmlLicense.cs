/*
 * Describes one license of the current project format as an ApplicationLicense element for
 * XmlSerializer. Unlike XmlOldLicense, switches are plain bools written as true or false, the
 * algorithm settings appear inline as Fst and Sec pairs instead of a nested element, and dependent
 * files are XmlProtectedModule entries rather than paths. Properties without attributes use their
 * own names as element names.
 */
namespace LicenseWizard.Model.XmlPattern
{
    using System.Xml.Serialization;
    
    [XmlRoot( "ApplicationLicense" )]
    public class XmlLicense
    {
        private const string TagApplicationLicense = "ApplicationLicense";

        private const string TagDependentFiles = "DependentFiles";
        private const string TagDependent = "Dependent";

        public uint FstAlgorithmNumber { get; set; }
        public uint SecAlgorithmNumber { get; set; }
        public bool FstAlgorithmTypeGSII64 { get; set; }
        public bool SecAlgorithmTypeGSII64 { get; set; }
        public uint FstQuestionSize { get; set; }
        public uint SecQuestionSize { get; set; }
        public bool DecreaseCounter { get; set; }
        public uint CounterValue { get; set; }
        public uint DecreaseCounterAlgorithmNumber { get; set; }
        public uint DecreaseCounterAlgorithmQuestionSize { get; set; }
        public string DecreaseCounterAlgorithmDeterminant { get; set; }
        public bool DecreaseTime { get; set; }
        public bool BirthModeDate { get; set; }
        public bool DeathModeDate { get; set; }
        /// <summary>
        /// Birth and death date-times are kept as unparsed strings; BirthModeDate and DeathModeDate
        /// are separate flags beside them.
        /// </summary>
        public string BirthDateTime { get; set; }
        public string DeathDateTime { get; set; }
        /// <summary>
        /// Period parts are uint here, where XmlOldLicensePeriod uses bytes.
        /// </summary>
        public uint PeriodYears { get; set; }
        public uint PeriodMonthes { get; set; }
        public uint PeriodDays{ get; set; }
        public string AlgorithmDeterminant { get; set; }
        public bool DoLimitCount{ get; set; }
        public uint LimitCountValue{ get; set; }
        public bool DoLimitTime{ get; set; }
        public uint LimitTimeValue{ get; set; }
        public bool DoLimitURL{ get; set; }
        public string LimitURLString{ get; set; }

        public string SourceFileRoute { get; set; }
        public bool FilePlatformX86 { get; set; }
        public bool FileFormatNative { get; set; }
        public bool AssemblySigned { get; set; }
        /// <summary>
        /// Written as a DependentFiles wrapper with one Dependent element per module; a null array
        /// omits the wrapper.
        /// </summary>
        [XmlArray(TagDependentFiles)]
        [XmlArrayItem(TagDependent)]
        public XmlProtectedModule[] DependentFiles { get; set; }
        public bool CryptCode { get; set; }
        public bool CryptData { get; set; }
        public bool ProtectFromViruses { get; set; }
        public bool StripApplication { get; set; }
        public bool PackApplication { get; set; }
        public bool ControlPageAttributes { get; set; }
        public bool ImplicitLinkingSupport { get; set; }
        public uint AnswerTablesCount { get; set; }
        /// <summary>
        /// Import hook and rip code each use a Do switch plus an Auto mode flag and a percent,
        /// where XmlOldLicense keeps a single uint mode; no range check limits the percents.
        /// </summary>
        public bool DoImportHook { get; set; }
        public bool ImportHookModeAuto { get; set; }
        public uint ImportHookPercent { get; set; }
        public uint ImportHookInstructionCount { get; set; }
        public string PIWRoute { get; set; }
        public bool DoRipCode { get; set; }
        public bool RipCodeModeAuto { get; set; }
        public uint RipCodePercent { get; set; }
        public string PRCRoute { get; set; }
        public bool AttachToSerial { get; set; }
        public uint AttachedToSerial { get; set; }
        public bool AttachToID { get; set; }
        public uint AttachedToID { get; set; }
        public bool AttachToVersion { get; set; }
        public uint AttachedToVersion { get; set; }
        public bool AttachToMask { get; set; }
        public uint AttachedToMask { get; set; }
        public bool AttachToProgNumber { get; set; }
        public uint AttachedToProgNumber { get; set; }
        public bool DoExitDelay { get; set; }
        public uint DelayBeforeShutdown { get; set; }
        public bool DoShowBanner { get; set; }
        public string BannerRoute { get; set; }
        public bool ListenUSB { get; set; }
        public bool DoSign { get; set; }
        public uint SignAlgorithmNumber { get; set; }
        public string SignAlgorithmPublicKey { get; set; }
        public string SignAlgorithmPublicKeyFileRoute { get; set; }
        public string SignAlgorithmDeterminant { get; set; }
        public bool LicenseByWorkstations { get; set; }

        /// <summary>
        /// Follows the XmlSerializer Specified pattern: LicenseLoginMode is written only while
        /// LicenseLoginModeSpecified is true, and reading a file sets that flag to true when the
        /// element is present. With the default false, a value of 2 assigned here is still left out
        /// of the output.
        /// </summary>
        public uint LicenseLoginMode { get; set; }

        /// <summary>
        /// XmlIgnore keeps the flag itself from becoming an element.
        /// </summary>
        [XmlIgnore]
        public bool LicenseLoginModeSpecified { get; set; }

        public bool AttachToModule { get; set; }
        public int LMSModuleNumber { get; set; }
        public uint LMSModuleValue { get; set; }
        public bool DoPER { get; set; }
        public uint CodeProtectability { get; set; }
        public bool UseCfgFile { get; set; }
        public string DotNetCfgFileRoute { get; set; }
        public bool ThisLicenseIsGeneral { get; set; }
        public bool ThrowException { get; set; }
        public bool ThisLicenseIsActive { get; set; }
        public bool ShowMessageWhenDongleIsAbsent { get; set; }
        public bool SPActivateUsed { get; set; }
        public string SPActivateTemplateFileName { get; set; }
        public bool SPTrialActivateUsed { get; set; }
        public string SPTrialActivateSerialNumber { get; set; }
        public bool UseNetAsLocal { get; set; }

        /// <summary>
        /// RCSOptionMode is signed and RCSOptionValue a free string; neither is checked here.
        /// </summary>
        public bool RCSOptionUsed { get; set; }
        public int  RCSOptionMode { get; set; }
        public string RCSOptionValue { get; set; }
    }    
}
