/*
 * Immutable payload telling subscribers why the profiled application stopped; it can be created
 * only within this assembly.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	public class ProfiledAppTerminationEventArgs : EventArgs
	{
		private readonly ETerminationCause _termCause;

		internal ProfiledAppTerminationEventArgs ( ETerminationCause termCause )
		{
			_termCause = termCause;
		}

		public ETerminationCause TerminationCause
		{
			get
			{
				return _termCause;
			}
		}
	}
}
