/*
 * Tracks one step of the protection run for data binding: free text plus a state that is mapped to
 * localized status text and to boolean flags for the view.
 */
using System;
using System.ComponentModel;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model
{
    public class ProtectionEvent : INotifyPropertyChanged
    {
        public enum EProtectionEventState
        {
            eInProgress = 0,
            eStopped,
            eSuccess,
            eError
        };
        
        public string EventText
        {
            get; set;
        }

        private EProtectionEventState _eventState;

        public EProtectionEventState EventState
        {
            get { return _eventState; }
            // Every assignment, even of the same value, notifies the four derived properties.
            // EventState itself and EventText are never announced, so bindings to them do not
            // refresh.
            set 
            {
                _eventState = value;

                OnPropertyChanged("EventStateString");
                OnPropertyChanged("IsSucceeded");
                OnPropertyChanged("IsInProgress");
                OnPropertyChanged("IsStopped");
            }
        }

        public string EventStateString
        {
            get
            {
                // Each of the four states maps to its own resource string; a value outside the
                // enum, possible through a cast, falls through to an empty string.
                switch (EventState)
                {
                    case EProtectionEventState.eInProgress:
                        return ResourcesPattern.IDS_VIEW_PAGE_FINAL_STAGE_STATE_IN_PROGRESS;
                    case EProtectionEventState.eStopped:
                        return ResourcesPattern.IDS_VIEW_PAGE_FINAL_STAGE_STATE_STOPPED;
                    case EProtectionEventState.eSuccess:
                        return ResourcesPattern.IDS_VIEW_PAGE_FINAL_STAGE_STATE_SUCCESS;
                    case EProtectionEventState.eError:
                        return ResourcesPattern.IDS_VIEW_PAGE_FINAL_STAGE_STATE_ERROR;
                }

                return String.Empty;
            }
        }

        public bool IsInProgress
        {
            get { return EProtectionEventState.eInProgress == EventState; }
        }

        public bool IsSucceeded
        {
            get { return EProtectionEventState.eSuccess == EventState; }
        }

        /// <summary>
        /// eError has no flag of its own; it shows only through EventState and EventStateString.
        /// </summary>
        public bool IsStopped
        {
            get { return EProtectionEventState.eStopped == EventState; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised while no handler is attached.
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
