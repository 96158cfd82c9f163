/*
 * Describes one license of the server project format, nested under XmlServerProtectionProject.
 * Most options are XmlServerSelectableOption values carrying a Use attribute, while the dongle
 * parameters, setting files and protected files appear as repeated sibling elements without
 * wrappers.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "License" )]
    public class XmlServerLicense
    {
        public const string Tag = "License";

        private const string TagProtectFile = "ProtectFile";
        private const string TagSettingFile = "SettingFile";
        private const string TagDongle = "Dongle";

        public uint? ModuleLMS { get; set; }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeModuleLMS before writing; a null ModuleLMS is then
        /// omitted instead of being written as an xsi:nil element.
        /// </summary>
        public bool ShouldSerializeModuleLMS()
        {
            return ModuleLMS.HasValue;
        }
        public uint? LoginFlags { get; set; }
        public bool ShouldSerializeLoginFlags()
        {
            return LoginFlags.HasValue;
        }
        public XmlServerSelectableOption< uint > ProgramNumber { get; set; }
        public XmlServerSelectableOption< uint > Version { get; set; }
        public XmlServerSelectableOption< uint > SerialNumber { get; set; }
        public XmlServerSelectableOption< uint > Mask { get; set; }
        public XmlServerSelectableOption< uint > ID { get; set; }
        public XmlServerSelectableOption< uint > LicenseTime { get; set; }
        public XmlServerSelectableOption< uint > LicenseCounter { get; set; }
        public XmlServerSelectableOption< string > LicenseURL { get; set; }
        /// <summary>
        /// Each XmlServerLicenseParameters entry becomes its own Dongle element, so two entries
        /// give two sibling Dongle elements.
        /// </summary>
        [XmlElement( TagDongle )]
        public XmlServerLicenseParameters[] Parameters { get; set; }
        [XmlElement( TagSettingFile )]
        public XmlServerOptionSettingFile[] SettingFiles { get; set; }
        [XmlElement( TagProtectFile )]
        public string[] ProtectFiles { get; set; }
    }
    
    /// <summary>
    /// Per-dongle signing parameters: a dongle model name plus algorithm and public key options,
    /// each with its own Use flag.
    /// </summary>
    public class XmlServerLicenseParameters
    {
        public string DongleModel { get; set; }
        public XmlServerSelectableOption< uint > SignAlgorithmName { get; set; }
        public XmlServerSelectableOption< string > SignPublicKey { get; set; }
    }

}
