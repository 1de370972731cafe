/*
 * Describes one fold of a wide screen as a bindable model that is serialized with Newtonsoft.Json.
 * It covers the fold's count, source rectangle, fold and real sizes, offset, orientation and the
 * layout items inside it. Each serialized value except Uuid sits in a backing field and is set
 * through SetProperty, so bound views are told of changes. Uuid is a plain auto-property that gets
 * a fresh GUID string on construction. A uuid in the JSON can then replace that GUID. IsNotInit is
 * JsonIgnore and lives only in memory.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class FoldModel : ViewModelBase
    {
        private int _count;
        /// <summary>
        /// SourceRect starts null and nothing here creates one, so readers must check for null
        /// until it is assigned or read from JSON.
        /// </summary>
        private SourceRect _sourceRect;
        private int _foldWidth;
        private int _foldHeight;
        /// <summary>
        /// RealWidth and RealHeight are plain integers. Nothing here ties them to FoldWidth,
        /// FoldHeight or SourceRect.
        /// </summary>
        private int _realWidth;
        private int _realHeight;
        private int _firstOff;
        /// <summary>
        /// Enable starts true, so a fold whose JSON has no "enable" key stays enabled.
        /// </summary>
        private bool _enable = true;
        /// <summary>
        /// Orientation is free text, and nothing here checks its value.
        /// </summary>
        private string _orientation;
        /// <summary>
        /// LayoutItems starts as an empty collection rather than null, so items can be added right
        /// away. Assigning through the setter replaces this instance.
        /// </summary>
        private ObservableCollection<LayoutBase> _layoutItems = new ObservableCollection<LayoutBase>();
        private string _wctype;

        public FoldModel()
        {
            // Each instance gets its own GUID before any deserialized uuid overwrites it, so even
            // folds built in code have distinct ids.
            this.Uuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 唯一id
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }
   
        /// <summary>
        /// 信源状态
        /// </summary>
        [JsonIgnore]
        public bool IsNotInit { get; set; }

        /// <summary>
        /// 宽屏格式 []
        /// </summary>
        [JsonProperty("count")]
        public int Count
        {
            get => _count;
            set
            {
                SetProperty(ref _count, value);
            }
        }

        /// <summary>
        /// 区域对象
        /// </summary>
        [JsonProperty("sourceRect")]
        public SourceRect SourceRect
        {
            get => _sourceRect;
            set
            {
                SetProperty(ref _sourceRect, value);
            }
        }

        /// <summary>
        /// 修改没用的
        /// </summary>
        [JsonProperty("foldWidth")]
        public int FoldWidth
        {
            get => _foldWidth;
            set
            {
                SetProperty(ref _foldWidth, value);
            }
        }

        /// <summary>
        /// 屏幕初始高度
        /// </summary>
        [JsonProperty("foldHeight")]
        public int FoldHeight
        {
            get => _foldHeight;
            set
            {
                SetProperty(ref _foldHeight, value);
            }
        }

        /// <summary>
        /// 屏幕的结束横坐标
        /// </summary>
        [JsonProperty("realWidth")]
        public int RealWidth
        {
            get => _realWidth;
            set
            {
                SetProperty(ref _realWidth, value);
            }
        }

        /// <summary>
        /// 屏幕的结束纵坐标
        /// </summary>
        [JsonProperty("realHeight")]
        public int RealHeight
        {
            get => _realHeight;
            set
            {
                SetProperty(ref _realHeight, value);
            }
        }

        /// <summary>
        /// 屏幕对齐
        /// </summary>
        [JsonProperty("firstOff")]
        public int FirstOff
        {
            get => _firstOff;
            set
            {
                SetProperty(ref _firstOff, value);
            }
        }

        /// <summary>
        /// 屏幕进行对位后撕裂重新合并的显示
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get => _enable;
            set
            {
                SetProperty(ref _enable, value);
            }
        }

        /// <summary>
        /// 屏幕方向
        /// </summary>
        [JsonProperty("orientation")]
        public string Orientation
        {
            get => _orientation;

            set
            {
                SetProperty(ref _orientation, value);
            }
        }

        /// <summary>
        /// 区域集合
        /// </summary>
        [JsonProperty("layoutItems")]
        public ObservableCollection<LayoutBase> LayoutItems
        {
            get => _layoutItems;
            set
            {
                SetProperty(ref _layoutItems, value);
            }
        }


        [JsonProperty("wctype")]
        public string WCtype
        {
            set
            {
                SetProperty(ref _wctype, value);
            }
            get { return _wctype; }
        }
    }
}
