/*
 * Reverses the equals-to-visibility mapping: a case-insensitive match between bound value and
 * parameter collapses the element, and ConvertBack maps Collapsed to true or to the parameter
 * string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class StringEqualsToVisibilityInverConverter : IValueConverter
    {
        /// <summary>
        /// 判断 parameter 和 value 是否相等（忽略大小写），相等返回 Collapsed，否则返回 Visible。
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter?.ToString();
            string val = value?.ToString();

            // 逆向转换是将相等时的值变为不可见
            bool isEqual = string.Equals(param, val, StringComparison.OrdinalIgnoreCase);
            // There is no blank check: a null value with a null parameter counts as equal and
            // collapses, while "" against null is not equal and stays visible.
            return isEqual ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 反向转换：当绑定的 Visibility 为 Collapsed 时返回 parameter 字符串。
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility visibility)
            {
                if (targetType == typeof(bool))
                    return visibility == Visibility.Collapsed;
                if (targetType == typeof(string))
                    return visibility != Visibility.Collapsed ? string.Empty : parameter?.ToString();
            }

            return null;
        }
    }

}
