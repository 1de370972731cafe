/*
 * Describes the device's time-correction setup as one JSON object: a master enable flag, a timing
 * type string that starts as NET_TIMING, and sub-objects for NTP, LoRa and GPS plus a
 * compatibility block. Every member is a plain assignment with no change notification.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class CorrectTimeConfig
    {
        private bool _enabled;
        /// <summary>
        /// Ntp, Lora and Gps start null and stay null when the matching JSON key is absent, so
        /// readers must check before dereferencing them.
        /// </summary>
        private Ntp _ntp;
        private Lora _lora;
        private Gps _gps;

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
            }
        }


        /// <summary>
        /// 授时类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "NET_TIMING";

        /// <summary>
        /// ntp对时服务
        /// </summary>
        [JsonProperty("ntp")]
        public Ntp Ntp
        {
            get { return _ntp; }
            set
            {
                _ntp = value;
            }
        }

        /// <summary>
        /// lora对时服务
        /// </summary>
        [JsonProperty("lora")]
        public Lora Lora
        {
            get { return _lora; }
            set
            {
                _lora = value;
            }
        }

        /// <summary>
        /// GPS对时服务
        /// </summary>
        [JsonProperty("gps")]
        public Gps Gps
        {
            get { return _gps; }
            set => _gps = value;

        }


        [JsonProperty("compatibility")]
        public CompatibilityInfo CompatibilityInfo
        {
            get { return _compatibilityInfo; }
            set => _compatibilityInfo = value;
        }
        /// <summary>
        /// Starts as an empty instance, so CompatibilityInfo is non-null on a fresh object and when
        /// the JSON lacks the compatibility key; an explicit JSON null still replaces it.
        /// </summary>
        CompatibilityInfo _compatibilityInfo = new CompatibilityInfo();
    }
}
