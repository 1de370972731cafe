using System;
using System.Globalization;
using System.Windows.Data;

namespace Brireria.UI.Schedule.Helper
{
    /// <summary>
    /// RepeatMode keeps its times as seconds since midnight (long); the time pickers edit a TimeSpan.
    /// </summary>
    public class SecondsToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TimeSpan.FromSeconds(System.Convert.ToInt64(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (long)((TimeSpan)value).TotalSeconds;
        }
    }
}
