namespace LicenseWizard.Model.Option
{
    using System.IO;
    using LicenseWizard.Properties;

    internal class FileServerProject : FileBase
    {
        /// <summary>
        /// Default file name is the project name with the server project extension, placed in the
        /// server folder.
        /// </summary>
        public FileServerProject(string projectFileRoute)
            :this(projectFileRoute, string.Format( "{0}{1}", Path.GetFileNameWithoutExtension(projectFileRoute), Resources.IDS_MODEL_EXTENSION_SPR))
        { }

        public FileServerProject(string projectFileRoute, string fileName)
            :base(string.Format("{0}{1}{2}{1}{3}", Path.GetDirectoryName(projectFileRoute), Path.DirectorySeparatorChar, Resources.IDS_MODEL_PATH_SERVER, fileName))
        { }        
    }
}
