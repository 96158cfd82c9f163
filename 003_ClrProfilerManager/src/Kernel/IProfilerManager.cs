using System;
using ClrProfilerManager.StatProcessing;
using ClrProfilerManager.Data;

namespace ClrProfilerManager.Kernel {
	/// <summary>
	/// IProfilerManager object interface.
	///
	/// Provides the methods:
	///		Session CreateSession()
	///		void Clear()
	///	General methods for handling the sessions and profiler object.
	/// 
	/// Provides the properties:
	///		Session[] Sessions
	///		Session ActiveSession
	///	Properties witch gain batch and single access to the sessions.
	/// </summary>
	public interface IProfilerManager {
		/// <summary>
		/// Session management for the profiler and events raised while the profiled application
		/// runs.
		/// </summary>
		Session CreateSession();
		void SaveInclusionXmlFile(string filePath);
		/// <summary>
		/// methodCount limits how many selected methods are written.
		/// </summary>
		void SaveInclusionXmlFile(int methodCount, string filePath);
		Session OpenInclusionXmlFile(string filePath);
		Session OpenSession(string snapshotFilePath);
		void Clear();
		Session ActiveSession { get; }
		Session[] Sessions { get; }
		event EventHandler<NewProfilerStatusEventArgs> ProfilerKernelStatusChanged;
		event EventHandler<NewMethodPercentEventArgs> NewMethodPercentEvent;
		event EventHandler<ProfiledAppTerminationEventArgs> ProfiledAppTerminationEvent;
	}
}
