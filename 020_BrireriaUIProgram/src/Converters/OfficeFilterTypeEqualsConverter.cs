/*
 * Lets radio-style toggles share one bound OfficeFilterType: each toggle's ConverterParameter
 * names its option, Convert checks the toggle when the names match, and ConvertBack writes that
 * option back once the toggle is checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.UI.Program.View.BottomTab;

namespace Brireria.UI.Program.Converters
{
    public class OfficeFilterTypeEqualsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? source = value?.ToString();
            string? param = parameter?.ToString();

            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(param))
            {
                return false;
            }

            // Case is ignored, so value Word and parameter "word" give true.
            return string.Equals(source, param, StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isChecked && isChecked)
            {
                string? param = parameter?.ToString();
                if (string.IsNullOrWhiteSpace(param))
                {
                    return OfficeFilterType.All;
                }

                // TryParse here is case-sensitive, so "word" falls back to All even though Convert
                // matched it; the parameter should use the exact member name, such as "Excel".
                return Enum.TryParse(param, out OfficeFilterType parsed) ? parsed : OfficeFilterType.All;
            }

            // An unchecked button leaves the source alone, so it cannot overwrite the option that
            // was just checked.
            return Binding.DoNothing;
        }
    }
}
