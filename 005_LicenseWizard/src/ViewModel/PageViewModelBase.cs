using System.Windows.Input;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;

namespace LicenseWizard.ViewModel
{
    /// <summary>
    /// Base of every wizard page: holds the shared model and the flip command of FlipCommandEngine,
    /// and offers the Next and Back commands that the pages refine.
    /// </summary>
    public abstract class PageViewModelBase : ViewModelBase
    {
        protected LicenseWizardModel _licenseProject;
        private readonly ICommand _flipPageCommand;
        private bool _allEnabled = true;

        protected PageViewModelBase(LicenseWizardModel licenseProject, ICommand flipPageCommand)
        {
            _licenseProject = licenseProject;
            _flipPageCommand = flipPageCommand;
        }

        /// <summary>
        /// Set by the view (BindingHelper.HasErrors) while any of its bindings fails validation.
        /// </summary>
        public bool HasErrors { get; set; }

        /// <summary>
        /// False while an outside utility runs; the page is disabled meanwhile.
        /// </summary>
        public bool AllEnabled
        {
            get { return _allEnabled; }
            set { _allEnabled = value; OnPropertyChanged("AllEnabled"); }
        }

        public ICommand FlipNextCommand
        {
            get { return new RelayCommand<object>(FlipNext, CanFlipNext); }
        }

        public ICommand FlipBackCommand
        {
            get { return new RelayCommand<object>(FlipBack, CanFlipBack); }
        }

        protected virtual bool CanFlipNext(object obj)
        {
            return !HasErrors;
        }

        protected virtual bool CanFlipBack(object obj)
        {
            return true;
        }

        protected virtual void FlipNext(object obj)
        {
            FlipPage(EFlipCause.eFlipNext);
        }

        protected virtual void FlipBack(object obj)
        {
            FlipPage(EFlipCause.eFlipBack);
        }

        /// <summary>
        /// Hands the cause to FlipCommandEngine, which picks the next page.
        /// </summary>
        protected void FlipPage(EFlipCause cause)
        {
            _flipPageCommand.Execute(cause);
        }
    }
}
