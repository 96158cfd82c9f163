using System;
using System.Windows;
using LanvoNor.ViewModel.Helpers;

namespace LanvoNor.ViewModel
{
    /// <summary>
    /// Pair of values made from a multi-binding through ItemParameterMultivalueConverter, which
    /// calls the two-string constructor.
    /// </summary>
    internal class ItemViewModel
    {
        public ItemViewModel(string typeStr,string pathStr)
        {
            Type=typeStr;
            Path=pathStr;
        }

        /// <summary>
        /// Тип ссылки (отдельное или вспомогательное приложение)
        /// </summary>
        public string Type;
        /// <summary>
        /// путь PATH
        /// </summary>
        public string Path;
    }
    
    /// <summary>
    /// Bindings need a closed, non-generic type to create it from XAML.
    /// </summary>
    internal class ItemParameterMultivalueConverter : GenericParameterMultivalueConverter<ItemViewModel>
    {
    }
}
