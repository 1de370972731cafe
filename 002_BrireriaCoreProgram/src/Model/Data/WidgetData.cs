/*
 * Models a single widget inside a container: identity, type, timing, data source, layout,
 * animations, border, constraints and a loosely typed metadata object. It is serialized with
 * Newtonsoft and bound through ViewModelBase, and every property with a private backing field sets
 * it through SetProperty under a property name. The Layout setter also seeds OldLayout's width and
 * height the first time they are seen. GetMetadata converts the object-typed Metadata into a
 * requested type on demand and stores the result back. IconSource maps the Type string to a
 * packaged icon, and the file also declares the JSON shapes used for a transcoding result.
 */
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 容器控件数据模型
    /// </summary>
    [Serializable()]
    public class WidgetData : ViewModelBase
    {
        private int _id;

        private Guid _uuid;

        private string _name;

        private bool _enable;

        private string _type;

        private string _originalType;

        private long _duration;

        private string _dataSource;

        private string _backgroundMusic;

        private string _backgroundColor;

        private string _backgroundDrawable;

        private string _originalDataSource;

        private int _zOrder;

        private long? _fileSize;

        private string _displayRatio;

        private string _emptyContent;

        private int _emptyPixelSize;

        private bool _singleLine;

        private FoldModel _fold;

        private int? _viewOrder;

        private Brireria.Core.Program.Models.JsonModel.Layout _layout;

        private Brireria.Core.Program.Models.JsonModel.Layout _oldLayout;

        private InAnimation _inAnimation;

        private OutAnimation _outAnimation;

        private Brireria.Core.Program.Models.JsonModel.Border _border;

        private List<Brireria.Core.Program.Models.JsonModel.Constraints> _constraints;

        private object _metadata;

        private bool _isSelected;

        private bool _isCanXYZWH;

        private string _showPic;

        private string _audioGroup;

        private bool _canModifyDuration;

        /// <summary>
        /// The initializer runs for every instance, including those created by the JSON reader. New
        /// widgets, and JSON without a repeatCount key, therefore read 1. Null appears only when it
        /// is assigned or sent explicitly.
        /// </summary>
        private int? _repeatcount = 1;

        /// <summary>
        /// Defaults to true on every instance, and because it is JsonIgnore, a deserialized widget
        /// also starts with true.
        /// </summary>
        [JsonIgnore]
        public bool IsLoadingInfo { get; set; } = true;

        /// <summary>
        /// 渲染ID
        /// </summary>
        [JsonIgnore]
        public IntPtr widgetId { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Fields are written directly except Uuid, which goes through its setter. Fold and
        /// Metadata stay null, and Constraints starts as an empty list.
        /// </summary>
        public WidgetData()
        {
            _layout = new Brireria.Core.Program.Models.JsonModel.Layout();
            _inAnimation = new InAnimation();
            _outAnimation = new OutAnimation();
            _border = new Brireria.Core.Program.Models.JsonModel.Border();
            _constraints = new List<Brireria.Core.Program.Models.JsonModel.Constraints>();
            // OldLayout must exist before any Layout assignment, including one made by the JSON
            // reader, because the Layout setter reads OldLayout.width and OldLayout.height. If it
            // were null, the first assignment would throw.
            _oldLayout = new Brireria.Core.Program.Models.JsonModel.Layout();
            // Each instance gets a random Guid. A JSON "uuid" key overwrites it during
            // deserialization; without the key, the random value stays.
            Uuid = Guid.NewGuid();
        }

        /// <summary>
        /// 索引ID
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            set
            {
                SetProperty(ref _id, value, true, "Id");
            }
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// 控件唯一标识
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Uuid
        {
            set
            {
                SetProperty(ref _uuid, value, true, "Uuid");
            }
            get
            {
                return _uuid;
            }
        }

        /// <summary>
        /// 控件名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            set
            {
                SetProperty(ref _name, value, true, "Name");
            }
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            set
            {
                SetProperty(ref _enable, value, true, "Enable");
            }
            get
            {
                return _enable;
            }
        }

        /// <summary>
        /// 持续时间 毫秒
        /// </summary>
        [JsonProperty("duration")]
        public long Duration
        {
            set
            {
                SetProperty(ref _duration, value, true, "Duration");
            }
            get
            {
                return _duration;
            }
        }
        /// <summary>
        /// 循环次数
        /// </summary>
        [JsonProperty("repeatCount")]
        public int? RepeatCount
        {
            set
            {
                SetProperty(ref _repeatcount, value, true, "RepeatCount");
            }
            get
            {
                return _repeatcount;
            }
        }

        /// <summary>
        /// 源类型
        /// </summary>
        [JsonProperty("originalType")]
        public string OriginalType
        {
            set
            {
                SetProperty(ref _originalType, value, true, "OriginalType");
            }
            get
            {
                return _originalType;
            }
        }

        /// <summary>
        /// 控件类型
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            set
            {
                SetProperty(ref _type, value, true, "Type");
            }
            get
            {
                return _type;
            }
        }
        /// <summary>
        /// 宽高比
        /// </summary>
        [JsonProperty("displayRatio")]
        public string DisplayRatio
        {
            set
            {
                SetProperty(ref _displayRatio, value, true, "DisplayRatio");
            }
            get
            {
                return _displayRatio;
            }
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("filesize")]
        public long? FileSize
        {
            // The JSON key is all lowercase, "filesize", unlike the camel-case keys around it.
            // Nullable, so a widget can carry no size at all.
            set
            {
                SetProperty(ref _fileSize, value, true, "FileSize");
            }
            get
            {
                return _fileSize;
            }
        }

        /// <summary>
        /// 源地址
        /// </summary>
        [JsonProperty("originalDataSource")]
        public string OriginalDataSource
        {
            set
            {
                SetProperty(ref _originalDataSource, value, true, "OriginalDataSource");
            }
            get
            {
                return _originalDataSource;
            }
        }

        /// <summary>
        /// 图层优先级
        /// </summary>
        [JsonProperty("zOrder")]
        public int ZOrder
        {
            set
            {
                SetProperty(ref _zOrder, value, true, "ZOrder");
            }
            get
            {
                return _zOrder;
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        [JsonProperty("dataSource")]
        public string DataSource
        {
            set
            {
                SetProperty(ref _dataSource, value, true, "DataSource");
            }
            get
            {
                return _dataSource;
            }
        }

        /// <summary>
        /// 控件背景色
        /// </summary>
        [JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            set
            {
                SetProperty(ref _backgroundColor, value, true, "BackgroundColor");
            }
            get
            {
                return _backgroundColor;
            }
        }

        /// <summary>
        /// 背景地址
        /// </summary>
        [JsonProperty("backgroundDrawable")]
        public string BackgroundDrawable
        {
            set
            {
                SetProperty(ref _backgroundDrawable, value, true, "BackgroundDrawable");
            }
            get
            {
                return _backgroundDrawable;
            }
        }

        /// <summary>
        /// 背景音乐
        /// </summary>
        [JsonProperty("backgroundMusic")]
        public string BackgroundMusic
        {
            set
            {
                SetProperty(ref _backgroundMusic, value, true, "BackgroundMusic");
            }
            get
            {
                return _backgroundMusic;
            }
        }

        /// <summary>
        /// 播放策略
        /// </summary>
        [JsonProperty("fold")]
        public FoldModel Fold
        {
            set
            {
                SetProperty(ref _fold, value, true, "Fold");
            }
            get
            {
                return _fold;
            }
        }

        /// <summary>
        /// 临时保存地址
        /// </summary>
        [JsonIgnore]
        public string TemporiginalDataSource { get; set; }

        /// <summary>
        /// Nullable and JsonIgnore, so it is null on new and deserialized widgets until assigned at
        /// runtime.
        /// </summary>
        [JsonIgnore]
        public int? ViewOrder
        {
            set
            {
                SetProperty(ref _viewOrder, value, true, "ViewOrder");
            }
            get
            {
                return _viewOrder;
            }
        }

        /// <summary>
        /// 坐标位置
        /// </summary>
        [JsonProperty("layout")]
        public Brireria.Core.Program.Models.JsonModel.Layout Layout
        {
            // After storing the new layout, copies its width and height into OldLayout only where
            // OldLayout still has null. The other OldLayout members are left alone.
            set
            {
                SetProperty(ref _layout, value, true, "Layout");
                // Because only nulls are filled, OldLayout keeps the first non-null size seen. For
                // example, setting Layout with width 100 and height null gives OldLayout width 100
                // and height null. A later Layout with width 200 and height 50 leaves OldLayout
                // width at 100 and sets its height to 50.
                if (OldLayout.width == null)
                {
                    OldLayout.width = _layout.width;
                }
                if (OldLayout.height == null)
                {
                    OldLayout.height = _layout.height;
                }
            }
            get
            {
                return _layout;
            }
        }

        /// <summary>
        /// 旧坐标位置
        /// </summary>
        [JsonIgnore]
        public Brireria.Core.Program.Models.JsonModel.Layout OldLayout
        {
            // Excluded from JSON, so after deserialization OldLayout holds only what the Layout
            // setter copied in, namely width and height.
            set
            {
                SetProperty(ref _oldLayout, value, true, "OldLayout");
            }
            get
            {
                return _oldLayout;
            }
        }

        /// <summary>
        /// 进入方式
        /// </summary>
        [JsonProperty("inAnimation")]
        public InAnimation InAnimation
        {
            set
            {
                SetProperty(ref _inAnimation, value, true, "InAnimation");
            }
            get
            {
                return _inAnimation;
            }
        }

        /// <summary>
        /// 离开方式
        /// </summary>
        [JsonProperty("outAnimation")]
        public OutAnimation OutAnimation
        {
            set
            {
                SetProperty(ref _outAnimation, value, true, "OutAnimation");
            }
            get
            {
                return _outAnimation;
            }
        }

        /// <summary>
        /// 边缘空洞及偏移
        /// </summary>
        [JsonProperty("border")]
        public Brireria.Core.Program.Models.JsonModel.Border Border
        {
            set
            {
                SetProperty(ref _border, value, true, "Border");
            }
            get
            {
                return _border;
            }
        }

        /// <summary>
        /// 定位到屏幕位置
        /// </summary>
        [JsonProperty("constraints")]
        public List<Brireria.Core.Program.Models.JsonModel.Constraints> Constraints
        {
            set
            {
                SetProperty(ref _constraints, value, true, "Constraints");
            }
            get
            {
                return _constraints;
            }
        }

        /// <summary>
        /// Declared as object, so when read from JSON it holds whatever Newtonsoft builds for an
        /// untyped member, a JSON token for objects and arrays. GetMetadata turns that into a
        /// concrete type.
        /// </summary>
        [JsonProperty("metadata")]
        public object Metadata
        {
            set
            {
                SetProperty(ref _metadata, value, true, "Metadata");
            }
            get
            {
                return _metadata;
            }
        }

        /// <summary>
        /// 源数据
        /// </summary>
        public void SetMetadata<T>(T value)
        {
            // The field is written first, and then SetProperty is called with the same value under
            // the name "SetMetadata", not "Metadata". Anything keyed on the property name sees
            // "SetMetadata". The value is kept as given, so a later GetMetadata of the same T
            // returns it unchanged.
            _metadata = value;
            SetProperty(ref _metadata, value, true, "SetMetadata");
        }

        /// <summary>
        /// 源数据
        /// </summary>
        public T GetMetadata<T>()
        {
            // No metadata yields default(T), which is null for reference types and zero-like for
            // value types.
            if (Metadata == null)
            {
                return default(T);
            }

            // Fast path: the stored object is already a T, which happens after SetMetadata<T> or a
            // previous GetMetadata<T>, and it is returned without conversion.
            if (Metadata is T concreteType)
            {
                return concreteType;
            }
            else
            {
                // Otherwise the stored object's ToString text is handed to
                // iJsonConvert.DeserializeObject<T>, and the result replaces Metadata through its
                // setter. For example, a JSON token for {"a":1} requested as a type Foo is parsed
                // into a Foo and stored. The next GetMetadata<Foo> then takes the fast path, while
                // a request for another type converts again from the stored Foo's ToString text.
                Metadata = iJsonConvert.DeserializeObject<T>(Metadata.ToString());
                return (T)Metadata;
            }
        }

        /// <summary>
        /// 是否选中控件
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            set
            {
                SetProperty(ref _isSelected, value, true, "IsSelected");
            }
            get
            {
                return _isSelected;
            }
        }

        /// <summary>
        /// 是否可移动位置
        /// </summary>
        [JsonIgnore]
        public bool IsCanXYZWH
        {
            set
            {
                SetProperty(ref _isCanXYZWH, value, true, "IsCanXYZWH");
            }
            get
            {
                return _isCanXYZWH;
            }
        }

        /// <summary>
        /// 画布是否显示图片
        /// true：显示图片
        /// </summary>
        public string ShowPic
        {
            // Although the summary speaks of true, the value is a string. It has no JSON
            // attribute, so it is left to the serializer's default naming.
            set
            {
                SetProperty(ref _showPic, value, true, "ShowPic");
            }
            get
            {
                return _showPic;
            }
        }
        /// <summary>
        /// Computed on every read and not serialized. It compares Type with the enum member names
        /// using case-sensitive string equality, and the first match wins. Twelve types have their
        /// own WPF pack URI into the UI.Resource assembly. For example, "HTML" gives
        /// widget_Html.png, while "html", a null Type or any unlisted type falls through to
        /// widget_icon_none.png.
        /// </summary>
        [JsonIgnore]
        public string IconSource
        {
            get
            {
                if (Type == MediaTypeEnum.ARCH_TEXT.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/MultilineText.png";
                }
                else if (Type == MediaTypeEnum.COLORFUL_TEXT.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/MultilineColorfulText.png";
                }
                else if (Type == MediaTypeEnum.TABLE.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Table.png";
                }
                else if (Type == MediaTypeEnum.RT_MEDIA.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_realtime.png";
                }
                else if (Type == MediaTypeEnum.SIMPLE_WEATHER.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_weather.png";
                }
                else if (Type == MediaTypeEnum.HTML.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_Html.png";
                }
                else if (Type == MediaTypeEnum.STREAM_MEDIA.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_stream_video.png";
                }
                else if (Type == MediaTypeEnum.HDMI.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_HDMIIN.png";
                }
                else if (Type == MediaTypeEnum.SIMPLE_RSS.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_RSS.png";
                }
                else if (Type == MediaTypeEnum.DIGITAL_CLOCK.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_DigitalClock.png";
                }
                else if (Type == MediaTypeEnum.ANALOG_CLOCK.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_AnalogClock.png";
                }
                else if (Type == MediaTypeEnum.COUNT_DOWNER.ToString())
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Countdown.png";
                }
                else
                {
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_none.png";
                }
            }
        }
        /// <summary>
        /// 声音组
        /// </summary>
        public string AudioGroup
        {
            // Unlike the container's AudioGroup, this property carries no JsonProperty options, so
            // the container's rules for omitting and populating the key do not apply here.
            get
            {
                return _audioGroup;
            }
            set
            {
                SetProperty(ref _audioGroup, value, true, "AudioGroup");
            }
        }
        /// <summary>
        /// 禁止修改视频时长
        /// </summary>
        [JsonIgnore]
        public bool CanModifyDuration
        {
            // JsonIgnore, so it is false on new and deserialized widgets until set at runtime.
            set
            {
                SetProperty(ref _canModifyDuration, value, true, "CanModifyDuration");
            }
            get
            {
                return _canModifyDuration;
            }
        }

        /// <summary>
        /// 转码回调
        /// </summary>
        [JsonIgnore]
        public SpecMediaTranscodingReJson specMediaTranscodingReJson { set; get; }

        /// <summary>
        /// 显示空值时的内容
        /// </summary>
        [JsonProperty("emptyContent")]
        public string EmptyContent
        {
            set
            {
                SetProperty(ref _emptyContent, value, true, "EmptyContent");
            }
            get
            {
                return _emptyContent;
            }
        }
        /// <summary>
        /// 显示空值时的文字大小
        /// </summary>
        [JsonProperty("emptyPixelSize")]
        public int EmptyPixelSize
        {
            // Zero on new widgets and whenever the JSON lacks emptyPixelSize.
            set
            {
                SetProperty(ref _emptyPixelSize, value, true, "EmptyPixelSize");
            }
            get
            {
                return _emptyPixelSize;
            }
        }
        /// <summary>
        /// The property name is lowercase, and the same spelling is used for both the JSON key and
        /// the SetProperty name.
        /// </summary>
        [JsonProperty("singleLine")]
        public bool singleLine
        {
            set
            {
                SetProperty(ref _singleLine, value, true, "singleLine");
            }
            get
            {
                return _singleLine;
            }
        }
    }

    /// <summary>
    /// Plain data holder with no change tracking, kept on WidgetData only at runtime. mediaInfo has
    /// no attribute and is matched by its own name.
    /// </summary>
    public class SpecMediaTranscodingReJson
    {
        [JsonProperty("inputFilePath")]
        public string InputFilePath { get; set; }

        [JsonProperty("outputFilePath")]
        public string OutputFilePath { get; set; }
        public MediaInfo mediaInfo { set; get; }
    }

    /// <summary>
    /// 视频特效信息
    /// </summary>
    public class MediaInfo
    {
        /// <summary>
        /// Every value, including width, height, frame rate and byte rate, is stored as a string,
        /// so consumers parse numbers themselves. Note that the frame-rate key is uppercase "FPS".
        /// </summary>
        [JsonProperty("width")]
        public string Width { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }

        [JsonProperty("FPS")]
        public string FPS { get; set; }

        /// <summary>
        /// 码率
        /// </summary>
        [JsonProperty("byteRate")]
        public string ByteRate { get; set; }

        [JsonProperty("codec")]
        public string Codec { get; set; }

        /// <summary>
        /// 后缀
        /// </summary>
        [JsonProperty("postfix")]
        public string Postfix { get; set; }
    }
}
