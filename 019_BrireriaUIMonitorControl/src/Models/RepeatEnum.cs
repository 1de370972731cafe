/*
 * Gives the repeat cycle for power on and off times: none, daily, weekly or monthly, with implicit
 * values 0 to 3.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 上下电时间重复周期
/// </summary>
public enum RepeatEnum
{
    [EnumOperationTag("无", "Local_Repeat_NoRepeat")]
    NoRepeat,

    [EnumOperationTag("每天", "Local_Repeat_Daily")]
    RepeatEveryDay,

    [EnumOperationTag("每周", "Local_Repeat_Weekly")]
    RepeatEveryWeek,

    [EnumOperationTag("每月", "Local_Repeat_Monthly")]
    RepeatEveryMonth
}
