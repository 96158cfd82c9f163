/*
 * Launch target of an item; parsing gives empty strings when absent.
 */
namespace LanvoNor.Model.Config
{
    internal class ConfigPath
    {
        public string Path {get;set;}
        public string Link {get;set;}
    }
}
