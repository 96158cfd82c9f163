/*
 * Extends the string selectable option with a Platform attribute, for which PlatformX86 and
 * PlatformX64 supply the values; nothing here rejects other text.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "SeparateDll" )]
    public class XmlServerOptionSeparateDll : XmlServerSelectableOption< string >
    {                
        public const string Tag = "SeparateDll";

        public const string PlatformX86 = "x86";
        public const string PlatformX64 = "x64";

        [XmlAttribute]
        public string Platform
        {
            get;
            set;
        }
    }
}
