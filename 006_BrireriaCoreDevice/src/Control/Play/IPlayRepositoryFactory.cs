/*
 * Chooses a play repository for a device: only a DeviceModel whose TerminalEntrancePortHttps
 * equals 16674 gets a PlayRepository, and every other model, including other BaseDeviceModel
 * subtypes, yields null.
 */
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.Play
{
    /// <summary>
    /// 播放控制仓工厂
    /// </summary>
    internal class IPlayRepositoryFactory
    {
        public static IPlayRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new PlayRepository(deviceModel);
                }
            }
            return null;
        }
    }
}
