/*
 * Chooses the repository that backs a device's video sources. Virtual devices get
 * DemoVideoSourceRepository, and other DeviceModel instances get VideoSourceRepository only when
 * TerminalEntrancePortHttps equals 16674.
 */
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.VideoSource
{
    internal class VideoSourceRepositoryFactory
    {
        public static IVideoSourceRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if(deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoVideoSourceRepository(deviceModel);
                }

                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new VideoSourceRepository(deviceModel);
                }
                else
                {
                    // A port mismatch is logged and falls through to null, as does any model that
                    // is not a DeviceModel.
                    NLogHelper.LogError($"网关端口不等于16674：{deviceModel.TerminalEntrancePortHttps}");
                }
            }
            return null;
        }
    }
}
