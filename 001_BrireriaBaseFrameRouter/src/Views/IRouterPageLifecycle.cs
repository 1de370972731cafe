using System.Collections.Generic;

namespace Brireria.Base.FrameRouter.Views;

/// <summary>
/// 路由器页面生命周期接口
/// <para>RouterPage实现了此接口，页面类也可直接实现此接口</para>
/// <para>定义页面在导航过程中的生命周期回调方法</para>
/// <para>生命周期流程：OnNavigatedTo(初始化) → OnPageShow(显示) → 用户交互 → OnPageHide(隐藏) → CanNavigatedAway(返回前检查) → OnNavigatedAway(离开)</para>
/// <para>可用于初始化数据、资源清理、界面状态管理等业务需求</para>
/// <para>通过生命周期钩子可以在页面导航过程中执行相应的业务逻辑</para>
/// </summary>
public interface IRouterPageLifecycle
{
    /// <summary>
    /// 当页面即将显示时调用（用于传递导航参数）
    /// <para>此方法在页面开始显示之前被调用，适合用于初始化页面状态和接收导航参数</para>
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
    /// 返回页面是否允许离开
    /// <para>此方法用于判断当前页面是否允许被导航走，可以通过返回false阻止导航操作</para>
    /// </summary>
    /// <returns>是否允许离开页面，true表示允许离开，false表示阻止导航</returns>
    bool CanNavigatedAway();

    /// <summary>
    /// 当页面即将离开时调用（生命周期方法）
    /// <para>此方法在页面离开之前调用，适合用于资源释放和清理工作</para>
    /// </summary>
    void OnNavigatedAway();
}
