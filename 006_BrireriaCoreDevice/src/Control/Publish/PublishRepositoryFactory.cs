/*
 * Chooses the publish repository for a device by checking, in order, virtual device type,
 * protocol-debugging support, then the HTTPS gateway port, returning null when none applies.
 */
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;

namespace brireria.Core.Device.Control.Publish
{
    internal static class PublishRepositoryFactory
    {
        public static IPublishRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                {
                    return new DemoPublishRepository(deviceModel);
                }
                else  if (deviceModel.GetIsSupportProtocolDebugging())
                {
                    return new JtPublishRepository(deviceModel);
                }
                else  if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new PublishRepository(deviceModel);
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Device, $"{deviceModel.Sn} 节目发布，网关端口不正确：{deviceModel.TerminalEntrancePortHttps}");
                }
            }
            // Also reached, with no log entry, for any model that is not a DeviceModel.
            return null;
        }
    }
}
