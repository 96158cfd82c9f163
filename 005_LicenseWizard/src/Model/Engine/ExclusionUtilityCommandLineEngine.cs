using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    internal class ExclusionUtilityCommandLineEngine
    {
        /// <summary>
        /// Builds the arguments in a fixed order, each in double quotes: "/ObfEx", then the result
        /// option joined to the default configuration path, then every group assembly.
        /// </summary>
        public static string CreateCommandLine(ObfuscationGroup group)
        {
            string obfuscationFile = group.ConfigurationFile.GetDefaultSOCFGRoute();

            string params_str = string.Format("\"{0}\"", 
                "/ObfEx");

            params_str += string.Format(" \"{0}{1}\"",
                Resources.IDS_ENGINE_CMD_LINE_PROFILERS_RESULT_OPTION,
                obfuscationFile);

            foreach (ProtectedModule o in group.GroupAssemblies)
            {
                params_str += string.Format(" \"{0}\"", o.Route);
            }

            return params_str;
        }
    }
}
