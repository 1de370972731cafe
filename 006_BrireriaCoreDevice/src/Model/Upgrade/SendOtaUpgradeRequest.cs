using System;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// 发送Ota 升级 请求参数
    /// </summary>
    public class SendOtaUpgradeRequest
    {
        /// <summary>
        /// 初始化加载
        /// </summary>
        /// <param name="url"></param>
        public SendOtaUpgradeRequest(string url)
        {
            Url = url;
            // The trigger source is fixed at 19 for every request made through this constructor.
            TriggerSource = 19;
            // The local machine name is used as the user id, so it changes from host to host.
            UserId = Environment.MachineName;
        }
        /// <summary>
        /// url
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
        /// <summary>
        /// 触发的源
        /// </summary>
        [JsonProperty("triggerSource")]
        public int TriggerSource { get; set; }
        /// <summary>
        /// id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}
