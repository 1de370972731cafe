/*
 * Base for views that follow the device tree selection, which is delivered on the
 * "SelectDeviceTreeItem" message topic. A selection marks the new tree item as selected and clears
 * the old one. It then calls the subclass hook and moves a per-device "DeviceStatusChanged"+SN
 * subscription from the old device to the new one. Status messages for the selected device are
 * sorted into login, logout or other-change hooks. The selection subscription is made once,
 * guarded by _isSubscribed, either deferred from the constructor at Loaded priority or in
 * OnLoaded. OnUnLoad removes it and resets the guard.
 */
using Base.MessageCenter;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;

namespace Brireria.UI.Common.ViewModel
{
    public abstract class UiDeviceSelectedViewModel : LifecycleViewModelBase
    {
        /// <summary>
        /// 选中的dataGridDevice
        /// </summary>
        private TreeItemModel? _selectedTreeItemModel;

        //是否订阅了设备列表
        private bool _isSubscribed;

        /// <summary>
        /// 子类需要实现的方法
        /// </summary>
        protected abstract void OnTreeItemSelectChanged(TreeItemModel? model);

        /// <summary>
        /// With needLoad false no subscription is made here; it then happens only when OnLoaded
        /// runs.
        /// </summary>
        protected UiDeviceSelectedViewModel(bool needLoad = true)
        {
            if (needLoad)
            {
                //立即加载
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    SubscribeEvent();
                }, true, System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Null message data clears the selection. Data of any type other than TreeItemModel is
        /// ignored.
        /// </summary>
        private void OnSelectDeviceTreeItemAction(object? sender, MessageEventArgs message)
        {
            if (message.Data == null)
            {
                OnSelectDeviceTreeItem(null);
                return;
            }

            if (message.Data is TreeItemModel treeItemModel)
            {
                OnSelectDeviceTreeItem(treeItemModel);
            }
        }

        private void SubscribeEvent()
        {
            if (_isSubscribed)
            {
                return;
            }
            _isSubscribed = true;

            MessageCenter.Instance.Subscribe(
                "SelectDeviceTreeItem",
                OnSelectDeviceTreeItemAction, true,
                System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        public TreeItemModel? SelectedTreeItemModel
        {
            get { return _selectedTreeItemModel; }
            // The previous item is deselected before the new one is marked. Assigning the same
            // item again therefore ends with it selected. IsItemSelected is changed even when
            // SetProperty finds the value unchanged.
            set
            {
                if (_selectedTreeItemModel != null)
                {
                    _selectedTreeItemModel.IsItemSelected = false;
                }
                if (value != null)
                {
                    value.IsItemSelected = true;
                }

                SetProperty(ref _selectedTreeItemModel, value);
            }
        }

        /// <summary>
        /// 选中的设备界面变化
        /// </summary>
        protected void OnSelectDeviceTreeItem(TreeItemModel? model)
        {
            try
            {
                // The old item is captured before assignment, because RegisterDeviceStatusListener
                // needs it to drop the old device's status subscription. Any exception from the
                // hook or the listener swap is logged and not rethrown.
                var oldSelectTreeItem = SelectedTreeItemModel;
                SelectedTreeItemModel = model;
                OnTreeItemSelectChanged(model);
                RegisterDeviceStatusListener(oldSelectTreeItem,model);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"SelectDeviceTreeItem Message process error", ex);
            }
        }

        private void RegisterDeviceStatusListener(TreeItemModel? oldSelectTreeItem, TreeItemModel? model)
        {
            if (oldSelectTreeItem is TreeDeviceItemModel old)
            {
                MessageCenter.Instance.Unsubscribe("DeviceStatusChanged" + old.SN, DeviceTreeItemStatusChanged);
            }

            if (model is TreeDeviceItemModel selectedTreeDeviceItemModel)
            {
                // Unsubscribing first keeps a single handler when the same device is selected
                // again.
                MessageCenter.Instance.Unsubscribe("DeviceStatusChanged" + selectedTreeDeviceItemModel.SN, DeviceTreeItemStatusChanged);
                MessageCenter.Instance.Subscribe("DeviceStatusChanged" + selectedTreeDeviceItemModel.SN, 
                    DeviceTreeItemStatusChanged, false, System.Windows.Threading.DispatcherPriority.DataBind);
            }
        }

        /// <summary>
        /// 当前选中设备的某个属性变化时返回，只有包含当前设备在内，设备登录、退出状态变更啊，才返回
        /// </summary>
        private void DeviceTreeItemStatusChanged(object? sender, MessageEventArgs e)
        {
            //设备登录和退出的时候通知
            var newDevice = e.Data as DeviceModel;
            // Both the new and the old DeviceModel are required; a message with either one missing
            // is dropped.
            if (newDevice == null)
            {
                return;
            }

            var oldDevice = e.OldData as DeviceModel;
            if (oldDevice == null)
            {
                return;
            }

            // Only messages for the currently selected device matter. A message for an SN that is
            // no longer selected does nothing.
            if (SelectedTreeItemModel is TreeDeviceItemModel selectTreeDeviceItemModel && selectTreeDeviceItemModel.SN == newDevice.Sn)
            {
                //处理设备登录或者退出状态变更的状态，其他内部状态影响不了界面
                if (oldDevice.Status == DeviceStatus.Offline && newDevice.Status == DeviceStatus.OnlineLogged)
                {
                    //归属设备登录成功
                    OnTreeDeviceItemLogined(selectTreeDeviceItemModel, oldDevice.Status);
                }
                else if (oldDevice.Status == DeviceStatus.OnlineLogged && newDevice.Status == DeviceStatus.Offline)
                {
                    //归属设备退出登录
                    OnTreeDeviceItemLogout(selectTreeDeviceItemModel, oldDevice.Status);
                }
                else
                {
                    //其他状态未变时刷新截屏
                    OnTreeDeviceItemStatusChanged(newDevice);
                }
            }
        }

        /// <summary>
        /// 树节点设备在线
        /// </summary>
        protected virtual void OnTreeDeviceItemLogined(TreeDeviceItemModel treeDeviceItemModel, DeviceStatus oldDeviceStatus)
        {
            // By default a login is handled as a fresh selection of the same item, so the subclass
            // reloads its content.
            OnTreeItemSelectChanged(treeDeviceItemModel);
        }

        /// <summary>
        /// 设备退出登录
        /// </summary>
        protected virtual void OnTreeDeviceItemLogout(TreeDeviceItemModel treeDeviceItemModel, DeviceStatus oldDeviceStatus)
        {
        }

        /// <summary>
        /// 设备在线的情况下状态修改，比如g更改为z
        /// </summary>
        protected virtual void OnTreeDeviceItemStatusChanged(DeviceModel? device)
        {
        }

        /// <summary>
        /// 界面的析构函数
        /// </summary>
        ~UiDeviceSelectedViewModel()
        {
            // The finalizer runs the same teardown as an explicit unload.
            OnUnLoad();
        }

        /// <summary>
        /// 实例化界面或者禁用界面之后会执行，并重新激活界面
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            SubscribeEvent();
        }

        /// <summary>
        /// 隐藏界面时会执行
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            // Resetting the guard lets the next OnLoaded subscribe again.
            _isSubscribed = false;
            MessageCenter.Instance.Unsubscribe("SelectDeviceTreeItem", OnSelectDeviceTreeItemAction);
            MessageCenter.Instance.Unsubscribe("DeviceStatusChanged" + SelectedTreeItemModel?.SN, DeviceTreeItemStatusChanged);
        }
    }
}
