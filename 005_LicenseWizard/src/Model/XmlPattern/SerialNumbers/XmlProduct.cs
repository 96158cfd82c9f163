/*
 * Describes one product in the serial numbers file: name and number as elements, an IsDemo
 * attribute on the Product element, and the serial numbers handed out.
 */
namespace LicenseWizard.Model.XmlPattern.SerialNumbers
{
    using System.Xml.Serialization;

    [XmlRoot( "Product" )]
    public class XmlProduct
    {
        public const string Tag = "Product";

        private const string TagName = "ProductName";
        private const string TagNumber = "ProductNumber";

        private const string TagSerialNumbers = "SerialNumbersPassedToUser";
        private const string TagSerialNumber = "SN";

        [XmlElement( TagName )]
        public string Name{ get; set; }
        [XmlElement( TagNumber )]
        public int Number { get; set; }
        /// <summary>
        /// A bool attribute is written as true or false, unlike the Yes/No text of YesNoValue.
        /// </summary>
        [XmlAttribute]
        public bool IsDemo { get; set; }
        /// <summary>
        /// Serial numbers sit inside a SerialNumbersPassedToUser wrapper, one SN element each.
        /// </summary>
        [XmlArray(TagSerialNumbers)]
        [XmlArrayItem(TagSerialNumber)]
        public string[] SerialNumbers { get; set; }
    }
}
