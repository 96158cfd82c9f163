/*
 * Holds the dongle settings of the older project format, read and written by XmlSerializer as a
 * DongleData element with one child element per property.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml.Serialization;

    [XmlRoot( "DongleData" )]
    public class XmlOldDongleData
    {
        public const string Tag = "DongleData";


        public uint DongleModel { get; set; }
        public uint Version { get; set; }
        public uint ApplicationNumber { get; set; }
        public uint SerialNumber { get; set; }
        public uint Mask { get; set; }
        public uint ID { get; set; }
        public int DongleModeUsed { get; set; }

    }
}
