/*
 * Lists the input source selection modes, whose explicit byte values 0 to 2 fix each member's
 * numeric code.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 信号源
/// </summary>
public enum InputSourceType
{
    [EnumOperationTag("HDMI优先", "Local_InputSource_HDMIPrecedence")]
    HDMIFirst = 0x00,

    [EnumOperationTag("手动", "Local_InputSource_Manual")]
    Manual = 0x01,

    [EnumOperationTag("自动", "Local_InputSource_Automatic")]
    Automatic = 0x02
}
