/*
 * Picks a brightness repository for a device, or returns null when the input is not a DeviceModel
 * or matches no case. Virtual devices get the demo repository before the port is checked.
 */
using brireria.Core.Device.Control.Brightness;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.Brightness
{
    internal class BrightnessRepositoryFactory
    {
        public static IBrightnessRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoBrightnessRepository(deviceModel);
                }

                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    // A null anywhere in this chain makes the test false, so the older
                    // BrightnessRepository is chosen.
                    if (deviceModel.SFConfig?.ConfigInfo?.BrightConfig?.V2 == true)
                    {
                        return new BrightnessNewRepository(deviceModel);
                    }

                    return new BrightnessRepository(deviceModel);
                }
            }

            return null;
        }
    }
}
