using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
	public class StringMayusculasConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// ToUpper uses the current culture, not the culture argument.
			return value.ToStr().ToUpper();
		}

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			// Back conversion lower-cases everything, so original mixed casing is not restored.
			return value.ToStr().ToLower();
        }
    }
}
