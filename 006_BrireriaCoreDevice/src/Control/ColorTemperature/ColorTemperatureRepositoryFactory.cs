/*
 * Chooses a color temperature repository for a device. Virtual devices get the demo repository.
 * Devices whose HTTPS entrance port is 16674 get either the new or the legacy repository,
 * depending on a configuration flag. Any other device, or an input that is not a DeviceModel,
 * yields null.
 */
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.ColorTemperature
{
    class ColorTemperatureRepositoryFactory
    {
        public static IColorTemperatureRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel baseDevice)
            {
                if (baseDevice.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoColorTemperatureRepository(baseDevice);
                }
                else if (baseDevice.TerminalEntrancePortHttps == 16674)
                {
                    // Only a present CscParameters with ColorTemperature true selects the new
                    // repository; a missing SFConfig or a false flag falls through to the legacy
                    // one.
                    if (baseDevice.SFConfig?.ConfigInfo.CscParameters != null)
                    {
                        if (baseDevice.SFConfig?.ConfigInfo.CscParameters.ColorTemperature == true)
                            return new ColorTemperatureNewRepository(baseDevice);
                    }
                    return new ColorTemperatureRepository(baseDevice);
                }
            }
            return null;
        }
    }
}
