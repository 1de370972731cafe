/*
 * Drives navigation in a WPF Frame by route key: routes map to page types registered in a
 * Microsoft DI container, pages come from an LRU cache or the container, their view model is
 * resolved and set as DataContext, and the Frame navigates. The Frame's Navigating and Navigated
 * events drive OnPageHide, OnNavigatedTo and OnPageShow, while GoBack and ClearFrame send
 * OnNavigatedAway themselves. The Frame Tag is shared between GoBack and the Navigating handler so
 * only code-started back navigation passes. RegisterRoute must run before navigating to a route,
 * since each call rebuilds the provider used to resolve pages.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Extensions.DependencyInjection;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.Cache;
using Brireria.Base.FrameRouter.Service;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.FrameRouter.Views;
using Brireria.Base.Log;

namespace Brireria.Base.FrameRouter.Navigation;

/// <summary>
/// 页面启动类型枚举
/// </summary>
public enum RouterPageStartType
{
    /// <summary>
    /// 新建页面（默认）
    /// <para>每次导航都会创建新的页面实例</para>
    /// </summary>
    New = 0,
    
    /// <summary>
    /// 单例模式
    /// <para>同一页面类型只保留一个实例，重复导航时会复用已有实例</para>
    /// </summary>
    SingleTop = 1
}

/// <summary>
/// 导航路由器类
/// <para>WPF Frame导航管理器实现</para>
/// <para>功能说明：</para>
/// <para>1. IOC依赖注入：使用Microsoft.Extensions.DependencyInjection实现服务的依赖注入和管理</para>
/// <para>2. 生命周期管理：完整的页面和ViewModel生命周期管理</para>
/// <para>3. 页面缓存策略：支持LRU缓存策略提高性能</para>
/// <para>4. 权限控制机制：支持页面级别的权限控制</para>
/// <para>5. 单例页面支持：支持页面单例模式，避免重复创建</para>
/// <para>6. 快速失败处理：及时发现和处理配置错误</para>
/// <para>7. ViewModel生命周期同步：页面和ViewModel的生命周期保持同步</para>
/// <para>8. 导航事件生命周期钩子：提供完整的导航事件生命周期管理</para>
/// </summary>
public class NavigationRouter : IDisposable
{
    /// <summary>
    /// 依赖注入服务提供者
    /// </summary>
    private IServiceProvider _serviceProvider;
    
    /// <summary>
    /// 页面权限认证服务
    /// </summary>
    private readonly IPageAuthService _authService;
    
    /// <summary>
    /// 页面缓存策略
    /// </summary>
    private readonly IPageCacheStrategy _pageCacheStrategy = new LRUCacheStrategy(5);
    
    /// <summary>
    /// 关联的WPF Frame控件
    /// </summary>
    private readonly Frame _frame;
    
    /// <summary>
    /// 路由映射表（路由名称 -> 页面模型）
    /// </summary>
    private readonly Dictionary<object, RouterPageModel> _routes;
    
    /// <summary>
    /// 服务集合
    /// </summary>
    private readonly ServiceCollection _services = new ServiceCollection();
    
    /// <summary>
    /// 返回操作标记（用于区分正常导航和返回操作）
    /// </summary>
    private readonly string _tagCodeGoBack = "codeGoBack";
    
    /// <summary>
    /// 返回操作最大嵌套数（防止无限循环）
    /// </summary>
    private readonly int _goBackMaxCount = 10;

    /// <summary>
    /// NavigationRouter构造函数
    /// </summary>
    /// <param name="frame">关联的WPF Frame控件</param>
    public NavigationRouter(Frame frame, IPageAuthService authService = null)
    {
        _frame = frame;
        // Giving the Frame its own journal makes CanGoBack, GoBack and RemoveBackEntry act on this
        // Frame's history, which the back-stack trimming in SetHomeRoute and ClearFrame works on.
        _frame.JournalOwnership = JournalOwnership.OwnsJournal;
        frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
        // Built empty here so the provider is not null before the first RegisterRoute, which
        // rebuilds it on each call.
        _serviceProvider = _services.BuildServiceProvider();
        _authService = authService;
        _routes = new Dictionary<object, RouterPageModel>();
        // 注册导航事件处理
        WeakEventManager<Frame, NavigatingCancelEventArgs>.AddHandler(_frame, "Navigating", OnFrameNavigating);
        WeakEventManager<Frame, NavigationEventArgs>.AddHandler(_frame, "Navigated", OnFrameNavigated);
        Attached();
    }

    /// <summary>
    /// Frame导航完成事件处理
    /// <para>当页面导航完成后调用，用于触发页面的OnNavigatedTo和OnPageShow生命周期方法</para>
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="e">导航事件参数</param>
    private void OnFrameNavigated(object sender, NavigationEventArgs e)
    {
        // ExtraData carries the dictionary passed to Frame.Navigate in OnPageNavigated; any other
        // value becomes null.
        var data = e.ExtraData as Dictionary<string, object>;
        if (e.Content is IRouterPageLifecycle page)
        {
            page.OnNavigatedTo(data);
            page.OnPageShow();
        }

        // After Navigated, the Frame's content is the page just shown, so this reaches the
        // arriving view model.
        var targetContent = _frame.Content as FrameworkElement;
        if (targetContent != null &&
            targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
        {
            viewModelLifecycle.OnNavigatedTo(data);
            viewModelLifecycle.OnPageShow();
        }
    }

    /// <summary>
    /// Frame导航开始事件处理
    /// <para>导航开始时调用，支持手动返回操作的特殊处理</para>
    /// <para>当导航模式为Back时，检查返回操作是否由代码触发：</para>
    /// <para>- 如果是代码触发的返回操作，允许执行</para>
    /// <para>- 如果是用户手动触发的返回操作，阻止导航（取消导航）</para>
    /// </summary>
    /// <param name="sender">事件发送者（Frame控件实例）</param>
    /// <param name="e">导航事件参数（包含目标页面和导航模式信息）</param>
    private void OnFrameNavigating(object sender, NavigatingCancelEventArgs e)
    {
        if (e.NavigationMode == NavigationMode.Back)
        {
            // Only GoBack sets the codeGoBack mark, so a Back navigation started any other way is
            // cancelled before any hide callbacks run.
            if (!Equals(_frame.Tag, _tagCodeGoBack))
            {
                // 用户手动触发的返回操作
                e.Cancel = true; // 阻止用户手动触发的返回操作
                return;
            }
        }

        // Clearing the tag on every navigation that passes the check means one GoBack call lets
        // one Back navigation through.
        _frame.Tag = "";
        if (_frame.Content is IRouterPageLifecycle page)
        {
            page.OnPageHide();
        }

        FrameworkElement targetContent = _frame.Content as FrameworkElement;
        if (targetContent != null &&
            targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
        {
            viewModelLifecycle.OnPageHide();
        }
    }

    /// <summary>
    /// 注册路由
    /// </summary>
    /// <param name="routeName">路由名称（支持字符串、枚举等任意类型）</param>
    /// <param name="pageType">页面类型</param>
    /// <param name="startType">启动类型（新建或单例）</param>
    public void RegisterRoute(object routeName, Type pageType,
        RouterPageStartType startType = RouterPageStartType.SingleTop)
    {
        // Registering a route name again overwrites the map entry but appends another service
        // descriptor; GetService resolves the last one added.
        _routes[routeName] = new RouterPageModel(pageType, startType);
        // 计算生命周期：根据导航类型动态调整
        // 新建页面：每次导航都创建新实例
        // 单例页面：使用Scoped生命周期，在同一个请求域内使用同一个实例
        if (startType == RouterPageStartType.New)
        {
            _services.AddTransient(pageType);
        }
        else
        {
            // Resolved from the root provider, a Scoped type yields one instance per built
            // provider, so instances resolved before a later RegisterRoute are not reused after
            // the rebuild.
            _services.AddScoped(pageType);
        }


        // The view model takes the page's lifetime, so a SingleTop page and its view model are
        // both Scoped and a New page gets a fresh Transient view model.
        var injectView =
            pageType.GetCustomAttributes(typeof(InjectViewModel), true).FirstOrDefault() as InjectViewModel;
        if (injectView != null)
        {
            if (startType == RouterPageStartType.New)
            {
                _services.AddTransient(injectView.ViewModelType);
            }
            else
            {
                _services.AddScoped(injectView.ViewModelType);
            }
        }

        _serviceProvider = _services.BuildServiceProvider();
    }

    /// <summary>
    /// 设置主页路由
    /// <para>导航到指定路由作为应用程序主页</para>
    /// <para>会清除Frame的导航历史</para>
    /// </summary>
    /// <param name="routeName">路由名称（支持字符串、枚举等任意类型）</param>
    /// <param name="isClearCache">当前页面不是该路由时是否重新设置主页</param>
    /// <exception cref="ArgumentException">路由名称未注册时抛出异常</exception>
    public async void SetHomeRoute(object routeName, bool isClearCache = false)
    {
        // Example: no content or no back history makes isEmpty true; showing route A with history
        // and calling with B and isClearCache true makes isClear true; with isClearCache false
        // nothing navigates and only the log line runs.
        var isEmpty = _frame.Content == null || _frame.CanGoBack == false;
        var isClear = _frame.Content != null && !Equals(GetCurrentRoute(), routeName) && isClearCache;
        if (isEmpty || isClear)
        {
            // Passing false keeps the cache, so the home page can come back from the LRU cache
            // instead of being created again.
            this.ClearFrame(false);
            await NavigateTo(routeName, null, null);
            // Removes up to ten back entries so the home page becomes the first entry of the
            // journal.
            WhileByMaxCount(() => _frame.CanGoBack,
                () => _frame.RemoveBackEntry(),
                _goBackMaxCount);
            return;
        }

        NLogHelper.LogInfo($"SetHomeRoute {routeName} {isEmpty} {isClear} {isClearCache}", "SetHomeRoute");
    }

    /// <summary>
    /// 判断能否跳转
    /// </summary>
    /// <param name="routeName">路由名称</param>
    /// <returns>是否允许跳转</returns>
    public Task<bool> CanNavigateTo(object routeName)
    {
        // An unknown route name yields false here instead of the ArgumentException NavigateTo
        // throws.
        if (_routes.TryGetValue(routeName, out var pageModel))
        {
            return CanNavigateTo(pageModel);
        }

        return Task.FromResult(false);
    }

    private async Task<bool> CanNavigateTo(RouterPageModel pageModel, INavigateAuthService navigateAuthService = null)
    {
        // A caller-supplied navigation service replaces the attribute check entirely, so
        // RequiresAuth is not consulted.
        if (navigateAuthService != null)
        {
            return await navigateAuthService.Auth();
        }

        // isAuth first means the page carries RequiresAuth, then, after the check, that access was
        // refused; true at the end blocks navigation.
        var isAuth = pageModel.PageType
                .GetCustomAttributes(typeof(RequiresAuthAttribute), true).FirstOrDefault() is
            RequiresAuthAttribute;

        if (isAuth)
        {
            // Example: a RequiresAuth page with no IPageAuthService given to the constructor makes
            // CheckPageAuthFromUser return false, so isAuth stays true and the page is refused.
            isAuth = !await CheckPageAuthFromUser(pageModel.PageType);
        }

        if (isAuth)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 导航到指定路由
    /// <para>支持传递参数到目标页面的OnNavigatedTo方法</para>
    /// </summary>
    /// <param name="routeName">路由名称（支持字符串、枚举等任意类型）</param>
    /// <param name="parameter">导航参数字典（可选）</param>
    /// <exception cref="ArgumentException">路由名称未注册时抛出异常</exception>
    public async Task<object> NavigateTo(object routeName, Dictionary<string, object> parameter = null,
        INavigateAuthService navigateAuthService = null)
    {
        if (_routes.TryGetValue(routeName, out var pageModel))
        {
            return await NavigateToInner(pageModel, parameter, navigateAuthService);
        }

        throw new ArgumentException($"路由 '{routeName}' 未注册");
    }

    /// <summary>
    /// 导航到指定路由的内部实现
    /// </summary>
    /// <param name="pageModel">页面模型</param>
    /// <param name="parameter">导航参数字典</param>
    /// <param name="navigateAuthService">导航权限认证服务（可选）</param>
    /// <exception cref="InvalidOperationException">页面实例创建失败时抛出异常</exception>
    private async Task<object> NavigateToInner(RouterPageModel pageModel, Dictionary<string, object> parameter = null,
        INavigateAuthService navigateAuthService = null)
    {
        if (await CanNavigateTo(pageModel, navigateAuthService))
        {
            // 创建新页面实例
            var page = this.CreatePageInstance(pageModel);
            OnPageNavigated(page, parameter);
            return page;
        }

        // When refused, the Frame is not touched and the page already shown, or null, is returned.
        return GetCurrentPage();
    }

    /// <summary>
    /// 跳转到页面
    /// </summary>
    /// <param name="page">目标页面实例</param>
    /// <param name="parameter">导航参数字典</param>
    private void OnPageNavigated(object page, Dictionary<string, object> parameter)
    {
        // Frame.Navigate passes the dictionary as ExtraData, which OnFrameNavigated hands to
        // OnNavigatedTo on the page and view model.
        _frame.Navigate(page, parameter);
    }

    /// <summary>
    /// 创建页面实例
    /// </summary>
    /// <param name="pageModel">页面模型</param>
    /// <returns>页面实例</returns>
    /// <exception cref="InvalidOperationException">页面或视图模型实例创建失败时抛出异常</exception>
    private object CreatePageInstance(RouterPageModel pageModel)
    {
        object page;
        // TryGet runs even for New pages and refreshes that type's recency; a New page then still
        // falls through to a fresh instance, which Put stores over the cached one.
        if (_pageCacheStrategy.TryGet(pageModel.PageType, out var service) &&
            pageModel.PageStartType != RouterPageStartType.New)
        {
            page = service;
        }
        else
        {
            // GetService returns null for an unregistered type; types reached through NavigateTo
            // were registered by RegisterRoute.
            var newPage = _serviceProvider.GetService(pageModel.PageType);
            if (newPage == null)
                throw new InvalidOperationException("无法创建页面实例: " + pageModel.PageType.Name);
            _pageCacheStrategy.Put(pageModel.PageType, newPage);
            page = newPage;
        }

        var injectView =
            pageModel.PageType
                    .GetCustomAttributes(typeof(InjectViewModel), true).FirstOrDefault() as
                InjectViewModel;
        if (injectView != null)
        {
            // The view model is resolved on every navigation, cached page or not: the same Scoped
            // instance for SingleTop, a new Transient one for New.
            var vm = _serviceProvider.GetService(injectView.ViewModelType);
            if (vm == null)
                throw new InvalidOperationException("无法创建视图模型实例: " + injectView.ViewModelType.Name);
            // 使用反射设置视图模型
            pageModel.PageType.GetProperty("DataContext")?.SetValue(page, vm);
        }

        return page;
    }


    private object GetCurrentRoute()
    {
        var currRoute = _frame.Content;
        // Matching is by page type, so the first route whose type equals the content's type wins;
        // with no content or no match the key "home" is returned.
        foreach (var route in _routes)
        {
            if (route.Value.PageType == currRoute?.GetType())
            {
                return route.Key;
            }
        }

        return "home";
    }

    /// <summary>
    /// 获取当前页面
    /// </summary>
    /// <returns>当前页面实例，如果没有当前页面则返回null</returns>
    public Page GetCurrentPage()
    {
        return _frame.Content as Page;
    }

    /// <summary>
    /// 执行返回操作
    /// <para>返回到上一个页面，会触发页面的OnNavigatedAway生命周期方法</para>
    /// </summary>
    public void GoBack()
    {
        if (FrameCanGoBack())
        {
            // OnNavigatedAway runs while the page is still current; OnPageHide follows from the
            // Navigating handler once the Frame starts moving back.
            var content = _frame.Content;
            if (content is IRouterPageLifecycle page)
            {
                page.OnNavigatedAway();
            }

            var targetContent = content as FrameworkElement;
            if (targetContent != null &&
                targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
            {
                viewModelLifecycle.OnNavigatedAway();
            }
            _frame.Tag = _tagCodeGoBack; // 设置标记，表示这是由代码触发的返回操作
            // The tag is set first because the Navigating handler reads it during this call's Back
            // navigation.
            _frame.GoBack();
        }
    }

    private void ClearFrame(bool clearCache = true)
    {
        var currContent = _frame.Content;
        if (currContent != null)
        {
            if (currContent is IRouterPageLifecycle page)
            {
                page.OnNavigatedAway();
            }

            var targetContent = currContent as FrameworkElement;
            if (targetContent != null &&
                targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
            {
                viewModelLifecycle.OnNavigatedAway();
            }
        }
        // Removes up to ten back entries before the content is cleared, leaving the Frame without
        // history or page.
        WhileByMaxCount(() => _frame.CanGoBack,
                () => _frame.RemoveBackEntry(),
                _goBackMaxCount);
        _frame.Content = null;
        if (clearCache)
        {
            _pageCacheStrategy.Clear();
        }
        else
        {
            // With the cache kept, every other cached page also gets OnNavigatedAway but stays
            // cached and undisposed; the current page is skipped because it was notified above.
            var allData = _pageCacheStrategy.GetAllCached();
            foreach (var pageTypeData in allData)
            {
                var pageType = pageTypeData.Item1;
                var pageObj = pageTypeData.Item2;
                if (pageType == null || pageObj == null) continue;
                if (pageObj == currContent) continue;
                if (pageObj is IRouterPageLifecycle page)
                {
                    page.OnNavigatedAway();
                }

                var targetContent = pageObj as FrameworkElement;
                if (targetContent != null &&
                    targetContent.DataContext is IRouterViewModelLifecycle viewModelLifecycle)
                {
                    viewModelLifecycle.OnNavigatedAway();
                }
            }
        }
    }


    /// <summary>
    /// 回到主页
    /// </summary>
    public void GoHome()
    {
        // GoBack repeats while FrameCanGoBack holds, at most ten times; a page or view model
        // returning false from CanNavigatedAway stops the loop.
        WhileByMaxCount(() => FrameCanGoBack(),
            () => GoBack(),
            _goBackMaxCount);
    }


    /// <summary>
    /// 判断是否可以返回
    /// </summary>
    /// <returns>是否可以返回</returns>
    private bool FrameCanGoBack()
    {
        var canGoBack = _frame.CanGoBack;
        var content = _frame.Content;
        // Content that does not implement the page lifecycle interface is allowed to leave.
        var isAllowLeavePage = content is not IRouterPageLifecycle page || page.CanNavigatedAway();
        var targetContent = content as FrameworkElement;
        // Content that is not a FrameworkElement, null included, makes this false, so back
        // navigation is refused in that case.
        var isAllowLeaveViewModel = targetContent != null &&
                                    (targetContent.DataContext is not IRouterViewModelLifecycle vmLifecycle ||
                                     vmLifecycle.CanNavigatedAway());
        return canGoBack && isAllowLeavePage && isAllowLeaveViewModel;
    }

    /// <summary>
    /// 使用用户默认认证服务检查页面认证
    /// <para>通过全局配置的认证服务检查指定页面是否被授权访问</para>
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>是否授权</returns>
    private async Task<bool> CheckPageAuthFromUser(Type pageType)
    {
        // Without the global service, every page marked RequiresAuth counts as unauthorized.
        if (_authService == null)
        {
            return false;
        }

        var authAction = GetPageAuthAction(pageType);
        if (authAction == null)
        {
            return false;
        }

        return await _authService.OnAuthAction(authAction);
    }

    /// <summary>
    /// 获取页面的认证操作类型
    /// <para>从页面的RequiresAuthAttribute特性中提取IPageAuthAction实现类型</para>
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <returns>页面认证操作实例，如果未找到则返回null</returns>
    private IPageAuthAction GetPageAuthAction(Type pageType)
    {
        var rea =
            pageType.GetCustomAttributes(typeof(RequiresAuthAttribute), true).FirstOrDefault() as
                RequiresAuthAttribute;
        if (rea != null)
        {
            // A new auth action is created on each check and needs a public parameterless
            // constructor; the attribute constructor has already checked the type implements
            // IPageAuthAction.
            return Activator.CreateInstance(rea.AuthClassType) as IPageAuthAction;
        }


        return null;
    }

    /// <summary>
    /// 自动调用
    /// </summary>
    void Attached()
    {
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Detached()
    {
        // Unlike Dispose, this keeps cached pages undisposed and leaves the event handlers
        // attached.
        ClearFrame(false);
    }

    /// <summary>
    /// 清理资源
    /// <para>释放所有资源，包括：</para>
    /// <para>1. 清理页面和ViewModel</para>
    /// <para>2. 清理页面缓存</para>
    /// <para>3. 取消Frame事件订阅</para>
    /// </summary>
    public void Dispose()
    {
        // The default clearCache of true sends every cached page through the cache's Clear, which
        // disposes IDisposable pages.
        ClearFrame();
        
        // 清理Frame事件订阅
        ClearFrameEventSubscriptions();
    }



    /// <summary>
    /// 清理Frame事件订阅
    /// </summary>
    private void ClearFrameEventSubscriptions()
    {
        WeakEventManager<Frame, NavigatingCancelEventArgs>.RemoveHandler(_frame, "Navigating", OnFrameNavigating);
        WeakEventManager<Frame, NavigationEventArgs>.RemoveHandler(_frame, "Navigated", OnFrameNavigated);
    }

    /// <summary>
    /// The action runs at most maxCount times: with maxCount 10 and a condition that stays true it
    /// runs 10 times, and maxCount 0 still runs it once because the count is checked after the
    /// action.
    /// </summary>
    private void WhileByMaxCount(Func<bool> condition, Action action, int maxCount)
    {
        while (condition.Invoke())
        {
            action.Invoke();
            maxCount--;
            if (maxCount <= 0)
            {
                break;
            }
        }
    }
}

/// <summary>
/// 路由器内部使用的页面模型类
/// <para>存储路由对应的页面类型和启动类型信息</para>
/// <para>这是一个内部类，不对外公开</para>
/// </summary>
class RouterPageModel
{
    /// <summary>
    /// 页面类型
    /// </summary>
    public readonly Type PageType;
    
    /// <summary>
    /// 页面启动类型（新建或单例）
    /// </summary>
    public readonly RouterPageStartType PageStartType;

    /// <summary>
    /// RouterPageModel构造函数
    /// </summary>
    /// <param name="pageType">页面类型</param>
    /// <param name="pageStartType">页面启动类型</param>
    public RouterPageModel(Type pageType, RouterPageStartType pageStartType)
    {
        PageType = pageType;
        PageStartType = pageStartType;
    }
}
