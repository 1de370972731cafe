/*
 * Formats a duration in seconds, given as a long, into text with unit words looked up from
 * resources, each with a built-in default. Any other value type is returned as is.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class SecondsToTimeWithLanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is long)
            {
                long liveTime = (long)value;

                if (liveTime == 0)
                {
                    // Zero is shown as a "--" placeholder instead of a duration.
                    return "--";
                }

                TimeSpan timeSpan = TimeSpan.FromSeconds(liveTime);
                string timeStr = "";

                // Days appear only when nonzero, and since days are split off, Hours stays within
                // 0 to 23. Example: 90061 seconds is 1 day, 1 hour, 1 minute and 1 second.
                if (timeSpan.Days > 0)
                {
                    timeStr += $"{timeSpan.Days}{ResourceDictionaryManager.GetResource("UnitDay", "天")}";
                }

                // Hours, minutes and seconds are always written, unpadded, even when zero.
                timeStr += $"{timeSpan.Hours}{ResourceDictionaryManager.GetResource("UnitHour", "时")}" +
                            $"{timeSpan.Minutes}{ResourceDictionaryManager.GetResource("UnitMin", "分钟")}" +
                            $"{timeSpan.Seconds}{ResourceDictionaryManager.GetResource("UnitSec", "秒")}";

                return timeStr;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
