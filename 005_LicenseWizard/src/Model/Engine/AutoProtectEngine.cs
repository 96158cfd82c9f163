/*
 * Wraps the native autoprot.dll: it checks a file before protection, runs protection from a
 * command line, and turns nonzero native result codes into exceptions carrying the library's own
 * error text. Zero means success for both calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
  internal class AutoProtectEngine
  {
    private const string cAutoProtDllName = "autoprot.dll";
    private const string cProtectFunctionName = "Protect";
    /// <summary>
    /// Result code from CheckFile that is treated as a warning the user may accept, not as an
    /// error.
    /// </summary>
    private const int cWarnOverlayError = 8;

    [DllImport(cAutoProtDllName, CharSet = CharSet.Ansi)]
    private static extern int CheckFile(string fileRoute);

    [DllImport(cAutoProtDllName, EntryPoint = cProtectFunctionName, CharSet = CharSet.Ansi)]
    private static extern int ProtectNative(string commandLine, IntPtr callback, IntPtr messageWindowHandle, uint messageNumber);

    [DllImport(cAutoProtDllName, EntryPoint = "GetErrorText", CharSet = CharSet.Ansi)]
    private static extern void GetErrorText(int errorCode, string fileRoute, StringBuilder messageText);

    public static void AutoProtectNative(string commandLine, IntPtr mainWindowHandle, uint messageNumber)
    {
      // No callback is passed; the window handle and message number go straight to the native
      // call.
      var result = ProtectNative(commandLine, IntPtr.Zero, mainWindowHandle, messageNumber);
      if (0 != result) throw new System.Exception(GetErrorMessage(result, string.Empty));
    }

    public static void CheckFileForProtect(string fileRoute)
    {
      var result = CheckFile(fileRoute);
      if (cWarnOverlayError == result)
      {
        var msg = GetErrorMessage(result, fileRoute);
        // Cancel turns the warning into an operation-cancelled exception, which stops
        // TryAddLicense from adding the file; OK lets the file through.
        if (MessageBoxResult.Cancel == MessageBox.Show(msg, Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
          throw new System.Exception(Resources.IDS_ER_ENGINE_OPERATION_CANCELED);
      }
      else if (0 != result)
        throw new System.Exception(GetErrorMessage(result, fileRoute));
    }

    private static string GetErrorMessage(int errorCode, string fileRoute)
    {
      // The native function writes the message into this buffer, which has room for 1000
      // characters.
      var strBlr = new StringBuilder(1000);
      GetErrorText(errorCode, fileRoute, strBlr);
      return strBlr.ToString();
    }
  }
}
