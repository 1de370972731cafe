namespace Brireria.Base.Uitls.Enums;

/// <summary>
/// 连接器连接的程序
/// </summary>
public enum ConnectAPKNameEnum
{
    /// <summary>
    /// 连接屏幕服务程序
    /// </summary>
    ScreenService,

    /// <summary>
    /// 连接系统设置程序
    /// </summary>
    SystemSetting,

    /// <summary>
    /// 连接播放器程序
    /// </summary>
    Player
}
