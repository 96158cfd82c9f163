using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ClrProfilerManager.Data;
using ClrProfilerManager.Kernel;
using Microsoft.CSharp;
using Xunit;

namespace Program.Tests.ClrProfilerManagerTests
{
    /// <summary>
    /// A small .NET program built for the tests, and a session on it as 001 starts one. The program
    /// calls Work, which calls Helper, until it is ended, and keeps its own count of Work calls in calls.bin.
    /// </summary>
    internal sealed class ProfiledProgram : IDisposable
    {
        const string Source = @"
using System; using System.IO; using System.Threading;
class Target {
    static int Helper(int i) { return i * 2; }
    static int Work(int i) { return Helper(i) + 1; }
    static void Main() {
        FileStream fs = new FileStream(""calls.bin"", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        BinaryWriter w = new BinaryWriter(fs);
        DateTime end = DateTime.Now.AddSeconds(60);
        for (int n = 1; DateTime.Now < end; n++) { Work(n); fs.Seek(0, SeekOrigin.Begin); w.Write(n); w.Flush(); Thread.Sleep(5); }
    }
}";
        internal readonly string Dir;
        internal readonly string Exe;
        internal readonly ProfilerManager Manager = new ProfilerManager();
        internal readonly List<int> Percents = new List<int>();
        internal readonly List<ETerminationCause> Terminations = new List<ETerminationCause>();
        internal Session Session;
        internal AssemblyData Assembly;

        internal ProfiledProgram()
        {
            Dir = Path.Combine(Path.GetTempPath(), "clrprof-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Exe = Path.Combine(Dir, "target.exe");
            CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Exe };
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options, Source);
            Assert.False(built.Errors.HasErrors);
            Manager.NewMethodPercentEvent += (o, e) => { lock (Percents) Percents.Add(e.NewMethodPercent); };
            Manager.ProfiledAppTerminationEvent += (o, e) => { lock (Terminations) Terminations.Add(e.TerminationCause); };
            Session = Manager.CreateSession();
            Assembly = Session.AddAssembly(Exe);
        }

        internal void Start()
        {
            DesktopAppStartUpData data = new DesktopAppStartUpData(Exe);
            data.WorkingDirRoute = Dir;
            data.ProfilerWorkDir = Dir + Path.DirectorySeparatorChar;
            Session.Start(data);
            WaitFor(ESessionStatus.PROFILING);
        }

        internal void WaitFor(ESessionStatus status)
        {
            for (int i = 0; i < 600 && Session.GetStatus() != status; i++)
                Thread.Sleep(50);
            Assert.Equal(status, Session.GetStatus());
        }

        /// <summary>Work calls the program counted itself.</summary>
        internal int ProgramCount()
        {
            using (FileStream fs = new FileStream(Path.Combine(Dir, "calls.bin"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new BinaryReader(fs).ReadInt32();
        }

        internal MethodData Method(string name)
        {
            return Array.Find(Assembly.AllMethods, m => m.Name == name);
        }

        /// <summary>Runs the program a while, pauses it and takes a snapshot, then ends it.</summary>
        internal void RunToSnapshot()
        {
            Start();
            Thread.Sleep(700);
            Session.Pause();
            Session.MakeSnapshot();
            Session.Terminate();
            WaitFor(ESessionStatus.TERMINATED);
        }

        public void Dispose()
        {
            try { Manager.Clear(); } catch (Exception) { }
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }
    }
}
