/*
 * Names one setting file as element text, with a Type attribute taking one of the Msg, Qat or Prc
 * constants; Type is stored as given, without a check.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "SettingFile" )]
    public class XmlServerOptionSettingFile
    {
        public const string Tag = "SettingFile";
        public const string TypeMessageFile = "Msg";
        public const string TypeQATFile = "Qat";
        public const string TypePRCFile = "Prc";

        [XmlAttribute]
        public string Type { get; set; }
        [XmlText]
        public string FileName { get; set; }
    }
}
