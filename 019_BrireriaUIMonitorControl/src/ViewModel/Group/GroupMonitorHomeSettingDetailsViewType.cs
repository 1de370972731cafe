namespace Brireria.UI.MonitorControl.ViewModel.Group;

/// <summary>
/// 分组监控主页调控详情页面类型
/// </summary>
public enum GroupMonitorHomeSettingDetailsViewType
{
    /// <summary>
    /// 屏幕状态
    /// </summary>
    GroupScreenState,
    
    /// <summary>
    /// 画面和声音
    /// </summary>
    GroupPictureAndSound,
    
    /// <summary>
    /// 电源控制
    /// </summary>
    GroupPowerControl,
    
    /// <summary>
    /// 器件老化
    /// </summary>
    GroupDeviceDegradation,
    
    /// <summary>
    /// 时间对时
    /// </summary>
    GroupTimeSynchronization,
    
    /// <summary>
    /// 清除存储器
    /// </summary>
    GroupClearStore
}
