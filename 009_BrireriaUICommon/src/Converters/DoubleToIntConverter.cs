/*
 * Truncates a number to int in both directions with identical logic, so a bound source also
 * receives an int whatever type it declares.
 */
using System;
using System.Globalization;
using System.Windows;

using System.Windows.Data;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 进度条和值存储转换器
/// </summary>
public class DoubleToIntConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Casting truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
        if (value is double doubleValue) return (int)doubleValue;

        if (value is float floatValue) return (int)floatValue;

        if (value is int intValue) return intValue;

        // The long is narrowed without an overflow check, so values outside int range do not keep
        // their magnitude.
        if (value is long longValue) return (int)longValue;

        // Other types are parsed from their text with the current culture. Null or unparseable
        // input gives 0.
        if (value != null && double.TryParse(value.ToString(), out double result)) return (int)result;

        return 0;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is double doubleValue) return (int)doubleValue;

        if (value is float floatValue) return (int)floatValue;

        if (value is int intValue) return intValue;

        if (value is long longValue) return (int)longValue;

        if (value != null && double.TryParse(value.ToString(), out double result)) return (int)result;

        return 0;
    }
}
