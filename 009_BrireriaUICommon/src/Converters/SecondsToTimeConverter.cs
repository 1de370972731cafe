/*
 * Formats a whole number of seconds as a clock string: HH:MM:SS when there is at least an hour,
 * otherwise MM:SS. Input that is neither an int nor parseable text is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class SecondsToTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int totalSeconds;

            // 尝试将值转换为整数
            if (value is int)
            {
                totalSeconds = (int)value;
            }
            else if (!int.TryParse(value.ToString(), out totalSeconds))
            {
                return value; // 如果转换失败，直接返回原始值
            }

            // 计算小时、分钟和秒
            int hours = totalSeconds / 3600;
            // Example: 3725 seconds gives 1 hour with 125 seconds left, then 2 minutes and 5
            // seconds, shown as 01:02:05. A value of 125 alone gives 02:05.
            int remainingSeconds = totalSeconds % 3600;
            int minutes = remainingSeconds / 60;
            remainingSeconds %= 60;

            if (hours > 0)
            {
                return $"{hours:D2}:{minutes:D2}:{remainingSeconds:D2}";
            }
            else
            {
                if (minutes > 0)
                {
                    return $"{minutes:D2}:{remainingSeconds:D2}";
                }
                else
                {
                    // Under a minute, the original value is written after a fixed "00:", with a
                    // zero added for single digits. For example, 7 becomes 00:07 and 42 becomes
                    // 00:42.
                    if (remainingSeconds <= 9)
                    {
                        return $"00:0{value}";
                    }
                    else
                    {
                        return $"00:{value}";
                    }
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
