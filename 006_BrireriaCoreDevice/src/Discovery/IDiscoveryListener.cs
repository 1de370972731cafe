/*
 * Callback type that receives a discovered DeviceModel.
 */
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Discovery
{
    public delegate void DeviceDiscoveryListener(DeviceModel device);
}
