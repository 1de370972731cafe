/*
 * Names the sender of a request, as a platform type plus a platform, under the keys type and
 * platform.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    /// <summary>
    /// 来源
    /// </summary>
    [DataContract]
    public class Source
    {
        [JsonProperty("type")]
        public PlatFormType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [JsonProperty("platform")]
        public PlatForm PlatForm
        {
            get { return _platForm; }
            set { _platForm = value; }
        }

        public Source(PlatFormType type, PlatForm platform)
        {
            Type = type;
            this.PlatForm = platform;
        }
        public Source()
        { }
        /// <summary>
        /// These defaults, Nova_PlatForm and MobileTerminal, apply whenever the parameterless
        /// constructor is used.
        /// </summary>
        private PlatFormType _type = PlatFormType.Nova_PlatForm;
        private PlatForm _platForm = PlatForm.MobileTerminal;
    }
}
