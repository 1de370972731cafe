/*
 * Binding model holding one NTP enable flag under the enable key; writes to Enable pass through
 * the inherited SetProperty with the private _enable field.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.NetWork.model
{
    /// <summary>
    /// NTP服务信息
    /// </summary>
    public class NTPServiceInfo : ViewModelBase
    {
        /// <summary>
        /// NTP服务协议
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        /// <summary>
        /// NTP服务协议
        /// </summary>
        private bool _enable;
    }
}
