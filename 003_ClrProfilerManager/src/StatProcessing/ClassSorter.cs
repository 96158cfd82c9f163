/*
 * Holds the ProfilerProjectData passed to its constructor in a private field.
 */
using ClrProfilerManager.Data;

namespace ClrProfilerManager.StatProcessing {
	class ClassSorter {
		private ProfilerProjectData _profilerProject;

		public ClassSorter(ProfilerProjectData profilerProject) {
			_profilerProject = profilerProject;
		}
	}
}
