/*
 * Reports the NTP source's sync state: last message time, a status code, whether this device acts
 * as the NTP server, and that server's port. It declares SyncStatus's two fields again rather than
 * inheriting them, so a change to one type does not reach the other.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class SyncNTPStatus : ViewModelBase
    {
        /// <summary>
        /// Both the time and the status default to 0 before any data is read.
        /// </summary>
        private long _lastMessageTime;
        private long _status;
        private bool _ntpLocal;
        /// <summary>
        /// The port is an int with no range check here, so whatever the JSON supplies is kept as
        /// is.
        /// </summary>
        private int _ntpLocalPort;

        /// <summary>
        /// 授时时间
        /// </summary>
        [JsonProperty("lastMessageTime")]
        public long LastMessageTime
        {
            get { return _lastMessageTime; }
            set
            {
                SetProperty(ref _lastMessageTime, value);
            }
        }

        /// <summary>
        /// 授时状态
        /// </summary>
        [JsonProperty("status")]
        public long Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        /// <summary>
        /// takt是否作为NTP服务端
        /// </summary>
        [JsonProperty("ntpLocal")]
        public bool NtpLocal
        {
            get { return _ntpLocal; }
            set
            {
                SetProperty(ref _ntpLocal, value);
            }
        }

        /// <summary>
        /// ntp服务端的端口
        /// </summary>
        [JsonProperty("ntpLocalPort")]
        public int NtpLocalPort
        {
            get { return _ntpLocalPort; }
            set => SetProperty(ref _ntpLocalPort, value);
        }
    }
}
