/*
 * Grades monitored data state around Normal at 0, with Less members negative and More members
 * positive; mirrored pairs share one label.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 监控数据状态枚举
/// </summary>
public enum StateEnum
{
    [EnumOperationTag("非常异常", "System_State_LessDanger")]
    LessDanger = -2,

    [EnumOperationTag("异常", "System_State_LessWarn")]
    LessWarn = -1,

    [EnumOperationTag("正常", "System_State_Normal")]
    Normal = 0,

    [EnumOperationTag("异常", "System_State_MoreWarn")]
    MoreWarn = 1,

    [EnumOperationTag("非常异常", "System_State_MoreDanger")]
    MoreDanger = 2,

    /// <summary>
    /// 100 and 101 both carry the disconnected label, while 999 is a separate warning.
    /// </summary>
    [EnumOperationTag("断联状态", "System_State_LowerError")]
    LowerError = 100,

    [EnumOperationTag("断联状态", "System_State_HightError")]
    HightError = 101,

    [EnumOperationTag("警告", "System_State_Warn")]
    Warn = 999
}
