/*
 * Builds the argument string for the .NET profiler run of one license: a quoted option carrying
 * the profiler configuration file route, then the license route, then each child module route, all
 * quoted and separated by spaces.
 */
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    internal class DotNetProfilerCommandLineEngine
    {
        public static string CreateCommandLine(License lic)
        {
            string configFile = (new Option.FileConfigurationDotNetProfiler(
            	Singleton<LicenseWizardModel>.Instance.Project.ProjectRoute, lic.Route)).Route;
            
            string params_str = string.Format("\"{0}{1}\"",
                Resources.IDS_ENGINE_CMD_LINE_PROFILERS_RESULT_OPTION,
                configFile);
            params_str += string.Format(" \"{0}\"", lic.Route);

            foreach (ProtectedModule o in lic.ChildModules)
            {
                params_str += string.Format(" \"{0}\"", o.Route);
            }

            return params_str;
        }
    }
}
