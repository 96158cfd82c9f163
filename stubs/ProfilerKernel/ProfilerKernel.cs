// STAND-IN for the native profiler kernel (the COM profiler DLL, CLSID {3F96A5EA-...}, that the CLR loads
// into the profiled process when COR_ENABLE_PROFILING/COR_PROFILER are set). Mono loads no COM profiler,
// so this kernel runs beside the manager and reaches the profiled program through Mono's soft debugger:
// when the kernel's registration is looked up (ComRegistry), it puts a debugger-agent option into
// MONO_ENV_OPTIONS, which the next program started inherits, and waits for that program's runtime to
// connect. Then it does the kernel's part of the protocol:
//  - reads PROFILER_INPUT_FILE_PATH / PROFILER_OUTPUT_FILE_PATH from the program's environment (/proc),
//    and the start-up file (the SnapShotWriter format, start-up mode) for the assemblies to profile;
//  - signals the "Torlavik_Kernel" event, opens the two pipes and reports status and per-assembly
//    method percents as DWORD messages (2000 status, 2001 percent, 2003 end);
//  - counts the calls of every method of those assemblies by a breakpoint at its first IL offset,
//    per 100 ms time slice, with the method's metadata token;
//  - obeys the commands 1000 start (resume), 1001 pause (suspend the program), 1002 snapshot (writes
//    the output file in the format SnapShotReader reads) and 1003 kill (ends the program).
// Times per call are not measured (written as 0); call counts and slices are.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Cecil;
using Mono.Debugger.Soft;

namespace ProfilerKernelStub
{
    public sealed class ProfilerKernel
    {
        const string CommandPipeName = @"\\.\PIPE\Pelviza_InProfilerKernelPipe";
        const string EventPipeName = @"\\.\PIPE\Pelviza_OutProfilerKernelPipe";
        const string KernelEventName = "Torlavik_Kernel";
        const string MonoOptions = "MONO_ENV_OPTIONS";
        const int SliceMs = 100;
        const int AttachTimeoutMs = 60000;

        enum Status { PAUSED = 1, PROFILING = 2, SAVING_BEGIN = 3, SAVING_END = 4, TERMINATED = 5 }

        class Method
        {
            internal int Assembly, Module, Token, Index = -1, Calls;
            internal readonly Dictionary<int, int> SliceCalls = new Dictionary<int, int>();
        }

        class Assembly
        {
            internal string Path, Name;
            internal int Percent = -1;
            internal readonly List<string> TypeNames = new List<string>();
            internal readonly Dictionary<int, Method> Methods = new Dictionary<int, Method>();
            internal int ModuleCount;
            internal bool Loaded;
        }

        static readonly object _armLock = new object();
        static bool _armed;

        readonly VirtualMachine _vm;
        readonly object _sync = new object();
        readonly object _sendLock = new object();
        readonly List<Assembly> _assemblies = new List<Assembly>();
        readonly Dictionary<EventRequest, Method> _breakpoints = new Dictionary<EventRequest, Method>();
        readonly List<Method> _called = new List<Method>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        byte[] _projectData;
        string _outputPath;
        IntPtr _events, _commands;
        bool _paused, _dead;

