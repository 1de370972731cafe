/*
 * Declares an empty abstract base type; DeviceModel derives from it.
 */
using Newtonsoft.Json;


namespace brireria.Core.Device.Model.Device;

public abstract class BaseDeviceModel
{
}
