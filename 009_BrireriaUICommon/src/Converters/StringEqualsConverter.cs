/*
 * Two converters turn a case-insensitive match between a bound string and the converter parameter
 * into a bool, and convert back by returning the parameter itself. StringEqualsConverter compares
 * against the parameter as written, while StringEqualsWithLangConverter first looks the parameter
 * up as a resource key and compares against that text.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class StringEqualsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter?.ToString();
            string val = value?.ToString();

            // A blank parameter or value gives false, so two empty strings never count as a match.
            if (string.IsNullOrWhiteSpace(param) || string.IsNullOrWhiteSpace(val))
            {
                return false;
            }

            return param.Equals(val, StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored here: whatever is written back, the parameter is
            // returned, parsed to an enum member when the target type is an enum, or null when
            // parsing fails.
            string param = parameter?.ToString();

            if (string.IsNullOrWhiteSpace(param))
            {
                return null;
            }

            if (targetType.IsEnum)
            {
                return System.Enum.TryParse(targetType, param, out var enumValue) ? enumValue : null;
            }

            return param;
        }
    }

    public class StringEqualsWithLangConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter != null ? ResourceDictionaryManager.GetResource(parameter.ToString()) : null;
            string val = value?.ToString();


            if (string.IsNullOrWhiteSpace(param) || string.IsNullOrWhiteSpace(val))
            {
                return false;
            }

            return param.Equals(val, StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writes back the raw parameter key, not the resource text that Convert compared
            // against.
            string param = parameter?.ToString();

            if (string.IsNullOrWhiteSpace(param))
            {
                return null;
            }

            if (targetType.IsEnum)
            {
                return System.Enum.TryParse(targetType, param, out var enumValue) ? enumValue : null;
            }

            return param;
        }
    }
}
