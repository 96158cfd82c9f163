using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ClrProfilerManager.Data;
using ClrProfilerManager.Kernel;
using ClrProfilerManager.StatProcessing;
using Mono.Cecil;
using ProjectModel.BL;
using Xunit;

namespace Program.Tests.ClrProfilerManagerTests
{
    public class ClrProfilerSessionTests
    {
        [Fact]
        public void SessionAddsTheAssemblyWithItsMetadataAndDeletesIt()
        {
            using (ProfiledProgram p = new ProfiledProgram())
            {
                Assert.Equal("target.exe", p.Session.Assemblies.Single().FileName);
                using (AssemblyDefinition definition = AssemblyDefinition.ReadAssembly(p.Exe))
                {
                    MethodDefinition work = definition.MainModule.GetType("Target").Methods.First(m => m.Name == "Work");
                    Assert.Equal(work.MetadataToken.ToInt32(), p.Method("Work").Mid);
                }
                p.Session.DeleteAssembly(p.Assembly);
                Assert.Empty(p.Session.Assemblies);
                Assert.Throws<ProfilerException>(() => p.Session.DeleteAssembly(p.Assembly));
            }
        }

        [Fact]
        public void ProgramRunsPausesContinuesAndTerminatesWithEvents()
        {
            using (ProfiledProgram p = new ProfiledProgram())
            {
                p.Start();
                Assert.True(p.Session.IsActive);
                p.Session.Pause();
                Assert.Equal(ESessionStatus.PAUSED, p.Session.GetStatus());
                p.Session.Continue();
                p.WaitFor(ESessionStatus.PROFILING);
                for (int i = 0; i < 100 && !p.Percents.Contains(75); i++)
                    Thread.Sleep(50);
                // Main, Work and Helper ran; the constructor did not.
                Assert.Contains(75, p.Percents);
                p.Session.Terminate();
                p.WaitFor(ESessionStatus.TERMINATED);
                for (int i = 0; i < 100 && p.Terminations.Count == 0; i++)
                    Thread.Sleep(50);
                Assert.Equal(ETerminationCause.UNKNOWN_APP_CAUSE, Assert.Single(p.Terminations));
            }
        }

        [Fact]
        public void SnapshotHoldsTheCallsTheProgramMade()
        {
            using (ProfiledProgram p = new ProfiledProgram())
            {
                p.Start();
                Thread.Sleep(700);
                p.Session.Pause();
                int workCalls = p.ProgramCount();
                p.Session.MakeSnapshot();
                Assert.Equal(ESessionStatus.PAUSED, p.Session.GetStatus());
                Assert.True(p.Session.ContainsSnapshot);
                // Main once, Work and Helper once per counted loop (the pause may fall inside one).
                Assert.InRange(p.Session.Data.DynamicMethodStat.GetTotalMethodCallCount(), 2 * workCalls + 1, 2 * workCalls + 3);
                Assert.Equal(3, p.Session.GetProfiledMethodCount());
                Assert.False(p.Method(".ctor").IsProfiled);
                Assert.True(p.Session.GetMaxCallCount() > 0);
                p.Session.Terminate();
                p.WaitFor(ESessionStatus.TERMINATED);
            }
        }

        [Fact]
        public void BadFilesAndStatesAreRefused()
        {
            using (ProfiledProgram p = new ProfiledProgram())
            {
                string bogus = Path.Combine(p.Dir, "bogus.dll");
                File.WriteAllText(bogus, "not an assembly");
                Assert.False(ImageUtility.IsManaged(bogus));
                Assert.True(ImageUtility.IsManaged(p.Exe));
                Assert.Throws<UserProfilerException>(() => p.Session.AddAssembly(bogus));
                Assert.Throws<UserProfilerException>(() => p.Session.AddAssembly(bogus + ".missing"));
                Assert.Throws<ProfilerException>(() => p.Session.Terminate());
                Assert.Throws<ProfilerException>(() => p.Session.SelectMethods());
                Assert.Throws<UserProfilerException>(() => p.Session.Start(new DesktopAppStartUpData(bogus + ".exe")));
                Assert.Throws<UserProfilerException>(() => p.Manager.OpenInclusionXmlFile(bogus));
                Assert.Throws<UserProfilerException>(() => p.Manager.OpenInclusionXmlFile(bogus + ".ifp"));
            }
        }
    }

