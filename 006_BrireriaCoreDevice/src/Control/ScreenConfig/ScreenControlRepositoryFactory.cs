/*
 * Picks the screen control repository for a device. A virtual device gets
 * DemoScreenControlRepository. Any other DeviceModel gets ScreenControlRepository only when
 * TerminalEntrancePortHttps is 16674; otherwise the port is logged. Null is returned in that case
 * and for inputs that are not a DeviceModel, so callers must check for it.
 */
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;


namespace Brireria.Core.Device.Control.ScreenConfig
{
    class ScreenControlRepositoryFactory
    {
        public static IScreenControlRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoScreenControlRepository(deviceModel);
                }
                else
                {
                    if (deviceModel.TerminalEntrancePortHttps == 16674)
                    {
                        return new ScreenControlRepository(deviceModel);
                    }
                    else
                    {
                        NLogHelper.LogError($"网关端口不等于16674：{deviceModel.TerminalEntrancePortHttps}");
                    }
                }
            }
            return null;
        }
    }
}
