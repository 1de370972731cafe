/*
 * Drives the monitor home page by passing tree selection changes on to its program sub-view-model
 * and by managing the home-setting router. OnLoaded registers the settings page and the settings
 * details page, then sets the settings page as home. OnUnLoad disposes that router before the base
 * unload runs.
 */
using Brireria.Bll.Model.Device;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Network.WebSocket;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Bll.Device.Monitor;
using Brireria.Base.Log;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.View.Home;

namespace Brireria.UI.MonitorControl.ViewModel
{
    public class MonitorHomeViewModel:UiDeviceSelectedViewModel
    {
     
        public MonitorHomeViewModel():base(true)
        {
          
        }
        /// <summary>
        /// This is assigned from outside; while it is null, selection changes are dropped.
        /// </summary>
        public MonitorHomeProgramViewModel HomeProgramViewModel { get; set; }
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
           if(HomeProgramViewModel != null)
            {
                (HomeProgramViewModel as IDeviceChangedViewModel)?.OnTreeItemModelChanged(model);
            }
        }
        public override void OnLoaded()
        {
            base.OnLoaded();
            //注册首页路由
            RouterManager.Instance.MonitorHomeSettingRouter?.RegisterRoute(MonitorHomeSettingNavigationRouterName.MonitorHomeSetting, typeof(MonitorHomeSettingView), Base.FrameRouter.Navigation.RouterPageStartType.SingleTop);
          
            // The details page is registered with RouterPageStartType.New, while the settings page
            // uses SingleTop.
            RouterManager.Instance.MonitorHomeSettingRouter?.RegisterRoute(MonitorHomeSettingNavigationRouterName.MonitorHomeSettingDetails, typeof(MonitorHomeSettingDetailsView), Base.FrameRouter.Navigation.RouterPageStartType.New);
            RouterManager.Instance.MonitorHomeSettingRouter?.SetHomeRoute(MonitorHomeSettingNavigationRouterName.MonitorHomeSetting, false);
        }

        public override void OnUnLoad()
        {
            // The home-setting router is disposed first, and then base.OnUnLoad runs.
            RouterManager.Instance.MonitorHomeSettingRouter?.Dispose();
            base.OnUnLoad();
        }

    }
}
