using System;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Class has all nesseccary functions to work with the Incomplete Remote Update Counter
    /// </summary>
    internal static class LoadTRUCounterEngine
    {
        // max value of IRUC reached
        static readonly UInt32 _cMaxIRUCValue = UInt16.MaxValue;

        /// <summary>
        /// Increase the Incomplete Remote Update Counter by value 1
        /// </summary>
        /// <remarks>If Value is grate or equal 0xFFFF - nothing will be done</remarks>
        public static void IncreaseTRUCounter()
        {
            // Reload current value
            Properties.Settings.Default.Reload();
            // Check value, if below maximum - increas it
            if (_cMaxIRUCValue > Properties.Settings.Default.IncompleteRemoteUpdateCounter)
            {
                // Reload and Save bracket each change, so other instances of the app see the
                // latest stored value. Because of the check above, the counter stops at 0xFFFF.
                Properties.Settings.Default.IncompleteRemoteUpdateCounter++;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Descrease the Incomplete Remote Update Counter by value 1
        /// </summary>
        /// <remarks>If Value is less 0x1 - nothing will be done</remarks>
        public static void DecreaseTRUCounter()
        {
            // Reload current value
            Properties.Settings.Default.Reload();
            // Check value, if above zero - decrease it
            if (0 < Properties.Settings.Default.IncompleteRemoteUpdateCounter)
            {
                // Because of the check above, the counter never goes below zero.
                Properties.Settings.Default.IncompleteRemoteUpdateCounter--;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Get the Incomplete Remote Update Counter value
        /// </summary>
        /// <returns>Counter value</returns>
        public static UInt32 TRUCounterValue()
        {
            // Reload current value
            Properties.Settings.Default.Reload();

            return Properties.Settings.Default.IncompleteRemoteUpdateCounter;
        }
        
    }
}
