/*
 * Localizes UI text by serving strings from XML dictionary files embedded in the assembly's
 * compiled "LanvoNor.g.resources" set. The constructor lists that set's keys and keeps every
 * culture the platform knows whose derived file path appears among them, so AvailableCultures
 * reflects only the cultures that have a file. GetLocalizedObject loads a culture's file on first
 * use and caches the parsed table by culture name for later calls. Failures surface through
 * ProviderError and a null result, never as exceptions; ProviderChanged and ValueChanged accept
 * subscribers but neither stores nor raises them.
 */
namespace LanvoNor.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;
    using System.Xml.Linq;
    using WPFLocalizeExtension.Providers;

    /// <summary>
    /// ResourceEngine is the class for localization provider based on a 
    /// simple xml format.
    /// </summary>
    internal class ResourceEngine : ILocalizationProvider
    {
        #region Fields

        #region _dir

        /// <summary>
        /// Internal member for Dir
        /// </summary>
        private string _dir = string.Empty;

        #endregion _dir

        #region _fileName

        /// <summary>
        /// Internal member for FileName
        /// </summary>
        private string _fileName = string.Empty;

        #endregion _fileName

        #region _ext

        /// <summary>
        /// Internal member for xml file extension
        /// </summary>
        private string _ext = string.Empty;
        #endregion _ext

        #region _dictionaries

        /// <summary>
        /// Dictionary of da availble ResourceTables
        /// </summary>
        /// <value>The dictionaries.</value>
        private Dictionary<string, ResourceTable> _dictionaries = new System.Collections.Generic.Dictionary<string, ResourceTable>();

        #endregion _dictionaries

        #region _currentDictionary

        /// <summary>
        /// Internal memberfor currently used dictionary
        /// </summary>
        private ResourceTable _currentDictionary = new ResourceTable();

        #endregion _currentDictionary

        #region _availableCultures

        /// <summary>
        /// Private backing field for the culture property
        /// </summary>
        private ObservableCollection<CultureInfo> _availableCultures;

        #endregion _availableCultures

        #region ProviderChanged

        /// <summary>
        /// The empty accessors discard every handler, so subscribers to this event are never
        /// notified.
        /// </summary>
        public event ProviderChangedEventHandler ProviderChanged
        {
            add { }
            remove { }
        }

        #endregion ProviderChanged

        #region ProviderError

        /// <summary>
        /// Event will be raised, if a resource could not be found.
        /// </summary>
        public event ProviderErrorEventHandler ProviderError;

        #endregion ProviderError

        #region ValueChanged

        /// <summary>
        /// Same as ProviderChanged: handlers are dropped and the event is never raised.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged
        {
            add { }
            remove { }
        }

        #endregion ValueChanged

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceEngine"/> class.
        /// </summary>
        public ResourceEngine(string resourceDir, string resourceFileNamePattern, string resourceFileExt)
        {
            _dir = resourceDir;
            _fileName = resourceFileNamePattern;
            _ext = resourceFileExt;

            List<string> fileList = new List<string>();
            // Keys are matched exactly against CombineResourcePath, so that path must use the same
            // casing as the stored keys.
            ResourceSet set = new ResourceSet(Assembly.GetExecutingAssembly().GetManifestResourceStream("LanvoNor.g.resources"));
            foreach (DictionaryEntry res in set)
            {
                fileList.Add(res.Key.ToString());
            }
            // Each culture's path is tested against the key list, for example "en-US" becomes
            // "resources/strings.en-us.xml" when dir is "resources", the pattern is "strings" and
            // ext is ".xml"; the invariant culture has an empty name and gives
            // "resources/strings..xml".
            foreach (var c in CultureInfo.GetCultures(CultureTypes.AllCultures).Select(c => new { c, resFile = CombineResourcePath(c) }).Where(c => fileList.Contains(c.resFile)).Select(c => c.c))
            {
                AvailableCultures.Add(c);
            }
        }

        #endregion Constructor

        #region GetResourceFile

        private string CombineResourcePath(CultureInfo cultureInfo)
        {
            // The whole path is lowercased, culture name included, so "de-DE" looks up ".de-de" in
            // the file name.
            return (_dir + "/" + _fileName + "." + cultureInfo.Name + _ext).ToLower();
        }
        private bool CheckResourcePathExists(string resourcePath)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains(resourcePath);
        }
        private static Stream GetResourceStream(string resourcePath)
        {
            // The resource set is reopened on every call, and the result is null when the key is
            // absent or its object is not a Stream.
            ResourceSet set = new ResourceSet(Assembly.GetExecutingAssembly().GetManifestResourceStream("LanvoNor.g.resources"));
            return set.GetObject(resourcePath) as Stream;
        }

        #endregion

        #region GetLocalizedObject

        /// <summary>
        /// Gets the localized object.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="target">The target element.</param>
        /// <param name="culture">The culture to be localized.</param>
        /// <returns>The localized object.</returns>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            try
            {
                // The cache key is the culture name alone, so two CultureInfo objects with the
                // same name share one table.
                if (_dictionaries.ContainsKey(culture.Name))
                {
                    _currentDictionary = _dictionaries[culture.Name];
                }
                else
                {
                    _currentDictionary = LoadResourceFile(CombineResourcePath(culture));
                    // A table is cached only after it loads, so a culture whose load threw is
                    // attempted again on the next call.
                    _dictionaries[culture.Name] = _currentDictionary;
                }
                // Any exception from loading or from this lookup falls to the catch below rather
                // than reaching the caller.
                return _currentDictionary[key];
            }
            catch (Exception ex)
            {
                // The event has no handlers until something subscribes, hence the null check
                // before raising.
                if (ProviderError != null)
                {
                    ProviderError(this, new ProviderErrorEventArgs(target, key, ex.Message));
                }
            }

            // Null is what the caller receives on every failed lookup or load.
            return null;
        }

        /// <summary>
        /// Loads a resource file
        /// </summary>
        /// <param name="filePath">The resource file path.</param>
        private static ResourceTable LoadResourceFile(string filePath)
        {
            var rs = new ResourceTable();



            using (Stream sr = GetResourceStream(filePath))
            {
                // The expected layout is a root Dictionary element holding Value elements with Id
                // and Text attributes; any other root leaves the table empty.
                var xdoc = XDocument.Load(sr);
                var xDictionary = xdoc.Element("Dictionary");
                if (xDictionary != null)
                {
                    foreach (var xValue in xDictionary.Elements("Value"))
                    {
                        var xKey = xValue.Attribute("Id");
                        // A Value without Id is skipped, while a missing Text stores an empty
                        // string under its Id.
                        if (xKey != null)
                        {
                            var xVal = xValue.Attribute("Text");
                            rs.Add(xKey.Value, xVal != null ? xVal.Value : String.Empty);
                        }
                    }
                }
            }

            return rs;
        }

        #endregion GetLocalizedObject

        #region AvailableCultures

        /// <summary>
        /// A list of available cultures
        /// </summary>
        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get
            {
                // Created lazily on first access; the constructor's first Add triggers creation,
                // so the property never returns null.
                return this._availableCultures ?? (this._availableCultures = new ObservableCollection<CultureInfo>());
            }
        }

        #endregion AvailableCultures
    }
}
