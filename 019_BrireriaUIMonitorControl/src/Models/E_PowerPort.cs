namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 电源端口序号，单板电源固定为 -1
/// </summary>
public enum E_PowerPort
{
    BoardPower = -1, // 单板电源
}
