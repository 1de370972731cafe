/*
 * Maps a bound value to Visible when its text is non-empty and to Collapsed when it is null or
 * empty, with the two swapped when the parameter requests inversion; conversion back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class StringNullOrEmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string ?? value?.ToString();
            // Whitespace counts as text here, so " " shows the element without inversion.
            bool isNullOrEmpty = string.IsNullOrEmpty(str);
            bool invert = ShouldInvert(parameter);

            if (isNullOrEmpty)
            {
                return invert ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return invert ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("单向绑定不支持反向转换");
        }

        /// <summary>
        /// Inversion comes from "-1", the bool true, or a string that parses as true; everything
        /// else, including null, keeps the normal mapping.
        /// </summary>
        private static bool ShouldInvert(object parameter)
        {
            if (parameter == null)
                return false;

            if (parameter is string s)
                return s == "-1" || bool.TryParse(s, out bool b) && b;

            if (parameter is bool b2)
                return b2;

            return false;
        }
    }
}
