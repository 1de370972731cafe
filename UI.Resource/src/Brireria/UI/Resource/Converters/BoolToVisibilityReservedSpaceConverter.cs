using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Resource.Converters;

/// <summary>
/// true 显示, false 隐藏但保留占位 (Hidden)
/// </summary>
public class BoolToVisibilityReservedSpaceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is true ? Visibility.Visible : Visibility.Hidden;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Visibility.Visible;
}
