/*
 * JSON shapes for Ethernet settings, a wrapper holding a list of them, a network type code and a
 * hardware presence flag. JsonProperty attributes fix the wire keys, so renaming a C# property
 * leaves the JSON unchanged, but editing a key string changes the format. The demo repository
 * builds these types directly, and they also serve as request and reply bodies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Config;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    public class EthernetConfiguration
    {
        /// <summary>
        /// Defaults to -1 through the backing field when nothing assigns it.
        /// </summary>
        [JsonProperty("scopeId")]
        public int ScopeId
        {
            get { return _scopeId; }
            set { _scopeId = value;}
        }
        /// <summary>
        /// Defaults to eth0 through the backing field; none of the constructors change it.
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value;}
        }
        [JsonProperty("dhcp")]
        public bool DHCPEnabled { get; set; }
        
        [JsonProperty("ip")]
        public string IpAddress { get; set; }
        
        [JsonProperty("mask")]
        public string SubnetMask { get; set; }
        
        [JsonProperty("gateWay")]
        public string DefaultGateway { get; set; }
        
        [JsonProperty("dns")]
        public string[] Dns { get; set; }

        private int _scopeId = -1;
        private string _name = "eth0";

        /// <summary>
        /// For the DHCP case: address, mask, gateway and DNS stay null.
        /// </summary>
        public EthernetConfiguration(bool dhcpEnable)
        {
            DHCPEnabled = dhcpEnable;
        }
        
        public EthernetConfiguration(bool dhcpEnable, string ip, string subnetMask, string defaultGateway, string[] dns)
        {
            DHCPEnabled = dhcpEnable;
            IpAddress = ip;
            SubnetMask = subnetMask;
            DefaultGateway = defaultGateway;
            Dns = dns;
        }
        public EthernetConfiguration()
        {
        }
    }
    /// <summary>
    /// Because the class has [DataContract], Json.NET serializes only members marked with
    /// JsonProperty or DataMember, so the attribute on EthernetList is what puts it in the JSON.
    /// </summary>
    [DataContract]
    public class EthernetListData
    {
        [JsonProperty("ethernets")]
        public List<EthernetConfiguration> EthernetList
        {
            get { return _ethernetList; }
            set { _ethernetList = value; }
        }


        /// <summary>
        /// Starts as an empty list, but the constructor replaces it with its argument, which may be
        /// null.
        /// </summary>
        private List<EthernetConfiguration> _ethernetList = new List<EthernetConfiguration>();

        /// <summary>
        /// With no parameterless constructor, Json.NET calls this one when deserializing, matching
        /// the ethernets parameter to the key of the same name.
        /// </summary>
        public EthernetListData(List<EthernetConfiguration> ethernets)
        {
            EthernetList = ethernets;
        }
    }

    [DataContract]
    public class NetworkType
    {
        /// <summary>
        /// Type is 0 until it is set.
        /// </summary>
        int type = 0;
        /// <summary>
        /// The key is spelled exactly as written here, with its unusual capitals.
        /// </summary>
        [JsonProperty("networkTYpe")]
        public int Type {
            get { return type; }
            set { type = value; }
        }
    }

    /// <summary>
    /// IsExisted is false when the value is not set or not sent.
    /// </summary>
    [DataContract]
    public class HardwareExisted
    {
        /// <summary>
        /// 硬件是否存在
        /// </summary>
        [JsonProperty("existed")]
        public bool IsExisted { get; set; }
    }
}
