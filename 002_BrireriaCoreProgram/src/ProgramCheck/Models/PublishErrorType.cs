using System.ComponentModel;

namespace Brireria.Core.Program.ProgramCheck.Models;

/// <summary>
/// 发布的错误类型
/// </summary>
public enum PublishErrorType
{
    /// <summary>
    /// The Description text is the message for each error; the numbers are explicit, so reordering
    /// members keeps their values.
    /// </summary>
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
}
