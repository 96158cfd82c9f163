/*
 * Is the DongleData root pairing a first and a second dongle with a DongleModeUsed number;
 * XmlOldDongleData declares the same root name.
 */
namespace LicenseWizard.Model.XmlPattern
{
    using System.Xml.Serialization;
    
    [XmlRoot( "DongleData" )]
    public class XmlDongles
    {
        private const string TagDongles = "DongleData";
        public XmlFirstDongle FirstDongle { get; set; }
        public XmlSecondDongle SecondDongle { get; set; }
        public int DongleModeUsed { get; set; }
    }
}
