using Brireria.Bll.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel.Home;

/// <summary>
/// 单个系统设置功能控制视图模型
/// </summary>
public interface ISettingControlViewModel
{
    /// <summary>
    /// 附属到设备树节点
    /// </summary>
    /// <param name="treeItemModel"></param>
    /// <param name="parameter"></param>
    /// <returns></returns>
    bool OnAttached(TreeItemModel treeItemModel, Dictionary<string, object> parameter);

    /// <summary>
    /// 设置更新父控件的事件处理程序
    /// </summary>
    /// <remarks>
    /// 告知要以更新父控件
    /// </remarks>
    void SetOnUpdateParentHandle(Action<Models.MonitorHomeSettingUpdateInfo> onUpdateParentHandle);

    /// <summary>
    /// 获取当前详情功能标题
    /// </summary>
    /// <returns></returns>
    string GetTitle();

    /// <summary>
    /// 读取当前详细功能
    /// </summary>
    /// <returns></returns>
    Task<bool> OnReadBack();

    /// <summary>
    /// 应用当前详细功能
    /// </summary>
    /// <returns></returns>
    Task<bool> OnApply();
}
