/*
 * Holds the stand-alone playback settings, which Json.NET reads and writes under the keys enable,
 * duration, fileMode and inAnimation. Each setter routes through the SetProperty inherited from
 * ViewModelBase instead of writing the field directly.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// 单机播出管理信息
    /// </summary>
    public class StandAlonePlayManageInfo : ViewModelBase
    {
        private bool _enable;

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                SetProperty(ref _enable, value);
            }
        }


        /// <summary>
        /// Held as a long with no unit or range check in this class; it is 0 when the JSON omits
        /// duration.
        /// </summary>
        private long _duration;

        /// <summary>
        /// 间隔
        /// </summary>
        [JsonProperty("duration")]
        public long Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                SetProperty(ref _duration, value);
            }
        }


        /// <summary>
        /// Free text rather than an enum, so any string in the JSON is accepted. It is null until
        /// set.
        /// </summary>
        private string _fileMode;

        /// <summary>
        /// 文件模式
        /// </summary>
        [JsonProperty("fileMode")]
        public string FileMode
        {
            get
            {
                return _fileMode;
            }
            set
            {
                SetProperty(ref _fileMode, value);
            }
        }

        /// <summary>
        /// An int code with no validation here; 0 when inAnimation is missing.
        /// </summary>
        private int _inAnimation;

        /// <summary>
        /// 进入动画
        /// </summary>
        [JsonProperty("inAnimation")]
        public int InAnimation
        {
            get
            {
                return _inAnimation;
            }
            set
            {
                SetProperty(ref _inAnimation, value);
            }
        }
    }
}
