/*
 * Models one widget container that serves as a bindable view model and is read from and written to
 * JSON through Newtonsoft attributes. The parameterless constructor gives Layout, Border and
 * Contents fresh instances and leaves Fold null. The copy constructor fills a new container from
 * an existing one property by property. Some setters pass their value and property name to the
 * base class SetProperty, while others write the backing field directly and skip it. Before
 * relying on a property for binding, check which kind of setter it has.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.JsonModel;
using System;

namespace Brireria.Core.Program.Model.Data
{
    public class WidgetContainerData : ViewModelBase
    {
        private int _id;

        private Guid _uuid;

        private string _name;

        private int _zorder;

        private bool _enable;

        private string _backgroundcolor;

        private string _backgrounddrawable;

        private string _pickpolicy;

        private string _audioGroup;

        private string _wctype;

        private int _type;

        private int _duritionType;

        private Brireria.Core.Program.Models.JsonModel.Layout _exlayout;

        private Brireria.Core.Program.Models.JsonModel.Layout _layout;

        private FoldModel _fold;

        private Brireria.Core.Program.Models.JsonModel.Border _border;

        private Brireria.Core.Program.Models.JsonModel.Contents _contents;

        private object _selectWidget;

        /// <summary>
        /// 控件ID
        /// </summary>
        [JsonProperty("winId")]
        public IntPtr WinId { get; set; } = IntPtr.Zero;
        /// <summary>
        /// New containers start with an empty Layout and Contents, and with a Border whose
        /// IsNotInit flag is true. Fold is explicitly null and stays that way until a caller or the
        /// JSON reader assigns one.
        /// </summary>
        public WidgetContainerData()
        {
            _layout = new Layout();
            _exlayout = new Layout
            {
                screenHeight = 65535.0,
                screenWidth = 65535.0
            };
            _border = new Border
            {
                IsNotInit = true
            };
            _contents = new Contents();
            _fold = null;
        }
        /// <summary>
        /// The parameterless constructor does not run here, so every member comes from DBWidget or
        /// keeps its type default. AudioGroup, WCtype and SelectWidget are not copied and stay
        /// null. A null DBWidget throws NullReferenceException on the first assignment.
        /// </summary>
        public WidgetContainerData(WidgetContainerData DBWidget)
        {
            Id = DBWidget.Id;
            Uuid = DBWidget.Uuid;
            Name = DBWidget.Name;
            // ZOrder, Layout, Fold and Border are copied through their SetProperty setters. Every
            // other member in this list is assigned through a setter that writes its field
            // directly.
            ZOrder = DBWidget.ZOrder;
            Enable = DBWidget.Enable;
            BackgroundColor = DBWidget.BackgroundColor;
            BackgroundDrawable = DBWidget.BackgroundDrawable;
            PickPolicy = DBWidget.PickPolicy;
            PCType = DBWidget.PCType;
            DuritionType = DBWidget.DuritionType;
            // Layout, Fold, Border and Contents are assigned from the source's getters rather than
            // rebuilt with new.
            Layout = DBWidget.Layout;
            Fold = DBWidget.Fold;
            Border = DBWidget.Border;
            Contents = DBWidget.Contents;
            WinId = DBWidget.WinId;
        }

        /// <summary>
        /// 容器ID
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 容器UUId
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Uuid
        {
            get
            {
                return _uuid;
            }
            set
            {
                _uuid = value;
            }
        }

        /// <summary>
        /// 容器名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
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
                // Only ZOrder, AudioGroup, WCtype, Layout, Fold, Border and SelectWidget route
                // through SetProperty. Id, Uuid, Name, Enable, the background, pick policy, type
                // and duration properties, and Contents assign their fields without it.
                SetProperty(ref _zorder, value, true, "ZOrder");
            }
            get
            {
                return _zorder;
            }
        }

        /// <summary>
        /// 是否启动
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
                _enable = value;
            }
        }

        /// <summary>
        /// 容器背景色
        /// </summary>
        [JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            get
            {
                return _backgroundcolor;
            }
            set
            {
                _backgroundcolor = value;
            }
        }

        /// <summary>
        /// 容器背景地址
        /// </summary>
        [JsonProperty("backgroundDrawable")]
        public string BackgroundDrawable
        {
            get
            {
                return _backgrounddrawable;
            }
            set
            {
                _backgrounddrawable = value;
            }
        }

        /// <summary>
        /// 选取策略
        /// </summary>
        [JsonProperty("pickPolicy")]
        public string PickPolicy
        {
            get
            {
                return _pickpolicy;
            }
            set
            {
                _pickpolicy = value;
            }
        }
        /// <summary>
        /// 声音组
        /// </summary>
        [JsonProperty("audioGroup", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        public string AudioGroup
        {
            // IgnoreAndPopulate makes the writer omit the key while the value is still null, the
            // string default. NullValueHandling.Ignore also skips an explicit null. When reading,
            // a missing key leaves the default in place instead of failing.
            set
            {
                SetProperty(ref _audioGroup, value, true, "AudioGroup");
            }
            get
            {
                return _audioGroup;
            }
        }

        /// <summary>
        /// 容器类型
        /// </summary>
        public string WCtype
        {
            set
            {
                SetProperty(ref _wctype, value, true, "WCtype");
            }
            get
            {
                return _wctype;
            }
        }

        /// <summary>
        /// PCType is backed by the field named _type. Like DuritionType, it has no JsonProperty
        /// attribute and its setter writes the field directly.
        /// </summary>
        public int PCType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// 控件时间类型
        /// </summary>
        public int DuritionType
        {
            get
            {
                return _duritionType;
            }
            set
            {
                _duritionType = value;
            }
        }

        /// <summary>
        /// 当前容器坐标位置
        /// </summary>
        [JsonProperty("layout")]
        public Layout Layout
        {
            set
            {
                SetProperty(ref _layout, value, true, "Layout");
            }
            get
            {
                return _layout;
            }
        }

        /// <summary>
        /// Fold is null after the parameterless constructor, unlike Layout, Border and Contents, so
        /// code reading Fold.anything must allow for null.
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
        /// 边缘空洞及偏移
        /// </summary>
        [JsonProperty("border")]
        public Border Border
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
        /// 容器
        /// </summary>
        [JsonProperty("contents")]
        public Contents Contents
        {
            get
            {
                return _contents;
            }
            set
            {
                _contents = value;
            }
        }

        /// <summary>
        /// Typed as object, so any selection value can be held. Because it is JsonIgnore, it exists
        /// only at runtime and comes back null after a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public object SelectWidget
        {
            set
            {
                SetProperty(ref _selectWidget, value, true, "SelectWidget");
            }
            get
            {
                return _selectWidget;
            }
        }
    }
}
