namespace LanvoNor.Model.Config
{
    /// <summary>
    /// Утилита клиентского продукта
    /// </summary>
    internal class UtilityItem : ConfigItem
    {        
    }
}
