/*
 * Builds a T from the bound values by calling the constructor that matches their count and types,
 * e.g. two strings give ItemViewModel(string,string). Any failure yields default(T), and
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvoNor.ViewModel.Helpers
{
    internal class GenericParameterMultivalueConverter<T>:IMultiValueConverter
    {                
        public object Convert(object[] values,Type targetType,object parameter,CultureInfo culture)
        {
            try
            {
                return Activator.CreateInstance(typeof(T),values);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public object[] ConvertBack(object value,Type[] targetTypes,object parameter,CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back");
        }     
    }
}
