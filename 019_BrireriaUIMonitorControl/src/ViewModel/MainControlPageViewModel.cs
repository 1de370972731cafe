/*
 * Connects the monitor-control main page to the device picked in the tree and to the monitor
 * router. When a device item is selected, that device is handed to every device-control service,
 * and a WebSocket handler is subscribed that writes incoming screen resolutions into the device
 * list. OnLoaded registers the monitor routes and sets the home route. OnUnLoad removes the
 * resolution subscription, using the same subscriber key that the selection handler used.
 */
using Microsoft.Win32;
using Brireria.Base.Log;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Control.ScreenConfig;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.View;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel
{
    public class MainControlPageViewModel : UiDeviceSelectedViewModel
    {
        ICommand _backCommand;
        /// <summary>
        /// The command is built the first time the getter runs and reused after that, and its
        /// can-execute check always returns true.
        /// </summary>
        public ICommand BackCommand => _backCommand??(_backCommand=new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<Object>(OnBackAction, p => true));
        public MainControlPageViewModel():base(false)
        {
        }

        void OnBackAction(Object obj)
        {
            // If no monitor router exists, the back action does nothing.
            RouterManager.Instance.MonitorRouter?.GoBack();
        }
        protected override void OnTreeItemSelectChanged(TreeItemModel treeItemModel)
        {
            // Only device items go on; any other kind of tree item is ignored.
            var deviceModel = treeItemModel as TreeDeviceItemModel;
            if (deviceModel != null)
            {
                BrightnessService.Instance.SetDeviceModel(deviceModel);
                ColorTemperatureService.Instance.SetDeviceModel(deviceModel);
                // PlayControlService and ScreenControlService get the inner DeviceModel, while the
                // other services get the tree item itself.
                PlayControlService.Instance.SetDeviceModel(deviceModel.DeviceModel);
                RebootService.Instance.SetDeviceModel(deviceModel);
                ScreenStatusService.Instance.SetDeviceModel(deviceModel);
                VideoSourceService.Instance.SetDeviceModel(deviceModel);
                PowerService.Instance.SetDeviceModel(deviceModel);
                ExternalDeviceService.Instance.SetDeviceModel(deviceModel);
                DisplayControlService.Instance.SetDeviceModel(deviceModel);
                ScreenControlService.Instance.SetDeviceModel(deviceModel.DeviceModel);
                NLogHelper.LogInfo("注册消息：分辨率");
                //注册屏幕分辨率
                DeviceWebSocketService.Instance.SetDeviceModel(deviceModel);
                DeviceWebSocketService.Instance.Subscribe(Core.Device.WebSocketChannel.Model.MessageTopic.screenSize, false,
                   (topic, sn, data) =>
                {
                    // deviceModel is the item captured when it was selected, so its status is read
                    // at the moment a message arrives, and messages are dropped unless it is
                    // OnlineLogged.
                    if (deviceModel != null && deviceModel.Status == brireria.Core.Device.Model.Device.DeviceStatus.OnlineLogged)
                    {
                        var model = deviceModel;
                        // Messages for a different serial number or topic are ignored.
                        if (model.DeviceModel.Sn != sn || topic != MessageTopic.screenSize.ToString())
                            return;
                        NLogHelper.LogInfo($"收到消息,分辨率:{System.Text.Encoding.UTF8.GetString(data.Span)}");
                        // The payload is decoded as UTF-8 JSON into WSMessage<ScreenSize>; state
                        // is null when the message or its data field is missing.
                        var state = Base.Utils.Helper.iJsonConvert.DeserializeObject<Base.Network.WebSocket.WSMessage<ScreenSize>>(System.Text.Encoding.UTF8.GetString(data.Span))?.data;
                        if (state == null)
                        {
                            NLogHelper.LogWarn($"收到消息,分辨率为空");
                            return;
                        }
                        NLogHelper.LogInfo($"收到消息,更新分辨率:{state.Width}-{state.Height}");
                        // The width and height are passed on unchanged, so a payload with Width
                        // 1920 and Height 1080 resets the device's screen size to 1920 by 1080.
                        DeviceListService.Instance.ResetScreenSize(model.DeviceModel, state.Width, state.Height);

                    }
                }, nameof(MonitorHomeViewModel));
            }
        }
        public override void OnLoaded()
        {
            base.OnLoaded();

            //注册首页路由
            RouterManager.Instance.MonitorRouter?.RegisterRoute(MonitorRouterName.MonitorHome, typeof(MonitorHomeView), Base.FrameRouter.Navigation.RouterPageStartType.SingleTop);
            // Both routes are registered before SetHomeRoute names MonitorHome as the home route.
            RouterManager.Instance.MonitorRouter?.RegisterRoute(MonitorRouterName.ScreenLedConfig, typeof(View.LEDScreen.LEDScreenConfigView), Base.FrameRouter.Navigation.RouterPageStartType.SingleTop);
            RouterManager.Instance.MonitorRouter?.SetHomeRoute(MonitorRouterName.MonitorHome, false);
        }

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            //注销屏幕分辨率监听
            NLogHelper.LogInfo("注销消息：分辨率");
            // Unsubscribes using the same topic and key that OnTreeItemSelectChanged subscribed
            // with.
            DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.screenSize, nameof(MonitorHomeViewModel));
        }
        public void UpdateUI()
        {
        }
    }
}
