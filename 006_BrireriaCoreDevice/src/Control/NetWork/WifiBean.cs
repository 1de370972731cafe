/*
 * Wi-Fi data shapes: an SSID-only body, a connect request, hotspot settings, scanned network
 * entries with their list wrapper, an on/off state in two forms, and a station state. Most members
 * carry JsonProperty keys in lower camel case; the remaining WiFiAPStationState properties
 * serialize under their own names, which are already lower case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    [Serializable]
    public class WifissidData
    {
        [JsonProperty("ssid")]
        public string Ssid { get; set; }

        /// <summary>
        /// The only constructor, so callers must supply the SSID.
        /// </summary>
        public WifissidData(string ssid)
        {
            Ssid = ssid;
        }
    }

    public class ConnWifiData
    {
        [JsonProperty("ssid")] public string Ssid { get; set; }

        [JsonProperty("password")] public string Password { get; set; }
        [JsonProperty("hiddenSSID")]
        public bool HiddenSSID { get; set; }

        [JsonProperty("security")]
        public string Security { get; set; }

        /// <summary>
        /// Sets all four fields, so a connect body always includes hiddenSSID and security, even
        /// when they are false or null.
        /// </summary>
        public ConnWifiData(string ssid, string password, bool hiddenSSID, string security)
        {
            Ssid = ssid;
            Password = password;
            HiddenSSID = hiddenSSID;
            Security = security;
        }
    }

    [DataContract]
    public class WifiApDescription
    {
        [JsonProperty("aliasName")]
        public string AliasName { get; set; }
        [JsonProperty("suffix")]
        public string Suffix { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("channelId")]
        public int ChannelId { get; set; }
        /// <summary>
        /// The name goes into AliasName; Suffix stays null and ChannelId stays 0 unless they are
        /// set later.
        /// </summary>
        public WifiApDescription(string name, string password)
        { 
            AliasName = name;
            Password = password;
        }
    }

    /// <summary>
    /// Has no [DataContract], so Json.NET serializes every public property; State uses
    /// AccessPointState.
    /// </summary>
    public class WifiDescription
    {
        [JsonProperty("ssid")]
        public string SSID { get; set; }

        [JsonProperty("bssid")]
        public string BSSID { get; set; }

        [JsonProperty("level")]
        public int Level { get; set; }

        [JsonProperty("security")]
        public string Security { get; set; }

        /// <summary>
        /// 配置，正在连接，已连接。。。
        /// </summary>
        [JsonProperty("state")]
        public AccessPointState State { get; set; }
    }

    [DataContract]
    public class WifiDescriptionList
    {
        [JsonProperty("result")]
        public List<WifiDescription> WifiList
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// Starts empty, so WifiList is not null unless it is assigned null.
        /// </summary>
        List<WifiDescription> _result = new List<WifiDescription>();
    }

    [DataContract]
    public class WifiStateData
    {
        [JsonProperty("state")]
        public int State { get; set; }

        /// <summary>
        /// Takes the on/off state as an int and stores it directly in State.
        /// </summary>
        public WifiStateData(int nEnable)
        {
            State = nEnable;
        }
    }
    /// <summary>
    /// wifi开启关闭状态返回
    /// </summary>
    public class WifiState
    {
        /// <summary>
        /// The C# name OpenState maps to the key state.
        /// </summary>
        [JsonProperty("state")]
        public int OpenState { get; set; }
    }
    public class WiFiAPStationState
    {
        /// <summary>
        /// Only ssid has an explicit key; state, password, security and hiddenSSID use their
        /// property names as keys.
        /// </summary>
        public int state { get; set; }
        [JsonProperty("ssid")]
        public string ssid { get; set; }
        public string password { get; set; }
        public string security { get; set; }
        public bool hiddenSSID { get; set; }
    }
}
