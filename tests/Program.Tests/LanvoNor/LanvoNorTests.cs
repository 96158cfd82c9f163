using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using WPFLocalizeExtension.Providers;
using Xunit;

namespace Program.Tests.LanvoNor
{
    // WPF does not run under Mono: these tests touch only LanvoNor code that loads no WPF type. Its
    // classes are internal, and Mono aborts when it reads LanvoNor's WPF assembly attributes to look for
    // InternalsVisibleTo, so they are reached through reflection.
    public class LanvoNorTests : IDisposable
    {
        private const string ConfigResource = "LanvoNor.Resources.LanvoNor.xml";
        private static readonly Assembly Lanvo = typeof(global::LanvoNor.VersionInfo).Assembly;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lanvonor-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        private static object New(string type, params object[] args)
        {
            return Activator.CreateInstance(Lanvo.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        private static object Get(object o, string property)
        {
            return o.GetType().GetProperty(property).GetValue(o);
        }

        private static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method).Invoke(o, args);
        }

        private static IEnumerable<object> Items(IEnumerable columns)
        {
            return columns.Cast<IEnumerable>().SelectMany(c => c.Cast<object>());
        }

        /// <summary>Deserializes and gives each section's name, utilities and auxiliary items.</summary>
        private static List<Tuple<string, List<object>, List<object>>> Parse(object parser)
        {
            Call(parser, "Deserialize");
            return ((IEnumerable)Get(parser, "Sections")).Cast<object>()
                .Select(s => Tuple.Create((string)Get(s, "Name"), Items((IEnumerable)Get(s, "Utilities")).ToList(),
                                          Items((IEnumerable)Get(s, "Auxiliary")).ToList()))
                .ToList();
        }

        private static IEnumerable<string> Favourites(IEnumerable<object> items)
        {
            return items.Where(i => (bool)Get(i, "IsFavorite")).Select(i => (string)Get(i, "Label"));
        }

        [Fact]
        public void ConfigParser_ReadsShippedConfigWithTheSuitesPrograms()
        {
            var sections = Parse(New("LanvoNor.Model.Config.ConfigParser", ConfigResource, Path.Combine(_dir, "none.xml")));

            Assert.Equal(new[] { "Profiling", "Licensing" }, sections.Select(s => s.Item1));
            var utilities = sections.SelectMany(s => s.Item2).ToList();
            Assert.Equal(new[] { "DotNetProfilerGUI.exe", "ExclusionUtility.exe", "LicenseWizard.exe" },
                         utilities.Select(u => Get(Get(u, "Path"), "Path")));
            Assert.Equal("Icons/license.png", Get(utilities[2], "Icon"));
            Assert.Equal("Help", Get(Get(utilities[2], "Help"), "Label"));
            Assert.Null(Get(utilities[0], "Help"));
            Assert.Equal("http://developer.vendor.example/", Get(Get(sections[0].Item3.Single(), "Path"), "Link"));
            Assert.Empty(Favourites(utilities));
        }

        [Fact]
        public void ConfigParser_FavouritesSavedAreReadBack()
        {
            string favorites = Path.Combine(_dir, "Integrator", "LanvoNorFavorites.xml");
            var parser = New("LanvoNor.Model.Config.ConfigParser", ConfigResource, favorites);
            var sections = Parse(parser);
            sections[0].Item2[1].GetType().GetProperty("IsFavorite").SetValue(sections[0].Item2[1], true);
            sections[1].Item3[0].GetType().GetProperty("IsFavorite").SetValue(sections[1].Item3[0], true);
            Call(parser, "Serialize");

            var reread = Parse(New("LanvoNor.Model.Config.ConfigParser", ConfigResource, favorites));
            Assert.Equal(new[] { "Exclusion utility" }, Favourites(reread.SelectMany(s => s.Item2)));
            Assert.Equal(new[] { "Support" }, Favourites(reread.SelectMany(s => s.Item3)));
        }

        [Fact]
        public void ConfigParser_FavouritesOfANewerVersionAreIgnored()
        {
            string favorites = Path.Combine(_dir, "favorites.xml");
            Directory.CreateDirectory(_dir);
            File.WriteAllText(favorites, "<Integrator Version=\"2.0\"><Favorites><Utilities><Favorite Label=\"Profiler\"/></Utilities></Favorites></Integrator>");

            var sections = Parse(New("LanvoNor.Model.Config.ConfigParser", ConfigResource, favorites));
            Assert.Equal(2, sections.Count);
            Assert.Empty(Favourites(sections.SelectMany(s => s.Item2)));
        }

        private static object Lookup(object engine, string key, string culture)
        {
            return engine.GetType().GetMethod("GetLocalizedObject").Invoke(engine, new object[] { key, null, CultureInfo.GetCultureInfo(culture) });
        }

        [Fact]
        public void ResourceEngine_LooksUpTextInEachShippedLanguage()
        {
            var engine = (ILocalizationProvider)New("LanvoNor.Model.ResourceEngine", "Languages", "IntegratorResource", ".xml");
            Assert.Equal(new[] { "en-US", "ru-RU" }, engine.AvailableCultures.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("Favorites", Lookup(engine, "IDS_FAVORITES", "en-US"));
            Assert.Equal("Избранное", Lookup(engine, "IDS_FAVORITES", "ru-RU"));
        }

        [Fact]
        public void ResourceEngine_UnknownKeyIsReportedAndGivesNull()
        {
            var engine = (ILocalizationProvider)New("LanvoNor.Model.ResourceEngine", "Languages", "IntegratorResource", ".xml");
            var errors = new List<ProviderErrorEventArgs>();
            engine.ProviderError += (s, e) => errors.Add(e);
            Assert.Null(Lookup(engine, "IDS_NO_SUCH_KEY", "en-US"));
            Assert.Equal("IDS_NO_SUCH_KEY", errors.Single().Key);
        }
    }
}
