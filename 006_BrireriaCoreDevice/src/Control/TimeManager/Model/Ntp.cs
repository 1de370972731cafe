/*
 * Holds NTP time-sync settings: enable flag, server string, whether the device serves NTP by
 * itself, the serial of the device hosting NTP, and an NTP-specific status object. Only plain
 * field assignments; DataContract limits Json.NET to the JsonProperty members.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class Ntp
    {
        private bool _enable;
        private string _server;
        /// <summary>
        /// Uses SyncNTPStatus rather than the SyncStatus shared by Lora and Gps, so code reading
        /// the status of all three sources must handle this type separately.
        /// </summary>
        private SyncNTPStatus _syncStatus;
        /// <summary>
        /// This flag and SyncStatus.NtpLocal are separate values under the same JSON name at two
        /// levels; nothing here keeps them equal.
        /// </summary>
        private bool _ntpLocal;
        private string _ntpDeviceSN;


        /// <summary>
        /// 是否启用Ntp对时
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get { return _enable; }
            set
            {
                _enable = value;
            }
        }


        /// <summary>
        /// ntp对时服务
        /// </summary>
        [JsonProperty("server")]
        public string Server
        {
            get { return _server; }
            set
            {
                _server = value;
            }
        }


        /// <summary>
        /// NTP是否单台提供服务
        /// </summary>
        [JsonProperty("ntpLocal")]
        public bool NtpLocal
        {
            get { return _ntpLocal; }
            set
            {
                _ntpLocal = value;
            }
        }

        /// <summary>
        /// ntp所在的设备
        /// </summary>
        [JsonProperty("ntpDeviceSN")]
        public string NtpDeviceSN
        {
            get { return _ntpDeviceSN; }
            set
            {
                _ntpDeviceSN = value;
            }
        }

        /// <summary>
        /// ntp授时状态
        /// </summary>
        [JsonProperty("syncStatus")]
        public SyncNTPStatus SyncStatus
        {
            get { return _syncStatus; }
            set
            {
                _syncStatus = value;
            }
        }
    }
}
