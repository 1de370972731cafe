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
            // Returns the state's fixed text, as the tile's tooltip shows it; a state without one
            // gives empty text.
            if (value != null && System.Enum.TryParse<ScreenShotState>(value.ToString(), out var state))
            {
                return state.ConvertToText() ?? string.Empty;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
