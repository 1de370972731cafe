/*
 * Chooses the online or offline image for a device status from the shared resource dictionary.
 * Only OnlineLogged gets the online image. OnlineNotLogged, every other status and any unparseable
 * value all get the offline image. The class has no access modifier, so it is internal to its
 * assembly.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.Converters;

class DeviceStatusToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value is parsed from its ToString text, which accepts a DeviceStatus, its member
        // name or its numeric string.
        if (System.Enum.TryParse<DeviceStatus>(value.ToString(), out DeviceStatus deviceStatus))
        {
            System.Windows.Media.ImageSource imageSource = null;
            if (deviceStatus == DeviceStatus.OnlineLogged)
            {
                // null is passed as the lookup's second argument, and the result is returned as is
                // without a check.
                imageSource = ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Upgrade_OnlineDrawingImage", null);
            }
            else
            {
                imageSource = ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Upgrade_OfflineDrawingImage", null);
            }

            return imageSource;

        }
        else
        {
            return ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Upgrade_OfflineDrawingImage", null);
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The conversion is one-way.
        throw new NotImplementedException("ConvertBack is not implemented");
    }
}
