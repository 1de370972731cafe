/*
 * Serializable view model for a border or background frame. It holds colors, width, corner radius,
 * thickness, a style code and source images, plus nested aspect-ratio, scroll-effect, fold and
 * audio-list objects. Every setter except IsNotInit's goes through SetProperty. A new Border
 * already holds an AudioListData, an AspectRatioModel and a ScrollEffect, while Fold stays null
 * until it is set, so code reading Fold must handle null.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class Border : ViewModelBase
    {
        /// <summary>
        /// The nested objects are assigned to the fields directly, so no change notification fires
        /// during construction.
        /// </summary>
        public Border()
        {
           
            _audioListData = new AudioListData();
            _aspectRatio = new AspectRatioModel();
            _effects = new ScrollEffect();
            _fold = null;
        }

        private AspectRatioModel _aspectRatio;

        /// <summary>
        /// 横版竖版
        /// </summary>
        [JsonProperty("aspectRatio")]
        public AspectRatioModel AspectRatio
        {
            set
            {
                SetProperty(ref _aspectRatio, value);
            }
            get
            {
                return _aspectRatio;
            }
        }

        /// <summary>
        /// JSON ignores this flag, so it is false on every deserialized Border until code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsNotInit { get; set; }
        /// <summary>
        /// 背景画名称
        /// </summary>
        private string name;
        [JsonProperty("name")]
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
            }
        }

        /// <summary>
        /// 外边框宽
        /// </summary>
        private int _width = 1;
        /// <summary>
        /// Stays 1 when the JSON has no "width" key.
        /// </summary>
        [JsonProperty("width")]
        public int Width
        {
            get => _width;
            set
            {
                SetProperty(ref _width, value);
            }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        private string _backgroundColor = "#FFFF0000";
        /// <summary>
        /// Colors are hex strings with the alpha byte first, and both defaults here are fully
        /// opaque.
        /// </summary>
        [JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }


        /// <summary>
        /// 文本颜色
        /// </summary>
        private string _foregroundColor = "#FF008000";
        [JsonProperty("foregroundColor")]
        public string ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                SetProperty(ref _foregroundColor, value);
            }
        }



        /// <summary>
        /// Has no default, so it is null until it is set or read from JSON.
        /// </summary>
        private string _borderSource;

        /// <summary>
        /// 边框素材
        /// </summary>
        [JsonProperty("borderSource")]
        public string BorderSource
        {
            set
            {
                SetProperty(ref _borderSource, value);
            }
            get
            {
                return _borderSource;
            }
        }


        /// <summary>
        /// Stored beside BorderSource under its own key; nothing here keeps the two values in step.
        /// </summary>
        private string _originalBorderSource;

        /// <summary>
        /// 边框素材
        /// </summary>
        [JsonProperty("originalBorderSource")]
        public string OriginalBorderSource
        {
            set
            {
                SetProperty(ref _originalBorderSource, value);
            }
            get
            {
                return _originalBorderSource;
            }
        }

        /// <summary>
        /// 圆角弧度
        /// </summary>
        private string cornerRadius;
        /// <summary>
        /// Radius and thickness are plain strings that both start null, so their format is left to
        /// the code that parses them.
        /// </summary>
        [JsonProperty("cornerRadius")]
        public string CornerRadius
        {
            get => cornerRadius;
            set
            {
                SetProperty(ref cornerRadius, value);
            }
        }

        private int _style = 0;

        /// <summary>
        /// 边框样式，参考规格文档
        /// 0：纯色
        /// 1：单色渐变
        /// 2：双色渐变
        /// 3：素材边框-素材填充
        /// 4：素材边框-单色填充
        /// 5：素材边框-单色渐变
        /// 6：素材边框-双色渐变
        /// 7：左右拼接
        /// </summary>
        [JsonProperty("style")]
        public int Style
        {
            set
            {
                SetProperty(ref _style, value);
            }
            get
            {
                return _style;
            }
        }

        private int _styleForExpress = 0;
        /// <summary>
        /// Has its own key, "styleForExpress", apart from Style; setting one does not change the
        /// other.
        /// </summary>
        [JsonProperty("styleForExpress")]
        public int StyleForExpress
        {
            get => _styleForExpress;
            set => SetProperty(ref _styleForExpress, value);
        }

        /// <summary>
        /// 边框厚度
        /// </summary>
        private string _borderThickness = null;

        [JsonProperty("borderThickness")]
        public string BorderThickness
        {
            set
            {
                SetProperty(ref _borderThickness, value);
            }
            get
            {
                return _borderThickness;
            }
        }

        private ScrollEffect _effects;

        /// <summary>
        /// 滚动效果
        /// </summary>
        [JsonProperty("effects")]
        public ScrollEffect Effects
        {
            set
            {
                SetProperty(ref _effects, value);
            }
            get
            {
                return _effects;
            }
        }

        /// <summary>
        /// Unlike the other nested objects, this starts null and is written as null until a
        /// FoldModel is assigned.
        /// </summary>
        private FoldModel _fold;

        [JsonProperty("fold")]
        public FoldModel Fold
        {
            set
            {
                SetProperty(ref _fold, value);
            }
            get
            {
                return _fold;
            }
        }

        private AudioListData _audioListData;

        /// <summary>
        /// Without JsonProperty, this is written under the name "AudioListData"; a new Border holds
        /// an empty list with the policy "ORDER".
        /// </summary>
        public AudioListData AudioListData
        {

            get => _audioListData;
            set
            {
                SetProperty(ref _audioListData, value);
            }
        }
    }
}