        /// <summary>Makes the next program started load this kernel (once per lookup until it connects).</summary>
        internal static void Arm()
        {
            lock (_armLock)
            {
                if (_armed) return;
                _armed = true;
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string previous = Environment.GetEnvironmentVariable(MonoOptions);
            string agent = "--debug --debugger-agent=transport=dt_socket,address=127.0.0.1:" + port + ",server=n";
            IAsyncResult pending = VirtualMachineManager.BeginListen(new IPEndPoint(IPAddress.Loopback, port), null);
            Environment.SetEnvironmentVariable(MonoOptions, (previous + " " + agent).Trim());
            Thread attach = new Thread(() => Attach(pending, previous, port));
            attach.IsBackground = true;
            attach.Start();
        }

        static void Attach(IAsyncResult pending, string previous, int port)
        {
            VirtualMachine vm = null;
            try
            {
                if (pending.AsyncWaitHandle.WaitOne(AttachTimeoutMs))
                    vm = VirtualMachineManager.EndListen(pending);
            }
            catch (Exception)
            {
            }
            finally
            {
                Environment.SetEnvironmentVariable(MonoOptions, previous);
                lock (_armLock) _armed = false;
            }
            if (vm != null)
                new ProfilerKernel(vm).Run(port);
        }

        ProfilerKernel(VirtualMachine vm)
        {
            _vm = vm;
        }

        void Run(int port)
        {
            Dictionary<string, string> env = FindProgramEnvironment(port);
            string input;
            if (env == null || !env.TryGetValue("PROFILER_INPUT_FILE_PATH", out input)
                || !env.TryGetValue("PROFILER_OUTPUT_FILE_PATH", out _outputPath))
            {
                _vm.Detach();
                return;
            }
            ReadStartUpFile(input);

            _events = Kernel32Pipes.OpenPipe(EventPipeName);
            _commands = Kernel32Pipes.OpenPipe(CommandPipeName);
            try
            {
                EventWaitHandle kernelEvent = EventWaitHandle.OpenExisting(KernelEventName);
                kernelEvent.Set();
                kernelEvent.Close();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }
            Send(2000, (int)Status.PROFILING);

            Thread commands = new Thread(CommandLoop);
            commands.IsBackground = true;
            commands.Start();
            Thread percents = new Thread(PercentLoop);
            percents.IsBackground = true;
            percents.Start();
            EventLoop();
        }

        /// <summary>The profiled program is the child process whose environment names this kernel's port.</summary>
        static Dictionary<string, string> FindProgramEnvironment(int port)
        {
            string mark = "127.0.0.1:" + port + ",";
            string parent = Process.GetCurrentProcess().Id.ToString();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
                string text;
                try
                {
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    if (parent != fields[1]) continue;
                    text = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dir, "environ")));
                }
                catch (Exception) { continue; }
                if (text.IndexOf(mark, StringComparison.Ordinal) < 0 || text.IndexOf("PROFILER_INPUT_FILE_PATH=", StringComparison.Ordinal) < 0)
                    continue;
                Dictionary<string, string> env = new Dictionary<string, string>();
                foreach (string pair in text.Split('\0'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) env[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
                return env;
            }
            return null;
        }

