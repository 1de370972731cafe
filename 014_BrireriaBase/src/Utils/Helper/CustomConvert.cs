/*
 * Lenient string-to-number parsing that returns 0 for blank or unparsable input and logs the
 * unparsable case.
 */
using System.Globalization;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper
{
    public static class CustomConvert
    {
        public static double ToDouble(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            // Dots become the current culture's decimal separator before parsing, so "1.5" reads
            // as 1.5 under a comma culture, but there "1.000" reads as 1, not 1000.
            if (double.TryParse(value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out double result))
            {
                return result;
            }

            NLogHelper.LogError("字符串 " + value + " 不是合法的数字");

            return 0;
        }

        public static decimal ToDecimal(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return decimal.Zero;
            }

            if (decimal.TryParse(value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out decimal result))
            {
                return result;
            }


            NLogHelper.LogError("字符串 " + value + " 不是合法的数字");

            return decimal.Zero;
        }
    }
}
