/*
 * Defines the JSON shapes for device time settings: TimeAndZone with UTC milliseconds, zone, GMT
 * label and an optional offset window; TimeZoneInfo with only zone and GMT; and DSTInfo with a
 * daylight-time flag and an offset. DataContract makes Json.NET serialize only the JsonProperty
 * members, so public fields without that attribute are left out of the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class TimeAndZone
    {
        [JsonProperty("utcTimeMillis")]
        public long UtcTimeMillis { get => utcTimeMillis; set => utcTimeMillis = value; }

        [JsonProperty("timeZone")]
        public string TimeZone { get => timeZone; set => timeZone = value; }

        [JsonProperty("gmt")]
        public string Gmt { get => _gmt; set => _gmt = value; }

        [JsonProperty("isTimeOffsetEnable")]
        public bool IsTimeOffsetEnable { get => _isTimeOffsetEnable; set => _isTimeOffsetEnable = value; }

        [JsonProperty("beginTime")]
        public string BeginTime { get => _beginTime; set => _beginTime = value; }

        [JsonProperty("endTime")]
        public string EndTime { get => _endTime; set => _endTime = value; }

        [JsonProperty("timeOffsetValue")]
        public long TimeOffsetValue { get => _timeOffsetValue; set => _timeOffsetValue = value; }

        /// <summary>
        /// These public fields back UtcTimeMillis and TimeZone, so writing a field or its property
        /// changes the same value.
        /// </summary>
        public long utcTimeMillis;
        public string timeZone;
        public string zoneOffset;
        public bool dstEnable;
        private string _gmt;
        private bool _isTimeOffsetEnable;
        private string _beginTime;
        private string _endTime;
        private long _timeOffsetValue;
    }

    /// <summary>
    /// This class shares its name with System.TimeZoneInfo, so code outside this namespace that
    /// imports both namespaces must qualify the name.
    /// </summary>
    [DataContract]
    public class TimeZoneInfo
    {
        [JsonProperty("timeZone")]
        public string TimeZone { get => timeZone; set => timeZone = value; }

        [JsonProperty("gmt")]
        public string Gmt { get => _gmt; set => _gmt = value; }

        public string timeZone;
        private string _gmt;
    }

    [DataContract]
    public class DSTInfo
    {
        [JsonProperty("isUseDayLightTime")]
        public bool IsUseDayLightTime { get; set; }

        [JsonProperty("timeOffsetValue")]
        public long TimeOffsetValue { get; set; }
    }
}