        static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return Encoding.Unicode.GetString(reader.ReadBytes(length));
        }

        static void WriteString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>Start-up file: signature, project data (env strings, start-up data, assembly count), assembly headers.</summary>
        void ReadStartUpFile(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                ReadString(reader);
                long start = reader.BaseStream.Position;
                reader.ReadInt32();
                for (int i = 0; i < 4; i++) ReadString(reader);
                int appType = reader.ReadInt32();
                reader.ReadInt32();
                ReadString(reader);
                ReadString(reader);
                if (appType == 0)
                {
                    ReadString(reader);
                    ReadString(reader);
                }
                int count = reader.ReadInt32();
                long end = reader.BaseStream.Position;
                reader.BaseStream.Position = start;
                _projectData = reader.ReadBytes((int)(end - start));
                for (int i = 0; i < count; i++)
                {
                    reader.ReadInt32();
                    Assembly assembly = new Assembly();
                    assembly.Path = ReadString(reader);
                    assembly.Name = ReadString(reader);
                    reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt32();
                    LoadMethods(assembly, i);
                    _assemblies.Add(assembly);
                }
            }
        }

        static void LoadMethods(Assembly assembly, int index)
        {
            using (AssemblyDefinition definition = AssemblyDefinition.ReadAssembly(assembly.Path))
            {
                assembly.ModuleCount = definition.Modules.Count;
                for (int m = 0; m < definition.Modules.Count; m++)
                {
                    Stack<TypeDefinition> types = new Stack<TypeDefinition>(definition.Modules[m].Types);
                    while (types.Count > 0)
                    {
                        TypeDefinition type = types.Pop();
                        foreach (TypeDefinition nested in type.NestedTypes) types.Push(nested);
                        if (type.Name == "<Module>") continue;
                        assembly.TypeNames.Add(type.FullName.Replace('/', '+'));
                        foreach (MethodDefinition method in type.Methods)
                        {
                            if (!method.HasBody) continue;
                            int token = method.MetadataToken.ToInt32();
                            assembly.Methods[token] = new Method { Assembly = index, Module = m, Token = token };
                        }
                    }
                }
            }
        }

        void EventLoop()
        {
            try
            {
                _vm.EnableEvents(EventType.AssemblyLoad);
                foreach (AssemblyMirror loaded in _vm.RootDomain.GetAssemblies())
                    SetBreakpoints(loaded);
                _vm.Resume();
                while (true)
                {
                    EventSet set = _vm.GetNextEventSet();
                    bool gone = false;
                    foreach (Event ev in set.Events)
                    {
                        if (ev is AssemblyLoadEvent)
                            SetBreakpoints(((AssemblyLoadEvent)ev).Assembly);
                        else if (ev is BreakpointEvent)
                            Count(ev.Request);
                        else if (ev is VMDeathEvent || ev is VMDisconnectEvent)
                            gone = true;
                    }
                    if (gone) break;
                    if (set.SuspendPolicy == SuspendPolicy.None) continue;
                    try { _vm.Resume(); }
                    catch (InvalidOperationException) { }
                }
            }
            catch (VMDisconnectedException)
            {
            }
            catch (IOException)
            {
            }
            lock (_sync) _dead = true;
            Send(2000, (int)Status.TERMINATED);
            Send(2003);
            Kernel32Pipes.CloseHandle(_events);
            Kernel32Pipes.CloseHandle(_commands);
        }

        void SetBreakpoints(AssemblyMirror mirror)
        {
            Assembly assembly = _assemblies.Find(a => SamePath(a.Path, mirror.Location));
            if (assembly == null || assembly.Loaded) return;
            assembly.Loaded = true;
            foreach (string typeName in assembly.TypeNames)
            {
                TypeMirror type = mirror.GetType(typeName);
                if (type == null) continue;
                foreach (MethodMirror method in type.GetMethods())
                {
                    Method counted;
                    if (!assembly.Methods.TryGetValue(method.MetadataToken, out counted)) continue;
                    BreakpointEventRequest request = _vm.CreateBreakpointRequest(method, 0);
                    request.Enable();
                    lock (_sync) _breakpoints[request] = counted;
                }
            }
        }

        static bool SamePath(string a, string b)
        {
            try { return string.Compare(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase) == 0; }
            catch (Exception) { return false; }
        }

        void Count(EventRequest request)
        {
            lock (_sync)
            {
                Method method;
                if (!_breakpoints.TryGetValue(request, out method)) return;
                if (method.Index < 0)
                {
                    method.Index = _called.Count;
                    _called.Add(method);
                }
                method.Calls++;
                int slice = (int)(_clock.ElapsedMilliseconds / SliceMs);
                int calls;
                method.SliceCalls.TryGetValue(slice, out calls);
                method.SliceCalls[slice] = calls + 1;
            }
        }

        void CommandLoop()
        {
            byte[] buffer = new byte[4];
            uint read;
            while (Kernel32Pipes.ReadFile(_commands, buffer, 4, out read, IntPtr.Zero))
            {
                switch (BitConverter.ToInt32(buffer, 0))
                {
                    case 1001:
                        SetPaused(true);
                        Send(2000, (int)Status.PAUSED);
                        break;
                    case 1000:
                        SetPaused(false);
                        Send(2000, (int)Status.PROFILING);
                        break;
                    case 1002:
                        Send(2000, (int)Status.SAVING_BEGIN);
                        WriteSnapshot();
                        Send(2000, (int)Status.SAVING_END);
                        break;
                    case 1003:
                        try { _vm.Exit(0); }
                        catch (Exception) { }
                        return;
                }
            }
        }

        void SetPaused(bool pause)
        {
            lock (_sync)
            {
                if (_dead || _paused == pause) return;
                try
                {
                    if (pause) _vm.Suspend(); else _vm.Resume();
                    _paused = pause;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Reports the share of each assembly's methods called so far, when it changes.</summary>
        void PercentLoop()
        {
            while (true)
            {
                Thread.Sleep(300);
                lock (_sync)
                {
                    if (_dead) return;
                    for (int i = 0; i < _assemblies.Count; i++)
                    {
                        Assembly assembly = _assemblies[i];
                        int called = 0;
                        foreach (Method method in assembly.Methods.Values)
                            if (method.Calls > 0) called++;
                        int percent = assembly.Methods.Count == 0 ? 0 : called * 100 / assembly.Methods.Count;
                        if (percent != assembly.Percent)
                        {
                            assembly.Percent = percent;
                            Send(2001, i, percent);
                        }
                    }
                }
            }
        }

        void Send(params int[] message)
        {
            lock (_sendLock)
            {
                foreach (int value in message)
                {
                    uint written;
                    Kernel32Pipes.WriteFile(_events, BitConverter.GetBytes(value), 4, out written, IntPtr.Zero);
                }
            }
        }

        /// <summary>Signature, project data, method graph (slices of index/calls pairs), then assemblies, modules and called methods.</summary>
        void WriteSnapshot()
        {
            lock (_sync)
            {
                SortedDictionary<int, Dictionary<int, int>> slices = new SortedDictionary<int, Dictionary<int, int>>();
                foreach (Method method in _called)
                    foreach (KeyValuePair<int, int> slice in method.SliceCalls)
                    {
                        Dictionary<int, int> calls;
                        if (!slices.TryGetValue(slice.Key, out calls)) slices[slice.Key] = calls = new Dictionary<int, int>();
                        calls[method.Index] = slice.Value;
                    }

                using (BinaryWriter writer = new BinaryWriter(File.Create(_outputPath)))
                {
                    WriteString(writer, "olerysc");
                    writer.Write(_projectData);
                    writer.Write(slices.Count);
                    foreach (Dictionary<int, int> calls in slices.Values)
                    {
                        writer.Write(calls.Count);
                        foreach (KeyValuePair<int, int> call in calls)
                        {
                            writer.Write(call.Key);
                            writer.Write(call.Value);
                        }
                    }
                    for (int a = 0; a < _assemblies.Count; a++)
                    {
                        Assembly assembly = _assemblies[a];
                        writer.Write(2);
                        WriteString(writer, assembly.Path);
                        WriteString(writer, assembly.Name);
                        writer.Write(assembly.ModuleCount);
                        writer.Write(assembly.Methods.Count);
                        writer.Write(0);
                        for (int m = 0; m < assembly.ModuleCount; m++)
                        {
                            List<Method> called = _called.FindAll(x => x.Assembly == a && x.Module == m);
                            writer.Write(3);
                            writer.Write(m);
                            WriteString(writer, assembly.Path);
                            writer.Write(0);
                            writer.Write(called.Count);
                            foreach (Method method in called)
                            {
                                int sliceMax = 0;
                                foreach (int calls in method.SliceCalls.Values) sliceMax = Math.Max(sliceMax, calls);
                                writer.Write(4);
                                writer.Write(method.Index);
                                writer.Write(method.Token);
                                writer.Write(method.Calls);
                                writer.Write(0);
                                writer.Write(sliceMax);
                                for (int i = 0; i < 9; i++) writer.Write(0L);
                                writer.Write(Stopwatch.Frequency);
                            }
                        }
                    }
                }
            }
        }
    }
}
