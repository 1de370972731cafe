/*
 * Packs a device's serial number, firmware version and supported-function configuration into one
 * DeviceCapabilitiesEntity, storing the two objects as compact single-line JSON strings through
 * iJsonConvert.
 */
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Utils.Helper;
using Newtonsoft.Json;

namespace brireria.Core.Device.Util
{
    internal static class DeviceCapabilitiesModelConvert
    {
        internal static DeviceCapabilitiesEntity ToDbEntity(
            string sn,
            FirmwareVersionInfo? firmwareVersion,
            SupportedFunctionConfig? supportedFunctionConfig)
        {
            // A null input is stored as an empty string rather than null, so readers of
            // CapabilitiesJson or VersionJson must treat empty as absent.
            return new DeviceCapabilitiesEntity
            {
                Sn = sn,
                CapabilitiesJson = supportedFunctionConfig == null ? "" : iJsonConvert.SerializeObject(supportedFunctionConfig, Formatting.None),
                VersionJson = firmwareVersion == null ? "" : iJsonConvert.SerializeObject(firmwareVersion, Formatting.None)
            };
        }
    }
}
