/*
 * Holds the protector settings of the older format, a single StartCause byte inside a
 * ProtectorData element.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    
    using System.Xml.Serialization;

    [XmlRoot( "ProtectorData" )]
    public class XmlOldProtectorData
    {
        public const string Tag = "ProtectorData";

        public byte StartCause { get; set; }

    }
}
