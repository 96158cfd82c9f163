/*
 * Checks that the running environment has every file and setting the wizard depends on. It returns
 * false after showing a stop-icon message box when anything is missing. A fixed list of
 * FileBinCompulsory entries, each built from a resource name, is probed through Exists, and the
 * names of absent files are gathered into one report. Only when every file is present does it read
 * a path value through RegistryEngine, and a null or empty value there also fails the check.
 */
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;
using System.Windows;
namespace LicenseWizard.Model.Engine
{
    static class CompletenessEngine
    {
        /// <summary>
        /// Method to check if in the environment of execution the
        /// necessary files exist and are good.
        /// </summary>
        public static bool CheckNecessaryFilesExist()
        {
            // Files are probed in this order, and missing names appear in the report in the same
            // order. A newly required file needs its own entry here to be checked at all.
            FileBinCompulsory[] compulsoryFiles = {
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_NWKEY32_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_CODEPROTECT_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_CODEOBFUSCATOR_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_GRDUTIL_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_NATIVEPROFILERGUI_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_DOTNETPROFILERGUI_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_UTILITY_NAME_EXCLUSIONUTILITY_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_ACTIVATION_AGENT_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_AUTOPROT_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_CIL_PROFILER_MANAGER_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_CILPROTECTOR_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_CODE_FLOW_GRAPH_OBFUSCATOR_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_GRDAPI32_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_GRDVDAPI_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_GRDCTL32_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_GRDVKC32_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_TORLAVIK_DOTNET_API_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_IONIC_ZIP_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_LEXICALOBFUSCATOR_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_LEXICALOBFUSCATOR_KERNEL_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_LEXICALOBFUSCATOR_TYPES_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_LICENSE_WIZARD_EXE_CONFIG),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_LICENSE_WIZARD_MSG),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_MONO_CECIL_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_NAMEGENERATOR_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_NVCODES_DAT),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_OBFUSCATOR_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_OBFUSCATOR_CODEUTILITY_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_PROFILERKERNEL32_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_PROFILERKERNEL64_EXE),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_PROFILERMANAGER_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_PROJECTMODEL_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_PROTECT_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_STRINGENCRYPTION_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_TEMPLATES_DLL),
                new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_WIN_INTERACTIVITY_DLL)
            };

            // The report starts as the resource header text, so it also serves as the "nothing
            // missing" marker: after the loop it is compared by value against that same header.
            string errorReport = Resources.IDS_ER_ENGINE_CHECK_COMPLETENESS;

            // Build the string with the error descriptions
            foreach (var compulsoryFile in compulsoryFiles)
            {
                if (!compulsoryFile.Exists())
                {
                    // Each missing file appends a line break and its Name. For example, two
                    // missing files give the header, a newline, the first name, a newline and the
                    // second name.
                    errorReport = string.Format("{0}{1}{2}", errorReport,
                                                System.Environment.NewLine, compulsoryFile.Name);
                }
            }

            // Any missing file makes the report differ from the header, even if its Name is empty,
            // because a newline is still added. The whole list is then shown in a single dialog.
            if (Resources.IDS_ER_ENGINE_CHECK_COMPLETENESS != errorReport)
            {
                MessageBox.Show(errorReport, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            // This lookup is reached only after all files exist; here its result is only tested
            // for being empty.
            string grdutilPath = RegistryEngine.LoadStringValue(Resources.IDS_REG_SERIALIZATION_PATH_TO_GRDUTIL,
                                                                Resources.IDS_REG_KEY_TO_DB_CONNECTION_STRING);

            if (string.IsNullOrEmpty(grdutilPath))
            {
                // A missing or empty registry value gets its own message, separate from the
                // missing-file report.
                MessageBox.Show(Resources.IDS_CAPTION_GRDUTIL_CONNECTION_ERROR, Resources.IDS_ER_ERROR,
                                MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
            // True is reached only when both the file check and the registry check passed.
            return true;
        }
    }
}
