/*
 * Holds project-wide settings of the server format: the separate DLL option, Yes/No switches
 * through YesNoValue, the dongle models, an optional repeat counter and a setting file.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "ProtectionProperties" )]
    public class XmlServerProtectionProperties
    {
        public const string Tag = "ProtectionProperties";

        private const string TagDongleModel = "DongleModel";

        public XmlServerOptionSeparateDll SeparateDll { get; set; }
        public OldVersion.YesNoValue Local{ get; set; }
        public OldVersion.YesNoValue Remote { get; set; }

        /// <summary>
        /// Each entry becomes its own DongleModel element.
        /// </summary>
        [XmlElement( TagDongleModel )]
        public string[] DongleModels { get; set; }
        public uint? RepeatCounter { get; set; }

        /// <summary>
        /// Drops the RepeatCounter element when the value is null.
        /// </summary>
        public bool ShouldSerializeRepeatCounter()
        {
            return RepeatCounter.HasValue;
        }

        public OldVersion.YesNoValue SilentMode { get; set; }
        public XmlServerOptionSettingFile SettingFile { get; set; }
    }
}
