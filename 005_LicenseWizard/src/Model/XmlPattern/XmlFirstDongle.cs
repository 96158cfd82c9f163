/*
 * Holds the first dongle's settings: numeric identity and limits, a byte of support flags, VD
 * strings written only when filled, and VD bool flags for component binding, replacement
 * allowance, virtual machine checks and time sources. Every bool is always written as true or
 * false.
 */
namespace LicenseWizard.Model.XmlPattern
{
    using System.Xml.Serialization;

    [XmlRoot( "FirstDongle" )]
    public class XmlFirstDongle
    {
        private const string TagFirstDongle = "FirstDongle";
        public uint DongleModel { get; set; }
        public uint Version { get; set; }
        public uint ApplicationNumber { get; set; }
        public uint SerialNumber { get; set; }
        public uint Mask { get; set; }
        public uint ID { get; set; }
        public uint MaxNetRes { get; set; }
        public uint MaxAlgoNum { get; set; }
        public byte FeaturesSupportFlag { get; set; }
        public string VDSerialNumber { get; set; }
        /// <summary>
        /// XmlSerializer consults each ShouldSerialize method before writing its property; a null
        /// or empty string leaves the element out, so reading that file back gives null rather than
        /// an empty string.
        /// </summary>
        public bool ShouldSerializeVDSerialNumber()
        {
           return !string.IsNullOrEmpty( VDSerialNumber );
        }
        public string VDDeveloperName { get; set; }
        public bool ShouldSerializeVDDeveloperName()
        {
            return !string.IsNullOrEmpty( VDDeveloperName );
        }
        public string VDDeveloperCo { get; set; }
        public bool ShouldSerializeVDDeveloperCo()
        {
            return !string.IsNullOrEmpty( VDDeveloperCo );
        }
        public string VDDeveloperEMail { get; set; }
        public bool ShouldSerializeVDDeveloperEMail()
        {
            return !string.IsNullOrEmpty( VDDeveloperEMail );
        }
        public string VDProductName { get; set; }
        public bool ShouldSerializeVDProductName()
        {
            return !string.IsNullOrEmpty( VDProductName );
        }
        public string VDUserName { get; set; }
        public bool ShouldSerializeVDUserName()
        {
            return !string.IsNullOrEmpty( VDUserName );
        }
        public string VDUserCo { get; set; }
        public bool ShouldSerializeVDUserCo()
        {
            return !string.IsNullOrEmpty( VDUserCo );
        }
        /// <summary>
        /// Bind and AllowReplace come in pairs per component, from CPU to MAC address; the class
        /// does not check how a pair combines.
        /// </summary>
        public bool VDBindCpu { get; set; }
        public bool VDAllowReplaceCpu { get; set; }
        public bool VDBindHdd { get; set; }
        public bool VDAllowReplaceHdd { get; set; }
        public bool VDBindDvd { get; set; }
        public bool VDAllowReplaceDvd { get; set; }
        public bool VDBindOs { get; set; }
        public bool VDAllowReplaceOs { get; set; }
        public bool VDBindMotherboard { get; set; }
        public bool VDAllowReplaceMotherboard { get; set; }
        public bool VDBindMacAddress { get; set; }
        public bool VDAllowReplaceMacAddress { get; set; }
        /// <summary>
        /// Stored as a byte, so a file value above 255 makes deserialization fail.
        /// </summary>
        public byte VDMaxNumberPcComponentsAllowedForChange { get; set; }
        public bool VDDriverOnlyMode { get; set; }
        public bool VDPreventRunningVm { get; set; }
        public bool VDPreventCopyingVm { get; set; }
        /// <summary>
        /// The three time source flags are independent bools here; nothing in this class keeps more
        /// than one from being true.
        /// </summary>
        public bool VDTimeFromInetOrOs { get; set; }
        public bool VDTimeFromInetOnly { get; set; }
        public bool VDTimeFromOsOnly { get; set; }
        public bool VDTimeBackProtection { get; set; }
    }    
}
