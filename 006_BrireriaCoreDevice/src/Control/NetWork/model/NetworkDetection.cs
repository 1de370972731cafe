/*
 * Plain models for network detection: NetworkDetection has an overall switch and a list of
 * NetworkConfig entries, each with type, enable and address.
 */
namespace Brireria.Core.Device.Control.NetWork.model
{
    public class NetworkConfig
    {
        public int type { get; set; }
        public bool enable { get; set; }
        /// <summary>
        /// required makes every object initializer set address.
        /// </summary>
        public required string address { get; set; }

    }
    public class NetworkDetection
    {
         /// <summary>
         /// Starts enabled with an empty list, so a new instance never has a null networkConfigs.
         /// </summary>
         public NetworkDetection()
        {
            this.enable=true;
            this.networkConfigs=new List<NetworkConfig>();
        }
        public bool enable { get; set; }

        public List<NetworkConfig> networkConfigs { get; set; }

    }
}
