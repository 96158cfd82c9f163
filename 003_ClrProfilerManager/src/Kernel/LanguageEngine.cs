/*
 * Picks the culture for the calling thread: the current culture if the resources have a set for
 * it, else the invariant culture, with a per-user registry value able to override that choice. The
 * result goes to both CurrentCulture and CurrentUICulture of the calling thread only, so other
 * threads keep their own culture.
 */
namespace ClrProfilerManager.Kernel
{
	using System.Globalization;
	using System.Threading;
	using ClrProfilerManager.Properties;
    using Microsoft.Win32;

    internal static class LanguageEngine
    {
        internal static void DefineCurrentLanguage()
        {
                CultureInfo invCulture = CultureInfo.InvariantCulture;
                // With tryParents false, GetResourceSet returns null unless resources exist for
                // that exact culture, so a culture without its own set falls back to invariant.
                CultureInfo curCulture = Resources.ResourceManager.GetResourceSet
                    (CultureInfo.CurrentCulture, true, false) != null
                    ? CultureInfo.CurrentCulture
                    : (invCulture);

                CultureInfo localCulture = curCulture;

                string value = LoadStringValue ("HKEY_CURRENT_USER\\Software\\Belromex\\Torlavik\\SDK7", "Language");

                // RUSSIAN switches to ru-RU only when a resource set exists for it, and otherwise
                // keeps the culture chosen above; ENGLISH forces invariant; any other value, or
                // none, leaves that choice unchanged.
                if ( value != null)
                {
                    if (value == "RUSSIAN")
                    {
                        localCulture = new CultureInfo("ru-RU");
                        localCulture = Resources.ResourceManager.GetResourceSet
                            (localCulture, true, false) != null
                            ? localCulture
                            : curCulture;
                    }
                    if (value == "ENGLISH")
                    {
                        localCulture = invCulture;
                    }
                }
                Thread.CurrentThread.CurrentCulture = localCulture;
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            
		}

        /// <summary>
        /// Returns null when the key or value is absent, when the stored value is not a string (the
        /// cast throws), or when reading the registry throws.
        /// </summary>
        private static string LoadStringValue(string strRegistryPath, string str)
        {
            try
            {
                return (string)Registry.GetValue(strRegistryPath, str, null);
            }
            catch
            {
                return null;
            }
        }
    }
}
