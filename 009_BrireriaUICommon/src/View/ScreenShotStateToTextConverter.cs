using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.Bll.Device;

namespace Brireria.UI.Common.View
{
    public class ScreenShotStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the same result as the image converter, state.ConvertToImage(), not text.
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
