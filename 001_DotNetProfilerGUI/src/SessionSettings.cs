/*
 * Tracks the profiler window's session state (eGUIState plus the lock, snapshot and manual-edit
 * flags) and answers the form's questions about which actions and controls are allowed. Do*
 * methods move the state through file open or session creation, start, pause or snapshot, continue
 * and termination. Can* and Enable* methods only read that state, and every Enable* method returns
 * false while a long action holds the lock. The properties carry launch settings and view filters,
 * ReInitialize resets them for a new session, and GetIFPSaveFileRoute chooses where results are
 * saved, asking through a save dialog unless command-line mode is on.
 */
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using System.Resources;

namespace DotNetProfilerGUI
{
	/// <summary>
	/// Singleton holds information about different sessions (write state, current action, assemly list, recomended counters)
	/// </summary>
	internal sealed partial class SessionSettings : Singleton<SessionSettings>
	{
		#region Main Interface

		public string GetStatusText()
		{
			// The lock is checked before the state, so a long action's status text replaces
			// whatever state the session is in.
			if (bLocked)
			{
				return Properties.Resources.IDS_STATUS_LONG_ACTION;
			}
			switch (eGUIState)
			{
				case EGUIState.eInitial:
				{
					return Properties.Resources.IDS_STATUS_INITIAL;
				}
				case EGUIState.eFileOpened:
				{
					return Properties.Resources.IDS_STATUS_FILE_OPENED;
				}
				case EGUIState.eSessionCreated:
				{
					return Properties.Resources.IDS_STATUS_SESSION_CREATED;
				}
				case EGUIState.eSessionWorks:
				{
					return Properties.Resources.IDS_STATUS_SESSION_WORKS;
				}
				case EGUIState.eSessionPaused:
				{
					return Properties.Resources.IDS_STATUS_SESSION_PAUSED;
				}
				case EGUIState.eSessionFinished:
				{
					return Properties.Resources.IDS_STATUS_SESSION_FINISHED;
				}
			}
			// Reached only for an enum value not listed above.
			return "";
		}

		public bool CanContinue()
		{
			return EGUIState.eSessionPaused == eGUIState;
		}

		public bool CanStart()
		{
			return EGUIState.eSessionCreated == eGUIState;
		}

		public bool CanCheckBoxes()
		{
			switch (eGUIState)
			{
				case EGUIState.eFileOpened:
				case EGUIState.eSessionFinished:
				{
					return true;
				}
				case EGUIState.eSessionPaused:
				{
					// A paused session allows checkboxes only once a snapshot exists;
					// bSnapShotCreated is cleared only by ReInitialize, so one snapshot enables
					// this for every later pause.
					return bSnapShotCreated;
				}
			}
			return false;
		}

		public bool CanColouring()
		{
			switch (eGUIState)
			{
				case EGUIState.eSessionWorks:
				case EGUIState.eSessionPaused:
				{
					return bSnapShotCreated;
				}
				case EGUIState.eSessionFinished:
				{
					return true;
				}
			}
			return false;
		}

		public bool CanLocked()
		{
			return bLocked;
		}

		public bool CanBuildTree()
		{
			return (EGUIState.eInitial != eGUIState);
		}

		public bool CanPercents()
		{
			return (EGUIState.eSessionWorks == eGUIState ||
				EGUIState.eSessionPaused == eGUIState ||
				EGUIState.eSessionFinished == eGUIState);
		}

		/// <summary>
		/// Warns the user once before manual editing; OK stores true in bEditManually so later
		/// calls pass without a prompt, while Cancel leaves it false so the next call warns again.
		/// </summary>
		public bool CanEditManually()
		{
			if (!CanCheckBoxes())
			{
				return false;
			}
			if (!bEditManually)
			{
				DialogResult rc = MessageBox.Show(Properties.Resources.IDS_WR_DO_NOT_EDIT_MANUALLY,
					Properties.Resources.IDS_WARNING_TITLE,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning);
				bEditManually = (DialogResult.OK == rc);
				return bEditManually;
			}
			return true;
		}

		/// <summary>
		/// Counterpart of CanEditManually on the same flag: if manual editing was accepted, OK on
		/// this warning clears bEditManually and allows percent editing, while Cancel keeps manual
		/// mode and refuses.
		/// </summary>
		public bool CanEditPercents()
		{
			if (!CanCheckBoxes())
			{
				return false;
			}
			if (bEditManually)
			{
				DialogResult rc = MessageBox.Show(Properties.Resources.IDS_WR_DO_NOT_CHANGE_PERCENT,
					Properties.Resources.IDS_WARNING_TITLE,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning);
				bEditManually = (DialogResult.OK != rc);
				return !bEditManually;
			}
			return true;
		}

