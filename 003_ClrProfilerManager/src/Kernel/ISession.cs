using ClrProfilerManager.Data;
using ClrProfilerManager.StatProcessing;

namespace ClrProfilerManager.Kernel {
	/// <summary>
	/// ISession object base interface.
	///
	/// Strongly inherits ISelectable interface;
	///
	/// Provides the methods:
	///		AssemblyData AddAssembly(string assemblyFilePath)
	///		void DeleteAssembly(AssemblyData assembly)
	///	General methods for handling the targets in the sessions.
	///
	///	Provides the controlling methods:
	///		void Start(StartUpProfilerData startUpProfilerData)
	///		ESessionStatus GetStatus()
	///		void Pause()
	///		void Continue()
	///		void Terminate()
	///		int MakeSnapshot()
	///	General methods for managing the session.
	///
	/// Provides the properties:
	///		bool IsActive
	///		bool ContainsSnapshot
	///		bool IsSaved
	/// Check session status properties.
	/// 
	/// Provides the property:
	///		AssemblyData[] Assemblies
	///	Property witch gains batch access to the objects.
	/// </summary>
	public interface ISession : ISelectable {
		/// <summary>
		/// Adds an assembly file to the session and returns its loaded data.
		/// </summary>
		AssemblyData AddAssembly(string assemblyFilePath);
		void DeleteAssembly(AssemblyData assembly);
		void Start(StartUpProfilerData startUpProfilerData);
		ESessionStatus GetStatus();
		void Pause();
		void Continue();
		void Terminate();
		/// <summary>
		/// Returns an int result from taking a snapshot.
		/// </summary>
		int MakeSnapshot();
		void SaveInclusionXmlFile(int methodCount, string filePath);
		
		int GetProtectedMethodCount();
		int GetProfiledMethodCount();
		int GetSelectedMethodCount();

		/// <summary>
		/// First parameter is the per-slice call-density threshold, second the first-call
		/// threshold; both lower values exclude more methods.
		/// </summary>
		int SelectMethods(int callCountParam, int firstCallParam);
		/// <summary>
		/// Overload without thresholds.
		/// </summary>
		int SelectMethods();
		
		int GetMaxCallCount();
		int GetMaxFirstCallCount();
		int GetRecommendedCallCount();
		int GetRecommendedFirstCallCount();
		int GetCurrentCallCount();
		int GetCurrentFirstCallCount();
		
		/// <summary>
		/// Snapshot file save and load pair.
		/// </summary>
		void SaveToFile(string snapshotFilePath);
		void LoadFromFile(string snapshotFilePath);

		AssemblyData[] Assemblies { get; }
		bool IsActive { get; }
		bool ContainsSnapshot { get; }
		bool IsSaved { get; }
	}

	public enum ESessionStatus {
		NOT_RUNNED,
		PAUSED,
		PROFILING,
		SAVING_BEGIN,
		SAVING_END,
		TERMINATED,
		RUNNING
	}

	public enum ETerminationCause {
		UNKNOWN_APP_CAUSE,
		USER_CAUSE,
		CLEAR_CAUSE

	}
}
