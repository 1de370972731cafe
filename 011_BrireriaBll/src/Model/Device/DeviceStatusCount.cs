namespace Brireria.Bll.Model.Device;

/// <summary>
/// 设备状态计数
/// </summary>
public class DeviceStatusCount
{
    /// <summary>
    /// 设备总数
    /// </summary>
    public int TotalCount { get; set; }

    /// <summary>
    /// 在线已登录数量
    /// </summary>
    public int OnlineLoggedCount { get; set; }

    /// <summary>
    /// 在线未登录数量
    /// </summary>
    public int OnlineNotLoggedCount { get; set; }

    /// <summary>
    /// 离线数量
    /// </summary>
    public int OfflineCount { get; set; }
}
