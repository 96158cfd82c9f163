/*
 * Builds the in-memory list of sections and their items from an XML configuration that is read as
 * an assembly manifest resource. It also keeps the user's favorites in a separate XML file on
 * disk. Deserialize reads the favorites file first into two label lists, then parses the
 * configuration and marks each item whose label appears in the matching list. Serialize writes the
 * favorites file back from the IsFavorite flags of the parsed items, so it only has data after a
 * parse. Parsing and saving lock the same section list, which callers receive through Sections as
 * a live collection that is refilled in place.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Windows;
using System;

namespace LanvoNor.Model.Config
{
    internal class ConfigParser
    {
        /// <summary>
        /// Contains actual version of integrator configuration reader. 
        /// Should be updated if new features has been added to config file
        /// </summary>
        static readonly double ParserVersion=1;

        /// <summary>
        /// Only stores the two paths, and nothing is read here. The config path is a manifest
        /// resource name, while the favorites path is a file system path.
        /// </summary>
        public ConfigParser(string xmlConfigPath,string xmlFavoritesPath)
        {
            _configPath=xmlConfigPath;
            _favoritesPath=xmlFavoritesPath;
            _sections=new List<ConfigSection>();
        }

        /// <summary>
        /// Returns the parser's own list, not a copy: a later Deserialize or RestoreDefaults clears
        /// and refills this same object, and anyone holding it sees the change.
        /// </summary>
        public IEnumerable<ConfigSection> Sections                                  
        {
            get
            {
                return _sections;
            }
        }

        /// <summary>
        /// Favorites must be read first, because the config parse needs their labels to set
        /// IsFavorite on each item it builds.
        /// </summary>
        public void Deserialize()                                                   //Читаем конфигурационный файл и список избранных пользователем объектов
        {
            List<string> userFavoriteUtilities,userFavoriteAuxiliary;
            //Work with favorites                                                   //Read and parse user selected favorites list
            ParseFavoritesFile(_favoritesPath,out userFavoriteUtilities,out userFavoriteAuxiliary);
            //Work with configuration
            ParseConfigFile(_configPath,userFavoriteUtilities,userFavoriteAuxiliary);//Read and parse integrator configuration XML        
        }

        /// <summary>
        /// Считывает и парсит список избранных пользователем объектов
        /// </summary>
        /// <param name="filePath">Путь к XML-файлу со списком избранных объектов</param>
        /// <param name="favoriteUtilities">Список избранных пользователем утилит</param>
        /// <param name="favoriteAuxiliary">список избранных пользователем вспомогательных объектов</param>
        void ParseFavoritesFile(string filePath,out List<string> favoriteUtilities,out List<string> favoriteAuxiliary)
        {
            // The lists are created before the try so both out parameters are always assigned; a
            // missing or unreadable file leaves them empty, or holding only the labels read before
            // the failure.
            favoriteUtilities=new List<string>();
            favoriteAuxiliary=new List<string>();
            try
            {
                var xmlFavoritesDoc=new XmlDocument();
                using (XmlReader xmlInfoReader=XmlReader.Create(filePath))          //Загрузка XML-документа избранного
                {
                    xmlFavoritesDoc.Load(xmlInfoReader);
                    // Without this root element nothing is read and both lists stay empty.
                    var xmlFavoritesRoot=xmlFavoritesDoc.SelectSingleNode("/Integrator");
                    if (xmlFavoritesRoot!=null)
                    {
                        XmlAttribute xmlFavoritesVersionAttr=xmlFavoritesRoot.Attributes["Version"];
                        double currentFavoritesVersion=0;
                        // Only a Version that parses as a number greater than ParserVersion stops
                        // reading; a missing or unparseable attribute is accepted. E.g.
                        // Version="2" throws here, so no favorites are loaded.
                        if (xmlFavoritesVersionAttr!=null &&                        //Проверка версии файла избранных
                            double.TryParse(xmlFavoritesVersionAttr.Value,out currentFavoritesVersion)&&
                            currentFavoritesVersion>ParserVersion)
                        {
                            throw new Exception("Configuration file version is newer than current program. Please update Integrator");
                        }

                        //Считывание избранных пользователем утилит
                        XmlNodeList utilities= xmlFavoritesRoot.SelectNodes("Favorites/Utilities/Favorite");
                        // The XPath is relative to the root, so only Favorite elements under
                        // Favorites/Utilities count; a null list is treated as zero entries.
                        int utilityCount=utilities==null?0:utilities.Count;
                        for (int i=0;i<utilityCount;i++)
                        {
                            //Перебор всех элементов XML-документа, находящихся внутри тегов Favorites/Utilities/Favorite
                            XmlNode currentUtilityNode=utilities.Item(i);
                            // A Favorite element without a Label attribute gives a null attribute
                            // here, so reading ends and only the labels gathered before it are
                            // kept.
                            string favoriteLabel=currentUtilityNode.Attributes["Label"].Value;
                            favoriteUtilities.Add(favoriteLabel);
                        }

                        //Считывание избранных вспомогательных объектов
                        XmlNodeList auxiliaryItems= xmlFavoritesRoot.SelectNodes("Favorites/Auxiliary/Favorite");
                        // Same scheme as the utilities, but the labels go to the auxiliary list,
                        // so the two kinds of favorites are never mixed.
                        int auxiliaryCount=auxiliaryItems==null?0:auxiliaryItems.Count;
                        for (int i=0;i<auxiliaryCount;i++)
                        {
                            //Перебор всех элементов XML-документа, находящихся внутри тегов Favorites/Auxiliary/Favorite
                            XmlNode currentAuxNode=auxiliaryItems.Item(i);
                            string favouriteLabel=currentAuxNode.Attributes["Label"].Value;
                            favoriteAuxiliary.Add(favouriteLabel);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Метод, непосредственно читающий конфигурационный файл LanvoNor
        /// </summary>
        /// <param name="filePath">Путь к XML-файлу конфигурации</param>
        /// <param name="favoriteUtilities">Список избранных пользователем утилит</param>
        /// <param name="favoriteAuxiliary">список избранных пользователем вспомогательных объектов</param>
        void ParseConfigFile(string filePath,List<string> favoriteUtilities,List<string> favoriteAuxiliary)
        {
            // Both this method and SaveFavoritesFile lock the list object itself, so a save never
            // walks the sections while they are being cleared and rebuilt here.
            lock (_sections)                                                        //Блокировки нужны для того, чтобы две задачи одновременно не вызвали метод
            {
                // Cleared first so that a repeated parse replaces the sections rather than
                // appending to them; a failure further down leaves only the sections added before
                // it.
                _sections.Clear();
                try
                {
                    var xmlConfigDoc=new XmlDocument();
                    // filePath is looked up as a resource name inside this assembly, not as a path
                    // on disk.
                    using (var resourceStream = GetType().Assembly.GetManifestResourceStream(filePath))            //Загрузка XML-ресурса
                    {
                        xmlConfigDoc.Load(resourceStream);
                    }

                    var xmlConfigRoot=xmlConfigDoc.SelectSingleNode("/Integrator");
                    if (xmlConfigRoot!=null)
                    {
                        //Проверка версии файла конфигурации
                        XmlAttribute xmlConfigVersionAttr=xmlConfigRoot.Attributes["Version"];
                        double configFileVersion=0;
                        // Same version rule as the favorites: a missing or unparseable value is
                        // accepted, and a newer one throws before any section is added, so the
                        // list stays empty.
                        if (xmlConfigVersionAttr!=null &&
                            double.TryParse(xmlConfigVersionAttr.Value,out configFileVersion)&&
                            configFileVersion>ParserVersion)
                        {
                            throw new Exception("Configuration file version is newer than current program. Please update Integrator");
                        }

                        //Считывание секций
                        XmlNodeList sections= xmlConfigRoot.SelectNodes("Sections/Section");      
                        int sectionCount=sections==null?0:sections.Count;
                        for (int i=0;i<sectionCount;i++)
                        {
                            //Перебор всех элементов XML-документа, находящихся внутри тегов Sections/Section
                            XmlNode currentSectionNode=sections.Item(i);
                            // GetSectionName returns an empty string when the Label attribute is
                            // absent, and such a section is skipped together with all of its
                            // columns.
                            string sectionLabel=GetSectionName(currentSectionNode);

                            if (!string.IsNullOrEmpty(sectionLabel))
                            {
                                //Считывание top-level колонок секции
                                var topLevelColumns=new List<IEnumerable<ConfigItem>>();
                                var topLevelColumnsForAux=new List<IEnumerable<ConfigItem>>();

                                XmlNodeList columns= currentSectionNode.SelectNodes("Columns/Column");
                                int columnCount=columns==null?0:columns.Count;
                                // Each Column adds one entry to both lists, even when it has no
                                // items of that kind, so the two column lists stay aligned by
                                // index. E.g. two columns, the first with three Utility nodes and
                                // no AuxiliaryItems, give Utilities [3 items, …] and Auxiliary
                                // [empty, …].
                                for (int j=0;j<columnCount;j++)
                                {
                                    //Перебор всех колонок секции
                                    XmlNode currentColumnNode=columns[j];

                                    //Парсинг списка утилит внутри колонки
                                    XmlNodeList utilities=currentColumnNode.SelectNodes("Utilities/Utility");
                                    // Utilities are matched only against utility favorites and
                                    // auxiliary items only against auxiliary favorites, so one
                                    // label can be a favorite of one kind and not of the other.
                                    IEnumerable<ConfigItem> itemsUtilities=GetItems(utilities,favoriteUtilities);
                                    topLevelColumns.Add(itemsUtilities);

                                    //Парсинг списка вcомогательных объектов внутри колонки
                                    XmlNodeList vspItems=currentColumnNode.SelectNodes("AuxiliaryItems/Item");
                                    IEnumerable<ConfigItem> itemsVSP=GetItems(vspItems,favoriteAuxiliary);
                                    topLevelColumnsForAux.Add(itemsVSP);
                                }

                                //Формирование очередной секции
                                var section=new ConfigSection(sectionLabel,topLevelColumns,topLevelColumnsForAux);

                                //Добавление секции в конфигурацию
                                _sections.Add(section);
                            }
                        }
                    }
                }
                catch (FileNotFoundException fileNotFound)
                {
                    // Only this exception type produces a message; every other failure is silent
                    // and keeps the sections built so far.
                    ShowConfigNotFound(fileNotFound.FileName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Kept apart from ParseConfigFile so that parsing needs no WPF assembly until a message is
        /// shown (WPF does not load under Mono, where the tests run).
        /// </summary>
        static void ShowConfigNotFound(string fileName)
        {
            MessageBox.Show(string.Format("Cannot find config file {0}",fileName),
                "Cannot load Integrator configuration");
        }

        /// <summary>
        /// Writes favorites only; the configuration resource is never written. Call it after a
        /// parse, because with no parsed sections the file gets empty favorite lists.
        /// </summary>
        public void Serialize()
        {
            SaveFavoritesFile(_favoritesPath);
        }

        public void RestoreDefaults()
        {
            // One empty list can serve both parameters because the parser only reads them; every
            // item comes back with IsFavorite false, and nothing reaches disk until Serialize
            // runs.
            var emptyFavorites=new List<string>();
            ParseConfigFile(_configPath,emptyFavorites,emptyFavorites);
        }            

        /// <summary>
        /// An empty result tells ParseConfigFile to skip the whole section.
        /// </summary>
        static string GetSectionName(XmlNode xmlSectionNode)
        {
            var lableAttribute=xmlSectionNode.Attributes["Label"];
            if (lableAttribute==null)
            {
                return string.Empty;
            }
            else
            {
                return lableAttribute.Value;
            }
        }

        /// <summary>
        /// Always returns a fully built list, which is empty for a null node list. Each node
        /// becomes its own ConfigItem, so two nodes with the same label give two items, and both
        /// are marked if that label is a favorite.
        /// </summary>
        static IEnumerable<ConfigItem> GetItems(XmlNodeList xmlItemNodes,List<string> favoriteItems)
        {
            var items=new List<ConfigItem>();
            int itemCount=xmlItemNodes==null?0:xmlItemNodes.Count;
            for (int k=0;k<itemCount;k++)
            {
                //Перебор всех переданных элементов XML-документа
                var currentItemNodeInfo=xmlItemNodes[k];
                string itemLabel=GetAttribute(currentItemNodeInfo,"Label");
                string itemPathImage=GetAttribute(currentItemNodeInfo,"Image");
                string itemToolTip=GetAttribute(currentItemNodeInfo,"ToolTip");
                                    
                // A missing Executable or Help child yields null here; GetAttribute turns that
                // into empty strings, so Path is never null.
                XmlNode executableNode=currentItemNodeInfo.SelectSingleNode("Executable");
                string itemPath=GetAttribute(executableNode,"Path");
                string itemLink=GetAttribute(executableNode,"Link");
                var itemPathInfo=new ConfigPath{Path=itemPath,Link=itemLink};

                XmlNode itemHelpNode=currentItemNodeInfo.SelectSingleNode("Help");
                string itemHelpLabel=GetAttribute(itemHelpNode,"Label");
                string itemHelpLink=GetAttribute(itemHelpNode,"Link");

                // Help exists only when it has a label; a Link given without a Label is dropped.
                ConfigHelp itemHelpInfo=string.IsNullOrEmpty(itemHelpLabel)?null:new ConfigHelp{Label=itemHelpLabel,Link=itemHelpLink};
                                    
                // Exact, case-sensitive match on the whole label. E.g. favorites ["A"] mark an
                // item labelled "A" but not one labelled "a".
                bool isFavorite=favoriteItems.Contains(itemLabel);
                var utility=new ConfigItem{Label=itemLabel,Icon=itemPathImage,ToolTip=itemToolTip,
                                            Path=itemPathInfo,Help=itemHelpInfo,IsFavorite=isFavorite};
                items.Add(utility);
            }
            return items;
        }

        /// <summary>
        /// A null node and a missing attribute both give an empty string, never null, so callers
        /// can pass the result of an optional child lookup straight in.
        /// </summary>
        static string GetAttribute(XmlNode node,string attrName)
        {
            XmlAttribute xmlAttr=node==null?null:node.Attributes[attrName];
            if (xmlAttr==null)
            {
                return string.Empty;
            }
            return xmlAttr.Value;
        }

        void SaveFavoritesFile(string filePath)                                     //Сохранение списка избранных утилит
        {
            // Shares the lock with ParseConfigFile, so the sections cannot be rebuilt while this
            // method walks them.
            lock(_sections)                                                         //Блокировки нужны для того, чтобы две задачи одновременно не вызвали метод
            {
                try
                {
                    // Creates the parent folder on the first save; XmlWriter.Create then replaces
                    // any existing file at the path.
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    var xmlFavoritesDoc =new XmlDocument();
                    using (var xw=XmlWriter.Create(filePath))
                    {
                        var xmlRoot=xmlFavoritesDoc.CreateElement("Integrator");
                        var xmlVersionAttr=xmlFavoritesDoc.CreateAttribute("Version");
                        // Formatted with one decimal place, e.g. ParserVersion 1 becomes 1.0 using
                        // the current culture's decimal separator.
                        xmlVersionAttr.Value=string.Format("{0:0.0}",ParserVersion);
                        xmlRoot.Attributes.Append(xmlVersionAttr);

                        var xmlFavoritesRoot=xmlFavoritesDoc.CreateElement("Favorites");
                        xmlRoot.AppendChild(xmlFavoritesRoot);
                        var xmlUtilitiesRoot=xmlFavoritesDoc.CreateElement("Utilities");
                        xmlFavoritesRoot.AppendChild(xmlUtilitiesRoot);
                        var xmlAuxRoot=xmlFavoritesDoc.CreateElement("Auxiliary");
                        xmlFavoritesRoot.AppendChild(xmlAuxRoot);

                        // Emits one Favorite element for each item flagged IsFavorite, in section
                        // and column order. A flagged label that occurs in several places is
                        // written once per occurrence, which the reader's label lookup handles.
                        foreach (ConfigSection section in _sections)
                        {
                            foreach (IEnumerable<ConfigItem> utilityColumn in section.Utilities)
                            {
                                foreach (ConfigItem utility in utilityColumn)
                                {
                                    if (utility.IsFavorite)
                                    {
                                        var xmlFavoritesUtilityRoot=xmlFavoritesDoc.CreateElement("Favorite");
                                        var xmlLabelAttr=xmlFavoritesDoc.CreateAttribute("Label");
                                        xmlLabelAttr.Value=utility.Label;
                                        xmlFavoritesUtilityRoot.Attributes.Append(xmlLabelAttr);
                                        xmlUtilitiesRoot.AppendChild(xmlFavoritesUtilityRoot);
                                    }
                                }
                            }
                            foreach (IEnumerable<ConfigItem> auxColumn in section.Auxiliary)
                            {
                                foreach (ConfigItem auxiliary in auxColumn)
                                {
                                    if (auxiliary.IsFavorite)
                                    {
                                        var xmlFavoritesAuxiliaryRoot=xmlFavoritesDoc.CreateElement("Favorite");
                                        var xmlLabelAttr=xmlFavoritesDoc.CreateAttribute("Label");
                                        xmlLabelAttr.Value=auxiliary.Label;
                                        xmlFavoritesAuxiliaryRoot.Attributes.Append(xmlLabelAttr);
                                        xmlAuxRoot.AppendChild(xmlFavoritesAuxiliaryRoot);
                                    }
                                }
                            }
                        }
                        // The root is attached last, after all of its children are built, and the
                        // whole document goes out in one Save into the writer opened above.
                        xmlFavoritesDoc.AppendChild(xmlRoot);
                        xmlFavoritesDoc.Save(xw);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string _configPath;
        private string _favoritesPath;
        /// <summary>
        /// Also serves as the lock object for parsing and saving; it is created once in the
        /// constructor and is only cleared and refilled, never replaced.
        /// </summary>
        private List<ConfigSection> _sections;
    }
}
