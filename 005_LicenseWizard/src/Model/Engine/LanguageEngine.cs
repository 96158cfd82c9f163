/*
 * Picks the current thread's culture from a language value stored in the registry. It falls back
 * to the system culture when resources exist for it, and otherwise to the invariant culture. When
 * bGUIThread is true, it also makes that culture's IETF tag the default Language of every
 * FrameworkElement.
 */
using System.Threading;
using System.Globalization;
using LicenseWizard.Model;
using LicenseWizard.Properties;
using System.Windows;
using System.Windows.Markup;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Works with language 
    /// </summary>
    public static class LanguageEngine
    {
        /// <summary>
        /// defines language at start application
        /// </summary>
        public static void DefineCurrentLanguage(bool bGUIThread = true)
        {
            CultureInfo cultureReserved = CultureInfo.InvariantCulture; // English by default
            // tryParents is false, so only an exact match counts: with a de-DE system and no de-DE
            // resources, the base becomes invariant.
            CultureInfo cultureBase = (Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, false) != null) ? CultureInfo.CurrentCulture : cultureReserved;
            CultureInfo cultureCurrent = cultureBase;

            string language = RegistryEngine.LoadStringValue(Resources.IDS_REG_PATH_TO_LANGUAGE, "Language");
            if (null != language)
            {
                if (language == "RUSSIAN")
                {
                    cultureCurrent = new CultureInfo("ru-RU");
                    // Without ru-RU resources the choice falls back to the base culture; values
                    // other than RUSSIAN and ENGLISH keep the base.
                    cultureCurrent = (Resources.ResourceManager.GetResourceSet(cultureCurrent, true, false) != null) ? cultureCurrent : cultureBase;
                }

                if (language == "ENGLISH")
                {
                    cultureCurrent = cultureReserved;
                }
            }

            Thread.CurrentThread.CurrentCulture = cultureCurrent;
            // The UI culture follows the thread culture, so resource lookups use the same culture
            // as formatting.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            if (bGUIThread)
            {
                // Reads CultureInfo.CurrentCulture, which was just set on this thread; overriding
                // metadata again for the same type throws, so this runs at most once.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                                typeof(FrameworkElement),
                                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            }
        }
    }
}
