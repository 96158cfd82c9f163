/*
 * Wraps a Dongle together with the state of a write to it, for display in bound WPF views. Model
 * name, image and numeric ID are read from the dongle on every get, while the state is kept here;
 * assigning State raises PropertyChanged for the two flags derived from it.
 */
namespace LicenseWizard.Model
{
    using System.ComponentModel;
    using System.Windows.Media.Imaging;

    internal class WritingEvent : INotifyPropertyChanged
    {
        // public
        public enum EWritingEventState { eSuccessfully = 0, eWriting = 1, eError = 2 };
        public WritingEvent( Dongle dongle, EWritingEventState state )
        {
            _dongle = dongle;
            _state = state;
        }

        public string DongleModelName { get { return _dongle.DongleModelName; } }
        public BitmapSource DongleModelImage { get { return _dongle.DongleModelImage; } }
        public uint ID { get { return _dongle.DongleNumericID; } }
        public EWritingEventState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Notices go out for IsSucceeded and IsInProgress only, not for State, and they go
                // out even when the assigned value equals the old one.
                _state = value;
                this.OnPropertyChanged( "IsSucceeded" );
                this.OnPropertyChanged( "IsInProgress" );
            }
        }
        public bool IsInProgress
        {
            get
            {
                return (_state == EWritingEventState.eWriting);
            }
        }
        public bool IsSucceeded
        {
            get
            {
                return (_state == EWritingEventState.eSuccessfully);
            }
        }
        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged( string propertyName )
        {
            // Copying the delegate first means a subscriber that detaches between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
        #endregion

        // private:
        private EWritingEventState _state;
        private Dongle _dongle;
    }
}
