/*
 * Title-cases a string binding by capitalizing each space-separated word's first letter and
 * lowercasing the rest; null, blank and non-string values pass through unchanged, as does every
 * back conversion.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;

namespace APP_FENROTIA_SignalR.Converters
{
	public class FirstLetterUpperConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            if (value is string input && !string.IsNullOrWhiteSpace(input))
            {
                // Removing empty entries collapses runs of spaces, so "hello   WORLD" becomes
                // "Hello World" after the join.
                var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < words.Length; i++)
                {
                    var word = words[i];
                    if (word.Length > 0)
                    {
                        // Case conversion uses the current culture, not the culture argument.
                        words[i] = char.ToUpper(word[0]) + word.Substring(1).ToLower();
                    }
                }

                return string.Join(' ', words);
            }

            return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
