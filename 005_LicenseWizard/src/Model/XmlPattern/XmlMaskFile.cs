/*
 * Describes a mask file root for XmlSerializer, holding a name, version, dongle model text,
 * program version and data string, each backed by a field with a default.
 */
namespace LicenseWizard.Model.XmlPattern
{
    using System.Xml.Serialization;
    using LicenseWizard.Model.Engine;
    
    [XmlRoot( "MaskFile" )]
    public class XmlMaskFile
    {
        public const string TagRootMaskFile = "MaskFile";
        public const string TagDongleModelWOPorts = "EDongleModelWOPorts";
        public const string TagProgramVersion = "ProgrammVersion";

        private string _maskName = string.Empty;
        public string MaskName
        {
            get { return _maskName; }
            set { _maskName = value; }
        }

        /// <summary>
        /// The default is the literal as written, leading space included, and it remains only when
        /// the file lacks a MaskVersion element.
        /// </summary>
        private string _maskVersion = " 0.0";
        public string MaskVersion
        {
            get { return _maskVersion; }
            set { _maskVersion = value; }
        }

        private string _dongleModelWOPorts = string.Empty;
        [XmlElement( TagDongleModelWOPorts )]
        public string DongleModelWOPorts
        {
            get { return _dongleModelWOPorts; }
            set { _dongleModelWOPorts = value; }
        }

        /// <summary>
        /// Evaluated per instance at construction; XmlSerializer builds the object first and then
        /// overwrites the field, so the current version remains only when the file has no
        /// ProgrammVersion element.
        /// </summary>
        private string _programVersion = VersionEngine.GetCurrentVersionCommaFormat();
        [XmlElement( TagProgramVersion )]
        public string ProgramVersion
        {
            get { return _programVersion; }
            set { _programVersion = value; }
        }

        private string _data = string.Empty;
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
