/*
 * Chooses the JT repository for a device. It returns null for anything that is not a DeviceModel
 * and the in-memory demo repository for virtual devices. The gateway-backed JTRepository is
 * returned only when the HTTPS entrance port is 16674; any other port is logged and yields null,
 * so callers must handle a null result.
 */
using brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.Control.JTTraffic
{
    internal static class JTRepositoryFactory
    {
        public static IJTRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is not DeviceModel deviceModel)
            {
                return null;
            }

            if (deviceModel.DeviceType == DeviceType.VirtualDevice)
            {
                return new DemoJTRepository(deviceModel);
            }

            if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                return new JTRepository(deviceModel);
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogError($"网关端口不等于16674：{deviceModel.TerminalEntrancePortHttps}");
            }

            return null;
        }
    }
}
