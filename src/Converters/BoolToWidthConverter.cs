/*
 * Maps a bool binding to one of two widths, SelectedWidth (default 40) or NotSelectedWidth
 * (default 10), which can be set per converter instance.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace APP_FENROTIA_SignalR.Converters
{
	public class BoolToWidthConverter : IValueConverter
	{
        public double SelectedWidth { get;  set; } = 40;
        public double NotSelectedWidth { get;  set; } = 10;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            if (value is bool isSelected)
            {
                return isSelected ? SelectedWidth : NotSelectedWidth;
            }
            // Null or non-bool values fall back to the unselected width.
            return NotSelectedWidth;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
