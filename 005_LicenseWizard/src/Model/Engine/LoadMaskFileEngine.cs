using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LicenseWizard.Model.XmlPattern;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Class has all nesseccary functions to load \ save mask file
    /// </summary>
    internal static class LoadMaskFileEngine
    {
        /// <summary>
        /// Load the mask file
        /// </summary>
        /// <param name="fileMaskRoute">Soul file name and his location (if required)</param>
        /// <returns>The mask file</returns>
        /// <exception cref="IOException">If can`t load the mask</exception>
        public static String LoadMask (string fileMaskRoute)
        {
            // Check the generic document
            if ( !XmlCheckLoadingEngine.IsThisProperFileFormat( fileMaskRoute ) )
                throw new Exception( String.Format( Properties.Resources.IDS_ENGINE_LOAD_MASK_BAD_FILE, fileMaskRoute ) );

            // Check the type of document
            if ( !XmlCheckLoadingEngine.IsThisProperFile( fileMaskRoute, Properties.Resources.IDS_MODEL_FILE_MASK_COMMENT ) )
                throw new Exception( String.Format( Properties.Resources.IDS_ENGINE_LOAD_MASK_UNSUPPORTED_FILE, fileMaskRoute ) );

            // Check the document version
            bool bCopy;
            // The bCopy result is not used here.
            if( !XmlCheckLoadingEngine.IsFileVersionCorrect(fileMaskRoute, "ProgrammVersion", out bCopy) )
                throw new Exception( String.Format( Properties.Resources.IDS_ENGINE_LOAD_MASK_WRONG_VERSION, fileMaskRoute) );

            // If Deserialize throws, the reader is never closed. A root element that is not
            // XmlMaskFile makes maskFile null, and then reading Data throws.
            XmlReader reader = XmlReader.Create(fileMaskRoute);
            XmlSerializer serializer = new XmlSerializer(typeof(XmlMaskFile));
            XmlMaskFile maskFile = serializer.Deserialize( reader ) as XmlMaskFile;
            reader.Close();
            return maskFile.Data;
        }

        /// <summary>
        /// Save the mask file
        /// </summary>
        /// <param name="fileMaskRoute">Soul file name and his location (if required)</param>
        /// <param name="dongleModelWOPorts">Dongle model name without ports</param>
        /// <param name="data">Mask</param>
        /// <exception cref="IOException">If can`t create the needle file</exception>
        /// <exception cref="ArgumentException">If input some inadmissible value</exception>
        public static void SaveMask (string fileMaskRoute, string dongleModelWOPorts, string data)
        {
            XmlMaskFile fileMask = new XmlMaskFile();
            fileMask.DongleModelWOPorts = dongleModelWOPorts;
            fileMask.Data = data;

            // The file is written in the system ANSI code page, not UTF-8.
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = Encoding.Default, Indent = true };
            XmlWriter writer = XmlWriter.Create(fileMaskRoute, settings);
            // The comment is written before the root element, and LoadMask uses this same resource
            // string to recognise a mask file.
            writer.WriteComment( Properties.Resources.IDS_MODEL_FILE_MASK_COMMENT );
            XmlSerializer serializer = new XmlSerializer(typeof(XmlMaskFile));
            // An empty namespace list stops the xsi and xsd declarations from being written.
            serializer.Serialize(writer, fileMask, new XmlSerializerNamespaces (new XmlQualifiedName[] { new XmlQualifiedName ( string.Empty ) }));
            writer.Close();
        }
        
    }
}
