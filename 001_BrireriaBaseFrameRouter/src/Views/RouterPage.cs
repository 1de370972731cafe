using System.Collections.Generic;
using System.Windows.Controls;

namespace Brireria.Base.FrameRouter.Views;

/// <summary>
/// 路由器页面基类
/// 提供页面导航过程中的生命周期回调方法的默认实现
/// </summary>
public class RouterPage : Page, IRouterPageLifecycle
{
    /// <summary>
    /// 当页面即将显示时调用（用于传递导航参数）
    /// <para>此方法在页面开始显示之前被调用，适合用于初始化页面状态和接收导航参数</para>
    /// </summary>
    /// <param name="parameter">导航参数字典，包含从上一页面传递过来的数据</param>
    public virtual void OnNavigatedTo(Dictionary<string, object> parameter = null)
    {
    }

    /// <summary>
    /// 当页面准备显示时调用（生命周期方法）
    /// <para>此方法在页面开始显示之前调用，适合用于执行初始化操作</para>
    /// </summary>
    public virtual void OnPageShow()
    {
    }

    /// <summary>
    /// 当页面即将隐藏时调用（生命周期方法）
    /// <para>此方法在页面隐藏之前调用，适合用于清理资源</para>
    /// </summary>
    public virtual void OnPageHide()
    {
    }

    /// <summary>
    /// 返回页面是否允许离开
    /// <para>此方法用于判断当前页面是否允许被导航走，可以通过返回false阻止导航操作</para>
    /// </summary>
    public bool CanNavigatedAway()
    {
        // Not virtual, so a subclass cannot veto leaving through this class; a page that must
        // block GoBack has to implement IRouterPageLifecycle.CanNavigatedAway itself.
        return true;
    }

    /// <summary>
    /// 当页面即将离开时调用（生命周期方法）
    /// <para>此方法在页面离开之前调用，适合用于资源释放和清理工作</para>
    /// </summary>
    public virtual void OnNavigatedAway()
    {
    }
}
