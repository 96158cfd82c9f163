/*
 * Lets the user swap a protected module in the license project for another file on disk, and
 * checks that the new file can stand in for the old one. ReplaceApp asks OpenFile for a single
 * file. It rejects routes the project already uses, and requires the same .NET-versus-native kind
 * and the same x86 flag. It warns if a .NET file is signed, then hands the new module to the
 * project or to the parent license. Every failure, including these checks, is shown in an error
 * box and is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LicenseWizard.Model.Option;
using Microsoft.Win32;
using LicenseWizard.Properties;
using System.Windows;
using System.ComponentModel;
using LicenseWizard.Model;

namespace LicenseWizard.Model.Engine
{
    class ReplaceLicensesEngine
    {
        private LicenseProject _project;

        public ReplaceLicensesEngine(LicenseProject project)
        {
            _project = project;
        }

        /// <summary>
        /// parentLicense is used only when app is not a License, and then it must be set: a null
        /// parent fails inside the try and ends as an error box.
        /// </summary>
        public void ReplaceApp(ProtectedModule app, License parentLicense = null)
        {
            FileBase processingFile = OpenFile(app.Extension, app is License);
            // A cancelled dialog returns null, so nothing changes and no message is shown.
            if (processingFile == null)
            {
                return;
            }

            try
            {
                // Routes are compared case-insensitively against both top-level licenses and every
                // license's child modules, so a file already used anywhere in the project is
                // refused.
                if ((_project.Licenses.Where(license => license.Route.ToLower() == processingFile.Route.ToLower()).Count() > 0)
                    || (_project.Licenses.Where(license => license.ChildModules.Where(depModule => depModule.Route.ToLower() == processingFile.Route.ToLower()).Count() > 0).Count() > 0))
                    throw new Exception(String.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_ALREADY_IN_PROJECT, processingFile.Route));

                bool isDotNet = ProtectEngine.IsDotNet(processingFile.Route);
                bool isX86 = ProtectEngine.IsX86(processingFile.Route);
                bool issigned = false;

                // PEFormat holds the opposite of the .NET test, as the constructor call below
                // shows by passing !isDotNet, so equal values mean the new file is of the other
                // kind.
                if (isDotNet == app.PEFormat)
                {
                    throw new Exception(string.Format(Resources.IDS_ENGINE_REPLACE_LICENSE_FILE_FORMAT_INCORRECT, processingFile.Route));
                }

                if (isX86 != app.X86Platform)
                {
                    throw new Exception(string.Format(Resources.IDS_ENGINE_REPLACE_LICENSE_FILE_PLATFORM_INCORRECT, processingFile.Route));
                }

                // Only .NET assemblies are checked for a signature; native files always count as
                // unsigned.
                if (isDotNet)
                {
                    issigned = ProtectEngine.IsSigned(processingFile.Route);
                }

                // The signature warning does not stop the replacement.
                if (issigned)
                {
                    MessageBox.Show(
                    String.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_SIGNED_WARNING, processingFile.Route),
                    Resources.IDS_ER_WARNING,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                }

                if (app is License)
                {
                    _project.ReplaceLicense(app as License, new License(app as License, processingFile.Route));
                }
                else
                {
                    parentLicense.ReplaceDependentModule(app, new ProtectedModule(processingFile.Route, isX86, !isDotNet, issigned));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Returns the first chosen file or null. On success it remembers that file's route,
        /// keeping separate last-used routes for licenses and for dependent modules.
        /// </summary>
        private FileBase OpenFile(string fileExt, bool isLicense)
        {
            List<FileBase> inputList = FileOpenDlgEngine.OpenFile(
                Resources.IDS_MODEL_FILE_DIALOG_TITLE_PROTECTABLE,
                ((fileExt.ToLower() == Resources.IDS_MODEL_EXTENSION_DLL) ? Resources.IDS_MODEL_FILTER_DLL : Resources.IDS_MODEL_FILTER_EXE),
                isLicense ? Properties.Settings.Default.LatestProtectedLicenseFileRoute : Properties.Settings.Default.LatestProtectedModuleFileRoute,
                fileExt,
                false);
            if (inputList.Count > 0)
            {
                // Reload pulls in the persisted settings before the one route is changed, so Save
                // writes that value on top of the stored state.
                Settings.Default.Reload();
                if (isLicense)
                {
                    Properties.Settings.Default.LatestProtectedLicenseFileRoute = inputList[0].Route;
                }
                else
                {
                    Properties.Settings.Default.LatestProtectedModuleFileRoute = inputList[0].Route;
                }
                Settings.Default.Save();

                return inputList[0];
            }

            return null;
        }
    }

}