    public sealed class SnapshotFixture : IDisposable
    {
        internal readonly ProfiledProgram Program = new ProfiledProgram();

        public SnapshotFixture()
        {
            Program.RunToSnapshot();
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    public class ClrProfilerSelectionTests : IClassFixture<SnapshotFixture>
    {
        readonly ProfiledProgram p;

        public ClrProfilerSelectionTests(SnapshotFixture fixture)
        {
            p = fixture.Program;
        }

        [Fact]
        public void SelectionFollowsTheThresholds()
        {
            Session s = p.Session;
            int max = s.GetMaxCallCount(), maxFirst = s.GetMaxFirstCallCount();
            Assert.Equal(Math.Min(100000, max), s.GetRecommendedCallCount());
            Assert.Equal(Math.Min(500, maxFirst), s.GetRecommendedFirstCallCount());
            // A zero threshold excludes every method of every slice.
            Assert.Equal(0, s.SelectMethods(0, 0));
            Assert.Equal(0, s.GetSelectedMethodCount());
            // The densest slice still loses its heaviest method at the maximum thresholds.
            int percent = s.SelectMethods(max, maxFirst);
            int selected = s.GetSelectedMethodCount();
            Assert.InRange(selected, 1, 2);
            Assert.Equal(selected * 100 / s.GetProtectedMethodCount(), percent);
            Assert.Equal(max, s.GetCurrentCallCount());
            Assert.Throws<ProfilerException>(() => s.SelectMethods(max + 1, maxFirst));
            Assert.Equal(5000.0, ConvertStat.ConvertTo(EConvertUnit.MILLISECOND, 5000, 1000));
        }

        [Fact]
        public void ResultXmlListsTheSelectedMethods()
        {
            Session s = p.Session;
            s.SelectMethods(s.GetMaxCallCount(), s.GetMaxFirstCallCount());
            XDocument xml = XDocument.Load(Path.Combine(p.Dir, "profilerDecision.xml"));
            string[] written = xml.Descendants("method").Select(m => (string)m.Attribute("name")).Distinct().OrderBy(n => n).ToArray();
            string[] selected = p.Assembly.AllMethods.Where(m => m.IsProfilerSelected).Select(m => m.Name).OrderBy(n => n).ToArray();
            Assert.NotEmpty(written);
            Assert.Equal(selected, written);
            Assert.Equal(p.Exe, (string)xml.Descendants("module").First().Attribute("filePath"));
            Assert.All(xml.Descendants("method"), m => Assert.Equal("Target", (string)m.Parent.Attribute("name")));
        }

        [Fact]
        public void InclusionXmlIsSavedAndOpensAgain()
        {
            string path = Path.Combine(p.Dir, "project.ifp");
            p.Manager.SaveInclusionXmlFile(path);
            Assert.True(p.Session.IsSaved);
            p.Manager.SaveInclusionXmlFile(1, path);
            Assert.Equal(1, p.Session.GetSelectedMethodCount());
            string chosen = p.Assembly.AllMethods.Single(m => m.IsProfilerSelected).Name;
            Session reopened = p.Manager.OpenInclusionXmlFile(path);
            Assert.Equal(ESessionStatus.TERMINATED, reopened.GetStatus());
            Assert.Equal(p.Assembly.FullName, reopened.Assemblies.Single().FullName);
            IContext marks = reopened.Project.RootElement.Context;
            Assert.Equal(new[] { chosen }, reopened.Assemblies.Single().AllMethods
                .Where(m => marks.Check(m.UnderlyingObject, EObjectStatus.EXCLUDED)).Select(m => m.Name));
        }
    }
}
