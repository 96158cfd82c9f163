/*
 * Tracks profiling sessions and the one marked active, and re-raises kernel events to public
 * subscribers. GetProfilerManager returns a lazily created shared instance, and each construction
 * sets the constructing thread's culture. Sessions are created directly or from an inclusion XML
 * file, and a failure during creation empties the whole session list. Clear terminates the active
 * session if needed, clears every session and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ClrProfilerManager.Properties;

namespace ClrProfilerManager.Kernel
{

	public class ProfilerManager : IProfilerManager
	{
		#region ProfilerManager Fields   
		/// <summary>
		/// Shared instance, created on the first GetProfilerManager call.
		/// </summary>
		private static ProfilerManager _profManager = null;
		List <Session> _sessionList = null;
		/// <summary>
		/// The save methods act on this session rather than on the last one created; it is assigned
		/// through the internal setter.
		/// </summary>
		Session _activeSession;
		#endregion
		
		#region ProfilerManager Properties   
		public Session ActiveSession
		{
			get
			{
				return _activeSession;
			}
			internal set
			{
				_activeSession = value;
			}
		}
		
		/// <summary>
		/// ToArray returns a new array, so changes to it do not affect the list.
		/// </summary>
		public Session[] Sessions
		{
			get
			{
				return _sessionList.ToArray();
			}
		}
		#endregion

		#region ProfilerManager Ctors and Dtors   
		public ProfilerManager ()
		{
			_activeSession = null;
			_sessionList = new List<Session>();
			// Runs on every construction, so the constructing thread's culture is set for resource
			// lookups.
			LanguageEngine.DefineCurrentLanguage();
		}
		#endregion

		#region ProfilerManager Events  
        /// <summary>
		/// Is invoked when profiler kernel status has changed.
		/// </summary>
		public event EventHandler<NewProfilerStatusEventArgs> ProfilerKernelStatusChanged = null;

		/// <summary>
		/// Is invoked when the percent of covered methods has changed.
		/// </summary>
		public event EventHandler<NewMethodPercentEventArgs> NewMethodPercentEvent = null;


		/// <summary>
		/// Is invoked when profiled application is terminated.
		/// </summary>
		public event EventHandler<ProfiledAppTerminationEventArgs> ProfiledAppTerminationEvent = null;
        #endregion

		#region ProfilerManager Methods
		/// <summary>
		/// Registers a new session bound to this manager. On failure the partial session is
		/// cleared, every registered session is dropped from the list, and the cause is wrapped in
		/// a ProfilerException whose Message is null and whose InnerExc holds it.
		/// </summary>
		public Session CreateSession()
		{
			Session mProfSess = null;
			try
			{
				mProfSess = new Session(this);

				_sessionList.Add (mProfSess);
			}
			catch (System.Exception e)
			{
				if (mProfSess != null)
				{
					mProfSess.Clear();
				}
				_sessionList.Clear();
				throw new ProfilerException(e);
			}
			return mProfSess;
		}

		public Session OpenInclusionXmlFile(string filePath)
		{
			// File.Exists returns false for a null path, so a null path also reaches this
			// exception.
			if (!File.Exists(filePath))
			{
				throw new UserProfilerException(Resources.FILE_NOT_FOUND_ERROR 
					+ filePath);
			}
			Session mProfSess = null;
			try
			{
				mProfSess = CreateSession();
				// CreateSession has already registered the session before Fill, so a failed fill
				// must remove it; the catch does this by emptying the list.
				mProfSess.Fill(filePath);
			}
			catch (System.Exception e)
			{
				if (mProfSess != null)
				{
					mProfSess.Clear();
				}
				_sessionList.Clear();
				throw e;
			}
			return mProfSess;
		}

		/// <summary>
		/// Writes the active session's project after its state check, then calls CalculateHash, so
		/// the hash is computed after the file is written.
		/// </summary>
		public void SaveInclusionXmlFile (string filePath)
		{
			Session mProfSess = null;
			if (filePath == null)
			{
				throw new ProfilerException ("Invalid path was received!");
			}
			if (_sessionList.Count == 0)
			{
				throw new ProfilerException("There is no sessions!");
			}
			mProfSess = _activeSession;
			mProfSess.ValidStates( ESessionStatus.PAUSED, 
			                       ESessionStatus.TERMINATED );
			mProfSess.Project.SaveXmlFile(filePath);
			mProfSess.CalculateHash();
		}

		public void SaveInclusionXmlFile (int methodCount, string filePath)
		{
			if (_sessionList.Count == 0)
			{
				throw new ProfilerException ("There is no sessions!");
			}
			Session mProfSess = _activeSession;
			mProfSess.SaveInclusionXmlFile(methodCount, filePath);
		}

		public Session OpenSession(string snapshotFilePath)
		{
			CreateSession();
			throw new ProfilerException("The method is unavailable in the current version");
		}

		/// <summary>
		/// Terminates the active session with CLEAR_CAUSE unless it already reports TERMINATED,
		/// then clears each session, empties the list and drops the active reference before forcing
		/// a collection.
		/// </summary>
		public void Clear()
		{
			if (_activeSession != null)
			{
				ESessionStatus sessStatus = _activeSession.GetStatus();
				
				if (sessStatus != ESessionStatus.TERMINATED)
				{
					_activeSession.Terminate
						(ETerminationCause.CLEAR_CAUSE);
				}
			}
			foreach (Session mProfSess in _sessionList)
			{
				mProfSess.Clear();				
			}
			_sessionList.Clear();
			_activeSession = null;
			GC.Collect();
		}

		/// <summary>
		/// Creates the shared instance on the first call and returns that same instance afterwards.
		/// </summary>
		public static ProfilerManager GetProfilerManager ()
		{
			ProfilerManager resManager = null;
			if (_profManager == null)
			{
				_profManager = new ProfilerManager();
			}
			resManager = _profManager;
			return resManager;
		}
		#endregion

		#region ProfilerManager EventInvokers  

        /// <summary>
		/// Is invoked by Profiler Kernel.
		/// </summary>
		internal virtual void OnProfilerStatusChanged (NewProfilerStatusEventArgs args)
		{
			// Copying the event to a local keeps a concurrent unsubscribe from nulling it between
			// the check and the call.
			EventHandler<NewProfilerStatusEventArgs> eventStr;
			eventStr
			= ProfilerKernelStatusChanged;
			if (eventStr != null)
			{
				eventStr (this, args);
			}
		}

		/// <summary>
		/// Is invoked by Profiler Kernel.
		/// </summary>
		internal virtual void OnMethodPercentChanged(NewMethodPercentEventArgs args)
		{
			EventHandler<NewMethodPercentEventArgs> eventStr
				= NewMethodPercentEvent;
			if (eventStr != null)
			{
				eventStr(this, args);
			}
		}

		/// <summary>
		/// Is invoked by Profiler Kernel.
		/// </summary>
		internal virtual void OnProfiledAppTermination(ProfiledAppTerminationEventArgs args)
		{
			EventHandler<ProfiledAppTerminationEventArgs> eventStr
				= ProfiledAppTerminationEvent;
			if (eventStr != null)
			{
				eventStr (this, args);
			}
		}
		#endregion
	}
}
