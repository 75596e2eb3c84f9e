/*
 * Yields true only for a non-empty string; null, an empty string and any non-string value, such as
 * a number, all give false.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace APP_FENROTIA_SignalR.Converters
{
	public class NullToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !string.IsNullOrEmpty(value as string);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
