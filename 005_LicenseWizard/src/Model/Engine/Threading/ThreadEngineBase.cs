#region Using

using System;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using LicenseWizard.Properties;
using System.Runtime.InteropServices;
using System.Windows.Interop;

#endregion

namespace LicenseWizard.Model.Engine.Threading
{
    #region ThreadEngineBase


    /// <summary>
    /// Runs an engine on a dedicated STA thread and routes progress back to the main window through
    /// a registered Windows message.
    /// </summary>
    internal class ThreadEngineBase : UniquenessBase
    {
        #region Properties
        /// <summary>
        /// Handle to wait until the thread stop.
        /// </summary>
        protected EventWaitHandle _stopEventHandle;

        /// <summary>
        /// Number of steps to reach while execution advances.
        /// </summary>
        protected uint _progressRange = 0;

        /// <summary>
        /// Number of steps that should be progressed in a progress event.
        /// </summary>
        protected uint _progressStep = 0;

        /// <summary>
        /// Number of Windows message that should be sent to notify a change in progress advancement.
        /// </summary>
        protected uint _messageNumber = 0;

        /// <summary>
        /// Reference to the main window of the application.
        /// </summary>
        protected HwndSource _mainWindowHandle;

        #endregion

        #region Override Methods
        /// <summary>
        /// Initializes the stop handler in the method implementation.
        /// </summary>
        protected virtual void InitStopHandle()
        {
        }

        /// <summary>
        /// Handler for progression changes evaluation. In this method, the percentage of progression is calculated and sent to the thread completion event via a Windows message.
        /// </summary>
        /// <param name="wParam">Windows message parameter.</param>
        /// <param name="lParam">Windows message parameter.</param>
        protected virtual void RegisteredMessageHandler(IntPtr wParam, IntPtr lParam)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sends a stop signal event to the thread, when it is in a state that can be stop.
        /// </summary>
        public void StopProtectionThread()
        {
            // Subclasses create the stop handle here, so a null handle after this call means the
            // engine cannot be stopped and the call does nothing.
            InitStopHandle();
            if (_stopEventHandle != null)
            {
                // An invalid handle means the thread has not created its event yet; a closed one
                // means it has already released it.
                if (_stopEventHandle.SafeWaitHandle.IsInvalid)
                {
                    throw new Exception(Resources.IDS_ER_ENGINE_THREAD_STOP_TOO_EARLY);
                }
                if (_stopEventHandle.SafeWaitHandle.IsClosed)
                {
                    throw new Exception(Resources.IDS_ER_ENGINE_THREAD_STOP_TOO_LATE);
                }
                _stopEventHandle.Set();
            }
        }
        #endregion

