/*
 * Immutable status payload holding the raw code; SessionStatus casts it to ESessionStatus without
 * validation, so unknown codes pass through as unnamed values.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	public class NewProfilerStatusEventArgs : EventArgs
	{
		 private readonly int _statusCode;

		 internal NewProfilerStatusEventArgs ( int statusCode )
		{
			_statusCode = statusCode;
		}

		public int StatusCode
		{
			get
			{
				return _statusCode;
			}
		}

		public ESessionStatus SessionStatus
		{
			get
			{
				return (ESessionStatus)_statusCode;
			}
		}
	}
}
