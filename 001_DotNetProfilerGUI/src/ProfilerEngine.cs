using System;
using System.Windows.Forms;

using ClrProfilerManager.Data;
using ClrProfilerManager.Kernel;
using DotNetProfilerGUI.Parser;
using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI {
    /// <summary>
    /// engine based on user governing interface actions
    /// </summary>
    internal class ProfilerEngine {

        public ProfilerManager GetProfilerManager {
            get { return profilerManager; }
        }

        public ProfilerEngine(ProfilerTreeView view) {
            profilerManager = new ProfilerManager();
        }

        /// <summary>
        /// Registeres user's handlers on events
        /// </summary>
        public void RegisterHandlers(HandleNewMethodPercentType handleNewMethodPercent, HandleProfiledAppTerminationType handleProfiledAppTermination) {
            profilerManager.NewMethodPercentEvent += new EventHandler<NewMethodPercentEventArgs>(handleNewMethodPercent);
            profilerManager.ProfiledAppTerminationEvent += new EventHandler<ProfiledAppTerminationEventArgs>(handleProfiledAppTermination);
        }

        /// <summary>
        /// If session is not saved, will suggest user to save it
        /// </summary>
        /// <param name="strWarning">text of warning to show</param>
        /// <remarks>throws an exception if user choosed cancel</remarks>
        private void AskUserToSave(string strWarning) {
            // Only the first session is checked, since the manager holds one at a time.
            if (profilerManager.Sessions.Length != 0 && !profilerManager.Sessions[0].IsSaved) {
                if (DialogResult.OK != MessageBox.Show(strWarning, Resources.IDS_WARNING_TITLE, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) {
                    // Cancel is reported as an exception carrying IDS_CANCEL, so callers must
                    // catch it to abort the action.
                    throw new Exception(Resources.IDS_CANCEL);
                }
            }
        }

        /// <summary>
        /// Creates new session, shows wizard, asks to save, clears all previous
        /// </summary>
        public void NewSession() {
            AskUserToSave(Resources.IDS_WR_SESSION_NOT_SAVED_NEW);

            SettingsWizard wizard = new SettingsWizard();

            DialogResult result = wizard.ShowDialog();
            if (DialogResult.OK != result) {
                throw new Exception( Resources.IDS_CANCEL );
            }

			// The wizard decides between loading a saved file and building a new session from the
			// assemblies.
			if ( Singleton<SessionSettings>.Instance.IsFileOpened ) {
                OpenIFPFile();
			} else {
                CreateSession();
            }
        }

        /// <summary>
        /// Closes current session and saves it if necessary.
        /// </summary>
        public void CloseApplication() {
            AskUserToSave(Resources.IDS_WR_SESSION_NOT_SAVED_CLOSE);

            profilerManager.Clear();
        }

        /// <summary>
        /// Refreshes current session. Shows dialog,
        /// does profiling routine again, makes snapshot if needed
        /// </summary>
        public void RefreshSession() {
			// Throws instead of showing the dialog when the settings state forbids editing the
			// thresholds.
			if ( !Singleton<SessionSettings>.Instance.CanEditPercents() ) {
                throw new Exception( Resources.IDS_CANCEL);
            }

			// Assumes a session exists; Sessions[0] throws on an empty list.
			ParametersDlg dlg = new ParametersDlg( profilerManager.Sessions[0] );
            if (DialogResult.OK != dlg.ShowDialog()) {
                throw new Exception( Resources.IDS_CANCEL );
            }
        }

        /// <summary>
        /// Comes into play - starts or resumes profiling depending on file opened
        /// </summary>
        public void ComeIntoPlay() {
			// Continue is checked before Start, so a paused session resumes rather than starting
			// again.
			if ( Singleton<SessionSettings>.Instance.CanContinue() ) {
                profilerManager.Sessions[ 0 ].Continue(  );
				Singleton<SessionSettings>.Instance.DoContinueSession();
			} else if ( Singleton<SessionSettings>.Instance.CanStart() ) {
				DesktopAppStartUpData data = new DesktopAppStartUpData();
				data.ExeFileRoute = Singleton<SessionSettings>.Instance.StartFileRoute;
				data.WorkingDirRoute = Singleton<SessionSettings>.Instance.WorkingDirRoute;
				// Arguments are passed only when the settings enable them; otherwise
				// CommandLineArgs stays unset.
				if ( Singleton<SessionSettings>.Instance.IsArgsUsed ) {
					data.CommandLineArgs = Singleton<SessionSettings>.Instance.CommandLineArgs;
				}
				profilerManager.Sessions[ 0 ].Start( data );
				Singleton<SessionSettings>.Instance.DoStartSession();
            }
        }

        /// <summary>
        /// Does snapshot and terminates current profiling session
        /// </summary>
        public void StopSession() {
            // The snapshot is taken before Terminate so the final data is captured while the
            // session is still alive.
            profilerManager.Sessions[ 0 ].MakeSnapshot(  );
            profilerManager.Sessions[ 0 ].Terminate(  );
			Singleton<SessionSettings>.Instance.DoTerminateSession();
        }

        /// <summary>
        /// Pauses current profiling session
        /// </summary>
        public void PauseSession() {
            profilerManager.Sessions[ 0 ].Pause(  );
			Singleton<SessionSettings>.Instance.DoPause();

        }

        /// <summary>
        /// Makes snapshot of current profiling session
        /// </summary>
        public void SnapshotSession() {
            profilerManager.Sessions[ 0 ].MakeSnapshot(  );
			Singleton<SessionSettings>.Instance.DoSnapShot();
        }

        /// <summary>
        /// Saves current session. If console mode is used, will save file without BrowseDialog
        /// </summary>
        public void SaveSession() {
			// In command-line mode with an opened file, that file is overwritten with no dialog.
			if ( Singleton<SessionSettings>.Instance.IsCmdLineMode && Singleton<SessionSettings>.Instance.IsFileOpened ) {
                profilerManager.SaveInclusionXmlFile( Singleton<SessionSettings>.Instance.OpenIFPFileRoute );
                return;
            }
			string filename = Singleton<SessionSettings>.Instance.GetIFPSaveFileRoute();
			// A null route means no save.
			if ( filename != null ) {
                profilerManager.SaveInclusionXmlFile( filename );
            }
        }

        /// <summary>
        /// Creates new session and fills it with start parameters
        /// </summary>
        private void CreateSession() {
            // Clearing first keeps the single-session rule that the Sessions[0] calls rely on.
            profilerManager.Clear(  );
            Session curSession = profilerManager.CreateSession();

			foreach ( string assembly in Singleton<SessionSettings>.Instance.Assemblies ) {
                curSession.AddAssembly( assembly );
            }

			Singleton<SessionSettings>.Instance.DoCreateSession();
        }

        /// <summary>
        /// Opens IFP file and does all work
        /// </summary>
        private void OpenIFPFile() {
            profilerManager.Clear(  );

            profilerManager.OpenInclusionXmlFile 
                ( Singleton<SessionSettings>.Instance.OpenIFPFileRoute );

			Singleton<SessionSettings>.Instance.DoFileOpen();
        }

        private ProfilerManager profilerManager;        // manager of our session (there is only one session per a time)
    }
}
