/*
 * Builds the argument string for the native profiler from a license. It joins the profiler option,
 * the quoted license route, the quoted route of each child module in list order, and a result
 * option attached to an output configuration path derived from the project route and the license
 * route.
 */
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// NativeProfiler license command line generator
    /// </summary>
    internal static class NativeProfilerCommandLineEngine
    {
        /// <summary>
        /// Creates command line for NativeProfiler license processing
        /// </summary>
        /// <param name="lic">License</param>
        /// <returns></returns>
        public static string CreateCommandLine(License lic)
        {
            var resultFile = new FileConfigurationNativeProfiler(Singleton<LicenseWizardModel>.Instance.Project.ProjectRoute, lic.Route).Route;

            var result = string.Format("{0} \"{1}\"", Resources.IDS_ENGINE_CMD_LINE_NATIVE_PROFILER_OPTION, lic.Route);

            foreach (ProtectedModule module in lic.ChildModules)
                result += string.Format(" \"{0}\"", module.Route);

            // The option prefix and the path form a single quoted argument with no space between
            // them.
            result += string.Format(" \"{0}{1}\"", Resources.IDS_ENGINE_CMD_LINE_PROFILERS_RESULT_OPTION, resultFile);

            return result;
        }
    }
}
