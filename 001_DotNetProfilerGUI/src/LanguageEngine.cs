using System.Globalization;
using System.Threading;
using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// Клас, содержащий методы, использующиеся при регулировки/определении
    /// языков локализации.
    /// </summary>
    static class LanguageEngine
    {
        /// <summary>
        /// Метод, изменяющий текущую локаль в зависимости от настройки,
        /// устанавливаемой в системном реестре, запустившим данное
        /// приложение процессом.
        /// </summary>
        public static void DefineCurrentLanguage()
        {
            // Определим текущее окружение приложения.
            CultureInfo ClCultureInfoInvariant = CultureInfo.InvariantCulture;
            CultureInfo ClCultureInfoCurrent = null;

            // A null resource set means there are no resources for the system culture, so the
            // invariant culture is used as the fallback.
            if (Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, false) == null)
            {
                // Для данной ОС CultureInfo.CurrentCulture не подходит, в качестве
                // языка берём CultureInfo.InvariantCulture.
                ClCultureInfoCurrent = ClCultureInfoInvariant;
            }
            else
            {
                ClCultureInfoCurrent = CultureInfo.CurrentCulture;
            }

            // Определим заданные пользователем настройки.
            CultureInfo ClCultureInfoSetting = ClCultureInfoCurrent;
            // Only "RUSSIAN" and "ENGLISH" are recognised; a missing or any other value keeps the
            // culture chosen above.
            string strLanguage = RegistryEngine.LoadStringValue(Resources.IDS_REG_PATH_TO_LANGUAGE);
            if (null != strLanguage)
            {
                if ("RUSSIAN" == strLanguage)
                {
                    // Пользователем задано выбрать русский язык.
                    ClCultureInfoSetting = new CultureInfo("ru-RU");
                    // Russian falls back to the system or invariant culture when no Russian
                    // resources can be found.
                    if (Resources.ResourceManager.GetResourceSet(ClCultureInfoSetting, true, false) == null)
                    {
                        // Для данной ОС ClCultureInfoSetting не подходит, использумем
                        // текущую культуру, но в качестве ОС.
                        ClCultureInfoSetting = ClCultureInfoCurrent;
                    }
                }

                if ("ENGLISH" == strLanguage)
                {
                    // Пользователем задано выбрать английский язык.
                    ClCultureInfoSetting = ClCultureInfoInvariant;
                }
            }

            // Определим текущую локаль приложения.
            Thread.CurrentThread.CurrentCulture = ClCultureInfoSetting;
            // The UI culture is set to match, so resource lookups follow the same choice as
            // formatting.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
    }
}
