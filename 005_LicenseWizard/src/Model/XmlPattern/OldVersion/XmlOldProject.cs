/*
 * Is the document root of the older project format, AutoProtectProject, combining dongle data,
 * protector data and two wrapped arrays.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml.Serialization;
    
    [XmlRoot( "AutoProtectProject" )]
    public class XmlOldProject
    {
        public const string Tag = "AutoProtectProject";

        public const string TagProjectVersion = "ProgrammVersion";
        public const string TagLicenses = "Licenses";
        public const string TagObfustcationGroups = "ObfuscatorData";

        /// <summary>
        /// The version string is stored under the ProgrammVersion element, spelled as in the tag
        /// constant.
        /// </summary>
        [XmlElement( TagProjectVersion )]
        public string ProjectVersion { get; set; }

        public XmlOldDongleData DongleData { get; set; }

        /// <summary>
        /// Each license is an ApplicationLicense child inside a Licenses wrapper, matching the root
        /// name XmlOldLicense declares; the group array below uses its own wrapper and item tags
        /// the same way.
        /// </summary>
        [XmlArrayItem( "ApplicationLicense" )]
        [XmlArray( "Licenses" )]
        public XmlOldLicense[] Licenses { get; set; }

        public XmlOldProtectorData ProtectorData { get; set; }

        [XmlArrayItem( "ObfuscatorGroup" )]
        [XmlArray( "ObfuscatorData" )]
        public XmlOldObfuscationGroup[] ObfustcationGroups { get; set; }
    }
}
