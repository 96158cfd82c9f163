/*
 * Is the document root of the server project format, wrapping one ProtectionProject; FileVersion
 * is not filled from FileVersionString here, so a caller assigns it.
 */
namespace LicenseWizard.Model.XmlPattern.Server
{
    using System.Xml.Serialization;

    [XmlRoot( "ServerAutoProtectionProject" )] 
    public class XmlServerProject
    { 
        public const string Tag = "ServerAutoProtectionProject";
        public const string FileVersionString = "1.0";

        public string FileVersion 
        { 
            get;set; 
        }

        public XmlServerProtectionProject ProtectionProject 
        {
            get;set;
        } 
    }
}
