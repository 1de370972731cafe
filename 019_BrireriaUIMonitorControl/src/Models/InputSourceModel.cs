/*
 * Holds one video input source's display state for binding: name, resolution text, link status,
 * custom resolution values, supported resolutions and window selection flags. The status icon is
 * not stored. SourceStateImage picks one of two resource images from IsLinked on each read, and
 * the IsLinked setter raises a change for SourceStateImage so bound views fetch the new icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using brireria.Core.Device.Control.VideoSource.Model;

namespace Brireria.UI.MonitorControl.Models
{
    public class InputSourceModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-property, so unlike SourceName its changes raise no notification. The same
        /// holds for CustomWidth, CustomHeight, CustomRate, IsSupportCustomResolution,
        /// SorResolutionsList and VideoSourceInfo.
        /// </summary>
        public int Index { get; set; }

        private string _sourceName;

        public string SourceName { get => _sourceName; set => SetProperty(ref _sourceName, value); }

        /// <summary>
        /// Computed on every get from IsLinked: an unlinked source gets the no-state image and a
        /// linked one gets the state image.
        /// </summary>
        public ImageSource SourceStateImage
        {
            get
            {
                if (!IsLinked)
                {
                    return ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_SourceNoStateDrawingImage");
                }

                return ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_SourceStateDrawingImage");
            }
        }

        private string _resolutionInfo;

        public string ResolutionInfo { get => _resolutionInfo; set => SetProperty(ref _resolutionInfo, value); }

        private bool _isLinked;

        public bool IsLinked
        {
            get => _isLinked;
            set
            {
                SetProperty(ref _isLinked, value);
                // Needed because SourceStateImage has no backing field; without this notification
                // a bound image would keep showing the old link state. It is raised on every set,
                // even when the value is unchanged.
                RaisePropertyChanged(nameof(SourceStateImage));
            }
        }

        /// <summary>
        ///自定义宽度
        /// </summary>
        public int CustomWidth { get; set; }

        /// <summary>
        /// 自定义高度
        /// </summary>
        public int CustomHeight { get; set; }

        /// <summary>
        /// 自定义刷新率
        /// </summary>
        public double CustomRate { get; set; }

        /// <summary>
        /// 是否支持自定义分辨率
        /// </summary>
        public bool IsSupportCustomResolution { get; set; }

        /// <summary>
        /// 支持分辨率
        /// </summary>
        public List<SorResolutions> SorResolutionsList { get; set; } = new List<SorResolutions>();

        public VideoSourceInfo VideoSourceInfo { get; set; }

        private bool _isChecked;

        /// <summary>
        /// 窗口联动选中
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                SetProperty(ref _isChecked, value);
            }
        }

        private bool _isSelected;

        /// <summary>
        /// 窗口选中
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// Starts true, so a new source is enabled until a caller clears it.
        /// </summary>
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        private bool _isInside = false;
        public bool IsInside { get => _isInside; set => SetProperty(ref _isInside, value); }
    }
}
