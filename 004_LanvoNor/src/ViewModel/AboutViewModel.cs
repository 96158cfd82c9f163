/*
 * Backs the settings dialog. The constructor copies the current language and two startup flags
 * into local properties, and edits stay local until SaveSettings writes them to the language
 * engine and Settings.Default and persists them. The save command applies the edits and closes the
 * dialog with a positive result, while the close command drops them.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LanvoNor.Model;
using LanvoNor.ViewModel.Helpers;
using LanvoNor.Properties;

namespace LanvoNor.ViewModel
{
    /// <summary>
    /// ViewModel для окна "О LanvoNor"
    /// </summary>
    internal class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
            _selectedLanguage=LanguageEngine.CurrentLanguage;
            StartupOpenFavorites=Settings.Default.StartupOpenFavorites;
            StartupCheckUpdates=Settings.Default.StartupCheckUpdates;
        }
        /// <summary>
        /// Сохранение настоек в конфиг-файл LanvoNor
        /// </summary>
        public void SaveSettings()
        {
            // All values are assigned before the single Save call, so one save persists both
            // flags.
            LanguageEngine.CurrentLanguage=SelectedLanguage;
            Settings.Default.StartupOpenFavorites=StartupOpenFavorites;
            Settings.Default.StartupCheckUpdates=StartupCheckUpdates;
            Settings.Default.Save();
        }

        public string SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                _selectedLanguage=value;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        /// <summary>
        /// Read from the executing assembly's version on every access, formatted by
        /// Version.ToString.
        /// </summary>
        public string SDKVersion                                                    //Версия Torlavik SDK
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Отображать окно "Избранное" при запуске LanvoNor
        /// </summary>
        public bool StartupOpenFavorites {get;set;}
        /// <summary>
        /// Проверять обновления при запуске LanvoNor
        /// </summary>
        public bool StartupCheckUpdates {get;set;}

        /// <summary>
        /// The command parameter must be the dialog Window, which the cast in GenericCommand
        /// enforces. WPF accepts DialogResult only on a window opened with ShowDialog. A new
        /// command object is built on every read.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new GenericCommand<Window>(w=>{
                    SaveSettings();
                    w.DialogResult=true;
                    w.Close();
                });
            }
        }

        /// <summary>
        /// Only closes the window, so edits made in the dialog never reach Settings.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new GenericCommand<Window>(w=>{
                    w.Close();
                });
            }
        }

        public int SelectedTab {get;set;}

        private string _selectedLanguage;
    }
}
