namespace LicenseWizard.Model.Option
{
    using System.IO;
    using LicenseWizard.Properties;

    /// <summary>
    /// Output path is the project directory, then the result folder, then the licence file's name.
    /// </summary>
    internal class FileObfuscatedDotNetSource : FileBase
    {
        public FileObfuscatedDotNetSource(string projectFileRoute, string licenseFileRoute)
            :base(string.Format("{0}{1}{2}{1}{3}", Path.GetDirectoryName(projectFileRoute), 
                Path.DirectorySeparatorChar, Resources.IDS_MODEL_PATH_RESULT, Path.GetFileName(licenseFileRoute)))
        { }                    
    }
}
