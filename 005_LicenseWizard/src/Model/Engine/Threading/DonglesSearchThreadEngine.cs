#region Using

using System;

#endregion

namespace LicenseWizard.Model.Engine.Threading
{
    #region DonglesSearchThreadEngine
    /// <summary>
    /// Performing dongles search thread.
    /// </summary>
    internal class DonglesSearchThreadEngine : ThreadEngineBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DonglesSearchThreadEngine()
            : base()
        {
        }

        #region Override methods
        // Handles a windows message sent to finalize the progress.
        protected override void RegisteredMessageHandler(System.IntPtr wParam, System.IntPtr lParam)
        {
            // A nonzero wParam marks the final message, which drives the bar to the maximum; any
            // other message keeps it at zero.
            ThreadProgressChanged(wParam != IntPtr.Zero);
        }

        /// <summary>
        /// Closes the method that executes the engine thread. This method is called and executed in a different thread as the one that calls to the progress change.
        /// </summary>
        /// <param name="parameters">Parameters of the method.</param>
        /// <param name="mainWindowHandle">Main window handler.</param>
        /// <param name="messageNumber">Windows message identifier number.</param>
        /// <returns>Return the result of the execution of the engine thread.</returns>
        protected override object EngineMethod(object parameters, IntPtr mainWindowHandle, uint messageNumber)
        {
            bool searchNetwork = (bool)parameters;
            // Uses the handle and message number stored on the instance rather than the copies
            // passed in; both hold the same values for a run.
            return DongleSearchEngine.StartFindDongles(_mainWindowHandle.Handle, _messageNumber, searchNetwork);
        }

        /// <summary>
        /// Gets the percentage of the progress. In this case such percentage of progress is always set to zero to show a Busy indicator.
        /// </summary>
        /// <returns>Returns the percentage of the progress.</returns>
        protected override int CalculatePercentage(bool bFinalize = false)
        {
            //DonglesSearchThreadEngine manages a Busy indicator, so the progress is stretched all along the advancement.
            if (!bFinalize)
            {
                // Zero on every intermediate step keeps the indicator in busy mode, since the
                // number of dongles to find is unknown up front.
                return 0;
            }
            else
            {
                return cMaxPercent;
            }
        }
        #endregion
    }
    #endregion
}
