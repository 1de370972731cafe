/*
 * Maps a string to a Visibility by checking whether it contains "ORDER", ignoring case. A
 * converter parameter of -1 inverts the result, so two elements can show opposite states from one
 * bound value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class PlayPolicyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that isn't an integer counts as 0, which means not inverted.
            if (!Int32.TryParse(parameter.ToString(), out int itype))
            {
                itype = 0;
            }
            string strid = value as string;
            if (!string.IsNullOrEmpty(strid) && strid.Contains("ORDER", StringComparison.OrdinalIgnoreCase))
            {
                return itype == -1 ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                return itype == -1 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gives true only for Visible; both Hidden and Collapsed give false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible ? true : false;
        }
    }
}
