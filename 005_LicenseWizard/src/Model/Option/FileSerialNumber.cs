namespace LicenseWizard.Model.Option
{
    using System.IO;
    using LicenseWizard.Properties;

    internal class FileSerialNumber : FileBase
    {
        /// <summary>
        /// Example: project "C:\p\app.prj" gives "C:\p\app_activate_sn" plus the text extension.
        /// </summary>
        public FileSerialNumber(string projectFileRoute)
            :base(string.Format("{0}{1}{2}_activate_sn{3}", Path.GetDirectoryName(projectFileRoute), Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(projectFileRoute), Resources.IDS_MODEL_EXTENSION_TXT ))
        { }               
    }
}
