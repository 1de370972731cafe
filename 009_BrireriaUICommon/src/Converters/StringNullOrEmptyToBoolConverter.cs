/*
 * Turns a bound value into true when its text is non-empty, or into true when it is empty if the
 * parameter asks for inversion; the conversion is one-way only.
 */
using System;
using System.Windows.Data;
 

namespace Brireria.UI.Common.Converters
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class StringNullOrEmptyToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value as string ?? value?.ToString();
            // Only null and "" count as empty, so " " yields true without inversion.
            var isNullOrEmpty = string.IsNullOrEmpty(str);
            var invert = ShouldInvert(parameter);
            return invert ? isNullOrEmpty : !isNullOrEmpty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("单向绑定不支持反向转换");
        }

        /// <summary>
        /// Inversion is requested by the string "-1", the bool true, or a string that parses as
        /// true such as "True"; "1" or any other object does not invert.
        /// </summary>
        private static bool ShouldInvert(object parameter)
        {
            if (parameter == null)
                return false;

            // 支持 string "-1" 或 bool true
            return parameter switch
            {
                string s when s == "-1" => true,
                bool b => b,
                string s => bool.TryParse(s, out bool parsed) && parsed,
                _ => false
            };
        }
    }
}
