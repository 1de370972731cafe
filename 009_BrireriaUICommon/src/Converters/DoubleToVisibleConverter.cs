/*
 * Toggles visibility on whether the bound value counts as NaN. Without a parameter, or with any
 * parameter other than "-1", NaN values hide the element. The parameter "-1" inverts this, so only
 * NaN values show it.
 */
using System;
using System.Globalization;
using System.Windows;

using System.Windows.Data;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 是否可见转换器
/// </summary>
public class DoubleToVisibleConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // 检查是否为NaN值
        bool isNaNValue = false;

        // 在WPF中，数字绑定可能源于多种类型，需要兼容不同类型的NaN检查
        if (value is double doubleValue && double.IsNaN(doubleValue))
        {
            // A string counts as NaN only if it is exactly "Nan". The check is ordinal and
            // case-sensitive, so "NaN" or "nan" are treated as numbers here.
            isNaNValue = true;
        }
        else if (value is float floatValue && float.IsNaN(floatValue))
        {
            isNaNValue = true;
        }
        else if (value is string nanString && "Nan" == nanString)
        {
            isNaNValue = true;
        }

        // ToString may return null, so the next line normalises that case to an empty string
        // before the comparison.
        string param = parameter != null ? parameter.ToString() : "";
        if (param == null) param = "";

        if (param == "-1")
        {
            return isNaNValue ? Visibility.Visible : Visibility.Collapsed;
        }
        else
        {
            return isNaNValue ? Visibility.Collapsed : Visibility.Visible;
        }
    }


    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
