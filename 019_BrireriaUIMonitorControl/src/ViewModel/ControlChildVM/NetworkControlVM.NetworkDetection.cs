/*
 * Handles the Wi-Fi disconnect and add-network actions and the editable list of network-detection
 * addresses for a device's network settings view. Commands bound from the view edit rows of
 * NetworkDetectInfoList, and the list's collection and item events re-run CheckBtnEnable whenever
 * a row is added or removed or its Enable, Address or IsURLEdit value changes.
 * LoadNetworkDetectInfo fetches the addresses through NetWorkService, and GetNDValue rebuilds the
 * list on the UI thread and stores a deep-copied snapshot in NetworkDetectInfoListBack. Deleting
 * or toggling rows keeps at least one address enabled whenever the list is not empty.
 */
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using static Brireria.UI.Common.View.BatchOperationResultBox;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Rdm=Brireria.Core.Device.Control.NetWork.model;





namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM {
    public partial class NetworkControlVM : AbsSettingControlViewModel {
        /// <summary>
        /// Disconnects every network in WifiListConnect, one Disconnect call per entry with its own
        /// callback. When IsSpecificConnection reports a Wi-Fi-settings connection, a warning
        /// dialog runs first. On cancel, IsWifiOpen is flipped back so the switch shows its prior
        /// state again.
        /// </summary>
        public void OnMenuItemConnectedCommand(object arg) {
            if (WifiListConnect != null && WifiListConnect.Count > 0) {
                if (IsSpecificConnection((int)ConnectionCategory.WifiSettings)) {

                    ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"), ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () => {
                        for (int i = 0; i < WifiListConnect.Count; i++) {
                            // The name is copied into a per-iteration local so each asynchronous
                            // callback logs the network it was started for.
                            string wifiName = WifiListConnect[i].Name;
                            NLogHelper.LogDebug($"断开WIFI【{wifiName}】开始", nameof(OnMenuItemConnectedCommand));
                            NetWorkService.Instance.Disconnect(WifiListConnect[i].Name, (result) => {
                                // Each result is handled on its own, so a success popup appears
                                // once per network that disconnects. A failed or null result is
                                // only logged.
                                if (result != null && result.IsSuccess) {
                                    BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Success, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_DisconnectSuccess"), null, 3);
                                    NLogHelper.LogDebug($"断开WIFI【{wifiName}】成功", nameof(OnMenuItemConnectedCommand));
                                    return;
                                }
                                NLogHelper.LogDebug($"断开WIFI【{wifiName}】失败", nameof(OnMenuItemConnectedCommand));
                            }, null);
                        }
                    }, () => {
                        NLogHelper.LogDebug("用户取消更改Wi-Fi开关", nameof(OnMenuItemConnectedCommand));
                        // Undoes the switch change that opened this dialog, so the toggle matches
                        // the networks that stay connected.
                        IsWifiOpen = !IsWifiOpen;
                    });
                } else {
                    for (int i = 0; i < WifiListConnect.Count; i++) {
                        string wifiName = WifiListConnect[i].Name;
                        NLogHelper.LogDebug($"断开WIFI【{wifiName}】开始", nameof(OnMenuItemConnectedCommand));
                        NetWorkService.Instance.Disconnect(WifiListConnect[i].Name, (result) => {
                            if (result != null && result.IsSuccess) {
                                BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Success, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_DisconnectSuccess"), null, 3);
                                NLogHelper.LogDebug($"断开WIFI【{wifiName}】成功", nameof(OnMenuItemConnectedCommand));
                                return;
                            }
                            NLogHelper.LogDebug($"断开WIFI【{wifiName}】失败", nameof(OnMenuItemConnectedCommand));
                        }, null);
                    }
                }
                return;
            }
            // Reached only when there is nothing connected to disconnect.
            NLogHelper.LogDebug("断开连接,没有已连接的WIFI", nameof(OnMenuItemConnectedCommand));
        }


        public ICommand AddOtherWifi {
            get {
                // A new command object is built on every read, and it can always execute.
                return new DelegateCommand<object>(OnAddOtherWifi, (arg) => {
                    return true;
                });
            }
        }
        public void OnAddOtherWifi(object arg) {
            if (DeviceModel != null) {
                // The dialog is sized to the main window and owned by it, so it covers the main
                // window and stays in front of it.
                View.UserControlView.WiFiConnect window = new View.UserControlView.WiFiConnect {
                    Owner = Application.Current.MainWindow,
                    ResizeMode = ResizeMode.CanResize,
                    Width = Application.Current.MainWindow.ActualWidth,
                    Height = Application.Current.MainWindow.ActualHeight
                };
                (window.DataContext as WiFiConnectVM).deviceMpdel = DeviceModel;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the dialog closes, so this method returns only after the
                // user finishes or cancels.
                window.ShowDialog();
                return;
            }
            NLogHelper.LogInfo("OnAddOtherWifi DeviceModel == null", nameof(OnAddOtherWifi));
        }

        public ObservableCollection<NetworkDetectInfo> NetworkDetectInfoList {
            get { return _networkDetectInfoList; }
            set {
                // SetProperty has already stored the new list here, so the cleanup and the
                // subscription below act on the list now held in the field.
                if (SetProperty(ref _networkDetectInfoList, value)) {
                    // 清除列表项的事件订阅
                    ClearNetworkDetectInfoListHandlers();

                    // 订阅新列表集合变化
                    _networkDetectInfoList.CollectionChanged += NetworkDetectInfoList_CollectionChanged;

                    // 更新按钮状态
                    CheckBtnEnable();
                }
            }
        }
        /// <summary>
        /// 清除列表项的事件订阅
        /// </summary>
        private void ClearNetworkDetectInfoListHandlers() {
            // Removing a handler from an item it was never attached to does nothing, so calling
            // this on any list is harmless.
            foreach (var item in _networkDetectInfoList) {
                item.PropertyChanged -= NetworkDetectInfo_PropertyChanged;
            }
        }

        /// <summary>
        /// 网络检测列表集合变化事件处理
        /// </summary>
        private void NetworkDetectInfoList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // 取消旧项的事件订阅
            if (e.OldItems != null) {
                // A Clear raises a Reset with null OldItems and NewItems, so only the
                // CheckBtnEnable call at the end runs for it.
                foreach (var item in e.OldItems) {
                    var detectInfo = item as NetworkDetectInfo;
                    if (detectInfo != null) {
                        detectInfo.PropertyChanged -= NetworkDetectInfo_PropertyChanged;
                    }
                }
            }

            // 订阅新项的事件
            if (e.NewItems != null) {
                foreach (var item in e.NewItems) {
                    var detectInfo = item as NetworkDetectInfo;
                    if (detectInfo != null) {
                        detectInfo.PropertyChanged += NetworkDetectInfo_PropertyChanged;
                    }
                }
            }
            // Runs on every change, including each single Add during a rebuild.
            CheckBtnEnable();
        }

        /// <summary>
        /// 网络检测信息属性变更事件处理
        /// </summary>
        private void NetworkDetectInfo_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // 只关注会影响按钮状态的属性
            if (e.PropertyName == "Enable" || e.PropertyName == "Address" || e.PropertyName == "IsURLEdit") {
                // Other properties, such as ValidError, do not re-run the button check.
                CheckBtnEnable();
            }
        }

        /// <summary>
        /// 网络检测参数备份
        /// </summary>
        public ObservableCollection<NetworkDetectInfo> NetworkDetectInfoListBack {
            get { return _networkDetectInfoListBack; }
            // Filled only in GetNDValue, as deep copies of the rows fetched from the device, so
            // later edits to the live rows do not change it.
            set { SetProperty(ref _networkDetectInfoListBack, value); }
        }

        /// <summary>
        /// 选择行信息
        /// </summary>
        public NetworkDetectInfo SelectedNDInfo {
            get { return _selectedNDInfo; }
            set { SetProperty(ref _selectedNDInfo, value); }
        }

        /// <summary>
        /// 新增行索引
        /// </summary>
        public int NewRowIndex {
            get { return _newRowIndex; }
            // Set to the row index to focus, for example Count - 1 after an add or delete, and
            // reset to -1 after a reload.
            set { SetProperty(ref _newRowIndex, value); }
        }

        /// <summary>
        /// 地址框是否可用
        /// </summary>
        public bool IsNDAddEnable {
            get { return _isNDAddEnable; }
            set { SetProperty(ref _isNDAddEnable, value); }
        }

        /// <summary>
        /// 获取检测信息按钮
        /// </summary>
        public bool IsDetectionBtnEnabled {
            get { return _isDetectionBtnEnabled; }
            set {
                // Set to false after a successful fetch.
                SetProperty(ref _isDetectionBtnEnabled, value); 
            }
        }

        /// <summary>
        /// 获取检测信息按钮是否旋转
        /// </summary>
        public bool IsDetectionBtnRotating {
            get { return _isDetectionBtnRotating; }
            set { SetProperty(ref _isDetectionBtnRotating, value); }
        }

        /// <summary>
        /// 获取检测信息时加载
        /// </summary>
        public bool IsDetectionLoading {
            get { return _isDetectionLoading; }
            set { SetProperty(ref _isDetectionLoading, value); }
        }

        /// <summary>
        /// 获取检测信息是否错误
        /// </summary>
        public bool IsDetectionError {
            get { return _isDetectionError; }
            set { SetProperty(ref _isDetectionError, value); }
        }

        /// <summary>
        /// 获取检测信息错误信息
        /// </summary>
        public string DetectionErrorMsg {
            get { return _DetectionErrorMsg; }
            set { SetProperty(ref _DetectionErrorMsg, value); }
        }

        /// <summary>
        /// 行选择发生改变
        /// </summary>
        public ICommand SelectChanged {
            get {
                return new DelegateCommand<object>(OnSelectChanged);
            }
        }
        private void OnSelectChanged(object obj) {
            // Rows are matched by UUID, not by reference. Every other row leaves URL edit mode,
            // which through the item handler re-runs CheckBtnEnable, and the selected row keeps
            // its state.
            if (SelectedNDInfo != null) {
                foreach (var item in NetworkDetectInfoList) {
                    if (item.UUID != SelectedNDInfo.UUID) {
                        item.IsURLEdit = false;
                        NLogHelper.LogDebug("非选中行置为非编辑状态");
                    } else {
                        NLogHelper.LogDebug("选中行置为编辑状态???");
                    }
                }
            }
        }
        /// <summary>
        /// 获取检测信息
        /// </summary>
        public ICommand GetInfo {
            get {
                // Always executable, so a fetch can be started even while one is still running.
                return new DelegateCommand<object>(OnGetInfo,(arg) => {
                    return true;
                });
            }
        }
        public void OnGetInfo(object obj) {
            LoadNetworkDetectInfo();
        }

        private void OnApplyND(object obj) {
            // Sends the edited detection list to the device through SetNetDetectionInfo.
            SetNetDetectionInfo();
        }
        /// <summary>
        /// 操作项删除
        /// </summary>
        public ICommand OperateDelete {
            get {
                return new DelegateCommand<object>(OnOperateDelete,(arg) => {
                    return true;
                });
            }
        }
        private void OnOperateDelete(object obj) {
            NLogHelper.LogDebug("网络检测参数操作；参数：" + obj?.ToString());

            if (obj != null) {
                var detectInfo = obj as NetworkDetectInfo;
                if (detectInfo != null) {
                    NetworkDetectInfoList.Remove(detectInfo);
                    // Keeps at least one address enabled after a delete. With rows [A enabled, B
                    // disabled], deleting A leaves B alone and disabled, so B is enabled here.
                    bool isHasEnTrue = false;
                    foreach (var item in NetworkDetectInfoList) {
                        if (item.Enable) {
                            isHasEnTrue = true;
                            break;
                        }
                    }
                    if (!isHasEnTrue) {
                        if (NetworkDetectInfoList.Count > 0) {
                            NetworkDetectInfoList[0].Enable = true;
                        }
                    }

                    CheckBtnEnable();
                    // Points at the last remaining row, or -1 when the list becomes empty.
                    NewRowIndex = NetworkDetectInfoList.Count - 1;
                }

            }
        }
        public ICommand OperateEdit {
            get {
                return new DelegateCommand<object>(OnOperateEdit,(arg) => {
                    return true;
                });
            }
        }
        private void OnOperateEdit(object obj) {
            if (obj != null) {
                var detectInfo = obj as NetworkDetectInfo;
                if (detectInfo != null) {
                    foreach (var item in NetworkDetectInfoList) {
                        // Only Type 0 rows are editable. Every row of another type is logged on
                        // each call, whether or not it is the row that was clicked.
                        if (item.Type == 0) {
                            if (item.UUID == detectInfo.UUID) {
                                // A valid row with a non-empty address toggles URL edit mode.
                                // Otherwise the click only recomputes ValidError. For a row whose
                                // ValidError is true but whose address now passes IsValidURL, the
                                // first click clears the error and a second click enters edit
                                // mode.
                                if (!item.ValidError && !string.IsNullOrEmpty(item.Address)) {
                                    var oldValue = item.IsURLEdit;
                                    item.IsURLEdit = !oldValue;
                                    NewRowIndex = NetworkDetectInfoList.IndexOf(item);
                                } else {
                                    item.ValidError = !item.IsValidURL(item.Address);
                                }
                            }
                        } else {
                            NLogHelper.LogDebug($"不可编辑:{item.UUID.ToString()}-{item.Address}");
                        }
                    }
                    CheckBtnEnable();
                }
            }
        }
        /// <summary>
        /// 启用/关闭网络检测
        /// </summary>
        public ICommand EnableND {
            get {
                return new DelegateCommand<object>(OnEnableND);
            }
        }
        /// <summary>
        /// Enforces a rule of at least one enabled address across the list. If no row is enabled
        /// after the change, a failure popup is shown and the clicked row, looked up by UUID in the
        /// list, is enabled again.
        /// </summary>
        private void OnEnableND(object obj) {
            if (obj != null) {
                var detectInfo = obj as NetworkDetectInfo;
                if (detectInfo != null) {
                    var isHasEnTrue = false;
                    foreach (var item in NetworkDetectInfoList) {
                        if (item.Enable) {
                            isHasEnTrue = true;
                            break;
                        }
                    }
                    if (!isHasEnTrue) {
                        BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Failed, ResourceDictionaryManager.GetResource("ScreenCtl_DetectionNeedOne"), null, 3);
                        NLogHelper.LogDebug("启用或关闭网络检测,最少一个地址启用");
                        var item = NetworkDetectInfoList.FirstOrDefault(x => x.UUID == detectInfo.UUID);
                        if (item != null) {
                            item.Enable = true;
                        } else {
                            NLogHelper.LogDebug($"未找到选中项:{detectInfo.Address}");
                        }
                    }
                    CheckBtnEnable();
                }
            }
        }
        /// <summary>
        /// 增加网络检测
        /// </summary>
        public ICommand AddNDInfo {
            get {
                return new DelegateCommand<object>(OnAddNDInfo);
            }
        }
        private void OnAddNDInfo(object obj) {            
            // Index is one past the current count, for example 4 when three rows exist, or 1 when
            // the list is null. The new row is an enabled, deletable Type 0 address that starts
            // empty and in URL edit mode.
            var newDetect = new NetworkDetectInfo {
                Index = NetworkDetectInfoList?.Count + 1 ?? 1,
                Address = string.Empty,
                Enable =true,
                Type = 0,
                IsDelete = true,
                IsEdit = true,
                IsURLEdit = true,
                UUID = Guid.NewGuid()
            };
            if (NetworkDetectInfoList == null) {
                // Creating the list through the setter also subscribes CollectionChanged, so the
                // Add below attaches the row's property handler.
                NetworkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
            }
            // 添加行
            NetworkDetectInfoList.Add(newDetect);

            // 更新按钮状态
            CheckBtnEnable();

            // 设置选中行
            NewRowIndex = NetworkDetectInfoList.Count - 1;

        }
        /// <summary>
        /// 获取网络检测参数
        /// </summary>
        private void LoadNetworkDetectInfo() {
            // Clears the previous error and turns on the loading state before the asynchronous
            // request. The callback turns loading off on every outcome.
            IsDetectionBtnRotating = false;
            IsDetectionError=false;
            IsDetectionLoading=true;
            NetWorkService.Instance.GetNetDetectionInfo((result) => { 
                IsDetectionLoading=false;
                if (result!= null && result.IsSuccess) {
                    IsDetectionError = false;
                    // A successful fetch disables the fetch button. A failure leaves it as it was.
                    IsDetectionBtnEnabled = false;
                    NLogHelper.LogDebug("获取网络检测成功");
                    if (result.Data != null) {
                        GetNDValue(result.Data);
                    }  
                } else {
                    IsDetectionError = true;
                    NLogHelper.LogDebug("获取网络检测失败");
                    // Code -1004 selects the no-response message. Any other failure, including a
                    // null result, shows the generic response error.
                    if (result?.Code == -1004) {
                        DetectionErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    } else {
                        DetectionErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
                
            });
        }
        /// <summary>
        /// 处理获取的网络检测值
        /// </summary>
        private void GetNDValue(Rdm.NetworkDetection nd) {
            // Invoke runs synchronously on the UI thread, so the list is fully rebuilt before the
            // backup snapshot below is taken.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (NetworkDetectInfoList == null) {
                    NetworkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
                }
                // The list is emptied rather than replaced, so bindings keep the same collection
                // instance.
                NetworkDetectInfoList?.Clear();

                foreach (var item in nd.networkConfigs) {
                    // The initializer is evaluated before Add, so Index is 1-based: the first
                    // fetched entry gets 1 and the third gets 3.
                    NetworkDetectInfoList.Add(new NetworkDetectInfo {
                        Address = item.address,
                        Enable = item.enable,
                        Type = item.type,
                        IsDelete = false,
                        IsEdit = false,   
                        IsURLEdit = false,
                        UUID = Guid.NewGuid(),
                        Index = NetworkDetectInfoList.Count+1,
                    });
                }

                // Type 0 rows become deletable and editable. Type 2 rows show the localized
                // cloud-platform label in place of the address the device sent.
                foreach (var item in NetworkDetectInfoList) {
                    {
                        if (item.Type == 0) {
                            item.IsDelete = true;
                            item.IsEdit = true;
                        } else if (item.Type == 2) {
                            item.Address = ResourceDictionaryManager.GetResource("CloudPlatform");
                        }
                    }
                }
                // -1 means no row is focused as new after a reload.
                NewRowIndex = -1;
            }));
            // The snapshot is taken after the Type 2 addresses were replaced, so the backup holds
            // the localized labels too.
            NetworkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>(NetworkDetectInfoList.Select(item => item.DeepClone()).ToList());
            CheckBtnEnable();
        }

    }
}