		public bool CanExpand()
		{
			// Expanding is blocked while the session runs, and while paused until a snapshot
			// exists; every other state allows it.
			switch (eGUIState)
			{
				case EGUIState.eSessionWorks:
				{
					return false;
				}
				case EGUIState.eSessionPaused:
				{
					return bSnapShotCreated;
				}
			}
			return true;
		}

		public bool CanAssembliesOnly()
		{
			return (EGUIState.eSessionWorks == eGUIState);
		}
		/// <summary>
		/// One-shot flag: the first call after construction or ReInitialize returns false, and
		/// every later call returns true.
		/// </summary>
		public bool CanSaveTreePos()
		{
			bool bTemp = bSaveTreePos;
			bSaveTreePos = true;
			return bTemp;
		}

		public bool CanSearchActive()
		{
			// Both null and an empty string mean no search is active.
			return (null != strSubstr) && ("" != strSubstr);
		}

		// Do

		public void DoCreateSession()
		{
			eGUIState = EGUIState.eSessionCreated;
		}

		public void DoFileOpen()
		{
			eGUIState = EGUIState.eFileOpened;
		}

		public void DoTerminateSession()
		{
			eGUIState = EGUIState.eSessionFinished;
		}

		public void DoStartSession()
		{
			eGUIState = EGUIState.eSessionWorks;
			// Starting clears the only-checked filter and the search text so the running view is
			// unfiltered.
			bChecked = false;
			strSubstr = null;
		}

		public void DoContinueSession()
		{
			eGUIState = EGUIState.eSessionWorks;
			// Continuing also turns both recommended-counter flags back on.
			bRecCallCount = true;
			bRecFirstCount = true;
			bChecked = false;
			strSubstr = null;
		}

		public void DoPause()
		{
			eGUIState = EGUIState.eSessionPaused;
		}

		public void DoSnapShot()
		{
			bSnapShotCreated = true;
			// A snapshot always leaves the session paused, which is what unlocks checkboxes,
			// refresh and save.
			eGUIState = EGUIState.eSessionPaused;
		}

		public void DoLock()
		{
			bLocked = true;
		}

		public void DoUnlock()
		{
			bLocked = false;
		}

		// Enable

		public bool EnableTreeView()
		{
			bool bBool = EGUIState.eInitial == eGUIState;
			return (!bLocked && !bBool);
		}

		public bool EnableBtnNew()
		{
			return !bLocked;
		}

		public bool EnableSearchFiltering()
		{
			// Search filtering stays off before anything is opened and while the session is
			// running.
			bool bBool = (EGUIState.eInitial == eGUIState ||
				EGUIState.eSessionWorks == eGUIState);
			return (!bLocked && !bBool);
		}

