/*
 * Models the automatic splicing settings as a tree of objects that serialize to JSON.
 * AutoSpliceManageInfo holds an on/off flag and an AutoSpliceParam. AutoSpliceParam holds
 * direction, mode, total length and a SpliceHdmiConfig, which wraps an AutospliceHdmiConfig with a
 * single maximum count. Each property is bound to a fixed camel-case JSON key through
 * JsonProperty, so Json.NET reads and writes those keys whatever the C# names are. Every setter
 * goes through SetProperty from ViewModelBase rather than assigning the field directly.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// 自动拼接管理信息
    /// </summary>
    public class AutoSpliceManageInfo : ViewModelBase
    {
        /// <summary>
        /// Starts disabled with a new default-valued AutoSpliceParam, so Info is non-null after
        /// construction. The SpliceHdmiConfig inside it is still null, because AutoSpliceParam
        /// creates no child objects.
        /// </summary>
        public AutoSpliceManageInfo()
        {
            _enable = false;
            _info = new AutoSpliceParam();
        }
        private bool _enable;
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

        private AutoSpliceParam _info;
        [JsonProperty("info")]
        public AutoSpliceParam Info
        {
            get
            {
                return _info;
            }
            set
            {
                SetProperty(ref _info, value);
            }
        }
    }


    /// <summary>
    /// 自动拼接参数信息
    /// </summary>
    public class AutoSpliceParam:ViewModelBase
    {
        /// <summary>
        /// A plain int, so values outside those in the summary are accepted with no check. It is 0,
        /// the first listed value, when the JSON omits direction.
        /// </summary>
        private int _direction;
        /// <summary>
        /// 拼接方向 0水平 1 垂直
        /// </summary>
        [JsonProperty("direction")]
        public int Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                SetProperty(ref _direction, value);
            }
        }

        /// <summary>
        /// Also an unchecked int that defaults to 0 when mode is absent from the JSON.
        /// </summary>
        private int _mode;
        /// <summary>
        /// 拼接模式  0 2子画面
        /// </summary>
        [JsonProperty("mode")]
        public int Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                SetProperty(ref _mode, value);
            }
        }

        private int _totalLength;
        /// <summary>
        /// 拼接总长度
        /// </summary>
        [JsonProperty("totalLength")]
        public int TotalLength
        {
            get
            {
                return _totalLength;
            }
            set
            {
                SetProperty(ref _totalLength, value);
            }
        }

        /// <summary>
        /// Null by default. Reading SpliceHdmiConfig.AutospliceHdmiConfig.MaxNum needs a null check
        /// at both levels, since neither wrapper creates its child.
        /// </summary>
        private SpliceHdmiConfig _spliceHdmiConfig;
        /// <summary>
        /// 自动拼接画面Hdmi配置
        /// </summary>
        [JsonProperty("spliceHdmiConfig")]
        public SpliceHdmiConfig SpliceHdmiConfig
        {
            get
            {
                return _spliceHdmiConfig;
            }
            set
            {
                SetProperty(ref _spliceHdmiConfig,value);
            }
        }
    }

    /// <summary>
    /// 自动拼接画面Hdmi配置
    /// </summary>
    public class SpliceHdmiConfig : ViewModelBase
    {
        private AutospliceHdmiConfig _autospliceHdmiConfig;

        [JsonProperty("autospliceHdmiConfig")]
        public AutospliceHdmiConfig AutospliceHdmiConfig
        {
            get
            {
                return _autospliceHdmiConfig;
            }
            set
            {
                SetProperty(ref _autospliceHdmiConfig, value);
            }
        }
    }


    /// <summary>
    /// Innermost level of the HDMI configuration; MaxNum stays 0 when the JSON has no maxNum key.
    /// </summary>
    public class AutospliceHdmiConfig : ViewModelBase
    {
        private int _maxNum;

        [JsonProperty("maxNum")]
        public int MaxNum
        {
            get
            {
                return _maxNum;
            }
            set
            {
                SetProperty(ref _maxNum, value);
            }
        }
    }


}
