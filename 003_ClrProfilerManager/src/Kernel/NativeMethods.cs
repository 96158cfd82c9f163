/*
 * Declares the kernel32 calls for serving a named pipe: create it, wait for a client, read bytes
 * and close the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ClrProfilerManager.Kernel {
	internal static class NativeMethods {
		[DllImport("kernel32.dll")]
		internal extern static IntPtr CreateNamedPipe(
			string		lpName,
			UInt32		dwOpenMode,
			UInt32		dwPipeMode,
			UInt32		nMaxInstances,
			UInt32		nOutBufferSize,
			UInt32		nInBufferSize,
			UInt32		nDefaultTimeOut,
			IntPtr		lpSecurityAttributes
		);

		[DllImport("kernel32.dll")]
		internal extern static bool CloseHandle(IntPtr hFile);

		/// <summary>
		/// The count of bytes actually read comes back in lpNumberOfBytesRead and may be smaller
		/// than the number requested.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal extern static bool ReadFile(
			IntPtr hFile,
			byte[] lpBuffer,
			uint nNumberOfBytesToRead,
			out uint lpNumberOfBytesRead,
			IntPtr lpOverlapped
		);

		[DllImport("kernel32.dll")]
		internal static extern bool ConnectNamedPipe(
			IntPtr hNamedPipe,
			IntPtr lpOverlapped
		);
	}
}
