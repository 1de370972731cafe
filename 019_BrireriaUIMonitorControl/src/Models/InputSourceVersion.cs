namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 信号源版本
/// </summary>
public enum InputSourceVersion
{
    /// <summary>
    /// V1 is 0x00 and V2 is 0x01; these explicit values must stay fixed.
    /// </summary>
    V1 = 0x00,

    V2 = 0x01
}
