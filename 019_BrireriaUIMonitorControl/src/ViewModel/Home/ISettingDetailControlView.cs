namespace Brireria.UI.MonitorControl.ViewModel.Home;

/// <summary>
/// 系统设置详细功能控制视图接口
/// </summary>
/// <remarks>
/// 可用于绑定控制的详细功能视图进行绑定的统一接口
/// </remarks>
public interface ISettingDetailControlView
{
    /// <summary>
    /// 绑定视图模型
    /// </summary>
    /// <param name="parameter">附加参数</param>
    /// <returns></returns>
    public bool AttachViewModel(Dictionary<string, object> parameter);
}
