/*
 * Shows an element only when the parameter string occurs in the second bound value but not in the
 * first, compared case-insensitively; any other input collapses it, and it cannot convert back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class StringContainsBothToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// 判断第二个字符串包含参数字符串，且第一个字符串不包含参数字符串时返回 Visibility.Visible 否则返回 Visibility.Collapsed。
        /// </summary>
        /// <param name="values">[0]：被包含字符串（QueryText），[1]：包含字符串（UserList）</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values are required, and a blank parameter also collapses the element.
            if (values == null || values.Length != 2)
                return Visibility.Collapsed;

            var param = parameter?.ToString();
            if (string.IsNullOrWhiteSpace(param))
                return Visibility.Collapsed;

            try
            {
                string firstText = values[0]?.ToString(); // QueryText
                string secondText = values[1]?.ToString(); // UserList

                // Example: parameter "ann", first "bob", second "ann;tom" gives Visible, while a
                // first value of "Ann" collapses it. A null or blank first value counts as not
                // containing.
                bool firstNotContains = string.IsNullOrWhiteSpace(firstText) || !firstText.Contains(param, StringComparison.OrdinalIgnoreCase);
                bool secondContains = !string.IsNullOrWhiteSpace(secondText) && secondText.Contains(param, StringComparison.OrdinalIgnoreCase);

                return firstNotContains && secondContains ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
