// STAND-IN for the Win32 calls the profiler manager makes to reach its native kernel, which do not
// exist under Mono on Linux:
//  - kernel32 named pipes (CreateNamedPipe, ConnectNamedPipe, ReadFile, WriteFile, DisconnectNamedPipe,
//    CloseHandle): in-process byte pipes found by name; the stand-in kernel opens the client ends.
//  - machine-wide named events: Mono keeps named events inside one process and hands every opener the
//    same handle value; OpenExisting here gives each opener its own handle value, as Windows does.
//  - the COM registration of the profiler DLL (HKCR\CLSID\{...}\InprocServer32, written by
//    RegisterProfiler32/64.exe): the stand-in kernel counts as registered, its path is this assembly,
//    and a lookup of that path readies the kernel to be loaded by the next program started.
//  - kernel32 GetSystemInfo's processor type.
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Text;
using System.Threading;

namespace ProfilerKernelStub
{
    public static class Kernel32Pipes
    {
        class Pipe { internal readonly Queue<byte> Data = new Queue<byte>(); internal bool ClientOpen, ServerClosed, ClientClosed; }
        class End { internal Pipe Pipe; internal bool Server; }

        static readonly object _lock = new object();
        static readonly Dictionary<string, Pipe> _pipes = new Dictionary<string, Pipe>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<long, End> _handles = new Dictionary<long, End>();
        static long _nextHandle = 0x1000;

        static IntPtr NewHandle(Pipe pipe, bool server)
        {
            long h = _nextHandle += 4;
            _handles[h] = new End { Pipe = pipe, Server = server };
            return new IntPtr(h);
        }

        public static IntPtr CreateNamedPipe(string lpName, uint dwOpenMode, uint dwPipeMode, uint nMaxInstances,
            uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, IntPtr lpSecurityAttributes)
        {
            lock (_lock)
            {
                Pipe pipe = new Pipe();
                _pipes[lpName] = pipe;
                return NewHandle(pipe, true);
            }
        }

        /// <summary>The client side's open of a pipe by name (CreateFile on \\.\PIPE\...); zero when there is none.</summary>
        public static IntPtr OpenPipe(string lpName)
        {
            lock (_lock)
            {
                Pipe pipe;
                if (!_pipes.TryGetValue(lpName, out pipe) || pipe.ServerClosed)
                    return IntPtr.Zero;
                pipe.ClientOpen = true;
                Monitor.PulseAll(_lock);
                return NewHandle(pipe, false);
            }
        }

        public static bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped)
        {
            lock (_lock)
            {
                End end;
                if (!_handles.TryGetValue(hNamedPipe.ToInt64(), out end)) return false;
                while (!end.Pipe.ClientOpen && !end.Pipe.ServerClosed)
                    Monitor.Wait(_lock);
                return end.Pipe.ClientOpen;
            }
        }

        public static bool DisconnectNamedPipe(IntPtr hNamedPipe)
        {
            lock (_lock)
            {
                End end;
                if (!_handles.TryGetValue(hNamedPipe.ToInt64(), out end)) return false;
                end.Pipe.ClientClosed = true;
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        public static bool CloseHandle(IntPtr hFile)
        {
            lock (_lock)
            {
                End end;
                if (!_handles.TryGetValue(hFile.ToInt64(), out end)) return false;
                _handles.Remove(hFile.ToInt64());
                if (end.Server) end.Pipe.ServerClosed = true; else end.Pipe.ClientClosed = true;
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        /// <summary>Blocks until the bytes asked for are there; false once the other end has gone.</summary>
        public static bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped)
        {
            lpNumberOfBytesRead = 0;
            lock (_lock)
            {
                End end;
                if (!_handles.TryGetValue(hFile.ToInt64(), out end)) return false;
                Pipe p = end.Pipe;
                while (p.Data.Count < nNumberOfBytesToRead && !p.ServerClosed && !p.ClientClosed)
                    Monitor.Wait(_lock);
                if (p.Data.Count < nNumberOfBytesToRead) return false;
                for (int i = 0; i < nNumberOfBytesToRead; i++) lpBuffer[i] = p.Data.Dequeue();
                lpNumberOfBytesRead = nNumberOfBytesToRead;
                return true;
            }
        }

        public static bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped)
        {
            lpNumberOfBytesWritten = 0;
            lock (_lock)
            {
                End end;
                if (!_handles.TryGetValue(hFile.ToInt64(), out end) || end.Pipe.ServerClosed || end.Pipe.ClientClosed) return false;
                for (int i = 0; i < nNumberOfBytesToWrite; i++) end.Pipe.Data.Enqueue(lpBuffer[i]);
                lpNumberOfBytesWritten = nNumberOfBytesToWrite;
                Monitor.PulseAll(_lock);
                return true;
            }
        }
    }

    public static class NamedEvents
    {
        static long _nextHandle = 0x7000;

        public static EventWaitHandle OpenExisting(string name, EventWaitHandleRights rights)
        {
            return new OpenedEvent(EventWaitHandle.OpenExisting(name, rights));
        }

        sealed class OpenedEvent : EventWaitHandle
        {
            readonly IntPtr _handle;

            internal OpenedEvent(EventWaitHandle opened) : base(false, EventResetMode.AutoReset)
            {
                SafeWaitHandle.Dispose();
                SafeWaitHandle = opened.SafeWaitHandle;
                _handle = new IntPtr(Interlocked.Add(ref _nextHandle, 4));
            }

            [Obsolete("Use the SafeWaitHandle property instead.")]
            public override IntPtr Handle
            {
                get { return _handle; }
                set { }
            }
        }
    }

    public static class ComRegistry
    {
        public const string ProfilerClsid = "{3F96A5EA-C725-482A-B525-4FA2EE53AA33}";
        static readonly UIntPtr HKEY_CLASSES_ROOT = (UIntPtr)0x80000000u;
        static readonly UIntPtr _serverKey = (UIntPtr)0x5000u;
        const int ERROR_FILE_NOT_FOUND = 2;

        public static int RegOpenKeyExW(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult)
        {
            phkResult = UIntPtr.Zero;
            if (hKey != HKEY_CLASSES_ROOT
                || string.Compare(subKey, @"CLSID\" + ProfilerClsid + @"\InprocServer32", StringComparison.OrdinalIgnoreCase) != 0)
                return ERROR_FILE_NOT_FOUND;
            phkResult = _serverKey;
            return 0;
        }

        /// <summary>The default value of InprocServer32: the kernel's file. The lookup readies the kernel.</summary>
        public static int RegQueryValueW(UIntPtr hKey, string subKey, StringBuilder value, out uint length)
        {
            length = 0;
            if (hKey != _serverKey || !string.IsNullOrEmpty(subKey))
                return ERROR_FILE_NOT_FOUND;
            ProfilerKernel.Arm();
            value.Length = 0;
            value.Append(typeof(ProfilerKernel).Assembly.Location);
            length = (uint)value.Length;
            return 0;
        }
    }

    public static class Kernel32System
    {
        /// <summary>SYSTEM_INFO.dwProcessorType: PROCESSOR_AMD_X8664 or PROCESSOR_INTEL_386.</summary>
        public static uint ProcessorType
        {
            get { return Environment.Is64BitOperatingSystem ? 8664u : 386u; }
        }
    }
}