		public bool EnableChecked()
		{
			bool bBool = ((EGUIState.eFileOpened == eGUIState) ||
					(EGUIState.eSessionFinished == eGUIState) ||
					((EGUIState.eSessionPaused == eGUIState) && bSnapShotCreated));
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnStart()
		{
			bool bBool = ((EGUIState.eSessionCreated == eGUIState) ||
					(EGUIState.eSessionPaused == eGUIState));
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnStop()
		{
			bool bBool = ((EGUIState.eSessionWorks == eGUIState) ||
					(EGUIState.eSessionPaused == eGUIState));
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnPause()
		{
			bool bBool = (EGUIState.eSessionWorks == eGUIState);
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnSnapshot()
		{
			bool bBool = ((EGUIState.eSessionWorks == eGUIState) ||
					(EGUIState.eSessionPaused == eGUIState));
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnRefresh()
		{
			bool bBool = ((EGUIState.eSessionFinished == eGUIState) ||
					(bSnapShotCreated && (EGUIState.eSessionPaused == eGUIState)));
			return (bLocked ? false : bBool);
		}

		public bool EnableBtnSave()
		{
			bool bBool = ((EGUIState.eFileOpened == eGUIState) ||
					(bSnapShotCreated && (EGUIState.eSessionPaused == eGUIState)) ||
					(EGUIState.eSessionFinished == eGUIState));
			return (bLocked ? false : bBool);
		}

		#endregion

		#region Properties

		public StringCollection Assemblies
		{
			get { return listAssemblyRouteList; }
			set { listAssemblyRouteList = value; }
		}

		public string StartFileRoute
		{
			get { return strStartFileRoute; }
			set { strStartFileRoute = value; }
		}

		public string WorkingDirRoute
		{
			get { return strWorkingDirRoute; }
			set { strWorkingDirRoute = value; }
		}
		
		public bool IsFileOpened
		{
			get { return bFileOpened; }
			set { bFileOpened = value; }
		}

		public bool IsArgsUsed
		{
			get { return bUseArgs; }
			set { bUseArgs = value; }
		}

		public bool IsFromFileUsed
		{
			get { return bUseFromFile; }
			set { bUseFromFile = value; }
		}

		public string CommandLineArgs
		{
			get { return strCommandLineArgs; }
			set { strCommandLineArgs = value; }
		}

		public string ResultFileRoute
		{
			// Write-only; the value is read back only by GetIFPSaveFileRoute in command-line mode.
			set { strResultFileRoute = value; }
		}

		public string OpenIFPFileRoute
		{
			get { return strOpenIFPFileRoute; }
			set { strOpenIFPFileRoute = value; }
		}

		public bool IsCmdLineMode
		{
			get { return bCmdLineMode; }
			set { bCmdLineMode = value; }
		}

		public bool RecomendedCallCount
		{
			get { return bRecCallCount; }
			set { bRecCallCount = value; }
		}

		public bool RecomendedFirstCount
		{
			get { return bRecFirstCount; }
			set { bRecFirstCount = value; }
		}

		public string SearchSubstr
		{
			get { return strSubstr; }
			set { strSubstr = value; }
		}

		public bool IsOnlyChecked
		{
			get { return bChecked; }
			set { bChecked = value; }
		}

		#endregion

		public void ReInitialize()
		{
			// The working directory route is not reset here and carries over to the next session.
			listAssemblyRouteList = new StringCollection();
			strStartFileRoute = null;
			bFileOpened = false;
			bUseArgs = false;
			bUseFromFile = false;
			strCommandLineArgs = null;
			strOpenIFPFileRoute = null;
			bEditManually = false;
			eGUIState = EGUIState.eInitial;
			bSnapShotCreated = false;
			bLocked = false;
			bRecCallCount = true;
			bRecFirstCount = true;
			strSubstr = null;
			bChecked = false;
			bSaveTreePos = false;
			// In command-line mode the result route and the mode flag both survive the reset;
			// otherwise the result route is cleared.
			if (!bCmdLineMode)
			{
				strResultFileRoute = null;
                bCmdLineMode = false;
			}
		}

		/// <summary>
		/// Command-line mode returns the stored result route with no dialog. Otherwise the last
		/// saved route from user settings is the starting point; when it is empty, the opened
		/// file's route or the start file with a changed extension is used. The dialog's result is
		/// returned, or null if the user cancels.
		/// </summary>
		public string GetIFPSaveFileRoute()
		{
			if (bCmdLineMode)
			{
				return strResultFileRoute;
			}
			string strFileName = Properties.Settings.Default.IFPSaveFileRoute;
			if (0 == strFileName.Length)
			{
				if (bFileOpened)
				{
					strFileName = strOpenIFPFileRoute;
				}
				else
				{
					strFileName = CreateSaveIFPFileRouteFromExe();
				}
			}
			return ShowSaveIFPDialog(strFileName);
		}

		private string ShowSaveIFPDialog(string strInitialRoute)
		{
			string strFileName = null;
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = Properties.Resources.IDS_EXTENSION_GPP_WO_DOT;
			saveFileDialog.Filter = Properties.Resources.IDS_SAVE_DIALOG_FILTER_GPP;
			// The initial route is split into folder and file name to seed the dialog; for a start
			// file such as C:\app\foo.exe the dialog opens in C:\app with foo and the resource
			// extension as the name.
			saveFileDialog.InitialDirectory = Path.GetDirectoryName(strInitialRoute);
			saveFileDialog.FileName = Path.GetFileName(strInitialRoute);
			saveFileDialog.Title = Properties.Resources.IDS_SAVE_DIALOG_TITLE;
			DialogResult drResult = saveFileDialog.ShowDialog();
			if (DialogResult.OK == drResult)
			{
				strFileName = saveFileDialog.FileName;
				// Storing the chosen path makes it the starting point of the next save instead of
				// the derived route.
				Properties.Settings.Default.IFPSaveFileRoute = strFileName;
			}
			return strFileName;
		}

		private string CreateSaveIFPFileRouteFromExe()
		{
			// Path.ChangeExtension swaps the executable's extension for the result-file extension,
			// keeping folder and base name.
			return Path.ChangeExtension(strStartFileRoute, Properties.Resources.IDS_EXTENSION_GPP);
		}

		#region Members

		private StringCollection listAssemblyRouteList = new StringCollection();

		private string strStartFileRoute;
		private bool bFileOpened;
		private bool bUseArgs;
		private bool bUseFromFile;
		private string strCommandLineArgs;
		private string strResultFileRoute;
		private string strWorkingDirRoute;
		private string strOpenIFPFileRoute;
		private bool bEditManually;
		private EGUIState eGUIState;
		private bool bSnapShotCreated;
		private bool bLocked;
		/// <summary>
		/// Both recommended-counter flags default to true, matching what ReInitialize and
		/// DoContinueSession restore.
		/// </summary>
		private bool bRecCallCount = true;
		private bool bRecFirstCount = true;
		private string strSubstr;
		private bool bChecked;
		private bool bSaveTreePos;
                private bool bCmdLineMode;
		#endregion

	}
}
