/*
 * Picks a program repository for a device. Virtual devices get the demo repository, a DeviceModel
 * whose HTTPS entrance port is 16674 gets the gateway-backed repository, and every other input
 * yields null.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Models.Publish;
using Brireria.Core.Device.Program.Model;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Program;

internal class IDeviceProgramRepositoryFactory
{
    public static IDeviceProgramRepository? Create(BaseDeviceModel baseDeviceModel)
    {
        if (baseDeviceModel is DeviceModel deviceModel)
        {
            if (deviceModel.DeviceType == DeviceType.VirtualDevice)
            {
                return new DemoDeviceProgramRepository(deviceModel);
            }
            else if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                return new DeviceProgramRepository(deviceModel);
            }
            // Reached for a DeviceModel that is neither virtual nor on port 16674. Execution then
            // also falls through to the second log line before returning null.
            NLogHelper.LogInfo($"IDeviceProgramRepositoryFactory.Create error: deviceModel:{deviceModel.Sn} {deviceModel.TerminalEntrancePortHttps} is null");
        }
        NLogHelper.LogInfo($"IDeviceProgramRepositoryFactory.Create error: deviceModel is null");
        return null;
    }
}
