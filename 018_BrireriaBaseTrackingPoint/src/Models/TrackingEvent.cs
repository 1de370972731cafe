using System;
using Newtonsoft.Json;
using Brireria.Base.TrackingPoint.Models.Enums;

namespace Brireria.Base.TrackingPoint.Models
{
    /// <summary>
    /// 埋点事件模型
    /// </summary>
    public class TrackingEvent
    {
        /// <summary>
        /// 用户唯一标识（最外层）
        /// </summary>
        [JsonProperty("distinct_id")]
        public string DistinctId { get; set; } = string.Empty;

        /// <summary>
        /// 时间戳（毫秒）（最外层）
        /// </summary>
        [JsonProperty("time")]
        public long Time { get; set; }

        /// <summary>
        /// 事件名称（最外层）
        /// </summary>
        [JsonProperty("event")]
        public TrackingEventName Event { get; set; }

        /// <summary>
        /// 事件类型（最外层）
        /// </summary>
        [JsonProperty("type")]
        public TrackingEventType Type { get; set; }

        /// <summary>
        /// 事件属性
        /// </summary>
        [JsonProperty("properties")]
        public BaseTrackingProperties? Properties { get; set; }
    }
}
