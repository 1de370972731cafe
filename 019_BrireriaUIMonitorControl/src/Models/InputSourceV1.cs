/*
 * Names two input sources, internal and HDMI1, with fixed numeric codes 0 and 1.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 信号源
/// </summary>
public enum InputSourceV1
{
    [EnumOperationTag("内部", "Local_InputSource_Inside")]
    Source_Inside = 0x00,

    [EnumOperationTag("HDMI1", "Local_InputSource_HDMI1")]
    Source_Hdmi = 0x01,
}
