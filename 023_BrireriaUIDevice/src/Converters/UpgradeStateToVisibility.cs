/*
 * Shows an element only when an UpgradeState matches the slot named by the converter parameter: 0
 * for waiting, 1 for complete, and any other integer for upgrading. Both the value and the
 * parameter are parsed from their ToString text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Brireria.Bll.Model.Upgrade;

namespace Brireria.UI.Device.Converters;

/// <summary>
/// 根据升级状态确定 Visibility的转换器
/// </summary>
public class UpgradeStateToVisibility : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        if (Enum.TryParse(value.ToString(),
                out UpgradeState o) &&
            int.TryParse(parameter.ToString(), out int pv))
        {
            // Any other integer, such as 2 or -1, reaches the upgrading branch. An unparsable
            // value or parameter, or a state that fails its check, falls through to Collapsed.
            if (pv == 0)
            {
                if (o.IsWaitUpgrade()) return Visibility.Visible;
            }
            else if (pv == 1)
            {
                if (o.IsUpgradeComplete()) return Visibility.Visible;
            }
            else
            {
                if (o.IsUpgrading()) return Visibility.Visible;
            }
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
