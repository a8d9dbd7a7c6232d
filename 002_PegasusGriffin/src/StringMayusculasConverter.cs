/*
 * Upper-cases a bound string using the binding's culture; null stays null, and ConvertBack throws,
 * so the converter suits one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public class StringMayusculasConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((string)value)?.ToUpper(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
