/*
 * Describes one license of the older project format as an ApplicationLicense element for
 * XmlSerializer. Each property becomes a child element named after it, except where an XmlElement
 * or XmlArray attribute supplies a tag from the constants. Yes/no options go through YesNoValue,
 * so they appear as Yes or No text, and a null YesNoValue property is left out of the output.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
        
    using System.Xml.Serialization;

    [XmlRoot( "ApplicationLicense" )]
    public class XmlOldLicense
    {
        public const string Tag = "ApplicationLicense";

        private const string TagDependentFiles = "DependentFiles";
        private const string TagDependentFile = "Dependent";

        /// <summary>
        /// Ties DoExitDelay to the element name SetDelayBeforeShutdown; the separate
        /// DelayBeforeShutdown property keeps its own element, so the file holds both names side by
        /// side.
        /// </summary>
        private const string TagDoExitDelay = "SetDelayBeforeShutdown";

        /// <summary>
        /// The AttachedTo* values are stored under Dongle* element names such as DongleSerial and
        /// DongleID, while their AttachTo* switches keep their property names.
        /// </summary>
        private const string TagAttachedToProgNumber = "DongleProgNumber";
        private const string TagAttachedToSerial = "DongleSerial";
        private const string TagAttachedToID = "DongleID";
        private const string TagAttachedToVersion = "DongleVersion";
        private const string TagAttachedToMask = "DongleMask";

        /// <summary>
        /// Nested under an element named MainAlgorithm; the XmlRoot on XmlOldMainAlgorithm applies
        /// only when that type is itself the document root.
        /// </summary>
        public XmlOldMainAlgorithm MainAlgorithm { get; set; }
        public uint MainAlgorithmNumber { get; set; }
        public string SourceFileRoute { get; set; }
        public uint FileKind { get; set; }
        public YesNoValue ThisFileIsLicense { get; set; }
        /// <summary>
        /// Written as a DependentFiles wrapper holding one Dependent element per path; a null array
        /// leaves the wrapper out.
        /// </summary>
        [XmlArray( TagDependentFiles )]
        [XmlArrayItem(TagDependentFile)]
        public string[] DependentFiles { get; set; }
        public uint CodeProtectability { get; set; }
        public YesNoValue CryptCode { get; set; }
        public YesNoValue CryptData { get; set; }
        public YesNoValue ProtectFromViruses { get; set; }
        public YesNoValue StripApplication { get; set; }
        public YesNoValue PackApplication { get; set; }
        public uint AnswerTablesCount { get; set; }
        public YesNoValue ControlPageAttributes { get; set; }
        public uint ImportHookMode { get; set; }
        public uint ImportHookPercent { get; set; }
        public uint ImportHookInstructionCount { get; set; }
        public YesNoValue ImplicitLinkingSupport { get; set; }
        public uint RipCodeMode { get; set; }
        public uint RipCodePercent { get; set; }
        public string DotNetExcFileRoute { get; set; }
        public string DotNetIncFileRoute { get; set; }
        public string PIWRoute { get; set; }
        public string PRCRoute { get; set; }
        public YesNoValue AttachToSerial { get; set; }
        [XmlElement( TagAttachedToSerial )]
        public uint AttachedToSerial { get; set; }
        public YesNoValue AttachToID { get; set; }
        [XmlElement( TagAttachedToID )]
        public uint AttachedToID { get; set; }
        public YesNoValue AttachToVersion { get; set; }
        [XmlElement( TagAttachedToVersion )]
        public uint AttachedToVersion { get; set; }
        public YesNoValue AttachToMask { get; set; }
        [XmlElement( TagAttachedToMask )]
        public uint AttachedToMask { get; set; }
        public YesNoValue AttachToProgNumber { get; set; }
        [XmlElement( TagAttachedToProgNumber )]
        public uint AttachedToProgNumber { get; set; }
        public YesNoValue AbsenceMessagesShown { get; set; }
        public uint AbsenceMessagesCount { get; set; }
        [XmlElement( TagDoExitDelay )]
        public YesNoValue DoExitDelay { get; set; }
        public uint DelayBeforeShutdown { get; set; }
        public YesNoValue ShowBanner { get; set; }
        public string BannerRoute { get; set; }
        public YesNoValue ListenUSB { get; set; }
        public YesNoValue UseHardwareDSA { get; set; }
        public uint HardwareDSANumber { get; set; }
        public string DSAPublicKeyRoute { get; set; }
        public YesNoValue LicenseByWorkstations { get; set; }
        /// <summary>
        /// LMSModuleNumber is signed while LMSModuleValue is unsigned, so only the former accepts a
        /// negative number in the file.
        /// </summary>
        public uint LMSModuleValue { get; set; }
        public int LMSModuleNumber { get; set; }
        public YesNoValue AccessModeLocal { get; set; }
        public YesNoValue AccessModeRemote { get; set; }
        public YesNoValue ThisLicenseIsGeneral { get; set; }
        public YesNoValue ThrowException { get; set; }

    }
}
