/*
 * Throttles coverage updates by storing the latest percent per assembly in a shared list. A worker
 * thread wakes every 500 ms and raises OnMethodPercentChanged on the ProfilerManager for each
 * entry changed since the last pass. Several updates to one assembly within an interval collapse
 * into one event with the newest value: 10, 20 and 30 for index 1 give a single event (1, 30).
 * Initialize must run before UpdateData, which indexes the list by assembly.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ClrProfilerManager.Kernel
{
	class RuntimeData
	{
		//N or index of assembly 
		int _assemblyIndex;
		int _percent;
		/// <summary>
		/// Starts true, so the first pass reports each assembly at 0 percent.
		/// </summary>
		bool _bReport;

		public RuntimeData(int assemblyIndex)
		{
			_assemblyIndex = assemblyIndex;
			_percent = 0;
			_bReport = true;
		}

		public void UpdateData(int percent)
		{
			_percent = percent;
			_bReport = true;
		}

		public int AssemblyIndex
		{
			get
			{
				return _assemblyIndex;
			}
		}

		/// <summary>
		/// Reading clears the report flag, which marks the value as reported; read NeedsReporting
		/// before this.
		/// </summary>
		public int Percent
		{
			get
			{
				_bReport = false;
				return _percent;
			}
		}

		public bool NeedsReporting
		{
			get
			{
				return _bReport;
			}
		}
	}
}

namespace ClrProfilerManager.Kernel
{
	/// <summary>
	/// Carries the manager and the same list instance the manager locks, so the worker and
	/// UpdateData share one lock.
	/// </summary>
	class WorkThreadParam
	{
		readonly ProfilerManager _profMan;
		readonly List <RuntimeData> _list;

		internal WorkThreadParam(ProfilerManager profMan, List <RuntimeData> list)
		{
			_profMan = profMan;
			_list = list;
		}

		public List <RuntimeData> List
		{
			get
			{
				return _list;
			}
		}
		public ProfilerManager ProfMan
		{
			get
			{
				return _profMan;
			}
		}
	}

	class RuntimeDataManager
	{
		const int _sleepInternal = 500;
		ProfilerManager _profMan;
		List <RuntimeData> _list;
		Thread _workThread;

		public RuntimeDataManager(ProfilerManager profMan)
		{
			_profMan = profMan;
			_list = new List <RuntimeData>();
			_workThread = null;
		}

		/// <summary>
		/// Adds one entry for each of the indexes 0 to assemblyCount - 1, and only then starts the
		/// worker.
		/// </summary>
		internal void Initialize (int assemblyCount)
		{
			InitializeData(assemblyCount);
			CreateThread();
		}

		void InitializeData (int assemblyCount)
		{
			RuntimeData data = null;
			for (int i = 0; i < assemblyCount; i++)
			{
				data = new RuntimeData(i);
				_list.Add(data);
			}
		}

		void CreateThread()
		{
			WorkThreadParam param = new WorkThreadParam (_profMan, _list);
			_workThread = new Thread (WorkThreadProc);
			_workThread.Start(param);
		}

		/// <summary>
		/// An index outside the entries created by Initialize throws ArgumentOutOfRangeException
		/// from the list indexer; finally still releases the lock.
		/// </summary>
		internal void UpdateData(int assemblyIndex, int percent)
		{
			List <RuntimeData> list = _list;
			Monitor.Enter (list);
			try
			{
				_list[assemblyIndex].UpdateData(percent);
			}
			finally
			{
				Monitor.Exit(list);
			}
		}

		/// <summary>
		/// Aborts the worker if one was started; the entries stay in the list.
		/// </summary>
		internal void Deinitialize()
		{
			if (_workThread != null)
			{
				_workThread.Abort();
			}
		}

		/// <summary>
		/// Loops until aborted, sleeping 500 ms after each pass.
		/// </summary>
		static void WorkThreadProc (Object threadParam)
		{
			WorkThreadParam param = threadParam as WorkThreadParam;
			while (true)
			{
				DoJob(param.ProfMan, param.List);

				//Sleep
				Thread.Sleep(_sleepInternal);
			}
		}

		/// <summary>
		/// Reads each entry's flag, index and percent under the list lock, in that order because
		/// Percent clears the flag, then raises the event outside the lock on this worker thread.
		/// </summary>
		static void DoJob (ProfilerManager profMan, List <RuntimeData> list)
		{
			int assemblyIndex = 0;
			int percent = 0;
			bool bReport = false;

			foreach (RuntimeData data in list)
			{
				List <RuntimeData> lList = list;
				Monitor.Enter(lList);
				try
				{
					bReport = data.NeedsReporting;
					assemblyIndex = data.AssemblyIndex;
					percent = data.Percent;
				}
				finally
				{
					Monitor.Exit(lList);
				}
				if (bReport)
				{
					profMan.OnMethodPercentChanged(
						new NewMethodPercentEventArgs(assemblyIndex, percent));
				}
			}
		}
	}
}
