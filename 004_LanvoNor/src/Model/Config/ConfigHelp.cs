/*
 * Help entry for a configuration item: caption and link text.
 */
namespace LanvoNor.Model.Config
{
    internal class ConfigHelp
    {
        public string Label {get;set;}
        public string Link {get;set;}
    }
}
