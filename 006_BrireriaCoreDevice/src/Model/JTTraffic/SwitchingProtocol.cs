/*
 * Holds one protocol number as an int.
 */
namespace Brireria.Core.Device.Model.JTTraffic
{
    public class SwitchingProtocol
    {
        public int Protocol { get; set; }
    }
}
