/*
 * Lists two NTP service options, Service (0) and Device (1).
 */
namespace Brireria.Core.Device.Model.Device
{
    public enum NTPServiceType
    {
        Service,
        Device
    }
}
