/*
 * Holds LoRa time-sync settings exchanged as JSON: enable flag, mode, address, channel, group ID,
 * whether to sync RF data, and the latest sync status. Fields are assigned directly with no change
 * notification, and DataContract restricts Json.NET to the JsonProperty members.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Runtime.Serialization;
using Brireria.Core.Device.Control.TimeManager.Model;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class Lora
    {
        private bool _enable;
        private ModeType _mode;
        /// <summary>
        /// Address and Channel are doubles here, whereas RFManageInfo declares the same JSON keys
        /// as int, so copying values from this class into that one needs an explicit conversion.
        /// </summary>
        private double _address;
        private double _channel;
        /// <summary>
        /// The group ID is stored exactly as given; unlike RFManageInfo.GroupID, no character check
        /// is applied here.
        /// </summary>
        private string _groupID;
        /// <summary>
        /// SyncStatus starts null and is set only by assignment or deserialization, so readers must
        /// check it before use.
        /// </summary>
        private SyncStatus _syncStatus;
        private bool _syncRFData;


        /// <summary>
        /// 是否启用lora对时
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
        /// lora模式
        /// </summary>
        [JsonProperty("mode")]
        public ModeType Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
            }
        }

        /// <summary>
        /// 地址
        /// </summary>
        [JsonProperty("address")]
        public double Address
        {
            get { return _address; }
            set
            {
                _address = value;
            }
        }

        /// <summary>
        /// 频道
        /// </summary>
        [JsonProperty("channel")]
        public double Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
            }
        }

        /// <summary>
        /// 组网ID
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupID
        {
            get { return _groupID; }
            set
            {
                _groupID = value;
            }
        }

        /// <summary>
        /// 是否同步组网数据
        /// </summary>
        [JsonProperty("syncRFData")]
        public bool SyncRFData
        {
            get { return _syncRFData; }
            set
            {
                _syncRFData = value;
            }
        }

        /// <summary>
        /// lora授时状态
        /// </summary>
        [JsonProperty("syncStatus")]
        public SyncStatus SyncStatus
        {
            get { return _syncStatus; }
            set
            {
                _syncStatus = value;
            }
        }
    }
}
