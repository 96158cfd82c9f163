/*
 * Holds a span of years, months and days as three byte elements; a value above 255 in the file
 * makes deserialization fail.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml.Serialization;

    [XmlRoot( "LicensePeriod" )]
    public class XmlOldLicensePeriod
    {
        public const string Tag = "LicensePeriod";


        public byte LicensePeriodYears { get; set; }
        public byte LicensePeriodMonthes { get; set; }
        public byte LicensePeriodDays { get; set; }
    }
}
