/*
 * Wraps a bool that XmlSerializer writes as the text Yes or No, with implicit conversions so
 * callers can assign and test it like a bool.
 */
namespace LicenseWizard.Model.XmlPattern.OldVersion
{
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class YesNoValue : IXmlSerializable
    {
        public const string YesValue = "Yes";
        public const string NoValue = "No";
        public static implicit operator bool( YesNoValue yn )
        {
            return yn._value;
        }

        public static implicit operator YesNoValue( bool b )
        {
            return new YesNoValue() { _value = b };
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Only the exact, case-sensitive text Yes reads as true; No, yes or any other text gives
        /// false.
        /// </summary>
        public void ReadXml( XmlReader reader )
        {
            _value = (YesValue == reader.ReadString());
            // Moves past the closing tag so the serializer resumes at the next sibling element.
            reader.Read();
        }

        public void WriteXml( XmlWriter writer )
        {
            writer.WriteString( _value ? YesValue : NoValue );
        }

        /// <summary>
        /// Returns True or False, not the Yes/No text used in XML.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString();
        }

        private bool _value;
    }
}
