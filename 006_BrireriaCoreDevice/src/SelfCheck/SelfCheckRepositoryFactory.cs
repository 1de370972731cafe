/*
 * Chooses the self-check repository for a device: the demo one for virtual devices, and the
 * gateway one only when TerminalEntrancePortHttps equals 16674. It returns null otherwise,
 * including for models that are not a DeviceModel.
 */
using brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.SelfCheck
{
    internal class SelfCheckRepositoryFactory
    {

        public static ISelfCheckRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoSelfCheckRepository(deviceModel);
                }
                else
                {
                    //文件服务器端口，做这个判断是为了测试用例，兼容无文件系统的情况
                    if (deviceModel.TerminalEntrancePortHttps == 16674)
                    {
                        return new SelfCheckRepository(deviceModel);
                    }
                }
            }
            // Callers must check for null.
            return null;
        }
    }
}
