/*
 * Describes one group entry of the older project format: a key, yes/no switches stored as
 * YesNoValue, a CFORoute path and the files the group covers.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml.Serialization;

    [XmlRoot( "ObfuscatorGroup" )]
    public class XmlOldObfuscationGroup
    {
        public const string Tag = "ObfuscatorGroup";

        private const string TagFiles = "Files";
        private const string TagFile = "File";

        public string GroupKey { get; set; }

        public YesNoValue SymbolObfuscate { get; set; }

        public YesNoValue StringsEncipher { get; set; }

        public YesNoValue ObfuscatePublicInterfaces { get; set; }

        public YesNoValue ShowObfuscatorMessages { get; set; }

        public YesNoValue IsCFOUsed { get; set; }

        public string CFORoute { get; set; }

        /// <summary>
        /// The file list is written as a Files wrapper with one File element per path; the literal
        /// tags equal the private constants.
        /// </summary>
        [XmlArrayItem( "File" )]
        [XmlArray( "Files" )]
        public string[] Files { get; set; }

    }
}
