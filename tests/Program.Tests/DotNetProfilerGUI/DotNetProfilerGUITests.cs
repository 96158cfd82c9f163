using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClrProfilerManager.Kernel;
using DotNetProfilerGUI;
using DotNetProfilerGUI.Parser;
using DotNetProfilerGUI.Properties;
using Xunit;

namespace Program.Tests.DotNetProfilerGUI
{
    public class DotNetProfilerGUITests
    {
        static SessionSettings Fresh(bool bCmdLineMode)
        {
            SessionSettings s = Singleton<SessionSettings>.Instance;
            s.IsCmdLineMode = false;
            s.ReInitialize();
            s.IsCmdLineMode = bCmdLineMode;
            return s;
        }

        static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        static string ExePath
        {
            get { return typeof(MainFrm).Assembly.Location; }
        }

        [Fact]
        public void CommandLine_PlainPathsAreAssemblies_ResultRouteIsWhereTheSessionIsSaved()
        {
            SessionSettings s = Fresh(false);
            new ParamFiller("\"/opt/gui/DotNetProfilerGUI.exe\" \\tmp\\a.dll \"/RESULTROUTE=/tmp/r.ifp\"").Parse();
            s.IsCmdLineMode = true;

            Assert.Equal(new[] { Path.GetFullPath("\\tmp\\a.dll") }, s.Assemblies.Cast<string>());
            Assert.Equal("/tmp/r.ifp", s.GetIFPSaveFileRoute());
        }

        [Theory]
        [InlineData("prog.exe /BAD", "PARAM_FORMAT", "/BAD")]
        [InlineData("prog.exe a.dll", "RELATIVE_ROUTE", "a.dll")]
        [InlineData("prog.exe /ResultRoute", "VALUE_MISSED", "/ResultRoute")]
        [InlineData("prog.exe x", "WRONG_LINE", "prog.exe x")]
        public void CommandLine_BadInput_ThrowsTheParserMessage(string line, string resource, string arg)
        {
            Fresh(false);
            string format = Resources.ResourceManager.GetString("IDS_ER_PARSER_" + resource);
            Exception ex = Assert.Throws<Exception>(() => new ParamFiller(line).Parse());
            Assert.Equal(string.Format(format, arg, "x"), ex.Message);
        }

        [Fact]
        public void Wizard_Finish_HandsTheChosenProgramToSessionSettings()
        {
            SessionSettings s = Fresh(false);
            Settings.Default.AssemblyRoutes = null;
            using (SettingsWizard wizard = new SettingsWizard())
            {
                wizard.Show();
                Call(wizard, "AddNewAssembly", ExePath, true);
                Field<CheckBox>(wizard, "checkBoxUseArguments").Checked = true;
                Field<TextBox>(wizard, "textArguments").Text = "-n 3";
                Field<global::DotNetProfilerGUI.Wizard.Wizard>(wizard, "sWizard").SwitchTo(1);
                Field<Button>(Field<global::DotNetProfilerGUI.Wizard.Wizard>(wizard, "sWizard"), "buttonFinish").PerformClick();
                wizard.Close();
            }

            Assert.Equal(new[] { ExePath }, s.Assemblies.Cast<string>());
            Assert.Equal(ExePath, s.StartFileRoute);
            Assert.Equal(Path.GetDirectoryName(ExePath), s.WorkingDirRoute);
            Assert.True(s.IsArgsUsed);
            Assert.Equal("-n 3", s.CommandLineArgs);
            Assert.False(s.IsFileOpened);
        }

        const string Target = @"
using System; using System.Threading;
class Target {
    static int Helper(int i) { return i * 2; }
    static int Work(int i) { return Helper(i) + 1; }
    static void Rare() { }
    static void Main() { DateTime end = DateTime.Now.AddSeconds(60); for (int n = 1; DateTime.Now < end; n++) { Work(n); Thread.Sleep(5); } }
}";

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        [Fact]
        public void Engine_RunsASessionToASnapshotInTheTree_SelectsAndSavesIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "target.exe");
            var options = new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = exe };
            Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, Target).Errors.HasErrors);
            SessionSettings s = Fresh(true);
            s.Assemblies.Add(exe);
            s.StartFileRoute = exe;
            s.WorkingDirRoute = dir;
            s.ResultFileRoute = Path.Combine(dir, "result.ifp");
            ProfilerEngine engine = new ProfilerEngine(null);
            try
            {
                Call(engine, "CreateSession");
                Session session = engine.GetProfilerManager.Sessions[0];
                engine.ComeIntoPlay();
                WaitFor(() => ESessionStatus.PROFILING == session.GetStatus());
                Thread.Sleep(1000);
                engine.SnapshotSession();
                Assert.Equal(Resources.IDS_STATUS_SESSION_PAUSED, s.GetStatusText());

                using (ProfilerTreeView tree = new ProfilerTreeView())
                {
                    s.DoLock();
                    tree.BuildTree(engine.GetProfilerManager);
                    s.DoUnlock();
                    TreeNode work = tree.Nodes[0].Nodes["Target"].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("Work"));
                    Assert.True(((ClrProfilerManager.Data.MethodData)work.Tag).IsProfiled);
                    Assert.EndsWith("%)", tree.Nodes[0].Text);
                }
                using (ParametersDlg dlg = new ParametersDlg(session))
                {
                    Assert.Equal(session.GetRecommendedCallCount(), Field<TrackBar>(dlg, "barMaxCalls").Value);
                    Assert.Equal(session.GetSelectedMethodCount().ToString(), Field<Label>(dlg, "labelSelectedCountValue").Text);
                }

                engine.ComeIntoPlay();
                Assert.Equal(Resources.IDS_STATUS_SESSION_WORKS, s.GetStatusText());
                WaitFor(() => ESessionStatus.PROFILING == session.GetStatus());
                engine.PauseSession();
                engine.SaveSession();
                Assert.True(File.Exists(Path.Combine(dir, "result.ifp")));
                engine.StopSession();
                Assert.Equal(Resources.IDS_STATUS_SESSION_FINISHED, s.GetStatusText());

                s.OpenIFPFileRoute = Path.Combine(dir, "result.ifp");
                Call(engine, "OpenIFPFile");
                Assert.Equal(Resources.IDS_STATUS_FILE_OPENED, s.GetStatusText());
                Assert.Single(engine.GetProfilerManager.Sessions[0].Assemblies);
            }
            finally
            {
                engine.GetProfilerManager.Clear();
            }
        }

        [Fact]
        public void OpenSavedFile_Missing_Throws()
        {
            SessionSettings s = Fresh(false);
            string missing = Path.Combine(Path.GetTempPath(), "no-such-file.ifp");
            s.OpenIFPFileRoute = missing;
            ProfilerEngine engine = new ProfilerEngine(null);

            Exception ex = Assert.ThrowsAny<Exception>(() => Call(engine, "OpenIFPFile"));
            Assert.Contains(missing, ex.Message);
            Assert.Equal(Resources.IDS_STATUS_INITIAL, s.GetStatusText());
        }
    }
}
