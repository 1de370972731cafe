/*
 * Shows an element when the bound string equals the parameter ignoring case, and maps the
 * visibility back to a bool or to the parameter string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class StringEqualsToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// 判断 parameter 和 value 是否相等（忽略大小写），相等返回 Visible，否则返回 Collapsed。
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter?.ToString();
            string val = value?.ToString();

            // Blank text on either side collapses the element, so two empty strings never count as
            // equal.
            if (string.IsNullOrWhiteSpace(param) || string.IsNullOrWhiteSpace(val))
            {
                return Visibility.Collapsed;
            }

            return param.Equals(val, StringComparison.OrdinalIgnoreCase) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 反向转换：当绑定的 Visibility 为 Visible 时返回 parameter 字符串。
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible gives true or the parameter; any other visibility gives false or an empty
            // string; other target types and non-Visibility values give null.
            if (value is Visibility visibility)
            {
                if (targetType == typeof(bool))
                    return visibility == Visibility.Visible;
                if (targetType == typeof(string))
                    return visibility == Visibility.Visible ? parameter?.ToString() : string.Empty;
            }

            return null;
        }
    }

}
