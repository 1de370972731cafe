/*
 * JSON models for preset and startup images. PresetImage, RotationData and TestPresetImage are
 * plain holders whose properties read and write private fields with no checks, while
 * StartingUpLogoManageInfo derives from ViewModelBase and sends each write through SetProperty.
 * Sizes are long values keyed imageWidth and imageHeight in PresetImage but resolutionWidth and
 * resolutionHeight in StartingUpLogoManageInfo, so one payload does not fill both classes the same
 * way.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// 设置预制图片属性
    /// </summary>
    public class PresetImage
    {
        /// <summary>
        /// False by default, so a preset image counts as disabled until imageEnable is set.
        /// </summary>
        private bool _imageEnable;

        [JsonProperty("imageEnable")]
        public bool ImageEnable
        {
            get
            {
                return _imageEnable;
            }
            set
            {
                _imageEnable = value;
            }
        }

        /// <summary>
        /// Nullable and stays null when imagePath is absent, so callers must check it before using
        /// it as a path.
        /// </summary>
        private string? _imagePath;

        [JsonProperty("imagePath")]
        public string? ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
            }
        }

        private string? _imageName;

        [JsonProperty("imageName")]
        public string? ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                _imageName = value;
            }
        }

        /// <summary>
        /// No range check: width and height stay 0 when not supplied, and negative values are kept
        /// as given.
        /// </summary>
        private long _imageWidth;

        [JsonProperty("imageWidth")]
        public long ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
            }
        }

        private long _imageHeight;

        [JsonProperty("imageHeight")]
        public long ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                _imageHeight = value;
            }
        }
    }

    /// <summary>
    /// 图片旋转角度
    /// </summary>
    public class RotationData
    {
        /// <summary>
        /// The angle is stored as given, with no clamping or normalization here, so 450 stays 450
        /// rather than becoming 90.
        /// </summary>
        private int _rotationValue;
        [JsonProperty("rotationValue")]
        public int RotationValue
        {
            get
            {
                return _rotationValue;
            }

            set
            {
                _rotationValue = value;
            }
        }
    }

    /// <summary>
    /// 图片加载
    /// </summary>
    public class StartingUpLogoManageInfo : ViewModelBase
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        /// <summary>
        /// False by default; writes to Enable go through SetProperty rather than assigning this
        /// field directly.
        /// </summary>
        private bool _enable;

        /// <summary>
        /// 图片路径
        /// </summary>
        [JsonProperty("imagePath")]
        public string ImagePath
        {
            get { return _imagePath; }
            set { SetProperty(ref _imagePath, value); }
        }

        /// <summary>
        /// _imagePath and _imageName have no initializer, so a fresh instance returns null from
        /// ImagePath and ImageName despite their non-nullable type.
        /// </summary>
        private string _imagePath;

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("imageName")]
        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value); }
        }

        private string _imageName;

        /// <summary>
        /// 高度
        /// </summary>
        [JsonProperty("resolutionHeight")]
        public long ResolutionHeight
        {
            get { return _resolutionHeight; }
            set { SetProperty(ref _resolutionHeight, value); }
        }

        /// <summary>
        /// Both resolution fields default to 0 and accept any long, including negatives.
        /// </summary>
        private long _resolutionHeight;

        /// <summary>
        /// 宽度
        /// </summary>
        [JsonProperty("resolutionWidth")]
        public long ResolutionWidth
        {
            get { return _resolutionWidth; }
            set { SetProperty(ref _resolutionWidth, value); }
        }

        private long _resolutionWidth;
    }

    /// <summary>
    /// 预置图片资源验证是否存在
    /// </summary>
    public class TestPresetImage
    {
        /// <summary>
        /// False by default, and also false when the value key is missing from the payload.
        /// </summary>
        private bool _value;

        [JsonProperty("value")]
        public bool Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }
    }

}
