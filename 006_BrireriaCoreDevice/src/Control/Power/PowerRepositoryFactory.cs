/*
 * Chooses the power repository for a device. A virtual device gets the demo implementation, and a
 * device whose HTTPS entrance port is 16674 gets the gateway-backed one. Any other input yields
 * null, and an error is logged only when the input is a DeviceModel.
 */
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Control.Power.Model;

namespace Brireria.Core.Device.Control.Power
{
    internal class PowerRepositoryFactory
    {
        public static IPowerRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                // This check runs first, so a virtual device gets the demo repository even when
                // its port is 16674.
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                    return new DemoPowerRepository(deviceModel);

                if (deviceModel.TerminalEntrancePortHttps == 16674)
                    return new PowerRepository(deviceModel);


                Brireria.Base.Log.NLogHelper.LogError($"网关端口不等于16674：{deviceModel.TerminalEntrancePortHttps}");
            }

            // Callers must handle null here: a port mismatch or an input that is not a DeviceModel
            // returns no repository.
            return null;
        }
    }
}
