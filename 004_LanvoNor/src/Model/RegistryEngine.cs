/*
 * Reads and writes string registry values by full key path, swallowing every exception so a failed
 * read returns null and a failed write does nothing.
 */
using Microsoft.Win32;

namespace LanvoNor.Model
{
    class RegistryEngine
    {
        public static string LoadStringValue(string strRegistryPath)
        {
            try
            {
                // A null value name reads the key's default value.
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
                // A missing key or value returns the null default; a non-string value makes the
                // cast throw, which the catch also turns into null.
                return (string)Registry.GetValue(strRegistryPath, strValueName, null);
            }
            catch
            {
                return null;
            }
        }

        public static void SaveStringValue(string strRegistryPath, string strValueName, string strValue)
        {
            try
            {
                Registry.SetValue(strRegistryPath, strValueName, strValue);
            }
            catch
            {
            }
        }
    }
}
