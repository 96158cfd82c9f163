using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExclusionUtility;
using ExclusionUtility.Properties;
using ProjectModel.BL;
using ProjectModel.TypeSystem;
using Xunit;

namespace ExclusionUtilityTests
{
    public class ExclusionUtilityTests : IDisposable
    {
        // A small type of this test assembly, loaded from disk as the tree's content.
        public class Sample
        {
            public int Counter;
            public void Run() { }
        }

        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "excl-" + Guid.NewGuid().ToString("N"));
        private readonly string m_assemblyPath = typeof(Sample).Assembly.Location;

        public ExclusionUtilityTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void Parse_ReadsModeFilesAndResultRoute()
        {
            SettingsParser parser = new SettingsParser(
                "\"/opt/app dir/ExclusionUtility.exe\" /prtex a.dll \"b c.xml\" /RESULTROUTE=out.xml");
            parser.Parse();
            Settings settings = parser.GetSettings();
            Assert.Equal(EModeType.Protector_Exclusion, settings.ModeType);
            Assert.Equal(new[] { "a.dll", "b c.xml" }, settings.Files);
            Assert.Equal("out.xml", settings.ResultRoute);
        }

        [Fact]
        public void Parse_WithoutResultRoute_ThrowsParamMissing()
        {
            SettingsParser parser = new SettingsParser("ExclusionUtility.exe /OBFEX a.dll");
            ParserExceptionParamMissing e = Assert.Throws<ParserExceptionParamMissing>(() => parser.Parse());
            Assert.Equal("/RESULTROUTE", e.GetMessage());
        }

        [Fact]
        public void Parse_UnknownSwitch_ThrowsInvalidParam()
        {
            SettingsParser parser = new SettingsParser("ExclusionUtility.exe /NOSUCH a.dll /RESULTROUTE=o.xml");
            ParserExceptionInvalidParam e = Assert.Throws<ParserExceptionInvalidParam>(() => parser.Parse());
            Assert.Equal("/NOSUCH", e.GetMessage());
        }

        [Fact]
        public void ProjectMarks_CheckTheirNodesInTheTree()
        {
            IProtectionProjectApi project = ApiFactory.CreateInstance();
            project.SwitchToContext(EContextType.Obfuscator);
            IAssemblyDef assembly = project.AddAssembly(m_assemblyPath);
            ITypeDef sample = assembly.MainModule.AllTypes.First(t => t.FullName == FullName(typeof(Sample)));
            project.RootElement.Context.Select(sample, EObjectStatus.Exclusion);
            string file = Path.Combine(m_dir, "project.xml");
            project.SaveXmlFile(file);

            using (MainForm form = Open(EModeType.Obfuscator, Path.Combine(m_dir, "o.xml"), file))
            {
                Assert.True(FindType(form, typeof(Sample)).Checked);
                Assert.False(FindType(form, typeof(ExclusionUtilityTests)).Checked);
            }
        }

        [Fact]
        public void CheckedMethod_IsSavedAndReopenedWithItsMark()
        {
            string route = Path.Combine(m_dir, "marks.xml");
            using (MainForm form = Open(EModeType.Protector_Exclusion, route, m_assemblyPath))
            {
                TreeNode method = FindType(form, typeof(Sample)).Nodes.Cast<TreeNode>().First(n => n.Text == "Run");
                method.Checked = true;
                Assert.Equal(Color.Blue, method.Parent.ForeColor);
                form.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<Button>())
                    .First(b => b.Text == "OK").PerformClick();
            }
            Assert.True(File.Exists(route));

            using (MainForm form = Open(EModeType.Protector_Exclusion, Path.Combine(m_dir, "next.xml"), route))
            {
                TreeNode type = FindType(form, typeof(Sample));
                Assert.True(type.Nodes.Cast<TreeNode>().First(n => n.Text == "Run").Checked);
                Assert.False(type.Nodes.Cast<TreeNode>().First(n => n.Text == "Counter").Checked);
                Assert.Equal(Color.Blue, type.ForeColor);
            }
        }

        [Fact]
        public void FileThatIsNotAnAssembly_ShowsBadFormatAndAddsNothing()
        {
            string file = Path.Combine(m_dir, "text.dll");
            File.WriteAllText(file, "not an assembly");
            List<string> shown;
            using (MainForm form = Open(EModeType.Obfuscator, Path.Combine(m_dir, "o.xml"), file, out shown))
            {
                Assert.Equal(new[] { Resources.MESSAGE_TITLE }, shown);
                Assert.Empty(Tree(form).Nodes[0].Nodes);
            }
        }

        [Fact]
        public void DamagedProjectXml_ShowsOpenError()
        {
            string file = Path.Combine(m_dir, "damaged.xml");
            File.WriteAllText(file, "<project><assembly");
            List<string> shown;
            using (MainForm form = Open(EModeType.Obfuscator, Path.Combine(m_dir, "o.xml"), file, out shown))
            {
                Assert.Equal(new[] { Resources.MESSAGE_TITLE }, shown);
                Assert.Empty(Tree(form).Nodes[0].Nodes);
            }
        }

        private static MainForm Open(EModeType mode, string route, string file)
        {
            List<string> shown;
            MainForm form = Open(mode, route, file, out shown);
            Assert.Empty(shown);
            return form;
        }

        // Shows the window as Main does, closing and recording (by caption) any message box that
        // its Load puts up.
        private static MainForm Open(EModeType mode, string route, string file, out List<string> shown)
        {
            Settings settings = new Settings();
            settings.ModeType = mode;
            settings.ResultRoute = route;
            settings.Files.Add(file);
            MainForm form = new MainForm(new MainFormController(settings));
            List<string> captions = new List<string>();
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(f.Text);
                        f.Close();
                    }
                };
                timer.Start();
                form.Show();
                Application.DoEvents();
            }
            shown = captions;
            return form;
        }

        private static ExclusionTreeView Tree(MainForm form)
        {
            return form.Controls.OfType<ExclusionTreeView>().Single();
        }

        private static TreeNode FindType(MainForm form, Type type)
        {
            return Tree(form).Nodes[0].Nodes[0].Nodes.Cast<TreeNode>()
                .First(n => n.Text == FullName(type));
        }

        private static string FullName(Type type)
        {
            return type.FullName.Replace('+', '/');
        }
    }
}
