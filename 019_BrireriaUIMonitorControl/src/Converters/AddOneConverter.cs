/*
 * WPF value converter that shows an int binding value plus one, so 0 displays as 1; any other
 * value passes through unchanged, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brireria.UI.MonitorControl.Converters
{
    public class AddOneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                return intValue + 1;
            }
            return value;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { throw new NotSupportedException(); }
    }
}
