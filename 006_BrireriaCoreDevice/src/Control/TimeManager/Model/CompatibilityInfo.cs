/*
 * Carries one device capability flag, supportLoraInfo in JSON, which stays false when the key is
 * missing.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    public class CompatibilityInfo
    {

        /// <summary>
        /// 是否支持边广播边授时
        /// </summary>
        [JsonProperty("supportLoraInfo")]
        public bool SupportLoraInfo { get; set; }
    }
}
