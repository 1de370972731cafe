/*
 * Maps a screenshot state to the image produced by its ConvertToImage extension. Any value whose
 * text does not parse as a ScreenShotState yields null, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.Bll.Device;

namespace Brireria.UI.Common.View
{
    public class ScreenShotStateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && System.Enum.TryParse<ScreenShotState>(value.ToString(), out var state))
            {
                return state.ConvertToImage();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
