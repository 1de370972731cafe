/*
 * Shows or hides an element according to whether a screenshot state's IsDisplayScreenShot is true.
 * The converter parameter "-1" inverts the result, and null or unparsable input is Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Brireria.Bll.Device;

namespace Brireria.UI.Common.View
{
    public class ScreenShotStateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Hidden rather than Collapsed, so the element keeps its layout space either way.
                return Visibility.Hidden;
            }
            if (!System.Enum.TryParse<ScreenShotState>(value.ToString(), out var state))
            {
                return Visibility.Hidden;
            }

            var visibility = state.IsDisplayScreenShot();

            Visibility result;
            if(parameter != null && parameter.ToString() == "-1")
            {
                result = visibility ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                result = visibility ? Visibility.Visible : Visibility.Hidden;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed Visibility or the unboxing cast throws; Hidden and
            // Collapsed both map back to false.
            return (Visibility)value == Visibility.Visible;
        }
    }

}
