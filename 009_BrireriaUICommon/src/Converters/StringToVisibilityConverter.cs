/*
 * Shows an element when the bound value has text, or when it is null or empty if the parameter is
 * "-1", and maps Visible back to true.
 */
using System;
using System.Windows;
using System.Windows.Data;
 
namespace Brireria.UI.Common.Converters
{
    public class StringToVisibilityConverter : IValueConverter
    {
        /// <param name="value">下拉contain</param>
        /// <param name="parameter">（-1表示相反）</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strparameter = parameter?.ToString();
            string strvalue = value?.ToString();
            // Only the exact text "-1" inverts; a bool true or a "True" parameter does not.
            if ("-1" == strparameter)
            {
                if (string.IsNullOrEmpty(strvalue))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
            {
                if (string.IsNullOrEmpty(strvalue))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is treated as Collapsed and gives false.
            return ((Visibility?)value ?? Visibility.Collapsed) == Visibility.Visible;
        }
    }
}
