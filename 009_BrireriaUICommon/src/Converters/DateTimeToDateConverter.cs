/*
 * Converts between DateTime values and "yyyy-MM-dd" text in both directions. The type of the
 * incoming value picks the direction, not which method is called. Convert accepts any date text
 * the binding culture understands. ConvertBack accepts only the exact pattern. Text that neither
 * parse accepts yields DependencyProperty.UnsetValue, which the binding treats as no value
 * produced.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 值存储转换器
/// </summary>
public class DateTimeToDateConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string strValue)
        {
            // The binding culture is tried first, so culture-specific date forms are accepted. The
            // exact invariant pattern below only gets text that this culture rejects.
            if (DateTime.TryParse(strValue, culture, DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }

            if (DateTime.TryParseExact(
                    strValue,
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var exactDate))
            {
                return exactDate;
            }

            return DependencyProperty.UnsetValue;
        }

        if (value is DateTime dateTimeValue)
        {
            return dateTimeValue.ToString("yyyy-MM-dd");
        }

        // Any other type, including null, passes through unchanged.
        return value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null) return DependencyProperty.UnsetValue;

        if (value is string strValue)
        {
            if (DateTime.TryParseExact(
                    strValue,
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var result))
            {
                return result;
            }

            return DependencyProperty.UnsetValue;
        }

        if (value is DateTime dateTimeValue)
        {
            return dateTimeValue.ToString("yyyy-MM-dd");
        }

        return DependencyProperty.UnsetValue;
    }
}
