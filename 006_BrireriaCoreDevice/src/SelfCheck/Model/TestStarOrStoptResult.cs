/*
 * Response body for a self-check start request: a numeric code plus description and message
 * strings, read from the code, des and msg keys.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.SelfCheck.Model
{
    public class TestStarOrStoptResult
    {
        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("des")]
        public string Des { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty("msg")]
        public string Msg { get; set; }
    }
}
