/*
 * Computes a bar's filled width from one of two inputs: three doubles (full width, maximum,
 * current value), or an integer percentage with a double total width. Any other shape of input
 * gives 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class ProgressBarWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 3 && values[0] is double width && values[1] is double maximum && values[2] is double value)
            {
                if (maximum > 0)
                {
                    // Example: width 200, maximum 50 and value 10 give 40. A maximum of zero or
                    // below skips this and ends at the final return of 0.
                    return (value * width) / maximum;
                }
            }
            else if (values.Length == 2 && values[0] is int && values[1] is double)
            {
                double totalWidth = System.Convert.ToDouble(values[1]);
                int progress = System.Convert.ToInt32(values[0]);

                // Example: progress 25 across a total width of 300 gives 75.
                return progress * totalWidth / 100;
            }

            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
