using System.Windows.Forms;

namespace Brireria.UI.MonitorControl.ViewModel.Time;

/// <summary>
/// 设备时间状态
/// </summary>
enum TimeDeviceReadStates
{
    // 普通状态
    Normal,
    // 读取失败
    ReadFailed,
    // 读取中
    Reading,
    // 跟随设备
    FollwDevice
}
