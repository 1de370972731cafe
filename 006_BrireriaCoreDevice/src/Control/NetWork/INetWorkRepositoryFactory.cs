/*
 * Chooses the network repository for a device model: the demo repository for virtual devices, the
 * real one when the HTTPS entrance port is 16674, and null otherwise.
 */
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.NetWork
{
    class INetWorkRepositoryFactory
    {
        public static INetWorkRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                // This test comes before the port test, so a virtual device gets the demo
                // repository whatever its port.
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoNetWorkRepository(deviceModel);
                }
                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new NetWorkRepository(deviceModel);
                }
            }
            // This is reached by a non-DeviceModel or by any other port, so callers must handle a
            // null repository.
            return null;
        }
    }
}
