using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
	public partial class StringMayusculasConverter : IValueConverter
	{
    }
}
