/*
 * Drives the Wi-Fi part of the network control view model: bindable state for the Wi-Fi switch,
 * the loading and error indicators, the full and connected network lists, and the selected
 * network. Loading reads the switch state from NetWorkService. Changing the filter requests a
 * fresh list, which UpdateWiFiList rebuilds on the UI dispatcher with connected networks first,
 * and it raises the static WifiListChanged event. Applying the switch may first ask for
 * confirmation, then turns the access point off and sends the new state, and it inverts IsWifiOpen
 * back on cancel, exception or failure. A separate subscription takes websocket GPS data, but only
 * for this device's serial number.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using NodaTime.Text;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Tcp;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static Brireria.UI.Common.View.BatchOperationResultBox;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public partial class NetworkControlVM : Home.AbsSettingControlViewModel
    {
        /// <summary>
        /// Bound to the Wi-Fi switch. The apply path sends this value unchanged and undoes a cancel
        /// or failure by inverting it, so it must already hold the requested state when OnApplyWIFI
        /// runs.
        /// </summary>
        public bool IsWifiOpen
        {
            get { return _isWifiOpen; }
            set
            {
                SetProperty(ref _isWifiOpen, value);
            }
        }

        /// <summary>
        /// Sets IsGPSExsit from IsGPSSupport and subscribes only when GPS is supported; otherwise
        /// no handler is registered and WSGpsModel is never updated here.
        /// </summary>
        private void SubscribeGPSData()
        {
            IsGPSExsit = IsGPSSupport();
            if (!IsGPSExsit)
            {
                return;
            }
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_gps_data, true, (string topic, string sn, ReadOnlyMemory<byte> data) =>
            {
                // Messages for other devices are dropped; with no DeviceModel the left side is
                // null, so any message with a non-null serial number is dropped as well.
                if (DeviceModel?.SN != sn)
                {
                    NLogHelper.LogDebug($"收到消息:GPS message，DeviceModel?.SN != sn");
                    return;
                };
                // The topic arrives as a string and is matched against the enum member's name.
                if (topic == MessageTopic.monitor_gps_data.ToString())
                {
                    // The payload is UTF-8 JSON for a WSMessage<WSGpsInfo>; only non-null data
                    // replaces WSGpsModel, so an empty or unparsable message keeps the last GPS
                    // values and only logs an error.
                    string description = System.Text.Encoding.UTF8.GetString(data.ToArray());
                    NLogHelper.LogDebug($"收到消息:GPS message={description}");
                    var wsMessage = iJsonConvert.DeserializeObject<WSMessage<WSGpsInfo>>(description);
                    if (wsMessage != null)
                    {
                        var wsGpsInfo = wsMessage.data;
                        if (wsGpsInfo != null)
                        {
                            WSGpsModel = wsGpsInfo;
                        }
                        else
                        {
                            NLogHelper.LogError($"GPS wsGpsInfo == null");
                        }
                    }
                    else
                    {
                        NLogHelper.LogError($"GPS message == null");
                    }
                }
            });
        }

        /// <summary>
        /// Recomputed by UpdateWiFiList after every rebuild of WifiListConnect.
        /// </summary>
        public bool IsWifiListConnectEmpty
        {
            get { return _iswifilistConnectempty; }
            set
            {
                SetProperty(ref _iswifilistConnectempty, value);
            }
        }
        /// <summary>
        /// Holds only networks in the Connected state that were seen while IsWifiOpen was true,
        /// narrowed by WIFIFilter when one is set.
        /// </summary>
        public ObservableCollection<UserControlViewMode.WifiConfigInfo> WifiListConnect
        {
            get { return _wifiListConnect; }
            set
            {
                SetProperty(ref _wifiListConnect, value);
            }
        }
        /// <summary>
        /// Holds every reported network, with connected ones moved to the front, narrowed by
        /// WIFIFilter when one is set.
        /// </summary>
        public ObservableCollection<UserControlViewMode.WifiConfigInfo> WifiList
        {
            get { return _wifiList; }
            set
            {
                SetProperty(ref _wifiList, value);
            }
        }
        /// <summary>
        /// Static, so subscribers get lists from every instance; the sender is null, and the list
        /// is the SSID-ordered one before any filtering.
        /// </summary>
        public static event EventHandler<List<UserControlViewMode.WifiConfigInfo>> WifiListChanged;
        /// <summary>
        /// The log line is written only when the selection actually changes, because SetProperty
        /// returns false for an equal value.
        /// </summary>
        public UserControlViewMode.WifiConfigInfo WifiConfigInfo //当前选中的wifi
        {
            get { return _wifiConfigInfo; }
            set
            {
                if (SetProperty(ref _wifiConfigInfo, value))
                {
                    NLogHelper.LogDebug($"当前选中wifi信息通知{_wifiConfigInfo?.ToString()}");
                }
            }
        }
        public System.Windows.Visibility IsVisible
        {
            get { return _isVisible; }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }
        public Brireria.Base.Network.Tcp.PostChannel TerminalPostChannel
        {
            get { return _terminalPostChannel; }
            set
            {
                SetProperty(ref _terminalPostChannel, value);
            }
        }
        public System.Windows.Visibility ConnectVisibleValue
        {
            get { return _connectVisibleValue; }
            set
            {
                SetProperty(ref _connectVisibleValue, value);
            }
        }
        public System.Windows.Visibility DisConnectVisibleValue
        {
            get { return _disConnectVisibleValue; }
            set
            {
                SetProperty(ref _disConnectVisibleValue, value);
            }
        }
        public System.Windows.Visibility ForgetPWVisibleValue
        {
            get { return _forgetPWVisibleValue; }
            set
            {
                SetProperty(ref _forgetPWVisibleValue, value);
            }
        }
        /// <summary>
        /// A new filter value does not filter the current lists in memory; it starts a new
        /// GetWifiList request, and UpdateWiFiList applies the filter to the result. Setting the
        /// same value again sends no request.
        /// </summary>
        public string WIFIFilter
        {
            get { return _wifiFilter; }
            set
            {
                if (SetProperty(ref _wifiFilter, value))
                {
                    NetWorkService.Instance.GetWifiList((result) =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            UpdateWiFiList(result.Data.WifiList);
                            NLogHelper.LogDebug($"获取WIFI列表成功:{result.Data.WifiList.Count}");
                        }
                        else
                        {
                            NLogHelper.LogDebug($"获取WIFI列表失败");
                        }
                    });
                }
            }
        }
        public bool IsWifiListEmpty
        {
            get { return _iswifilistempty; }
            set
            {
                SetProperty(ref _iswifilistempty, value);
            }
        }
        public void SetWIFIFilter(string filter)
        {
            this.WIFIFilter = filter;
        }

        public bool IsWIFIBtnEnabled
        {
            get { return _isWIFIBtnEnabled; }
            set
            {
                SetProperty(ref _isWIFIBtnEnabled, value);
            }
        }
        public bool IsWIFIBtnRotating
        {
            get { return _isWIFIBtnRotating; }
            set
            {
                SetProperty(ref _isWIFIBtnRotating, value);
            }
        }
        public bool IsWIFILoading
        {
            get { return _isWIFILoading; }
            set
            {
                SetProperty(ref _isWIFILoading, value);
            }
        }
        public bool IsWIFIError
        {
            get { return _isWIFIError; }
            set
            {
                SetProperty(ref _isWIFIError, value);
            }
        }
        public string WIFIErrorMsg
        {
            get { return _WIFIErrorMsg; }
            set
            {
                SetProperty(ref _WIFIErrorMsg, value);
            }
        }
        /// <summary>
        /// Does nothing without a DeviceModel. It clears the error, shows loading, and asks the
        /// device whether Wi-Fi is on, where OpenState 1 means open. On failure the switch is shown
        /// off, and the message depends on the code: -1004 selects the ScreenCtl_GetNoResponse
        /// text, and any other code or a null result selects ScreenCtl_GetResponseError.
        /// </summary>
        public void OnLoadWIFI()
        {
            if(DeviceModel != null)
            {
                IsWIFIError = false;
                IsWIFILoading = true;
                NetWorkService.Instance.GetWifiEnabled((result) =>
                {
                    IsWIFILoading = false;
                    if (result != null && result.IsSuccess)
                    {
                        IsWIFIError = false;
                        NLogHelper.LogDebug($"获取WIFI状态成功");
                        IsWifiOpen = (result.Data.OpenState == 1);
                    }
                    else
                    {
                        IsWIFIError = true;
                        NLogHelper.LogDebug($"获取WIFI状态失败");
                        IsWifiOpen = false;
                        if (result?.Code == -1004)
                        {
                            WIFIErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        }
                        else
                        {
                            WIFIErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                        }
                    }
                });
            }

        }
        /// <summary>
        /// The work runs through Application.Current.Dispatcher so that the bound collections are
        /// replaced on the UI thread, whichever thread the service callback uses. Example: with
        /// Wi-Fi open and SSIDs B (connected), A and C, the sorted order is A, B, C; A is added, B
        /// is inserted at index 0, and C is appended, which gives [B, A, C], and the connected list
        /// is [B].
        /// </summary>
        private void UpdateWiFiList(List<WifiDescription> wifiListInfo)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var newList = new ObservableCollection<UserControlViewMode.WifiConfigInfo>();//全列表
                var newWifiList = new ObservableCollection<UserControlViewMode.WifiConfigInfo>();//已连接列表
                List<UserControlViewMode.WifiConfigInfo> orderedWifiListInfo = new List<WifiConfigInfo>();
                // Reset before the loop so that the flag ends true only if this list contains a
                // connected network while Wi-Fi is open.
                IsWifiConnected = false;
                foreach (var X in wifiListInfo.OrderBy(X => X.SSID))
                {
                    var newNetworkInfo = new UserControlViewMode.WifiConfigInfo(X.SSID, X.Security, X.Level, X.Security, X.State);
                    orderedWifiListInfo.Add(newNetworkInfo);

                    // With the switch off, a Connected network goes down the else branch: it keeps
                    // its sorted place and does not count as connected.
                    if (newNetworkInfo.State == AccessPointState.Connected && IsWifiOpen)
                    {
                        IsWifiConnected = true;
                        NLogHelper.LogDebug($"WIFI:{X.SSID};WIFI状态:{X.State}");
                        newWifiList.Add(newNetworkInfo);
                        newList.Insert(0, newNetworkInfo);
                    }
                    else
                    {
                        // Configured networks are only logged; they are appended in SSID order
                        // like any other network that is not connected.
                        if(newNetworkInfo.State == AccessPointState.Configured)
                        {
                            NLogHelper.LogDebug($"WIFI:{X.SSID};WIFI状态:{X.State}");
                        }
                        newList.Add(newNetworkInfo);
                    }
                }
                // Raised before filtering, so subscribers see every reported network whatever
                // WIFIFilter holds.
                WifiListChanged?.Invoke(null, orderedWifiListInfo);
                // When no connected network is found, WifiListConnect is replaced with the empty
                // collection, and the empty flag below is computed from that collection.
                if (newWifiList.Count > 0)
                {
                    if (string.IsNullOrEmpty(this.WIFIFilter))
                    {
                        WifiListConnect = newWifiList;
                    }
                    else
                    {
                        // Case-insensitive substring match on Name: filter "Lab" keeps
                        // "office-lab". If nothing matches, the collection is empty and
                        // IsWifiListConnectEmpty becomes true.
                        WifiListConnect = new ObservableCollection<UserControlViewMode.WifiConfigInfo>(newWifiList.Where(x => x.Name.ToLower().Contains(this.WIFIFilter.ToLower())));
                    }
                }
                else
                {
                    WifiListConnect = newWifiList;
                }
                IsWifiListConnectEmpty = WifiListConnect == null || !(WifiListConnect.Count > 0);
                NLogHelper.LogDebug($"WIFI已连接是否为空>>>:" + IsWifiListConnectEmpty);
                // Unlike the connected list, an empty result leaves the earlier WifiList in
                // place.
                if (newList.Count > 0)
                {
                    if (string.IsNullOrEmpty(this.WIFIFilter))
                    {
                        WifiList = newList;
                    }
                    else
                    {
                        WifiList = new ObservableCollection<UserControlViewMode.WifiConfigInfo>(newList.Where(x => x.Name.ToLower().Contains(this.WIFIFilter.ToLower())));
                    }
                }
                // When the filter removes every entry, WifiList is an empty collection and the
                // flag is true; when the device reports no networks, the earlier list is kept and
                // decides the flag.
                IsWifiListEmpty = WifiList == null || !(WifiList.Count > 0);            
            });

        }

        /// <summary>
        /// A new command is built on each get and can always execute; the method group binds to the
        /// OnLoadWIFI(object) overload, which matches the Action&lt;object&gt; that
        /// DelegateCommand&lt;object&gt; takes.
        /// </summary>
        public ICommand LoadWIFI
        {
            get
            {
                return new DelegateCommand<object>(OnLoadWIFI, (arg) =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// Adapts the parameterless loader to the command signature and ignores the argument.
        /// </summary>
        public void OnLoadWIFI(object obj)
        {
            OnLoadWIFI();
        }

        public ICommand ApplyWIFI
        {
            get
            {
                return new DelegateCommand<object>(OnApplyWIFI, (arg) =>
                {
                    return true;
                });
            }
        }


        /// <summary>
        /// Does nothing without a DeviceModel. When the active connection falls under the Wi-Fi
        /// settings category, changing Wi-Fi needs confirmation: confirming sends the change, and
        /// cancelling inverts IsWifiOpen so the switch shows its previous state again. Otherwise
        /// the change is sent at once.
        /// </summary>
        public async void OnApplyWIFI(object obj)
        {
            if (DeviceModel != null)
            {
                if (IsSpecificConnection((int)ConnectionCategory.WifiSettings))
                {
                    ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"), ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), async () =>
                    {
                        await SetWifiEnabled();
                    },
                    () =>
                    {
                        NLogHelper.LogDebug($"用户取消更改Wi-Fi开关");
                        IsWifiOpen = !IsWifiOpen;
                    });
                }
                else
                {
                    await SetWifiEnabled();
                }
            }
        }

        /// <summary>
        /// Turns the access point off before sending the Wi-Fi state. In the normal case the
        /// SetWifiEnabledAsync callback clears the indicators; if either await throws, the catch
        /// clears them and inverts the switch back.
        /// </summary>
        private async Task SetWifiEnabled()
        {
            try
            {
                NLogHelper.LogDebug($"用户确认更改Wi-Fi开关");
                IsWIFILoading = true;
                IsWIFIBtnRotating = true;
                await SetWifiApStatusAsync(false);
                var isSuccess = await SetWifiEnabledAsync();
            }
            catch (Exception ex)
            {
                IsWIFILoading = false;
                IsWIFIBtnRotating = false;
                IsWifiOpen = !IsWifiOpen;
                NLogHelper.LogError($"设置WiFi失败" + ex.Message);
            }
        }

        /// <summary>
        /// Wraps the callback-based SetWifiEnabled in a Task through a TaskCompletionSource, so the
        /// caller awaits the device's answer; TrySetResult keeps a second completion attempt from
        /// throwing.
        /// </summary>
        private async Task<bool> SetWifiEnabledAsync()
        {
            var tsc = new TaskCompletionSource<bool>();
            NetWorkService.Instance.SetWifiEnabled(IsWifiOpen, (result) =>
            {
                IsWIFILoading = false;
                IsWIFIBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug($"设置WIFI开关成功");
                    // When the device configuration shows the access point switch on, IsAPOpen is
                    // cleared locally to match the access point being turned off.
                    if (NetWorkService.Instance.DeviceModel?.SFConfig?.ConfigInfo.Network.WiFiApSwitch == true)
                    {
                        IsAPOpen = false;
                    }
                    tsc.TrySetResult(true);
                    return;
                }
                else
                {
                    NLogHelper.LogDebug($"设置WIFI开关失败");
                    // Inverts the switch back to its state before the request, then shows a popup;
                    // code -1004 selects the ScreenCtl_SetErrorTimeout suffix, and anything else
                    // selects ScreenCtl_SetReturnErrorCode.
                    IsWifiOpen = !IsWifiOpen;
                    if (result?.Code == -1004)
                    {
                        BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Failed, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                    }
                    else
                    {
                        BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Failed, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                    }
                }
                tsc.TrySetResult(false);
            });

            return await tsc.Task;
        }
        public ICommand IsCheckedClick
        {
            get
            {
                return new DelegateCommand<object>(OnDisplayWifiNetwork, (arg) =>
                {
                    return true;
                });
            }
        }
        /// <summary>
        /// Always sends false and ignores the argument. Unlike the apply path, IsWifiOpen is
        /// changed only after the device reports success, so a failure leaves the switch as it was
        /// and only shows a popup.
        /// </summary>
        public void OnDisplayWifiNetwork(object arg)
        {
            if (DeviceModel != null)
            {
                NetWorkService.Instance.SetWifiEnabled(false, (result) =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogDebug($"关闭WIFI成功");
                        IsWifiOpen = false;
                    }
                    else
                    {
                        NLogHelper.LogDebug($"关闭WIFI失败");
                        if (result?.Code == -1004)
                        {
                            BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Failed, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                            return;
                        }
                        BatchOperationResultManager.Instance.ShowPopup(OperationStatus.Failed, ResourceDictionaryManager.GetResource("ScreenCtl_WIFI") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                    }
                });
            }
        }
        /// <summary>
        /// Like the other commands, it is rebuilt on each get, can always execute, and passes the
        /// command parameter to OnDataGridSelectionChanged.
        /// </summary>
        public ICommand DataGridSelectionChanged
        {
            get
            {
                return new DelegateCommand<object>(OnDataGridSelectionChanged, (arg) =>
                {
                    return true;
                });
            }
        }
    }
}
