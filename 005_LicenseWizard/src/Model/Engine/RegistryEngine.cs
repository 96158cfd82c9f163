/*
 * Reads string values from the Windows registry by full key path and turns any failure into null,
 * so callers only need a null check.
 */
using Microsoft.Win32;

namespace LicenseWizard.Model.Engine
{
    internal class RegistryEngine
    {
        public static string LoadStringValue(string strRegistryPath)
        {
            try
            {
                // A null value name reads the key's default (unnamed) value, and a missing key or
                // value comes back as null.
                return (string)Registry.GetValue(strRegistryPath, null, null);
            }
            catch
            {
                return null;
            }
        }

        public static string LoadStringValue(string strRegistryPath, string strValueName)
        {
            try
            {
                return (string)Registry.GetValue(strRegistryPath, strValueName, null);
            }
            catch
            {
                // A value that is not a string, such as a DWORD, fails the cast and ends here as
                // null.
                return null;
            }
        }
    }
}
