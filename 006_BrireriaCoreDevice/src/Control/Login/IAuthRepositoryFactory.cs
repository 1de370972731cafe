/*
 * Picks the auth repository for a device. DeviceModels on HTTPS port 16674 get a
 * GatewayAuthRespository, every other DeviceModel gets a CommodAuthRespository, and any other
 * BaseDeviceModel gets null.
 */
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.Login
{
    static class IAuthRepositoryFactory
    {
        public static IAuthRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new GatewayAuthRespository(deviceModel);
                }
                else
                {
                    return new CommodAuthRespository(deviceModel);
                }
            }

            return null;
        }
    }
}
