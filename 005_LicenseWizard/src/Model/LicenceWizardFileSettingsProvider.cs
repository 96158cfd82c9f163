using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Configuration;
using System.Collections.Generic;
using System.Collections.Specialized;

using LicenseWizard.Model.XmlPattern;

namespace LicenseWizard.Model
{
    /// <summary>
    /// Установщик и загрузчик последних сохранённых настроек
    /// </summary>
    public class LicenceWizardFileSettingsProvider : SettingsProvider
    {
        private const string SettingsFileName = "user.config";
        private SettingsProvider _baseProvider;
        
        public LicenceWizardFileSettingsProvider(SettingsProvider baseProvider)
        {
                _baseProvider = baseProvider;
                // The product name is used both for the provider name and for locating the
                // settings directory.
                ApplicationName = Application.ProductName;
                AsUsual = false;
        }
        
        public void Initialize()
        {
                Initialize(null, null);
        }
        
        public override void Initialize(string name, NameValueCollection config)
        {
                if (string.IsNullOrEmpty(name))
                {
                        name = ApplicationName + "SettingsProvider";
                }
                
                base.Initialize(name, config);
                // Initialisation creates the versioned settings directory, so a later save does
                // not fail on a missing folder.
                Directory.CreateDirectory(GetConfigFileDir());
        }
        
        /// <summary>
        /// Была ли установленная версия, установлена как обычно или была установлена с помощью ClickOnce
        /// </summary>
        private bool AsUsual { get; set; }
        
        /// <summary>
        /// The ApplicationName property is required to allow this provider to be used by multiple applications.
        /// </summary>
        public override string ApplicationName { get; set; }
        
        /// <summary>
        /// Загружает значения настроек из файла конфигурации
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="collection">The collection.</param>
        /// <returns>Return values collection.</returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            try
            {
                // Загружаем XML файл
                LWSettings settings = LoadSettingsFile(GetConfigFilePath());
                // Если файл существует и загрузился
                if (settings != null)
                {
                    foreach (dynamic lwSetting in settings.Settings)
                    {
                        // Each stored entry is matched to the property of the same name. If no
                        // property has that name, property is null, and the exception this causes
                        // drops all remaining values.
                        SettingsProperty property = collection[lwSetting.Name];
                        SettingsPropertyValue value = new SettingsPropertyValue(property);
                        // Setting Deserialized marks the value as already typed, so the raw XML
                        // string is not reparsed.
                        value.PropertyValue = lwSetting.Value;
                        value.Deserialized = true;
                        values.Add(value);
                    }
                }

            }
            catch (Exception)
            {
                // Если файл XML пустой, то удаляем его
                string filePath = GetConfigFilePath();
                if (File.Exists(filePath))
                {
                    var fileInfo = new FileInfo(filePath);
                    if (fileInfo.Length == 0)
                    {
                        File.Delete(filePath);
                    }
                }
            }

            // Возвращаем настройки
            return values;
        }

        /// <summary>
        /// Сохраняет значения настроек в файл конфигурации
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="collection">The collection.</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            try
            {
                // Сохранение настроек в XML файл
                LWSettings settings = new LWSettings();
                foreach (SettingsPropertyValue value in collection)
                {
                    // Each setting is wrapped in a LWSetting of its declared type. That type must
                    // be listed in the XmlInclude attributes on LWSettings, or serialisation
                    // throws and the save is silently skipped.
                    Type t = typeof(LWSetting<>).MakeGenericType(value.Property.PropertyType);
                    settings.Settings.Add(Activator.CreateInstance(t, value.Name, value.PropertyValue));
                }
                SaveSettingsFile(GetConfigFilePath(), settings);

            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Возвращает маршрут к файлу конфигурации
        /// </summary>
        /// <returns>Ссылку на директорию файла конфигурации</returns>
        private string GetConfigFileDir()
        {
            string path = Application.UserAppDataPath;
            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            Version appShortVersion = new Version(appVersion.Major, 0, 0, 0);
            return path.Replace(Application.ProductVersion, appShortVersion.ToString());
        }
        
        /// <summary>
        /// Возвращает маршрут к файлу конфигурации
        /// </summary>
        /// <returns>Ссылку на файл конфигурации</returns>
        private string GetConfigFilePath()
        {
            return Path.Combine(GetConfigFileDir(), SettingsFileName);
        }
        
        /// <summary>
        /// Загружает файл конфигурации
        /// </summary>
        /// <param name="settingsFilePath">Маршрут к файлу конфигурации</param>
        /// <returns>Настройки программы</returns>
        private LWSettings LoadSettingsFile(string settingsFilePath)
        {
            try
            {
                // Only a missing file maps to null; other errors, such as a missing directory or
                // malformed XML, propagate to GetPropertyValues.
                using (FileStream stream = new FileStream(settingsFilePath, FileMode.Open, FileAccess.Read))
                {
                    using (XmlReader xmlReader = XmlReader.Create(stream))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LWSettings));
                        return serializer.Deserialize(xmlReader) as LWSettings;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Сохраняет настройки программы в файл конфигурации
        /// </summary>
        /// <param name="settingsFilePath">Маршрут к файлу конфигурации, куда будут сохранятся данные</param>
        /// <param name="settings">Данные, которые будут сохранятся в файле конфигурации</param>
        private void SaveSettingsFile(string settingsFilePath, LWSettings settings)
        {
            // FileMode.Create truncates any existing file, so a serialisation failure can leave
            // the file empty; the loader then deletes it.
            using (FileStream stream = new FileStream(settingsFilePath, FileMode.Create, FileAccess.Write))
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true }))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LicenceWizardFileSettingsProvider.LWSettings));
                    serializer.Serialize(xmlWriter, settings);
                }
            }
        }
        
        /// <summary>
        /// Хранилище одной настройки
        /// </summary>
        /// <typeparam name="T">Тип значения настройки</typeparam>
        public class LWSetting<T>
        {
            /// <summary>
            /// A parameterless constructor is required by XmlSerializer to deserialise entries.
            /// </summary>
            public LWSetting()
            {
            }
            
            public LWSetting(string name, T value)
            {
                this.Name = name;
                this.Value = value;
            }


            public const string AttrName = "name";
            [XmlAttribute(AttrName)]
            public string Name { get; set; }

            public const string TagValue = "value";
            [XmlElement(TagValue)]
            public T Value { get; set; }
        }
        
        /// <summary>
        /// Хранилище настроек
        /// </summary>
        [XmlRoot("configuration")]
        [XmlInclude(typeof(LWSetting<string>))]
        [XmlInclude(typeof(LWSetting<object>))]
        [XmlInclude(typeof(LWSetting<bool>))]
        [XmlInclude(typeof(LWSetting<StringCollection>))]
        [XmlInclude(typeof(LWSetting<uint>))]
        [XmlInclude(typeof(LWSetting<XmlProjectTypeList>))]
        public class LWSettings
        {
            public LWSettings()
            {
                Settings = new List<Object>();
            }

            public const string Tag = "configuration";
            public const string TagSettings = "userSettings";
            public const string TagSetting = "setting";
            [XmlArray(TagSettings)]
            [XmlArrayItem(TagSetting)]
            public List<Object> Settings { get; set; }
        }
    }
}
