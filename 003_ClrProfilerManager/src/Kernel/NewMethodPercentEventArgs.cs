/*
 * Immutable payload for one coverage update: an assembly index and its covered-method percent,
 * constructible only inside this assembly.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	public class NewMethodPercentEventArgs : EventArgs
	{
		private readonly int _assemblyIndex;
		private readonly int _newMethodPercent;

		 internal NewMethodPercentEventArgs ( int assemblyIndex,
											  int newMethodPercent )
		{
			 _assemblyIndex = assemblyIndex;
			 _newMethodPercent = newMethodPercent;
		}

		public int AssemblyIndex
		{
			get
			{
				return _assemblyIndex;
			}
		}

		public int NewMethodPercent
		{
			get
			{
				return _newMethodPercent;
			}
		}
	}
}
