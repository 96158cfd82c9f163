/*
 * Wraps a dongle and a state for a data-bound list. It reads the dongle's name, image and numeric
 * ID live and tells bindings when the derived flags change.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;

using DongleResourcesPattern = LicenseWizard.Properties.Resources;
using System.Windows.Media.Imaging;

namespace LicenseWizard.Model
{
    internal class PluggingEvent : INotifyPropertyChanged
    {
        /// <summary>
        /// eSuitable counts as in progress and eWritten as succeeded; eNotComply sets neither flag.
        /// </summary>
        public enum EPluggingEventState
        {
            eSuitable = 0,
            eNotComply,
            eWritten
        }
        
        private Dongle _dongle;

        private EPluggingEventState _state;

        public PluggingEvent(Dongle dongle, EPluggingEventState state)
        {
            _dongle = dongle;
            _state = state;
        }

        public string DongleModelName
        {
            get { return _dongle.DongleModelName; }
        }

        public BitmapSource DongleModelImage
        {
            get { return _dongle.DongleModelImage; }
        }

        /// <summary>
        /// Read from the dongle on each access, so it follows changes in the wrapped object.
        /// </summary>
        public uint ID
        {
            get { return _dongle.DongleNumericID; }
        }

        /// <summary>
        /// The setter notifies IsSucceeded and IsInProgress on every assignment, even of the same
        /// value, but never announces State itself; the state set by the constructor raises
        /// nothing.
        /// </summary>
        public EPluggingEventState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                OnPropertyChanged("IsSucceeded");
                OnPropertyChanged("IsInProgress");
            }
        }

        public bool IsInProgress
        {
            get
            {
                return EPluggingEventState.eSuitable == _state;
            }
        }

        public bool IsSucceeded
        {
            get 
            {
                return EPluggingEventState.eWritten == _state;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null and nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
