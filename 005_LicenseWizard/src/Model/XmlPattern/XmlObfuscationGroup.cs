/*
 * Describes one group entry of the current project format with bool switches, a control flow
 * percent, a CfoRoute path and a wrapped list of files.
 */
namespace LicenseWizard.Model.XmlPattern
{
    using System.Xml.Serialization;

    [XmlRoot( "ObfuscatorGroup" )]
    public class XmlObfuscationGroup
    {
        private const string TagObfuscatorGroup = "ObfuscatorGroup";
        private const string TagFiles = "Files";
        private const string TagFile = "File";

        public bool ObfuscateControlFlowGraphUsed { get; set; }
        public uint ObfuscateControlFlowGraphPercent { get; set; }
        public bool SymbolObfuscate { get; set; }
        public bool ObfuscatePublicInterfaces { get; set; }
        public bool StringsEncipher { get; set; }
        public bool ShowErrorMessages { get; set; }
        /// <summary>
        /// Element names differ in case and wording from the older group type in OldVersion, such
        /// as IsCfoUsed against IsCFOUsed, so an older group element does not fill this class
        /// directly.
        /// </summary>
        public bool IsCfoUsed { get; set; }
        public string CfoRoute { get; set; }

        [XmlArray( TagFiles )]
        [XmlArrayItem( TagFile )]
        public string[] Files { get; set; }
    }
}
