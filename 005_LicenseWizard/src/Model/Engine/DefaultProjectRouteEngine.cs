/*
 * Builds a default path for a new project file. The base folder is the last used project path or,
 * if there is none, the Desktop. The method picks the lowest numbered project name whose folder
 * does not exist yet, and returns base/name/name plus the project extension.
 */
using System;
using System.IO;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    internal static class DefaultProjectRouteEngine
    {
        public static string GetDefaultProjectRoute()
        {
            // Numbering starts at 1, and only the existence of a directory is checked, not the
            // existence of a file.
            uint currentCounter = 1;
            string defaultProjectPath;
            do
            {
                defaultProjectPath = $"{GetDefaultProjectPath()}{Path.DirectorySeparatorChar}{GetDefaultProjectName(currentCounter)}";
                // The counter is increased after each path is built, so when the loop ends it is
                // one past the free number.
                ++currentCounter;
            }
            while (Directory.Exists(defaultProjectPath));
            // The decrement brings the counter back to the free number; for example, if folders 1
            // and 2 exist, the loop tries 1, 2 and 3 and leaves the counter at 4, which becomes 3
            // here.
            return $"{GetDefaultProjectPath()}{Path.DirectorySeparatorChar}{GetDefaultProjectName(--currentCounter)}{Path.DirectorySeparatorChar}{GetDefaultProjectName(currentCounter)}{Resources.IDS_MODEL_EXTENSION_PPR}";
        }

        private static string GetDefaultProjectName(uint counter) => string.Format(Resources.IDS_MODEL_PROJECT_NAME_PATTERN, counter);

        private static string GetDefaultProjectPath()
        {
            var defaultPath = Settings.Default.LatestProjectPath;
            if (string.IsNullOrEmpty(defaultPath))
            {
                defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            return defaultPath;
        }
    }
}
