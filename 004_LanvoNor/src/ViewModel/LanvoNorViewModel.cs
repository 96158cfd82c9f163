/*
 * Root view model that creates the model and the three panel view models, and holds the
 * modal-window flag that the panels set.
 */
using LanvoNor.Model;

namespace LanvoNor.ViewModel
{
    internal class LanvoNorViewModel : ViewModelBase
    {
        private LanvoNorModel _model;

        public LanvoNorViewModel()
        {
            _model=new LanvoNorModel();
            
            Ceiling=new CeilingPanelViewModel();
            // Reading Config parses the configuration and favorites and blocks until done, so
            // construction waits for it; the model has to exist before this line runs.
            Main=new MainPanelViewModel(_model.Config);
            Basement=new BasementPanelViewModel();
        }

        public ViewModelBase Ceiling
        {
            get;
            private set;
        }
        public ViewModelBase Main
        {
            get;
            private set;
        }
        public ViewModelBase Basement
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes favorites from the parser's current sections.
        /// </summary>
        public void SaveUserSettings()
        {
            _model.SaveConfig();
        }

        public bool ModalWindowIsOpened
        {
            get
            {
                return _modalWindowIsOpened;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _modalWindowIsOpened=value;
                OnPropertyChanged("ModalWindowIsOpened");
            }
        }

        bool _modalWindowIsOpened=false;        
    }
}
