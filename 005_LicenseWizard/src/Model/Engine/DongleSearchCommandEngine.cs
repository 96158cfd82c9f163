/*
 * Runs dongle searches through a background thread engine and relays its progress, work and
 * completion events to the wizard. Construction creates a new search engine on the shared model,
 * hooks the main window's message loop and registers device notifications, so plugging in or
 * removing a matching USB device starts a new search. Searches can also start through
 * SearchCommand. On completion the found dongles are stored on the model before subscribers are
 * told. DestroyDongleSearchEngine removes the hook, the registration and the event subscriptions.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Interop;
using LicenseWizard.Model.Engine.Threading;
using System.ComponentModel;
using LicenseWizard.Model.Engine.EventHandling;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    internal class DongleSearchCommandEngine : DeviceEventsHandlerPool
    {
        private const int WM_DEVICECHANGE = 0x0219;

        protected static readonly uint _maxPercent = 100;
        protected HwndSource _mainWindowHandle = null;
        protected LicenseWizardModel _licenseProject;

        protected uint _progressPercent = 0;

        /// <summary>
        /// Device change messages reach the base class filter only while the thread engine reports
        /// not locked; handled stays false so other hooks still see the message.
        /// </summary>
        private IntPtr WndProc(IntPtr mainWindowHandle, int messageNumber,
            IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (WM_DEVICECHANGE == messageNumber && false == _licenseProject._threadEngine.Locked)
                OnDeviceEvent((uint)wParam.ToInt32(), lParam);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Arrival and completed removal of a recognized device both restart the search; Start
        /// ignores its argument.
        /// </summary>
        protected override void OnDeviceArrival(DEV_BROADCAST_DEVICEINTERFACE iface)
        {
            Start(false);
        }

        protected override void OnDeviceRemoveComplete(DEV_BROADCAST_DEVICEINTERFACE iface)
        {
            Start(false);
        }

        /// <summary>
        /// Each read builds a new command object, which can execute only while the model has no
        /// active process.
        /// </summary>
        public ICommand SearchCommand
        {
            get 
            {
                return new RelayCommand<object>(Start, CanStart);
            }
        }

        public event ProgressChangedEventHandler ProgressChangedEvent;
        public event DoWorkEventHandler DoWorkEvent;
        public event AsyncCompletedEventHandler ProcessCompletedEvent;

        public DongleSearchCommandEngine(LicenseWizardModel licenseProject)
        {
            _licenseProject = licenseProject;
            CreateDongleSearchEngine();
        }

        /// <summary>
        /// Replaces whatever thread engine the model held with a new one. The window hook and the
        /// notification registration need a running Application with a main window whose source
        /// exists; without an Application only the engine event subscriptions are made.
        /// </summary>
        protected void CreateDongleSearchEngine()
        {
            _licenseProject._threadEngine = new DonglesSearchThreadEngine();

            if (Application.Current != null)
            {
                _mainWindowHandle = HwndSource.FromVisual(Application.Current.MainWindow) as HwndSource;
                _mainWindowHandle.AddHook(new HwndSourceHook(WndProc));
                RegisterEventsHandler(_mainWindowHandle.Handle);
            }

            //Controler events sequence:
            //-> UpdateFoundDonglesList() - we are searching devices and filling founded dongles list;
            //-> ProgressChanged() - showing operation percentage;
            //-> ProcessCompleted() - we have found all devices or error has been occured, so finish searching and show all founded readers list (if any).
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).CompletedEvent += new AsyncCompletedEventHandler(_engine_CompletedEvent);
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).DoWorkEvent +=
                new DoWorkEventHandler(_engine_DoWorkEvent);
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).ProgressChangedEvent +=
                new ProgressChangedEventHandler(_engine_ProgressChangedEvent);
        }

        /// <summary>
        /// Does nothing unless device notifications are currently registered, so a second call, or
        /// one after registration failed, leaves the event subscriptions in place.
        /// </summary>
        public void DestroyDongleSearchEngine()
        {
            if (!IsRegistered())
                return;

            // A freshly built delegate removes the hook because delegates for the same method and
            // target compare equal.
            _mainWindowHandle.RemoveHook(new HwndSourceHook(WndProc));
            UnregisterEventsHandler();

            (_licenseProject._threadEngine as DonglesSearchThreadEngine).CompletedEvent -= new AsyncCompletedEventHandler(_engine_CompletedEvent);
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).DoWorkEvent -=
                new DoWorkEventHandler(_engine_DoWorkEvent);
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).ProgressChangedEvent -=
                new ProgressChangedEventHandler(_engine_ProgressChangedEvent);
        }

        private bool CanStart(object obj)
        {
            return !_licenseProject.ProcessActive;  
        }

        private void Start(object commandParameter)
        {
            _progressPercent = 0;
            // The project's MaskAuto flag is passed to the search inverted.
            bool maskAuto = !_licenseProject.Project.ProjectType.MaskAuto;
            (_licenseProject._threadEngine as DonglesSearchThreadEngine).PerformAsync(maskAuto);
        }

        /// <summary>
        /// Without subscribers the whole handler is skipped, including the error box and the update
        /// of FoundDongles. Otherwise the error is shown first, then the found list is stored when
        /// UserState carries one, and only then are subscribers notified.
        /// </summary>
        public virtual void _engine_CompletedEvent(object sender, AsyncCompletedEventArgs args)
        {
            //Check no subscribers
            if (ProcessCompletedEvent == null)
                return;

            if (args.Error != null)
                MessageBox.Show(args.Error.Message, Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);

            _progressPercent = 0;

            if (args.UserState != null && args.UserState is FoundDonglesList)
                _licenseProject.FoundDongles = args.UserState as FoundDonglesList;

            ProcessCompletedEvent(this, args);
        }

        /// <summary>
        /// Subscribers get this engine as sender and null arguments instead of the original
        /// DoWorkEventArgs.
        /// </summary>
        public virtual void _engine_DoWorkEvent(object sender, DoWorkEventArgs args)
        {
            //Check no subscribers
            if (DoWorkEvent == null)
                return;

            DoWorkEvent(this, null);
        }

        public virtual void _engine_ProgressChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            //Check no subscribers
            if (ProgressChangedEvent == null)
                return;

            // Percentages below 100 are not shown directly; each report moves one fifth of the
            // remaining distance toward 100 in integer arithmetic, e.g. 0, 20, 36, 48, 58, and the
            // value stalls below 100 until the engine reports exactly 100.
            _progressPercent = (args.ProgressPercentage == _maxPercent) ? 
                    _maxPercent : _progressPercent + (_maxPercent - _progressPercent)/5;

            ProgressChangedEvent(this, args);
        }

        /// <summary>
        /// Unlike the handler above, passes the caller's sender through unchanged and does no error
        /// or list handling.
        /// </summary>
        protected void CompletedEventCaller(object sender, AsyncCompletedEventArgs args)
        {
            //Check no subscribers
            if (ProcessCompletedEvent == null)
                return;

            ProcessCompletedEvent(sender, args);
        }

        protected void DoWorkEventCaller()
        {
            //Check no subscribers
            if (DoWorkEvent == null)
                return;

            DoWorkEvent(this, null);
        }

        protected void ProgressChangedEventCaller()
        {
            //Check no subscribers
            if (ProgressChangedEvent == null)
                return;

            ProgressChangedEvent(this, null);
        }

        /// <summary>
        /// Smoothed percentage from the progress handler, reset to zero when a search starts or
        /// completes.
        /// </summary>
        public uint ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
        }
    }
}
