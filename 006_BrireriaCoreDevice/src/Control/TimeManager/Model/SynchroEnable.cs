/*
 * Lists which kinds of data a radio group keeps in sync: time, brightness, volume and
 * environmental data, as four independent flags. RFManageInfo holds one instance under the JSON
 * key regulation and creates it in its constructor, so all flags start false.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;


namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class SynchroEnable : ViewModelBase
    {
        /// <summary>
        /// No rule ties the flags together; any combination, including all false, is accepted as
        /// given.
        /// </summary>
        private bool _timeEnable;
        private bool _brightnessEnable;
        private bool _volumeEnable;
        /// <summary>
        /// Unlike the other three flags, this name has no Enable suffix, but its JSON key matches
        /// the property name exactly.
        /// </summary>
        private bool _environmentalMonitoring;

        /// <summary>
        /// 是否同步时间
        /// </summary>
        [JsonProperty("timeEnable")]
        public bool TimeEnable
        {
            get { return _timeEnable; }
            set
            {
                SetProperty(ref _timeEnable, value);
            }
        }

        /// <summary>
        /// 是否同步亮度
        /// </summary>
        [JsonProperty("brightnessEnable")]
        public bool BrightnessEnable
        {
            get { return _brightnessEnable; }
            set
            {
                SetProperty(ref _brightnessEnable, value);
            }
        }

        /// <summary>
        /// 是否同步音量
        /// </summary>
        [JsonProperty("volumeEnable")]
        public bool VolumeEnable
        {
            get { return _volumeEnable; }
            set
            {
                SetProperty(ref _volumeEnable, value);
            }
        }

        /// <summary>
        /// 是否同步环境数据
        /// </summary>
        [JsonProperty("environmentalMonitoring")]
        public bool EnvironmentalMonitoring
        {
            get { return _environmentalMonitoring; }
            set
            {
                SetProperty(ref _environmentalMonitoring, value);
            }
        }
    }
}
