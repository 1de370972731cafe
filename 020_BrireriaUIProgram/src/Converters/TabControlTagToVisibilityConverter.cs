/*
 * Shows only the element whose bound string equals its tag parameter and collapses the rest;
 * ConvertBack hands the value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Program.Converters
{
    public class TabControlTagToVisibilityConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // The match is exact and case-sensitive; a non-string on either side gives Collapsed.
            if (value is string itemName && parameter is string tag)
            {
                return itemName == tag ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
