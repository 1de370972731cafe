/*
 * Holds a time source's last message time and status code as longs; Lora, Gps and RFManageInfo use
 * this type. Setters go through SetProperty from ViewModelBase.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class SyncStatus : ViewModelBase
    {
        /// <summary>
        /// Both values stay 0 until assigned or read from JSON.
        /// </summary>
        private long _lastMessageTime;
        private long _status;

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
    }
}
