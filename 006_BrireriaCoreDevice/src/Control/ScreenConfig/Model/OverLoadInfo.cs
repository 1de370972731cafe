/*
 * Json.NET models for port load data. OverLoadInfo is what SetScreenConfigInfo returns after a
 * screen configuration; it pairs a list of port loads with an error code. Each PortLoadInfo gives
 * a port's index, load rate, current load and maximum load. Because the classes carry
 * [DataContract], only members with a JsonProperty are serialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 配屏过载信息
    /// </summary>
    [DataContract]
    public class OverLoadInfo
    {
        /// <summary>
        /// 端口负载信息
        /// </summary>
        [JsonProperty("portsLoadInfo")]
        public List<PortLoadInfo> portsLoadInfo { get; set; } = new List<PortLoadInfo>();

        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }
    }
    /// <summary>
    /// 端口负载信息
    /// </summary>
    [DataContract]
    public class PortLoadInfo
    {
        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        /// <summary>
        /// 负载率
        /// </summary>
        [JsonProperty("loadRate")]
        public float LoadRate { get; set; }
        /// <summary>
        /// 端口负载
        /// </summary>
        [JsonProperty("portLoadSize")]
        public int PortLoadSize { get; set; }
        /// <summary>
        /// 端口最大负载
        /// </summary>
        [JsonProperty("portMaxLoad")]
        public int PortMaxLoad { get; set; }
    }

    /// <summary>
    /// Holds the same "portsLoadInfo" list as OverLoadInfo, but without an error code.
    /// </summary>
    [DataContract]
    public class PortsLoad
    {
        /// <summary>
        /// 端口负载信息
        /// </summary>
        [JsonProperty("portsLoadInfo")]
        public List<PortLoadInfo> portsLoadInfo { get; set; } = new List<PortLoadInfo>();
    }
}
