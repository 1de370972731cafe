/*
 * Formats a DateTime for display as the month number, a month word, the two-digit day, a day word
 * and a parenthesised "today" label, with the words taken from resources. ConvertBack reads text
 * back only in one fixed date-and-time pattern.
 */
using System;
using System.Globalization;
using Brireria.Base.Utils.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 值存储转换器
/// </summary>
public class DateTimeToStringConverter2 : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is DateTime dateTime)
        {
            // "%M" gives the month without a leading zero while "dd" pads the day, so month 3, day
            // 5 renders as "3", word, "05". The label is appended to every DateTime, because the
            // value is never compared with the current date.
            string month = ResourceDictionaryManager.GetResource("DigitalClock_Month", "月");
            string day = ResourceDictionaryManager.GetResource("DigitalClock_Day", "日");
            string today = ResourceDictionaryManager.GetResource("Today", "今天");
            // 可以根据需要自定义字符串输出格式
            return $"{dateTime.ToString("%M", culture)}{month}{dateTime.ToString("dd", culture)}{day}({today})";
        }

        return value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the exact pattern with a time of day, parsed in the binding culture, is accepted.
        // Any other input, including non-string values, yields UnsetValue.
        if (value is string s && DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", culture, DateTimeStyles.None,
                out var result))
        {
            return result;
        }

        return DependencyProperty.UnsetValue;
    }
}
