namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 电源连接序号，单板电源固定为 -1
/// </summary>
public enum E_PowerConnect
{
    BoardPower = -1, // 单板电源
}
