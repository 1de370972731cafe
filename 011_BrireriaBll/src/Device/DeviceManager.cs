/*
 * ScreenShotState lists screenshot display states such as Offline, LogOut, VersionLow and
 * ManualScreenShot; ScreenShotProcessState lists capture outcomes, including Processing and
 * ManualLocking.
 */
namespace Brireria.Bll.Device
{
    /// <summary>
    /// 截图显示状态
    /// </summary>
    public enum ScreenShotState
    {
        UnDisplay,//未显示
        None,
        Offline,
        LogOut,
        VersionLow,
        OutsideSource,
        NoProgramPlay,
        ScreenShot,
        ManualScreenShot//手动截图状态
    }

    /// <summary>
    /// 截图处理状态
    /// </summary>
    public enum ScreenShotProcessState
    {
        Success,
        Failed,
        Processing,
        None,
        ManualLocking,//手动截图被锁定（自动截图中），界面短暂提示
    }
}
