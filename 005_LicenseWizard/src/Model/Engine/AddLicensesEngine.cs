/*
 * Lets the user pick executables in a file dialog and adds each one to the project, either as a
 * new top-level license or as a dependent module of an existing license. AddApp drives the flow.
 * OpenFiles shows the dialog and stores the route of the first picked file in user settings. Each
 * file is then checked against every license and child module for a matching route or name, and
 * TryAddLicense or TryAddDependentModule validates it. The validators throw with a resource
 * message when the file's format, platform or extension breaks the rules of the project's
 * protection type, and AddApp shows that message and moves on to the next file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
  internal class AddLicensesEngine
  {
    /// <summary>
    /// Project whose licenses are read for the duplicate and platform checks and which receives new
    /// licenses; its ProjectType.LocalProtection flag selects between the local and server rule
    /// sets below.
    /// </summary>
    private readonly LicenseProject _project;

    public AddLicensesEngine(LicenseProject project)
    {
      _project = project;
    }

    /// <summary>
    /// A null parentLicense makes the picked files top-level licenses; otherwise they become
    /// dependent modules of parentLicense. Each file has its own try block, so a rejected file
    /// shows an error box and the remaining files are still processed.
    /// </summary>
    public void AddApp(License parentLicense)
    {
      var files = OpenFiles(null == parentLicense);
      // Nothing happens when the dialog was cancelled or returned no files.
      if (files.Count == 0) return;

      if (parentLicense == null)
        foreach (var fb in files)
          try
          {
            // A file counts as already present if any license or any of its child modules shares
            // its route or name, so the same file cannot be added again even under another parent.
            if (_project.Licenses.Any(m => CheckNames(m, fb) || m.ChildModules.Any(pm => (CheckNames(pm, fb)))))
              throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_ALREADY_IN_PROJECT, fb.Route));
            TryAddLicense(fb.Route);
          }
          catch (System.Exception ex)
          {
            MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
          }
      else
        foreach (var fb in files)
          try
          {
            if (_project.Licenses.Any(m => (CheckNames(m, fb) || m.ChildModules.Any(pm => (CheckNames(pm, fb))))))
              throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_ALREADY_IN_PROJECT, fb.Route));
            TryAddDependentModule(fb.Route, parentLicense);
          }
          catch (System.Exception ex)
          {
            MessageBox.Show(ex.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
          }
    }
    /// <summary>
    /// license is true when adding top-level licenses; it chooses which settings entry gives the
    /// starting folder and, with the project type, which filter is shown.
    /// </summary>
    private List<FileBase> OpenFiles(bool license)
    {
      // Only a server project adding a dependent module is limited to DLL files; every other case
      // offers both EXE and DLL.
      var addingServer = (!_project.ProjectType.LocalProtection && !license);
      var localAddLicense = _project.ProjectType.LocalProtection;
      var latestFileDictory = license ? Settings.Default.LatestProtectedLicenseFileRoute : Settings.Default.LatestProtectedModuleFileRoute;
      // Only the drive root of the remembered route is tested: for D:\Apps\tool.exe the start
      // location is dropped only when D:\ no longer exists.
      if (!string.IsNullOrEmpty(latestFileDictory) && !System.IO.Directory.Exists(System.IO.Directory.GetDirectoryRoot(latestFileDictory)))
      {
        latestFileDictory = string.Empty;
      }
      var files = FileOpenDlgEngine.OpenFile(Resources.IDS_MODEL_FILE_DIALOG_TITLE_PROTECTABLE,
                                             addingServer ? Resources.IDS_MODEL_FILTER_DLL : Resources.IDS_MODEL_FILTER_EXE_DLL,
                                             latestFileDictory,
                                             addingServer ? Resources.IDS_MODEL_EXTENSION_DLL : Resources.IDS_MODEL_EXTENSION_EXE,
                                             localAddLicense);
      if (files.Count <= 0) return files;
      // Reload re-reads the stored settings before the one route is changed, so Save writes on top
      // of the currently stored values rather than this process's earlier in-memory copy.
      Settings.Default.Reload();
      if (license)
      {
        // Only the first selected file is remembered, even when several are picked.
        Settings.Default.LatestProtectedLicenseFileRoute = files[0].Route;
      }
      else
      {
        Settings.Default.LatestProtectedModuleFileRoute = files[0].Route;
      }
      Settings.Default.Save();

      return files;
    }

    /// <summary>
    /// Validates fileRoute as a module of parentLicense and throws on the first broken rule. Server
    /// projects require a PE parent and local projects a non-PE parent, and the module must have
    /// the same format as its parent.
    /// </summary>
    private void TryAddDependentModule(string fileRoute, License parentLicense)
    {
      if (!parentLicense.PEFormat && !_project.ProjectType.LocalProtection)
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_FORMAT_INCORRECT_FOR_SERVER, fileRoute));
      }

      if (parentLicense.PEFormat && _project.ProjectType.LocalProtection)
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_FORMAT_INCORRECT_FOR_LOCAL, fileRoute));
      }
      
      var dongled = ProtectEngine.IsDotNet(fileRoute);
      var isX86 = ProtectEngine.IsX86(fileRoute);
      var signed = false;
      // Throws when the file's format differs from the parent's: a PE parent (PEFormat true) with
      // a file for which IsDotNet is true gives true != false.
      if (parentLicense.PEFormat != !dongled)
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_FORMAT_INCORRECT, fileRoute));
      }

      // After the two checks above, a PE parent can only be in a server project, so these rules
      // cover PE modules of server licenses.
      if (parentLicense.PEFormat && !_project.ProjectType.LocalProtection)
      {
        if (parentLicense.X86Platform != isX86)
        {
          throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_PLATFORM_INCORRECT, fileRoute));
        }
        // The platform must match the parent and every module already attached to it.
        if (parentLicense.ChildModules.Any(m => m.X86Platform != isX86))
        {
          throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_PLATFORM_INCORRECT, fileRoute));
        }
        // At most one .exe is allowed among the parent and its modules, so a second one is
        // rejected whether the parent or an existing module is the .exe.
        if (Resources.IDS_MODEL_EXTENSION_EXE == new FileBase(fileRoute).Extension.ToLower() && Resources.IDS_MODEL_EXTENSION_EXE == parentLicense.Extension.ToLower())
        {
          throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_SECOND_EXE_FILE_FOR_SERVER, fileRoute));
        }
        if (Resources.IDS_MODEL_EXTENSION_EXE == new FileBase(fileRoute).Extension.ToLower())
        {
          if (parentLicense.ChildModules.Any(m => Resources.IDS_MODEL_EXTENSION_EXE == m.Extension.ToLower()))
          {
            throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_SECOND_EXE_FILE_FOR_SERVER, fileRoute));
          }
        }
      }
      // Signing is queried only when IsDotNet is true; other modules are stored as unsigned.
      if (dongled)
      {
        signed = ProtectEngine.IsSigned(fileRoute);
      }

      // The third argument marks the module as PE when IsDotNet was false.
      parentLicense.AddDependentModule(new ProtectedModule(fileRoute, isX86, !dongled, signed));
    }
    /// <summary>
    /// Validates fileRoute as a new top-level license. Local projects accept files for which
    /// IsDotNet is true on either platform, and other files only if they are x86 and not .dll.
    /// Server projects reject files for which IsDotNet is true.
    /// </summary>
    private void TryAddLicense(string fileRoute)
    {
      var dongled = ProtectEngine.IsDotNet(fileRoute);
      var isX86 = ProtectEngine.IsX86(fileRoute);
      var signed = false;
      if (_project.ProjectType.LocalProtection && !isX86 && !dongled)
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_PE_FILE_PLATFORM_INCORRECT_FOR_LOCAL, fileRoute));
      }
      if (!_project.ProjectType.LocalProtection)
      {
        if (dongled)
        {
          throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_FORMAT_INCORRECT_FOR_SERVER, fileRoute));
        }
      }

      if (_project.ProjectType.LocalProtection && !dongled && Resources.IDS_MODEL_EXTENSION_DLL == new FileBase(fileRoute).Extension.ToLower())
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_PE_DLL_FILE_PLATFORM_INCORRECT_FOR_LOCAL, fileRoute));
      }
      // For local PE files the native checker may show a warning and throws if the user cancels.
      // For server PE files the platform must match every existing license, so an empty project
      // accepts either platform.
      if (dongled)
      {
        signed = ProtectEngine.IsSigned(fileRoute);
      }
      else if (_project.ProjectType.LocalProtection)
      {
        AutoProtectEngine.CheckFileForProtect(fileRoute);
      }
      else if (_project.Licenses.Any(l => l.X86Platform != isX86))
      {
        throw new System.Exception(string.Format(Resources.IDS_ENGINE_ADD_LICENSE_FILE_PLATFORM_INCORRECT, fileRoute));
      }

      // The new license takes the project's current FirstDongle and SecondDongle.
      var license = new License(fileRoute, isX86, !dongled, signed, _project.FirstDongle, _project.SecondDongle);
      _project.AddLicense(license);
    }

    /// <summary>
    /// Matches on equal Route or equal Name, so two files from different folders with the same Name
    /// count as duplicates.
    /// </summary>
    private static bool CheckNames(IFileBase left, IFileBase right) { return left.Route == right.Route || left.Name == right.Name; }
  }
}
