/*
 * Picks a play-control repository for a device. A DeviceModel of type VirtualDevice gets the
 * canned DemoPlayControlRepository, and any other DeviceModel with TerminalEntrancePortHttps 16674
 * gets PlayControlRepository. Every other case returns null.
 */
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.PlayControl
{
    /// <summary>
    /// 播放控制仓工厂
    /// </summary>
    internal class PlayControlRepositoryFactory
    {
        public static IPlayControlRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                // The device type is checked before the port, so a virtual device gets the demo
                // repository whatever its port.
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoPlayControlRepository(deviceModel);
                }
                else if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new PlayControlRepository(deviceModel);
                }
            }
            return null;
        }
    }
}
