/*
 * Shows an element only when the bound number is strictly less than the converter parameter. Both
 * operands may be numbers or numeric text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// Double比较转换器 - 用于比较值是否小于参数，控制Visibility
/// 如果value小于parameter返回Visibility.Visible，否则返回Visibility.Collapsed
/// </summary>
public class DoubleComparisonToVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        double numValue;
        // A boxed double is used directly. Anything else is parsed from its text with the current
        // culture, not the binding culture. A null or unparseable value collapses the element.
        if (value is double doubleValue)
            numValue = doubleValue;
        else if (!double.TryParse(value?.ToString(), out numValue))
            return Visibility.Collapsed;

        double compareValue;
        // A XAML ConverterParameter usually arrives as a string, so the parse branch is the common
        // path.
        if (parameter is double paramDouble)
            compareValue = paramDouble;
        else if (!double.TryParse(parameter?.ToString(), out compareValue))
            return Visibility.Collapsed;

        // The comparison is strict: with parameter "5", a value of 3.5 is Visible while 5 is
        // Collapsed. A NaN on either side compares false, giving Collapsed.
        return numValue < compareValue ? Visibility.Visible : Visibility.Collapsed;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException("不支持从Visibility到double的反向转换");
    }
}
