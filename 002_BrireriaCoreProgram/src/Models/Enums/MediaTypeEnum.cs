using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 媒体类型枚举 标准协议传输值
/// </summary>
public enum MediaTypeEnum : byte
{
    /// <summary>
    /// 图片
    /// </summary>
    PICTURE,

    /// <summary>
    /// 视频
    /// </summary>
    VIDEO,

    /// <summary>
    /// GIF动画
    /// </summary>
    GIF,

    /// <summary>
    /// HTML
    /// </summary>
    [Obsolete]
    HTML,

    /// <summary>
    /// 富文本
    /// </summary>
    [Obsolete]
    RICH_TEXT,

    /// <summary>
    /// 跑文字
    /// </summary>
    [Obsolete]
    ARCH_TEXT,

    /// <summary>
    /// 模拟时钟
    /// </summary>
    [Obsolete]
    ANALOG_CLOCK,

    /// <summary>
    /// 数字时钟
    /// </summary>
    [Obsolete]
    DIGITAL_CLOCK,

    /// <summary>
    /// 简易RSS
    /// </summary>
    [Obsolete]
    SIMPLE_RSS,

    /// <summary>
    /// 简易天气预报
    /// </summary>
    [Obsolete]
    SIMPLE_WEATHER,

    /// <summary>
    /// 边框
    /// </summary>
    BORDER,

    /// <summary>
    /// 流媒体视频
    /// </summary>
    STREAM_VIDEO,

    /// <summary>
    /// 图片组
    /// </summary>
    PICTURE_GROUP,

    /// <summary>
    /// RTParamTest
    /// </summary>
    RT_MEDIA = 20,

    /// <summary>
    /// 彩色文本
    /// </summary>
    COLORFUL_TEXT,

    #region  插件类型

    /// <summary>
    /// 插件倒计时
    /// </summary>
    [Description("插件倒计时")]
    COUNT_TIMER = 25,

    /// <summary>
    /// 音频
    /// </summary>
    [Description("音频")]
    AUDIO = 26,

    /// <summary>
    /// 流媒体
    /// </summary>
    [Description("流媒体")]
    STREAM_MEDIA = 27,

    /// <summary>
    /// HDMI
    /// </summary>
    [Description("HDMI")]
    HDMI = 28,

    /// <summary>
    /// 计时/倒计时
    /// </summary>
    [Description("计时/倒计时")]
    COUNT_DOWNER = 29,

    #endregion

    /// <summary>
    /// All
    /// </summary>
    All = 100,

    /// <summary>
    /// Container values from 101 lie outside the range used for media transferred under the
    /// standard protocol.
    /// </summary>
    WidgetContainer = 101,

    WidgetContainerFold = 102,
    CrossLineWidgetContainer = 103,

    /// <summary>
    /// office类型
    /// </summary>
    OfficeControl = 201,

    /// <summary>
    /// 表格
    /// </summary>
    TABLE = 202,

    /// <summary>
    /// 单行文本
    /// </summary>
    SingleLineText = 205,

    /// <summary>
    /// 单行彩文
    /// </summary>
    SingleLineColorfulText = 206,
    
    /// <summary>
    /// 倒计时
    /// </summary>
    TimerCountDown = 207,
    
    /// <summary>
    /// 正计时
    /// </summary>
    TimerCountUp = 208,

    /// <summary>
    /// 数据库
    /// </summary>
    DATABASE = 209,

    /// <summary>
    /// 设备画面、设备视频画面（拖入编辑区时按类型定大小，放在左上角）
    /// </summary>
    DeviceView = 211,
    DeviceVideoView = 212,

    /// <summary>
    /// 字库
    /// </summary>
    FONT = 253,

    /// <summary>
    /// Page and None take the top byte values 254 and 255, the limit of the byte backing type.
    /// </summary>
    Page = 254,
    None = 255,

    TemplateWidget = 210
}
