using System;
using System.Linq;
using System.Reflection;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Responsible for understanding the version of LW in combination
    /// with other a project configuration.
    /// </summary>
    static class VersionEngine
    {
        /// <summary>
        /// Comma-separated versions such as "7, 0, 1, 5" are accepted and converted to dotted form.
        /// </summary>
        private static readonly string _comma = ", ";
        private static readonly string _dot = ".";
        private static readonly int _fieldsCount = 2;

        /// <summary>
        /// Returns a version object of the smaller version form
        /// </summary>
        /// <param name="strFullVersion"></param>
        /// <returns></returns>
        public static Version GetShorterVersion(string strFullVersion)
        {
            // check if the comma format has to be replaced
            if (strFullVersion.Contains(_comma))
            {
                // Without this, "7, 0" would not parse as a Version and the constructor would
                // throw.
                strFullVersion = strFullVersion.Replace(_comma, _dot);
            }

            return GetShorterVersion( new Version( strFullVersion ) );
        }

        public static Version GetShorterVersion(Version fullVersion)
        {
            return new Version( fullVersion.ToString( _fieldsCount ) );
        }

        /// <summary>
        /// Returns the version of the current program running
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentVersionCommaFormat()
        {
            // Produces all four assembly version fields in comma form, e.g. "7, 0, 1, 5".
            return GetCurrentVersion().ToString().Replace( _dot, _comma );
        }

        /// <summary>
        /// Return a version object with the current LW version
        /// </summary>
        /// <returns></returns>
        public static Version GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        public static Version GetCurrentShorterVersion()
        {
            return GetShorterVersion( GetCurrentVersion() );
        }
    }
}
