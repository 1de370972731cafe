/*
 * Keeps one shared instance that holds separate NavigationRouter objects for several frames; each
 * router is created by its Init method and disposed and cleared by its Reset method. Most Init
 * methods dispose any existing router before creating a new one for the given frame, but
 * InitMainBasePageRouter keeps an existing router and ignores the new frame. Reset calls cascade
 * from outer to inner routers: ResetMainRouter resets the base page router, which resets the
 * monitor router, which resets the monitor home setting router. The group monitor router is reset
 * only by its own method.
 */
using Brireria.Base.FrameRouter.Navigation;
using Brireria.Base.FrameRouter.Service;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component
{
    public class RouterManager
    {
        private static RouterManager? _instance;
        /// <summary>
        /// Created on first access; every later access returns the same object.
        /// </summary>
        public static RouterManager Instance => _instance ?? (_instance = new RouterManager());

        //编辑模式-MainWindow路由
        public void InitMainRouter(Frame frame, IPageAuthService? authService = null)
        {
            // The previous router is disposed before the property is replaced, so this class holds
            // only one main router at a time.
            MainWindowRouter?.Dispose();
            MainWindowRouter = new NavigationRouter(frame, authService);
        }

        public NavigationRouter? MainWindowRouter { get; private set; }

        public void ResetMainRouter()
        {
            ResetMainBasePageRouter();
            MainWindowRouter?.Dispose();
            MainWindowRouter = null;
        }

        //单机监控-MainWindow路由
        public void InitMonitorRouter(Frame frame, IPageAuthService? authService = null)
        {
            MonitorRouter?.Dispose();
            MonitorRouter = new NavigationRouter(frame, authService);
        }

        public NavigationRouter? MonitorRouter { get; private set; }

        /// <summary>
        /// 单机主页全屏监控页路由
        /// </summary>
        public void ResetMonitorRouter()
        {
            ResetMonitorHomeSettingRouter();
            MonitorRouter?.Dispose();
            MonitorRouter = null;
        }

        /// <summary>
        /// 单机监控-编辑模式-首页窗口内的路由
        /// </summary>
        public void InitMonitorHomeSettingRouter(Frame frame, IPageAuthService? authService = null)
        {
            MonitorHomeSettingRouter?.Dispose();
            MonitorHomeSettingRouter = new NavigationRouter(frame, authService);
        }

        public NavigationRouter? MonitorHomeSettingRouter { get; private set; }

        /// <summary>
        /// 单机首页切换页面或退出路由
        /// </summary>
        public void ResetMonitorHomeSettingRouter()
        {
            MonitorHomeSettingRouter?.Dispose();
            MonitorHomeSettingRouter = null;
        }

        //群控编辑
        /// <summary>
        /// 群控监控-编辑模式-首页窗口内的路由
        /// </summary>
        public void InitGroupMonitorHomeSettingRouter(Frame frame, IPageAuthService? authService = null)
        {
            GroupMonitorHomeSettingRouter?.Dispose();
            GroupMonitorHomeSettingRouter = new NavigationRouter(frame, authService);
        }

        public NavigationRouter? GroupMonitorHomeSettingRouter { get; private set; }

        /// <summary>
        /// 群控监控首页切换页面或退出路由
        /// </summary>
        public void ResetGroupMonitorHomeSettingRouter()
        {
            GroupMonitorHomeSettingRouter?.Dispose();
            GroupMonitorHomeSettingRouter = null;
        }

        public void InitMainBasePageRouter(Frame frame, IPageAuthService? authService = null)
        {
            // An existing router stays in place, so a second call with a different frame has no
            // effect until ResetMainBasePageRouter clears it.
            MainBasePageRouter ??= new NavigationRouter(frame, authService);
        }

        public NavigationRouter? MainBasePageRouter { get; private set; }

        /// <summary>
        /// 切换主页到菜单页面或销毁路由
        /// </summary>
        public void ResetMainBasePageRouter()
        {
            ResetMonitorRouter();
            MainBasePageRouter?.Dispose();
            MainBasePageRouter = null;
        }
    }
}
