/*
 * Holds GPS time-sync settings: an enable flag and the latest sync status object, both plain
 * fields mapped to the JSON keys enable and syncStatus.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    public class Gps
    {
        private bool _enable;
        /// <summary>
        /// Null until assigned or read from JSON, since no default instance is created.
        /// </summary>
        private SyncStatus _syncStatus;

        /// <summary>
        /// 是否启用GPS对时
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
        /// GPS授时状态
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
