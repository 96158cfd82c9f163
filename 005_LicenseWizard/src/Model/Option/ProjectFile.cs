/*
 * Describes a project file and works out the folder the project lives in, either from an existing
 * file route or from a folder plus a validated project name.
 */
using System;
using System.IO;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    public class ProjectFile : FileBase
    {
        private static readonly int ProjectNameMinLength = 3;

        private static readonly int ProjectNameMaxLength = 50;

        public ProjectFile(String projectRoute) : base(projectRoute) { ProjectPath = CreateProjectPath(); }

        /// <summary>
        /// Builds the route as folder, name, name plus extension: projectPath "C:\Work" and name
        /// "Demo" give "C:\Work\Demo\Demo" followed by the project extension. The base constructor
        /// runs before these checks, and an empty path reuses the name-length message.
        /// </summary>
        public ProjectFile(String projectPath, String projectName) 
            : base(String.Format("{0}{1}{2}{1}{2}{3}", projectPath, Path.DirectorySeparatorChar, projectName, ResourcesPattern.IDS_MODEL_EXTENSION_PPR))
        {
            if (0 == projectPath.Length)
            {
                throw new ArgumentException(ResourcesPattern.IDS_ER_VALIDATION_FILE_NAME_LENGTH);
            }

            // Names of 3 to 50 characters pass; names of 2 or 51 characters throw.
            if ((projectName.Length < ProjectNameMinLength) || (projectName.Length > ProjectNameMaxLength))
            {
                throw new ArgumentException(ResourcesPattern.IDS_ER_VALIDATION_FILE_NAME_LENGTH);
            }

            if (-1 != projectName.IndexOfAny(ResourcesPattern.IDS_ER_VALIDATION_FILE_NAME_FORBIDDEN_SYMBOLS.ToCharArray()))
            {
                throw new ArgumentException(ResourcesPattern.IDS_ER_VALIDATION_FILE_NAME_SYMBOLS);
            }

            ProjectPath = projectPath;
        }

        /// <summary>
        /// If NameClear equals the last folder of Dir, the parent is returned, so Dir
        /// "C:\Work\Demo" with NameClear "Demo" gives "C:\Work". Otherwise Dir itself is returned.
        /// </summary>
        private String CreateProjectPath()
        {
            if (String.IsNullOrEmpty(Dir))
            {
                throw new Exception(ResourcesPattern.IDS_ER_ENGINE_FILE_OPERATION);
            }

            String lastSubFolderName = Path.GetFileName(Dir);

            if (String.IsNullOrEmpty(lastSubFolderName))
            {
                return Dir;
            }

            return 0 != String.Compare(NameClear, lastSubFolderName) ? Dir : Path.GetDirectoryName(Dir);
        }

        public String ProjectPath { get; private set; }
    }
}
