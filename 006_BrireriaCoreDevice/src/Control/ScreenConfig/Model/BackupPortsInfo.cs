/*
 * Json.NET body for the redundancy port setup posted by SetBackupPortsInfo: a list of ports, each
 * marked as a main port or tied to one. With [DataContract] on the class, Json.NET writes only
 * attributed members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{

    /// <summary>
    /// 备份端口
    /// </summary>
    [DataContract]
    public class BackupPortsInfo
    {
        /// <summary>
        /// 端口
        /// </summary>
        [JsonProperty("redundancyPortsInfoList")]
        public List<BackupPortInfo> RedundancyPortsInfoList = new List<BackupPortInfo>();
    }

    /// <summary>
    /// BelongMainPort stays -1 unless it is set or read from JSON.
    /// </summary>
    [DataContract]
    public class BackupPortInfo
    {
        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty("portNO")]
        public int portNO { get; set; }

        /// <summary>
        /// 是否是主端口
        /// </summary>
        [JsonProperty("isMainPort")]
        public bool IsMainPort { get; set; }

        /// <summary>
        /// 所属主端口
        /// </summary>
        [JsonProperty("belongMainPort")]
        public int BelongMainPort { get; set; } = -1;
    }
}
