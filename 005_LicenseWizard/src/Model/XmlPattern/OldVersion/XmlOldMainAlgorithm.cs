/*
 * Carries the main algorithm settings of an older license, nested in XmlOldLicense, with yes/no
 * switches as YesNoValue and a nested LicensePeriod element.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml.Serialization;

    [XmlRoot( "MainAlgorithm" )]
    public class XmlOldMainAlgorithm
    {
        public const string Tag = "MainAlgorithm";

        public YesNoValue Active { get; set; }
        public uint AlgorithmType { get; set; }
        public uint QuestionSize { get; set; }
        public uint LicenseBirthDateTimeMode { get; set; }
        public YesNoValue LicenseHasExactTerminationDateTime { get; set; }
        /// <summary>
        /// Birth and death date-times stay as raw strings; XmlSerializer does no date parsing here,
        /// so any format check happens wherever these strings are read.
        /// </summary>
        public string LicenseBirthDateTime { get; set; }
        public string LicenseDeathDateTime { get; set; }
        public uint AlgorithmDecrementMode { get; set; }
        public uint AlgorithmDecrementValue { get; set; }
        public YesNoValue DoLimitCount { get; set; }
        public uint LimitCountValue { get; set; }
        public YesNoValue DoLimitTime { get; set; }
        public uint LimitTimeValue { get; set; }
        public YesNoValue DoLimitURL { get; set; }
        public string LimitURLString { get; set; }
        public int MaskFieldNumber { get; set; }
        public XmlOldLicensePeriod LicensePeriod { get; set; }
    }
}