        #region Windows messages handling code
        /// <summary>
        /// Windows message handler for the main windows. That message is sent by the progress changed method to notify the changes in progress.
        /// </summary>
        /// <param name="mainWindowHandle">Handler of the main window.</param>
        /// <param name="messageNumber">Windows message identifier number.</param>
        /// <param name="wParam">Windows message parameter.</param>
        /// <param name="lParam">Windows message parameter.</param>
        /// <param name="handled">Flag to evaluate if the message must be handled.</param>
        /// <returns>Reference necessary in Windows message handling.</returns>
        private IntPtr WndProc(IntPtr mainWindowHandle, int messageNumber, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Registered message numbers are shared across processes by name, so only the exact
            // number leased in PerformAsync is forwarded.
            if (messageNumber == _messageNumber)
            {
                RegisteredMessageHandler(wParam, lParam);
            }
            // Zero is returned without setting handled, so other hooks and the window still see
            // every message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Request a message identification number to send Windows messages.
        /// </summary>
        /// <param name="messageName">Name of the message to be registered.</param>
        /// <returns>The number of the leased identifier.</returns>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern UInt32 RegisterWindowMessage(string messageName);

        /// <summary>
        /// Sends a Windows message.
        /// </summary>
        /// <param name="hWnd">Target window handler.</param>
        /// <param name="Msg">Number of the message identifier.</param>
        /// <param name="wParam">First parameter of the message.</param>
        /// <param name="lParam">Second parameter of the message.</param>
        /// <returns>Returns a reference to the sent message.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        protected static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Asynchronous thread methods code
        /// <summary>
        /// Delegate of the asynchronous performing thread.
        /// </summary>
        /// <param name="parameters">Parameters of the thread method.</param>
        /// <param name="asyncOperation">Object that controls the execution of the thread.</param>
        private delegate void WorkerEventHandler(
                                                object parameters,
                                                IntPtr mainWindowHandle,
                                                uint messageNumber,
                                                AsyncOperation asyncOperation);
        /// <summary>
        /// Called when the thread execution has completed.
        /// </summary>
        public event AsyncCompletedEventHandler CompletedEvent;

        /// <summary>
        /// Called when the engine starts its work.
        /// </summary>
        public event DoWorkEventHandler DoWorkEvent;

        // Handler for the event after the thread is completed.
        private readonly SendOrPostCallback onCompletedDelegate;

        protected ThreadEngineBase()
        {
            // The callback is created once and reused for every run, so every completion goes
            // through ThreadCompleted.
            onCompletedDelegate = new SendOrPostCallback(ThreadCompleted);
        }

        /// <summary>
        /// Represents operation parameters of an asynchronous thread: parameters, support thread for reporting progress and window message number.
        /// </summary>
        private struct AsyncMethodParameters
        {
            public Object _parameters;
            public AsyncOperation _asyncOperation;
            public uint _messageNumber;
            public IntPtr _mainWindowHandle;
        }

        /// <summary>
        /// Queues an user-supplied work item to the thread pool. When a thread pool thread becomes available, your work item is dispatched to it.
        /// </summary>
        /// <param name="parameters">Data to be pased to the method delegate that represents an asynchronous thread.</param>
        public void PerformAsync(Object parameters)
        {
            // The same name always yields the same number within a session, so registering again
            // on each run is harmless.
            _messageNumber = RegisterWindowMessage(Resources.IDS_ENGINE_PROTECTION_WINDOW_MESSAGE_NAME);
            _mainWindowHandle = PresentationSource.FromVisual(Application.Current.MainWindow) as HwndSource;
            // The hook is added before Lock; if Lock throws because another run is active, this
            // extra hook stays attached and the second run's completion removes only one copy.
            _mainWindowHandle.AddHook(WndProc);
            // Mark the engine as being in use
            Lock();

            // Invoke the DoWorkEvent handler if appropriate
            if (DoWorkEvent != null)
            {
                // Raised on the calling thread before the worker starts, so handlers can show a
                // busy state before any progress message arrives.
                DoWorkEvent(this, null);
            }

            Thread myThread = new Thread(EngineAsyncMethodCaller);

            // STA is set because the worker may create or talk to COM objects and windows, which
            // need a single-threaded apartment.
            myThread.SetApartmentState(ApartmentState.STA);
            // CreateOperation captures the caller's synchronization context here, so completion is
            // later posted back to the UI thread rather than run on the worker.
            myThread.Start(new AsyncMethodParameters
                            {
                                _asyncOperation = AsyncOperationManager.CreateOperation(null),
                                _parameters = parameters,
                                _mainWindowHandle = _mainWindowHandle.Handle,
                                _messageNumber = _messageNumber
                            });
        }

        /// <summary>
        /// Delegate that represents an asynchronous thread with Windows message sender.
        /// </summary>
        /// <param name="parameters">Parameters to be pased to the thread.</param>
        private void EngineAsyncMethodCaller(object parameters)
        {
            Exception exception = null;
            object result = null;
            AsyncMethodParameters methodParameters = (AsyncMethodParameters)parameters;


            // notify the owner that the operation completed
            try
            {
                // Any exception from the engine is caught and handed to CompletedEvent through the
                // event args instead of ending the thread.
                result = EngineMethod(methodParameters._parameters, methodParameters._mainWindowHandle, methodParameters._messageNumber);
            }
            catch (Exception e)
            {
                exception = e;
            }
            AsyncCompletedEventArgs competeEventArgs = new AsyncCompletedEventArgs(exception, false, result);
            // The cancelled flag is always false; this engine offers no cancellation through the
            // completion args.
            methodParameters._asyncOperation.PostOperationCompleted(onCompletedDelegate, competeEventArgs);
        }

        /// <summary>
        /// Each engine will override this method in order to execute engine algorithm.
        /// </summary>
        /// <param name="parameters">Parameters of the engine algorithm.</param>
        /// <param name="mainWindowHandle">Main window handler.</param>
        /// <param name="messageNumber">Windows message identifier number.</param>
        /// <returns>Result of the execution.</returns>
        protected virtual object EngineMethod(object parameters, IntPtr mainWindowHandle, uint messageNumber)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// WARNING !!! The current thread could be not the same as the one that raise the event.
        /// That is because the asynchronous operation waits for other events (Windows Messages) to be 
        /// raised and notify thread completion.
        /// </summary>
        /// <param name="operationState"></param>
        private void ThreadCompleted(Object operationState)
        {
            // Invoke the CompletedEvent if appropriate
            AsyncCompletedEventArgs completedEventArgs = operationState as AsyncCompletedEventArgs;
            // Unlock comes before the handlers run, so a CompletedEvent handler may start a new
            // run at once.
            Unlock();
            // The hook is removed before CompletedEvent so no late progress message from this run
            // reaches a new one.
            _mainWindowHandle.RemoveHook(WndProc);

            if (CompletedEvent != null)
            {
                CompletedEvent(this, completedEventArgs);
            }
        }
        #endregion

        #region Progress changing code
        /// <summary>
        /// Maximum percent to be reached.
        /// </summary>
        protected static readonly uint _maxPercent = 100;

        /// <summary>
        /// Maximum percent to be reached as an integer.
        /// </summary>
        protected static readonly int cMaxPercent = 100;

        /// <summary>
        /// Event to indicate progress progression.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChangedEvent;

        /// <summary>
        /// Notifies percentage of progress via a Windows message.
        /// </summary>
        protected void ThreadProgressChanged(bool bFinalize = false)
        {
            // Invoke the ProgressChangedEvent if appropriate
            if (ProgressChangedEvent != null)
            {
                // The percentage is computed only when someone is subscribed, so subclasses need
                // not handle calls without listeners.
                ProgressChangedEventArgs progressChangedEventArgs = new ProgressChangedEventArgs(CalculatePercentage(bFinalize), null);
                ProgressChangedEvent(this, progressChangedEventArgs);
            }
        }

        /// <summary>
        /// Number representing the percent to be shown in the progress.
        /// </summary>
        /// <returns>Number representing the percent to be shown in the progress.</returns>
        protected virtual int CalculatePercentage(bool bFinalize = false)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
    #endregion

}
