/*
 * Maps a device status to one of three fixed brushes. OnlineLogged gets one colour and
 * OnlineNotLogged a second. Every other status, and any value whose text is not a DeviceStatus,
 * gets the third.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.Converters;

public class DeviceStatusToBrushConverters : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The value is matched through its text, so a DeviceStatus value, its member name or its
        // numeric value as a string all parse.
        if (System.Enum.TryParse<DeviceStatus>(value.ToString(), out var deviceStatus))
        {
            if (deviceStatus == DeviceStatus.OnlineLogged)
            {
                // A new brush is built on every call rather than shared between bindings.
                return new SolidColorBrush(ColorHelper.HexToColor(@"#FF00D933"));
            }
            else if (deviceStatus == DeviceStatus.OnlineNotLogged)
            {
                return new SolidColorBrush(ColorHelper.HexToColor("#FFEC980D"));
            }
        }

        return new SolidColorBrush(ColorHelper.HexToColor("#FFBFC1C5"));
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The conversion is one-way.
        throw new NotImplementedException();
    }
}
