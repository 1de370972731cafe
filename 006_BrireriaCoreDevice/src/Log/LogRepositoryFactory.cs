/*
 * Chooses the log repository for a device: a virtual DeviceModel gets the in-memory
 * DemoLogRepository, a DeviceModel whose HTTPS entrance port equals 16674 gets the gateway-backed
 * LogRepository, and anything else, including a non-DeviceModel, yields null.
 */
using brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.Log
{
    internal class LogRepositoryFactory
    {
        public static ILogRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoLogRepository(deviceModel);
                }
                else if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new LogRepository(deviceModel);
                }
            }
            return null;
        }
    }
}
