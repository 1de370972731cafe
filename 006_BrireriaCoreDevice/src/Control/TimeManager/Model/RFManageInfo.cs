/*
 * Models radio-frequency group settings for a device: enable flag, mode, address, channel, group
 * ID, a sync policy object, retry count, interval and sync status. The constructor fills in
 * defaults so a new instance is usable before any JSON arrives. Most setters go through
 * SetProperty from ViewModelBase, while Address and Channel are auto-properties that bypass it.
 * GroupID filters its input against an alphanumeric pattern.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using System.Text.RegularExpressions;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class RFManageInfo:ViewModelBase
    {
        private bool _enable;
        private RFModel _mode;
        private SynchroEnable _synchroEnable;
        private int _retryCount;
        private int _interval;
        private SyncStatus _syncStatus;
        /// <summary>
        /// Starts as an empty string rather than null, so the getter returns "" until a value
        /// passes the pattern check.
        /// </summary>
        private string _groupID = "";

        /// <summary>
        /// Creates non-null SyncStatus and SynchroEnable instances and sets Address 1 and Channel
        /// 23; Json.NET runs this constructor before populating, so these values stand whenever the
        /// JSON omits those keys.
        /// </summary>
        public RFManageInfo()
        {
            SyncStatus = new SyncStatus();
            SynchroEnable = new SynchroEnable();
            Address = 1;
            Channel =  23;
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get { return _enable; }
            set
            {
                SetProperty(ref _enable, value);
            }
        }

        /// <summary>
        /// 射频模式
        /// </summary>
        [JsonProperty("mode")]
        public RFModel Mode
        {
            get { return _mode; }
            set
            {
                SetProperty(ref _mode, value);
            }
        }

        /// <summary>
        /// 设备地址
        /// </summary>
        [JsonProperty("address")]
        public int Address { get; set; }

        /// <summary>
        /// 频道
        /// </summary>
        [JsonProperty("channel")]
        public int Channel { get; set; }

        /// <summary>
        /// 组网ID
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupID
        {
            get { return _groupID; }
            set
            {
                // A value with any character outside A–Z, a–z or 0–9 is dropped silently and the
                // previous ID is kept; for example "Group01" is stored but "Group-01" leaves the
                // old value. The pattern itself accepts an empty string.
                if (!RegexHelper.IsTryMatch(value, "^[a-zA-Z0-9]*$", RegexOptions.None))
                {
                    return;
                }
                SetProperty(ref _groupID, value);
            }
        }

        /// <summary>
        /// 同步策略
        /// </summary>
        [JsonProperty("regulation")]
        public SynchroEnable SynchroEnable
        {
            get { return _synchroEnable; }
            set
            {
                SetProperty(ref _synchroEnable, value);
            }
        }

        /// <summary>
        /// 重试次数
        /// </summary>
        [JsonProperty("retryCount")]
        public int RetryCount
        {
            get { return _retryCount; }
            set
            {
                SetProperty(ref _retryCount, value);
            }
        }

        /// <summary>
        /// 同步间隔
        /// </summary>
        [JsonProperty("interval")]
        public int Interval
        {
            get { return _interval; }
            set
            {
                SetProperty(ref _interval, value);
            }
        }

        /// <summary>
        /// 射频状态
        /// </summary>
        [JsonProperty("syncStatus")]
        public SyncStatus SyncStatus
        {
            get { return _syncStatus; }
            set
            {
                SetProperty(ref _syncStatus, value);
            }
        }
    }
}
