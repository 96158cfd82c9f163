/*
 * Holds one server protection project: its Name as an attribute, a format number, the shared
 * protection properties and the licenses.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "ProtectionProject" )]
    public class XmlServerProtectionProject
    {
        public const string Tag = "ProtectionProject";

        private const string TagLicense = "License";

        [XmlAttribute]
        public string Name { get; set; }
        public uint ProjectFormat { get; set; }
        public XmlServerProtectionProperties ProtectionProperties { get; set; }
        /// <summary>
        /// Licenses appear as repeated License elements directly inside ProtectionProject, with no
        /// wrapper.
        /// </summary>
        [XmlElement( TagLicense )]
        public XmlServerLicense[] Licenses { get; set; }
    }
}
