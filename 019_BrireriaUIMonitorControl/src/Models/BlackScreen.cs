namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 黑屏类型，数值与按钮参数对应（0 黑屏，1 正常）
/// </summary>
public enum BlackScreen
{
    BlackScreen = 0, // 黑屏

    NomalScreen = 1, // 正常显示
}
