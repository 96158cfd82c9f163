/*
 * Picks the UI culture of the WPF localization engine from a per-user registry value and writes
 * the choice back when the language changes at runtime. DefineCurrentLanguage reads the stored
 * value once, while CurrentLanguage caches the active culture name and, when set, applies it and
 * persists it. Only two stored values map to specific cultures.
 */
using System.Globalization;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace LanvoNor.Model
{
    public static class LanguageEngine
    {
        private const string RegistryKeyLanguage = @"HKEY_CURRENT_USER\SOFTWARE\Belromex\Torlavik\SDK7";
        private const string RegistryValueName = "Language";
        private const string RegistryValueLanguageRussian = "RUSSIAN";
        private const string RegistryValueLanguageEnglish = "ENGLISH";

        public static void DefineCurrentLanguage()
        {
            string strLanguage = RegistryEngine.LoadStringValue(RegistryKeyLanguage, RegistryValueName);

            // An absent value, or a failed read, which LoadStringValue turns into null, falls back
            // to the system UI culture.
            if (string.IsNullOrEmpty(strLanguage))
            {//choose language automatically from current culture
                LocalizeDictionary.Instance.Culture = CultureInfo.CurrentUICulture;
            }
            else
            {//choose language from registry
                if (RegistryValueLanguageRussian == strLanguage)
                {
                    LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("ru-RU");
                }
                else if (RegistryValueLanguageEnglish == strLanguage)
                {
                    LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("en-US");
                }
                else
                {
                    // The comparisons are exact and case-sensitive, so a stored "russian" or
                    // "English" selects the invariant culture.
                    LocalizeDictionary.Instance.Culture = CultureInfo.InvariantCulture;
                }
            }

            // Caches the name of the culture actually applied, so the getter reports the registry
            // or system choice rather than the en-US initializer.
            _currentLanguage = LocalizeDictionary.Instance.Culture.Name;
        }

        private static string _currentLanguage = "en-US";
        public static string CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                SwitchCurrentLanguage(value);
            }
        }

        /// <summary>
        /// Only ru-RU and en-US are written to the registry; any other culture changes the display
        /// for this session but leaves the stored value, so the next start reverts to it.
        /// </summary>
        private static void SwitchCurrentLanguage(string cultureName)
        {
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(cultureName);

            if ("ru-RU" == cultureName)
            {
                RegistryEngine.SaveStringValue(RegistryKeyLanguage, RegistryValueName, RegistryValueLanguageRussian);
            }
            else if ("en-US" == cultureName)
            {
                RegistryEngine.SaveStringValue(RegistryKeyLanguage, RegistryValueName, RegistryValueLanguageEnglish);
            }
        }
    }
}
