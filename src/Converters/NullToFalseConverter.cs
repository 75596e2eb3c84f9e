/*
 * Yields true for any non-null value, including an empty string or false itself; back conversion
 * leaves the source untouched.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace APP_FENROTIA_SignalR.Converters
{
	public class NullToFalseConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value != null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
