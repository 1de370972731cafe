using System.Collections.Generic;

namespace Brireria.Base.FrameRouter.ViewModel;

/// <summary>
/// 路由器视图模型生命周期接口
/// <para>作为页面DataContext的视图模型可实现此接口以接收生命周期回调</para>
/// <para>定义视图模型在导航过程中的生命周期回调方法</para>
/// </summary>
public interface IRouterViewModelLifecycle
{
    /// <summary>
    /// 当页面即将显示时调用（用于传递导航参数）
    /// <para>此方法在页面开始显示之前被调用，适合用于初始化ViewModel状态和接收导航参数</para>
    /// </summary>
    /// <param name="parameter">导航参数字典，包含从上一页面传递过来的数据</param>
    void OnNavigatedTo(Dictionary<string, object> parameter = null);

    /// <summary>
    /// 当页面准备显示时调用（生命周期方法）
    /// <para>此方法在页面开始显示之前调用，适合用于执行初始化操作</para>
    /// </summary>
    void OnPageShow();

    /// <summary>
    /// 当页面即将隐藏时调用（生命周期方法）
    /// <para>此方法在页面隐藏之前调用，适合用于清理资源</para>
    /// </summary>
    void OnPageHide();

    /// <summary>
    /// 返回动作页面是否允许离开
    /// <para>此方法用于判断当前页面是否允许被导航走，可以通过返回false阻止导航操作</para>
    /// </summary>
    /// <returns>是否允许离开页面，true表示允许离开，false表示阻止导航</returns>
    bool CanNavigatedAway();

    /// <summary>
    /// 返回动作页面已经离开
    /// </summary>
    void OnNavigatedAway();
}
