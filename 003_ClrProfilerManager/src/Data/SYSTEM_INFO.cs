/*
 * Mirrors the Win32 SYSTEM_INFO layout for marshaling; fields keep their native order because the
 * default sequential struct layout places them as declared.
 */
using System;
using System.Runtime.InteropServices;

namespace ClrProfilerManager.Data {
	public struct SYSTEM_INFO {
		internal _PROCESSOR_INFO_UNION uProcessorInfo;
		public UInt32 dwPageSize;
		public IntPtr lpMinimumApplicationAddress;
		public IntPtr lpMaximumApplicationAddress;
		public IntPtr dwActiveProcessorMask;
		public UInt32 dwNumberOfProcessors;
		public UInt32 dwProcessorType;
		public UInt32 dwAllocationGranularity;
		public UInt16 dwProcessorLevel;
		public UInt16 dwProcessorRevision;
	}

	/// <summary>
	/// Explicit offsets overlay dwOemId with the architecture and reserved words, as in the native
	/// union.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct _PROCESSOR_INFO_UNION {
		[FieldOffset(0)]
		internal UInt32 dwOemId;
		[FieldOffset(0)]
		internal UInt16 wProcessorArchitecture;
		[FieldOffset(2)]
		internal UInt16 wReserved;
	}
}
