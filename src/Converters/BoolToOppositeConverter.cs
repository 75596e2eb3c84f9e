/*
 * Binding converter that negates a bool in both directions; any non-bool value, including null,
 * yields false either way.
 */
using System.Globalization;

namespace APP_FENROTIA_SignalR.Converters;

public class BoolToOppositeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : false;
    }
}
