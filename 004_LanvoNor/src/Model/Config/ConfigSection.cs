/*
 * Named group of items whose members are set once by the constructor. Each outer element is one
 * column, and the parser gives both sequences the same number of columns.
 */
using System.Collections.Generic;

namespace LanvoNor.Model.Config
{
    internal class ConfigSection
    {
        public ConfigSection(string name,IEnumerable<IEnumerable<ConfigItem>> utilities,IEnumerable<IEnumerable<ConfigItem>> auxiliary)
        {
            Name=name;
            Utilities=utilities;
            Auxiliary=auxiliary;
        }

        public string Name {get;private set;}
        public IEnumerable<IEnumerable<ConfigItem>> Utilities {get;private set;}
        public IEnumerable<IEnumerable<ConfigItem>> Auxiliary {get;private set;}
    }
}
