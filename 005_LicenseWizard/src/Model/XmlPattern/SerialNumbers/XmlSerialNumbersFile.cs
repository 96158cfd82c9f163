/*
 * Is the root Products element of the serial numbers file; each XmlProduct appears as a Product
 * child directly under it, with no wrapper element.
 */
namespace LicenseWizard.Model.XmlPattern.SerialNumbers
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
        
    [XmlRoot( "Products" )]
    public class XmlSerialNumbersFile
    {
        private const string Tag = "Products";

        [XmlElement( "Product" )]
        public List<XmlProduct> Products { get; set; }
    }
}
