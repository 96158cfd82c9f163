/*
 * Bottom-panel view model that shows the current language and opens the settings dialog modally
 * over the main window. It listens to every change of Settings.Default and rereads the language
 * when one happens, so the displayed value is refreshed after settings are saved.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using LanvoNor.Model;
using LanvoNor.View;
using LanvoNor.ViewModel.Helpers;
using LanvoNor.Properties;

namespace LanvoNor.ViewModel
{
    internal class BasementPanelViewModel : ViewModelBase
    {
        public BasementPanelViewModel()
        {
            SelectedLanguage=LanguageEngine.CurrentLanguage;
            Settings.Default.PropertyChanged+=Default_PropertyChanged;
        }

        /// <summary>
        /// The property name is ignored, so a change to any setting triggers a reread and a
        /// notification.
        /// </summary>
        void Default_PropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            _selectedLanguage=LanguageEngine.CurrentLanguage;
            OnPropertyChanged("SelectedLanguage");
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

        public ICommand ShowSettingsCommand
        {
            get
            {
                // Assumes MainWindow's DataContext is a LanvoNorViewModel; otherwise the cast gives
                // null and this throws.
                return new GeneralCommand(o=>{
                    // ModalWindowIsOpened is true exactly while ShowDialog blocks, since it is
                    // reset only after the dialog returns.
                    var parentWindow=Application.Current.MainWindow;
                    (parentWindow.DataContext as LanvoNorViewModel).ModalWindowIsOpened=true;
                    var aboutWindow=new AboutView(false)
                    {
                        Owner = parentWindow,
                        WindowStartupLocation=WindowStartupLocation.CenterOwner
                    };
                    aboutWindow.ShowDialog();
                    (parentWindow.DataContext as LanvoNorViewModel).ModalWindowIsOpened=false;
                });
            }
        }

        string _selectedLanguage;
    }
}
