/*
 * Numeric codes for commands sent to the profiler and messages it sends back.
 */
namespace ClrProfilerManager.Kernel {
	internal enum EManagerCommand {
		START_PROFILER = 1000,
		PAUSE_PROFILER = 1001,
		GET_SNAPSHOT = 1002,
		KILL_THREAD = 1003
	}

	internal enum EProfilerMessageType {
		STATUS_CHANGED_EVENT = 2000,
		PERCENT_CHANGED_EVENT = 2001,
		ERROR_EVENT = 2002,
		KILL_THREAD = 2003
	}
}
