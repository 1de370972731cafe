/*
 * Ranks GPS signal strength in four steps from no signal to strong, each with a display label and
 * key.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// GPS信号状态枚举
/// </summary>
public enum GPSSignalState
{
    [EnumOperationTag("无信号", "Local_GPSSignalState_NoSignal")]
    NoSignal,

    [EnumOperationTag("微弱", "Local_GPSSignalState_Weak")]
    Weak,

    [EnumOperationTag("中等", "Local_GPSSignalState_Medium")]
    Medium,

    [EnumOperationTag("强", "Local_GPSSignalState_Strong")]
    Strong
}
