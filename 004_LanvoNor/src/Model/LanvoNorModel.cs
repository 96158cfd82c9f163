/*
 * Sets up localization and owns the parser that loads sections and favorites. Config runs the
 * parse on a worker task and blocks until it ends, while SaveConfig writes favorites back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvoNor.Model.Config;
using System.IO;
using WPFLocalizeExtension.Engine;

namespace LanvoNor.Model
{
    /// <summary>
    /// Модель с данными о продуктах и утилитах
    /// </summary>
    internal class LanvoNorModel
    {
        public LanvoNorModel()
        {
            ResourceEngine engine=new ResourceEngine("Languages","IntegratorResource",".xml");
            LocalizeDictionary.SetDefaultProvider(null,engine);
            LanguageEngine.DefineCurrentLanguage();

            // Favorites live in the per-user application data folder under two fixed subfolders,
            // whereas the configuration is named as an embedded resource.
            string userSettingsPath=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"Torlavik","Integrator");
            _configParser=new ConfigParser("LanvoNor.Resources.LanvoNor.xml",Path.Combine(userSettingsPath,"LanvoNorFavorites.xml"));
        }

        public IEnumerable<ConfigSection> Config                                    //Настройки интегратора
        {
            get
            {
                // Each read of Config reparses both sources and returns the parser's same live
                // list. Wait blocks the caller until parsing ends, so the caller never sees a
                // half-filled list.
                Task<IEnumerable<ConfigSection>> loadConfigTask=Task.Factory.StartNew(()=>{
                    _configParser.Deserialize();
                    return _configParser.Sections;
                });
                loadConfigTask.Wait();
                return loadConfigTask.Result;
            }
        }   

        public void SaveConfig()
        {
            _configParser.Serialize();
        }

        private ConfigParser _configParser;
    }
}
