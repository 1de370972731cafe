/*
 * Small JSON-bound models for an access point: a power value, an enabled flag and a wall state
 * flag.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    public class ApPowerInfo
    {
        public ApPowerInfo(int apPower)
        {
            value = apPower;
        }
        [JsonProperty("value")]
        public int value { get; set; }
    }
    public class APStatu
    {
        public bool enable { get; set; }
    }
    public class ApWallStatu
    {
        public bool state { get; set; }
    }
}
