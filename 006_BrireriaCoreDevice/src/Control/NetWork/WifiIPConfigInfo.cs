/*
 * Holds Wi-Fi connection and IP settings as public fields; note that hiddenSSID is a string here,
 * not a bool.
 */
namespace brireria.Core.Device.Control.NetWork
{
    public class WifiIPConfigInfo
    {
        public string ssid;
        public string password;
        public bool isStaticIp;
        public string hiddenSSID;
        public string security;
        public string gateWay;
        public string ip;
        public string mask;
        public string []dns;
        public WifiIPConfigInfo()
        {

        }
    }
}
