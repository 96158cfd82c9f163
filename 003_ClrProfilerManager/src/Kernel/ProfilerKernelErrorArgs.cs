/*
 * Immutable error payload; ErrorCode is internal, so only this assembly can read it.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	public class ProfilerKernelErrorArgs : EventArgs
	{
		private readonly int _errorCode;

		internal ProfilerKernelErrorArgs(int errorCode)
		{
			_errorCode = errorCode;
		}

		internal  int ErrorCode
		{
			get
			{
				return _errorCode;
			}
		}
	}
}
