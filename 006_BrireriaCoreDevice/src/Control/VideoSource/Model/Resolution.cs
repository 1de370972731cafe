/*
 * Models the output resolutions offered for each display interface, plus the EDID control mode
 * enum. A Resolution ties one DisplayModelEnum interface to its ResolutionContent entries, and
 * each entry holds display text, a numeric resolution code and a selection flag.
 */
using System.Collections.Generic;

namespace brireria.Core.Device.Control.VideoSource.Model
{
    public class Resolution
    {
        /// <summary>
        /// 显示接口值定义:取值范围见??大小等于1 byte
        /// 1 保留 TV 模拟视频输出
        /// 2 保留 YPbPr模拟视频输出
        /// 3 保留 RGB模拟视频输出
        /// 4 HDMI数字视频输出
        /// 5 LCD内置显示(PROJECTOR为LCD)
        /// </summary>
        public DisplayModelEnum DisplayInterFace { get; set; }
        /// <summary>
        /// The list is created empty, so a new Resolution holds zero entries rather than null, and
        /// items can be added without a null check.
        /// </summary>
        public List<ResolutionContent> Resolutions { get; set; } = new List<ResolutionContent>();

    }
    /// <summary>
    /// 输出分辨率值定义:取值范围见《显示分辨率定义》，大小等于1byte
    /// </summary>
    public enum DisplayModelEnum
    {
        /// <summary>
        /// Values 1 to 5 follow the interface codes listed on DisplayInterFace, and VGA = 3 matches
        /// the DISPLAY_INTERFACE_VGA(3) noted on the custom resolution models.
        /// </summary>
        DISPLAY_INTERFACE_TV = 1,
        DISPLAY_INTERFACE_YPbPr = 2,
        DISPLAY_INTERFACE_VGA = 3,
        DISPLAY_INTERFACE_HDMI = 4,
        DISPLAY_INTERFACE_LCD = 5,
    }

    public class ResolutionContent
    {
        public string Content { get; set; }
        public int ResolutionValue { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Leaves Content null, ResolutionValue 0 and IsSelected false.
        /// </summary>
        public ResolutionContent()
        {

        }

        public ResolutionContent(string content, int resulotionValue, bool isSelected)
        {
            this.Content = content;
            this.ResolutionValue = resulotionValue;
            this.IsSelected = isSelected;
        }



    }

    /// <summary>
    /// EDID配置模式：0：EDID由设备控制；1：EDID由用户控制；2：内置EDID用户控制（双屏）
    /// </summary>
    public enum EDIDConfigMode
    {
        Device = 0,
        DeviceAndUser = 1,
        InnerDeviceAndUser = 2
    }
}
