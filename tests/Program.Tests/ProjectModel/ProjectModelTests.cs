using System;
using System.IO;
using System.Linq;
using ProjectModel.BL;
using ProjectModel.TypeSystem;
using Xunit;

namespace Program.Tests.PM
{
    public class ProjectModelTests
    {
        private static string Me { get { return typeof(ProjectModelTests).Assembly.Location; } }

        private static IMethodDef FindThisMethod(IAssemblyDef asm, string name)
        {
            ITypeDef type = asm.MainModule.AllTypes.Single(t => t.FullName == typeof(ProjectModelTests).FullName);
            return type.AllMethods.Single(m => m.Name == name);
        }

        [Fact]
        public void AddAssembly_ShowsRealTypesAndMethodsWithTokens()
        {
            IProtectionProjectApi api = ApiFactory.CreateInstance();
            IAssemblyDef asm = api.AddAssembly(Me);

            Assert.Equal(typeof(ProjectModelTests).Assembly.FullName, asm.FullAssemblyName);
            ITypeDef type = asm.MainModule.AllTypes.Single(t => t.FullName == typeof(ProjectModelTests).FullName);
            Assert.Equal(typeof(ProjectModelTests).MetadataToken, (int)type.MetadataToken);
            IMethodDef method = type.Methods.Single(m => m.Name == nameof(AddAssembly_ShowsRealTypesAndMethodsWithTokens));
            Assert.Equal(typeof(ProjectModelTests).GetMethod(method.Name).MetadataToken, (int)method.MetadataToken);
            Assert.Equal("System.Void ()", method.Signature);
            Assert.DoesNotContain(type.Methods, m => m.Name == "get_Me");
            Assert.Contains(type.AllMethods, m => m.Name == "get_Me");
        }

        [Fact]
        public void MarkInOneContext_SurvivesSaveAndOpen_AndStaysOutOfOthers()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gpp");
            try
            {
                IProtectionProjectApi api = ApiFactory.CreateInstance();
                api.SwitchToContext(EContextType.ProtectionProfiler);
                IAssemblyDef asm = api.AddAssembly(Me);
                asm.PropertyBag["expanded"] = "yes";
                api.RootElement.Context.Select(FindThisMethod(asm, nameof(FindThisMethod)), EObjectStatus.EXCLUDED);
                api.SaveXmlFile(file);

                IProtectionProjectApi reopened = ApiFactory.CreateInstance();
                reopened.OpenXmlFile(file, new OpenFileSettings { LoadAssemblies = true, ContextType = EContextType.ProtectionProfiler });
                IAssemblyDef again = reopened.RootElement.Assemblies.Single();
                Assert.Equal("yes", again.PropertyBag["expanded"]);
                IContext context = reopened.RootElement.Context;
                Assert.Equal(EContextType.ProtectionProfiler, context.Type);
                Assert.True(context.Check(FindThisMethod(again, nameof(FindThisMethod)), EObjectStatus.EXCLUDED));
                Assert.False(context.Check(FindThisMethod(again, "get_Me"), EObjectStatus.EXCLUDED));

                reopened.SwitchToContext(EContextType.Protector);
                Assert.False(reopened.RootElement.Context.Check(FindThisMethod(again, nameof(FindThisMethod)), EObjectStatus.EXCLUDED));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AddAssembly_FileThatIsNoAssembly_Throws()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "not an assembly");
                IProtectionProjectApi api = ApiFactory.CreateInstance();
                Assert.Throws<BadImageFormatException>(() => api.AddAssembly(file));
                Assert.Empty(api.RootElement.Assemblies);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
