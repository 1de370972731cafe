/*
 * Through StringEnumConverter, this serializes as the string "track" rather than 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 埋点事件类型枚举
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TrackingEventType
    {
        track
    }
}
