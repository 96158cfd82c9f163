#region Using

using System;
using LicenseWizard.Properties;

#endregion

namespace LicenseWizard.Model.Engine.Threading
{
    #region UniquenessBase
    /// <summary>
    /// The flag is static, so the one-at-a-time rule spans every engine instance and subclass, not
    /// just one object.
    /// </summary>
    public class UniquenessBase
    {
        #region Members

        /// <summary>
        /// Sets and clears the state of an engine execution.
        /// </summary>
        private static bool _locked = false;
        #endregion

        #region Methods

        protected UniquenessBase()
        {
        }

        /// <summary>
        /// Locks for engine execution, raising an exception if it is already occupied.
        /// </summary>
        protected void Lock()
        {
            // Check and set are not atomic; this holds only while Lock is always called from one
            // thread, as PerformAsync does on the UI thread.
            if (_locked)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_THREAD_STILL_ACTIVE);
            }
            _locked = true;
        }

        /// <summary>
        /// Frees the engine so it is possible to execute it.
        /// </summary>
        protected void Unlock()
        {
            _locked = false;
        }

        #endregion

        #region Properties

        public bool Locked
        {
            get { return _locked; }
        }

        #endregion
    }

    #endregion
}
