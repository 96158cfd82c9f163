/*
 * Runs the server end of a two-pipe link with a profiler kernel process, with one pipe for reading
 * events and one for writing commands. InitializeServer creates the read pipe, starts a listener
 * thread and then creates the write pipe. The listener polls a named system event until the kernel
 * signals it, connects the read pipe and then loops over four-byte integers: each is a message
 * type followed by zero to two integer arguments. These become the NewProfilerKernelStatus,
 * NewMethodPercentEvent and ProfilerKernelError events, raised on the listener thread. Clear, also
 * run by the finalizer, tears everything down.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using ProfilerKernelStub;

namespace ClrProfilerManager.Kernel
{
	internal class NamedPipeManager
	{
		/// <summary>
		/// The read pipe uses the name containing Out and the written pipe the name containing In;
		/// both must match the names the kernel process opens.
		/// </summary>
		const string _inPipeName = @"\\.\PIPE\Pelviza_OutProfilerKernelPipe";
		const string _outPipeName = @"\\.\PIPE\Pelviza_InProfilerKernelPipe";
		/// <summary>
		/// System-wide event shared with the kernel process; the listener does not connect the read
		/// pipe until this event is signaled.
		/// </summary>
		const string _waitEventName = "Torlavik_Kernel";
		/// <summary>
		/// Default timeout in milliseconds passed to both CreateNamedPipe calls.
		/// </summary>
		const int _pipeTimeout = 10000;
		/// <summary>
		/// Serves as both the WaitOne timeout and the sleep after it, so each polling round takes
		/// about 200 ms.
		/// </summary>
		const int _waitTimeout = 100;
		/// <summary>
		/// Stays zero until BufferSize is set; it must be set before InitializeServer, which passes
		/// it as both the in and out buffer size.
		/// </summary>
		int _bufferSize;
		IntPtr _inPipeHandle = IntPtr.Zero;
		IntPtr _outPipeHandle = IntPtr.Zero;
		Thread _listenerThread = null;
		/// <summary>
		/// Set by the listener thread so that Clear can close the event while the thread is still
		/// polling it.
		/// </summary>
		EventWaitHandle _kernelExEvent = null;

		#region NativeMethods
		// The kernel32 pipe calls, served here by the stand-in in stubs/ProfilerKernel.
		internal static IntPtr CreateNamedPipe(String lpName, UInt32 dwOpenMode,
										UInt32 dwPipeMode, UInt32 nMaxInstances,
										UInt32 nOutBufferSize, UInt32 nInBufferSize,
										UInt32 nDefaultTimeOut, IntPtr lpSecurityAttributes)
		{
			return Kernel32Pipes.CreateNamedPipe(lpName, dwOpenMode, dwPipeMode, nMaxInstances,
				nOutBufferSize, nInBufferSize, nDefaultTimeOut, lpSecurityAttributes);
		}

		internal static bool CloseHandle(IntPtr hFile)
		{
			return Kernel32Pipes.CloseHandle(hFile);
		}

		internal static bool ReadFile(IntPtr hFile, Byte[] lpBuffer,
							   UInt32 nNumberOfBytesToRead,
							   out UInt32 lpNumberOfBytesRead,
							   IntPtr lpOverlapped)
		{
			return Kernel32Pipes.ReadFile(hFile, lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead, lpOverlapped);
		}

		internal static bool WriteFile(IntPtr hFile, Byte[] lpBuffer,
							   UInt32 nNumberOfBytesToWrite,
							   out UInt32 lpNumberOfBytesWritten,
							   IntPtr lpOverlapped)
		{
			return Kernel32Pipes.WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten, lpOverlapped);
		}

		internal static bool ConnectNamedPipe(IntPtr hNamedPipe,
													IntPtr lpOverlapped)
		{
			return Kernel32Pipes.ConnectNamedPipe(hNamedPipe, lpOverlapped);
		}

		internal static bool DisconnectNamedPipe(IntPtr hNamedPipe)
		{
			return Kernel32Pipes.DisconnectNamedPipe(hNamedPipe);
		}

        #endregion

		private enum EPipeMessageType
		{
			METHOD_COVERAGE = 1,
			STOP
		};

		#region PipeThreadProc
		/// <summary>
		/// Listener thread body; the parameter must be a ListenerThreadParam. It waits for the
		/// event, connects, then reads messages until a KILL_THREAD type arrives, after which it
		/// disconnects the read pipe.
		/// </summary>
		internal static void PipeThreadProc(Object threadParam)
		{
			bool bLoop = true;
			ListenerThreadParam param = threadParam as ListenerThreadParam;
			NamedPipeManager pipeMan = param.Pipe;
			// Opens the named event if the kernel already created it, or creates it unsignaled
			// with auto reset, so either process may start first.
			EventWaitHandle kernelExEvent
				= new EventWaitHandle (false, 
									   EventResetMode.AutoReset, 
									   _waitEventName);
			pipeMan.KernelExistenceEvent = kernelExEvent;

			bool bSignale = false;
			while (bSignale == false)
			{
				bSignale = kernelExEvent.WaitOne(_waitTimeout, false);
				Thread.Sleep(_waitTimeout);
			}
			// The event matters only at startup, so it is closed before the pipe is connected.
			kernelExEvent.Close();
			pipeMan.Connect();

			while (bLoop)
			{
                // Each message starts with a four-byte type code; DispatchMessage reads that
                // type's arguments before the next type is read, which keeps the stream aligned.
                EProfilerMessageType type = (EProfilerMessageType)pipeMan.ReadDword();
				if (type == EProfilerMessageType.KILL_THREAD)
				{
					bLoop = false;
				}
				else
				{
					DispatchMessage(pipeMan, type);
				}
				//Yield
				Thread.Sleep(0);
			}
			pipeMan.Disconnect();
		}

  		/// <summary>
  		/// Reads the arguments for one message type and raises the matching event on the listener
  		/// thread. For example, PERCENT_CHANGED_EVENT followed by 2 and 75 raises
  		/// NewMethodPercentEvent with index 2 and percent 75. Other types read no arguments.
  		/// </summary>
  		private static void DispatchMessage(NamedPipeManager pipeMan, EProfilerMessageType messageType)
		{
			switch (messageType)
			{
				case EProfilerMessageType.STATUS_CHANGED_EVENT:
					int new_state = pipeMan.ReadDword();
					pipeMan.OnProfilerStatusChanged(new_state);
					break;
				case EProfilerMessageType.PERCENT_CHANGED_EVENT:
					int assemblyIndex = pipeMan.ReadDword();
					int newPercent = pipeMan.ReadDword();
					pipeMan.OnMethodPercentChanged(assemblyIndex, newPercent);
					break;
				case EProfilerMessageType.ERROR_EVENT:
					int errorCode = pipeMan.ReadDword();
					pipeMan.OnProfilerKernelError(errorCode);
					break;
                default:
                    break;
			}
		}
		#endregion

		/// <summary>
		/// Bundles the manager and its thread into the single object that Thread.Start accepts;
		/// PipeThreadProc reads only Pipe.
		/// </summary>
		class ListenerThreadParam
		{
			NamedPipeManager _pipeManager;
			Thread _pipeThread;

			internal ListenerThreadParam (NamedPipeManager pipeManager, Thread pipeThread)
			{
				_pipeManager = pipeManager;
				_pipeThread = pipeThread;
			}

			internal NamedPipeManager Pipe
			{
				get
				{
					return _pipeManager;	
				}
			}

			internal Thread Thread
			{
				get
				{
					return _pipeThread;	
				}
			}
		}

		internal NamedPipeManager ()
		{
			_inPipeHandle = IntPtr.Zero;
			_listenerThread = null;
			_kernelExEvent = null;
		}

		/// <summary>
		/// Runs Clear on the finalizer thread when the object is collected.
		/// </summary>
		~NamedPipeManager ()
		{
			Clear();
		}

		internal int BufferSize
		{
			set 
			{ 
				_bufferSize = value;
			}
		}

		#region NamedPipeManager Methods
		/// <summary>
		/// The read pipe is created before the listener starts, because the thread reads
		/// _inPipeHandle. Both pipes allow a single instance and use _bufferSize for both buffers;
		/// the write pipe passes only PIPE_WAIT, which equals zero like the byte-mode flags.
		/// </summary>
		internal void InitializeServer()
		{
			//Create pipe to read events
			_inPipeHandle = CreateNamedPipe (_inPipeName,
											(UInt32)EPipeOpenMode.PIPE_ACCESS_INBOUND,
											(UInt32)(EPipeType.PIPE_WAIT | EPipeType.PIPE_READMODE_BYTE),
											(UInt32)1,
											(UInt32)_bufferSize,
											(UInt32)_bufferSize,
											(UInt32)_pipeTimeout,
											IntPtr.Zero);

			//run messages listening thread
			_listenerThread = new Thread (PipeThreadProc);
			ListenerThreadParam param = new ListenerThreadParam (this,
				_listenerThread);
			_listenerThread.Start(param);

			//create pipe to send commands
			_outPipeHandle = CreateNamedPipe (_outPipeName,
											(UInt32)EPipeOpenMode.PIPE_ACCESS_OUTBOUND,
											(UInt32)(EPipeType.PIPE_WAIT),
											(UInt32)1,
											(UInt32)_bufferSize,
											(UInt32)_bufferSize,
											(UInt32)_pipeTimeout,
											IntPtr.Zero);
		}

		/// <summary>
		/// Sends the command as a four-byte integer on the write pipe and returns the WriteFile
		/// success flag.
		/// </summary>
		internal bool SendCommand (EManagerCommand commandType)
		{
			return Write ((int)commandType);
		}

		bool Write (int message)
		{
			// GetBytes yields four bytes in machine byte order, little-endian on x86 and x64, so
			// the reader must decode them in the same order.
			byte[] messageBuffer = BitConverter.GetBytes(message);
			UInt32 bytesWritten = 0;
			bool bRes = NamedPipeManager.WriteFile (_outPipeHandle, 
													messageBuffer, 
													(UInt32)messageBuffer.Length, 
													out bytesWritten,
													IntPtr.Zero);
			return bRes;
		}

		/// <summary>
		/// Reads one four-byte integer from the read pipe; ToInt32 decodes it in machine byte
		/// order.
		/// </summary>
		internal int ReadDword()
		{
			int value = 0;
			UInt32 bytesRead = 0;
			Byte[] messageBuffer = new Byte[4];
			NamedPipeManager.ReadFile (_inPipeHandle, 
									   messageBuffer, 
									   4, 
									   out bytesRead,
									   IntPtr.Zero);
			value = BitConverter.ToInt32 (messageBuffer, 0);
			return value;
		}

		internal void Connect()
		{
			ConnectNamedPipe (_inPipeHandle, IntPtr.Zero);
		}

		internal void Disconnect()
		{
			DisconnectNamedPipe (_inPipeHandle);
		}

		/// <summary>
		/// Each handle is reset to IntPtr.Zero after closing, so a second call, such as from the
		/// finalizer after an explicit Clear, skips it.
		/// </summary>
		internal void Clear()
		{
			if (_kernelExEvent != null)
			{
				_kernelExEvent.Close();
			}
			if (_listenerThread != null && _listenerThread.IsAlive)
			{
				_listenerThread.Abort();	
			}
			if (_inPipeHandle != IntPtr.Zero)
			{
				CloseHandle(_inPipeHandle);
				_inPipeHandle = IntPtr.Zero;
			}
			if (_outPipeHandle != IntPtr.Zero)
			{
				CloseHandle(_outPipeHandle);
				_outPipeHandle = IntPtr.Zero;
			}
			_listenerThread = null;
		}
		#endregion
		
		#region NamedPipeManager Properties
		/// <summary>
		/// Write-only; it is assigned by the listener thread.
		/// </summary>
		internal EventWaitHandle KernelExistenceEvent
		{
			set 
			{ 
				_kernelExEvent = value;
			}
		}
		#endregion
		
		#region NamedPipeManager Events
		/// <summary>
		/// Raised on the listener thread, not on the thread that called InitializeServer.
		/// </summary>
		internal event EventHandler<NewProfilerStatusEventArgs> NewProfilerKernelStatus = null;
		internal event EventHandler<NewMethodPercentEventArgs> NewMethodPercentEvent = null;
		internal event EventHandler<ProfilerKernelErrorArgs> ProfilerKernelError = null;
		#endregion
		
		#region NamedPipeManager EventInvokers
		/// <summary>
		/// Each invoker copies the delegate first, so a handler removed on another thread between
		/// the null check and the call cannot cause a null reference.
		/// </summary>
		protected virtual void OnProfilerStatusChanged(int profilerStatus)
		{
			EventHandler<NewProfilerStatusEventArgs> newStatus
				= NewProfilerKernelStatus;
			if (newStatus != null)
			{
				newStatus(this, new NewProfilerStatusEventArgs (profilerStatus));
			}
		}

		protected virtual void OnMethodPercentChanged(int assemblyIndex, 
			int newPercent)
		{
			EventHandler<NewMethodPercentEventArgs> newStatus
				= NewMethodPercentEvent;

			if (newStatus != null)
			{
				newStatus(this, new NewMethodPercentEventArgs (assemblyIndex, newPercent));
			}
		}

		protected virtual void OnProfilerKernelError(int errorCode)
		{
			EventHandler<ProfilerKernelErrorArgs> newStatus
				= ProfilerKernelError;

			if (newStatus != null)
			{
				newStatus(this, new ProfilerKernelErrorArgs (errorCode));
			}
		}
		#endregion

		#region NamedPipeManager Types
		/// <summary>
		/// Values match the Win32 open-mode constants that CreateNamedPipe expects.
		/// </summary>
		enum EPipeOpenMode : uint
		{
			PIPE_ACCESS_INBOUND         = (1),
			PIPE_ACCESS_OUTBOUND        = (2),
			PIPE_ACCESS_DUPLEX          = (3),
			WRITE_DAC       = 0x00040000,
			WRITE_OWNER     = 0x00080000,
			ACCESS_SYSTEM_SECURITY    = 0x01000000,
		};

		/// <summary>
		/// Several names equal zero, so OR-ing them adds nothing: PIPE_WAIT | PIPE_READMODE_BYTE is
		/// 0, which means a blocking, byte-read pipe.
		/// </summary>
		enum EPipeType : uint
		{
			PIPE_TYPE_BYTE              = (0),
			PIPE_TYPE_MESSAGE           = (4),
			PIPE_READMODE_BYTE          = (0),
			PIPE_READMODE_MESSAGE       = (2),
			PIPE_WAIT                   = (0),
			PIPE_NOWAIT                 = (1)
		}
		#endregion
	}
}
