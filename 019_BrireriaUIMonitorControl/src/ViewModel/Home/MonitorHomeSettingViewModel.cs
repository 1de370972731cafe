/*
 * Backs the settings home screen, which holds child view models supplied by
 * InitializeAllViewModels. On a device tree selection change it forwards the item on the UI
 * dispatcher to the children that implement IDeviceChangedViewModel, unless the item is a device
 * that is not logged in. The same change recomputes IsSupportLedScreenConifg from the device's
 * screen configuration. A message-center subscription re-raises IsHighLevelLogin, and leaving the
 * page empties the child list.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brireria.UI.MonitorControl.ViewModel.Home
{
    /// <summary>
    /// 监屏设置界面
    /// </summary>
    public class MonitorHomeSettingViewModel : UiDeviceSelectedViewModel, IRouterViewModelLifecycle
    {
        #region 属性
        /// <summary>
        /// 判断是否高级用户
        /// </summary>
        public bool IsHighLevelLogin => CommonAppConfig.IsHighLevelLogin;


        /// <summary>
        /// Recomputed on each selection change; the setter raises notification even when the value
        /// is unchanged.
        /// </summary>
        private bool _isSupportLedScreenConifg = false;
        public bool IsSupportLedScreenConifg 
        { 
            get=>_isSupportLedScreenConifg;
            set
            {
                _isSupportLedScreenConifg = value;
                RaisePropertyChanged(nameof(IsSupportLedScreenConifg));
            }
        }


        #endregion


        public MonitorHomeSettingViewModel() : base(needLoad: false)
        {
            // The handler only raises a property change; the getter reads CommonAppConfig each
            // time it runs.
            MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage", OnIsHighLevelLoginMessage);
        }


        private List<ViewModelBase> _viewModelList = new List<ViewModelBase>();
        public void InitializeAllViewModels(List<ViewModelBase> viewModelList)
        {
            // Keeps the caller's list by reference, not a copy, so the Clear in OnNavigatedAway
            // also empties the caller's list.
            _viewModelList = viewModelList;
        }

        #region IRouterViewModelLifecycle接口

        /// <summary>
        /// 空闲时跳转
        /// </summary>
        /// <param name="parameter"></param>
        public void OnNavigatedTo(Dictionary<string, object> parameter = null)
        {
        }

        /// <summary>
        /// 页面生命周期, 目前代表监屏应用程序整体的生命周期-显示
        /// </summary>
        public void OnPageShow()
        {

        }

        /// <summary>
        /// 页面生命周期, 目前代表监屏应用程序整体的生命周期-隐藏
        /// </summary>
        public void OnPageHide()
        {

        }

        /// <summary>
        /// 页面生命周期, 是否可以离开当前页面
        /// </summary>
        /// <returns></returns>
        public bool CanNavigatedAway()
        {
            return true;
        }
        /// <summary>
        /// 离开导航页面后跳转
        /// </summary>
        public void OnNavigatedAway()
        {
            // Empties the shared list, so later selection changes reach no child until
            // InitializeAllViewModels is called again.
            _viewModelList.Clear();
        }
        #endregion

        /// <summary>
        /// 设备发生改变后做的修改
        /// </summary>
        /// <param name="treeItemModel"></param>
        protected override void OnTreeItemSelectChanged(TreeItemModel treeItemModel)
        {
            // Children are notified inside this dispatcher callback. The method also sets
            // IsSupportLedScreenConifg, which is true only for a device whose model, SFConfig and
            // ConfigInfo are non-null, whose ScreenConfig reports IsSupport, and whose model id
            // check passes, whatever its online status.
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                // A device node that is not OnlineLogged is logged and skipped. A non-device item,
                // including null, is forwarded to every child.
                if (treeItemModel is TreeDeviceItemModel deviceItemModel && deviceItemModel.Status != brireria.Core.Device.Model.Device.DeviceStatus.OnlineLogged)
                {
                    NLogHelper.LogInfo($"MonitorHomeSettingViewModel OnTreeItemSelectChanged device status {deviceItemModel.Status}");
                    return;
                }

                foreach (var item in _viewModelList)
                {
                    if (item is IDeviceChangedViewModel deviceChangedVM)
                    {
                        deviceChangedVM.OnTreeItemModelChanged(treeItemModel);
                    }
                }
            });

            //判断显示哪些 
             IsSupportLedScreenConifg = (treeItemModel as TreeDeviceItemModel) != null && (treeItemModel as TreeDeviceItemModel).DeviceModel != null && (treeItemModel as TreeDeviceItemModel).DeviceModel.SFConfig != null && (treeItemModel as TreeDeviceItemModel).DeviceModel.SFConfig.ConfigInfo != null &&
                (treeItemModel as TreeDeviceItemModel).DeviceModel.SFConfig.ConfigInfo.ScreenConfig.IsSupport && brireria.Core.Device.Model.Device.DeviceModelExtension.IsSupportScreenConfigFromModelId((treeItemModel as TreeDeviceItemModel).DeviceModel);
        }
        /// <summary>
        /// The message's sender and arguments are not read.
        /// </summary>
        private void OnIsHighLevelLoginMessage(object sender, MessageEventArgs e)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsHighLevelLogin)));
        }
    }
}
