/*
 * One configurable entry: display text, icon, tooltip, launch target, optional help and favorite
 * flag.
 */
using System.Windows;

namespace LanvoNor.Model.Config
{
    internal class ConfigItem
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string ToolTip { get; set; }
        public ConfigPath Path {get;set;}
        public ConfigHelp Help { get; set; }
        public bool IsFavorite { get; set; }
    }
}
