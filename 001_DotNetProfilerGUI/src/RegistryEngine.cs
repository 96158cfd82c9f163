/*
 * Reads the "Language" value under the given full registry key path. Returns null when the value
 * is absent, or when reading it or casting it to string throws.
 */
using System;
using Microsoft.Win32;

namespace DotNetProfilerGUI
{
    static class RegistryEngine
    {
        public static string LoadStringValue(string strRegistryPath)
        {
            try
            {
                return (string)Registry.GetValue(
                    strRegistryPath,
                    "Language", null
                );
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
