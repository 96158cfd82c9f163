namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    /// <summary>
    /// Pairs a value, written as element text, with a Use attribute of Yes or No computed from
    /// Used.
    /// </summary>
    public class XmlServerSelectableOption<T>
    {
        [XmlIgnore]
        public bool Used { get; set; }

        [XmlAttribute( "Use" )]
        public string strUsed
        {
            get
            {
                return Used
                    ? "Yes"
                    : "No";
            }
            set
            {
                // Reading XML that carries a Use attribute reaches this setter and throws, so the
                // type serves for writing only.
                throw new System.Exception( Properties.Resources.IDS_ER_SET_NOT_IMPLEMENTED );
            }
        }

        [XmlText]
        public T Value { get; set; }
    }
}
