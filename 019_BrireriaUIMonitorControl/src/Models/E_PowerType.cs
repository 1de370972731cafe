namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 电源类型（PowerTimingPolicyModel.PowerType 的取值）
/// </summary>
public enum E_PowerType
{
    Relay = 0, // 继电器电源

    Fun = 1, // 功能卡电源
}
