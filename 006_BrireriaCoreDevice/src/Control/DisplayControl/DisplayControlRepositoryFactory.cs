/*
 * Returns a DisplayControlRepository only for a DeviceModel whose HTTPS terminal entrance port is
 * 16674; any other port logs an error and returns null, and any other BaseDeviceModel subtype
 * returns null without logging.
 */
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using System.Reflection.Metadata;

namespace Brireria.Core.Device.Control.DisplayControl
{
    class DisplayControlRepositoryFactory
    {
        public static IDisplayControlRepository? Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new DisplayControlRepository(deviceModel);
                }
                NLogHelper.LogError($"网关端口不等于16674：{deviceModel.TerminalEntrancePortHttps}");
                return null;
            }
            return null;
        }
    }
}
