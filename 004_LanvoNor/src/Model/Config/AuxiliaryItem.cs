namespace LanvoNor.Model.Config
{
    /// <summary>
    /// Вспомогательный клаинтский продукт
    /// </summary>
    internal class AuxiliaryItem : ConfigItem
    {
           
    }
}
