/*
 * Lists publish errors as contiguous values from 0 to 23. Only the first ten, 0 to 9, carry a
 * Description attribute. The rest are either documented by summary comments or left bare. With no
 * StringEnumConverter attribute, Newtonsoft writes these values as numbers.
 */
using System.ComponentModel;

namespace Brireria.Core.Program.ProgramCheck.Models;

/// <summary>
/// 发布的错误类型
/// </summary>
public enum PublishErrorType
{
    [Description("规格超限")] OverSpec = 0,
    [Description("HDMI，不支持发布")] UnSupportHDMI = 1,
    [Description("素材文件不存在")] MediaNotExist = 2,
    [Description("页面存在空白")] PageExistEmpty = 3,
    [Description("素材存在空白")] WidgetExistEmpty = 4,
    [Description("播放方案里含有不存在的节目")] ScheduleProgramNotExist = 5,
    [Description("HTML素材的地址为空")] HtmlAddressIsEmpty = 6,
    [Description("流媒体地址为空")] StreamMediaAddressIsEmpty = 7,
    [Description("RSS地址为空")] RssAddressIsEmpty = 8,
    [Description("Office解析失败")] OfficeAnalysisFailed = 9,
    /// <summary>
    /// 页面已存在（节目编辑发布检查列表使用）
    /// </summary>
    PageExist = 10,
    /// <summary>
    /// 页面循环已存在（节目编辑发布检查列表使用）
    /// </summary>
    PageLoopExist = 11,
    /// <summary>
    /// 窗口内容错误，及终端不支持的区域、箱体数、双屏、小部件、纯文本、页面、分屏、OSD、打印、分辨率（节目编辑发布检查使用）
    /// </summary>
    WidgetContainerContent = 12,
    /// <summary>
    /// Members from here through UnSupportResolution at 23 have no Description attribute, so any
    /// lookup of that attribute finds nothing for them.
    /// </summary>
    UnSupportArea = 13,
    UnSupportBoxNum = 14,
    UnSupportDoubleScreen = 15,
    UnSupportWidget = 16,
    UnSupportPureText = 17,
    UnSupportPage = 18,
    UnSupportFractationScreen = 19,
    UnSupportScreenSplit = 20,
    UnSupportOSD = 21,
    UnSupportPrint = 22,
    UnSupportResolution = 23,
}
