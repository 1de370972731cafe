/*
 * Drives a Wi-Fi connect dialog: it checks the typed network name and password, asks
 * NetWorkService to connect, then polls a shared scan list until the chosen network shows as
 * connected or failed, or the wait runs out. Two sources feed that list. The static
 * WifiListChanged events of the network pages replace CurrentWifiList and stamp _lastTime, while
 * the wifi_connect_state_changed subscription sets the State of the matching entry in place. The
 * outcome goes to OprResult: 1 after a confirmed connection, 0 on Cancel or an outside close, 2 on
 * Skip. Dispose must be called to detach the static handlers and the subscription.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class WiFiConnectVM : ViewModelBase, IDisposable
    {
        #region 参数定义
        /// <summary>
        /// Invoked after the window closes with the result code; a null delegate is skipped.
        /// </summary>
        public Action<int> OprResult;

        private bool _isParamEnabled;

        private string _ip;
        private string _subnetMask;
        private string _gateway;
        private string _dns;

        private Action<bool, bool> _onGetResult;

        private bool _isEthenetEnabled;

        private string _wifiAccount;

        private string _wifiPassword;
        private ObservableCollection<MemberValue> _encryptionModeList;
        private MemberValue _encryptionType;
        private bool _showPassword;
        private string _dnsT;
        private bool _isSupportMultiDns;
        private string _confirmPasswordError;
        private bool _isSending = false;

        public TreeItemModel deviceMpdel;
        bool disposed = false;
        List<WifiConfigInfo> _currentWifiList;
        #endregion

        #region 构造函数
        public WiFiConnectVM()
        {

            EncryptionModeList = new ObservableCollection<MemberValue>(GetEncryptionModeList());
            // Index 1 is the WPA2-PSK entry from GetEncryptionModeList, so the dialog opens with
            // the password field shown because that entry's Mvalue is 2; the list must keep at
            // least two items or this index fails.
            EncryptionType = EncryptionModeList[1];
            // 不管当前输入的WIFI是什么，当前页面，都会考虑共享一个数据
            ControlChildVM.NetworkControlVM.WifiListChanged -= this.NetWorkViewModel_SelectedWifiChanged;
            // Removing before adding means this instance's handler is never attached twice to the
            // static event, which would run the list update twice per change.
            ControlChildVM.NetworkControlVM.WifiListChanged += NetWorkViewModel_SelectedWifiChanged;

            NetWorkPageVM.WifiListChanged -= this.NetWorkViewModel_SelectedWifiChanged;
            NetWorkPageVM.WifiListChanged += NetWorkViewModel_SelectedWifiChanged;



            // The subscription is removed in Dispose. Until then the callback writes into
            // whatever list was received last.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.wifi_connect_state_changed, true, (topic, sn, data) =>
            {

                if (topic == MessageTopic.wifi_connect_state_changed.ToString())
                {
                    // The payload is UTF-8 JSON wrapping a WSNetworkWifiState; a null message or
                    // null data drops to the parse-failure log below, with the raw text logged.
                    WSMessage<WSNetworkWifiState> eventData = iJsonConvert.DeserializeObject<WSMessage<WSNetworkWifiState>>(Encoding.UTF8.GetString(data.Span));

                    NLogHelper.LogInfo($"收到消息:{eventData}");

                    var state = eventData?.data;
                    if (state != null)
                    {
                        NLogHelper.LogInfo("收到消息:" + state.Ssid +":"+ state.State.ToString());
                        // Only events for the name currently in WiFiAccount are applied. The entry
                        // is looked up by Name in the last list received, and nothing changes when
                        // that list is null or lacks the name.
                        if (state.Ssid == WiFiAccount)
                        {
                            WifiConfigInfo item = CurrentWifiList?.Find(x => x.Name == WiFiAccount);
                            if (item != null)
                            {
                                // Each known state maps to one AccessPointState and returns. Both
                                // a failed connect and a failed disconnect become OtherFailed,
                                // which CheckDeviceConnection handles the same way as
                                // PasswordError.
                                if (state.State == WifiConnectState.WIFI_CONNECT_STATE_SUCCESS)
                                {
                                    item.State = AccessPointState.Connected;
                                    NLogHelper.LogInfo("WIFI连接成功:" + WiFiAccount);
                                    return;
                                }
                                if (state.State == WifiConnectState.WIFI_CONNECT_STATE_FAILED)
                                {
                                    item.State = AccessPointState.OtherFailed;
                                    NLogHelper.LogInfo("WIFI连接失败:" + WiFiAccount);
                                    return;
                                }

                                if (state.State == WifiConnectState.WIFI_DISCONNECT_STATE_SUCCESS)
                                {
                                    item.State = AccessPointState.Disconnected;
                                    NLogHelper.LogInfo("WIFI断开成功:" + WiFiAccount);
                                    return;
                                }

                                if (state.State == WifiConnectState.WIFI_DISCONNECT_STATE_FAILED)
                                {
                                    item.State = AccessPointState.OtherFailed;
                                    NLogHelper.LogInfo("WIFI断开失败:" + WiFiAccount);
                                    return;
                                }

                                if (state.State == WifiConnectState.WIFI_CONNECT_PWD_ERROR)
                                {
                                    item.State = AccessPointState.PasswordError;
                                    NLogHelper.LogInfo("WIFI连接失败密码错误:" + WiFiAccount);
                                    return;
                                }

                                // Any other state leaves the entry unchanged and is only logged.
                                NLogHelper.LogInfo("收到消息未知状态:" + state.State.ToString());
                            }
                        }
                        else
                        {
                            NLogHelper.LogInfo("收到消息不匹配:" + state.Ssid);
                        }

                    }
                    else
                    {
                        NLogHelper.LogInfo("收到消息解析失败:" + Encoding.UTF8.GetString(data.Span));
                    }

                }
            });
        }

        /// <summary>
        /// Standard dispose pattern, run when the dialog closes. Disposing detaches the two static
        /// list-changed handlers and the Wi-Fi state subscription, which would otherwise keep this
        /// model alive.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops. The finalizer passes false, so only an
        /// explicit Dispose removes the static event handlers and the subscription.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //首先检查是否尚未调用Dispose方法。这样可以确保资源不会被重复释放。
            if (!disposed)
            {
                //如果disposing参数为true，那么可以释放托管资源。托管资源通常是实现了IDisposable接口的对象。
                if (disposing)
                {
                    //释放托管资源
                    ControlChildVM.NetworkControlVM.WifiListChanged -= this.NetWorkViewModel_SelectedWifiChanged;
                    NetWorkPageVM.WifiListChanged -= this.NetWorkViewModel_SelectedWifiChanged;
                    DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.wifi_connect_state_changed);

                }

            }
            //如果disposing参数为false，那么只有直接引用的非托管资源需要被释放。
            disposed = true;
        }

        ~WiFiConnectVM()
        {
            Dispose(false);
        }

        /// <summary>
        /// Holds the same list instance that the WifiListChanged sender passed in. The state
        /// subscription mutates its items, and CheckDeviceConnection reads them from a background
        /// task.
        /// </summary>
        public List<WifiConfigInfo> CurrentWifiList
        {
            get { return _currentWifiList; }
            set { SetProperty(ref _currentWifiList, value); }
        }
        // 选中的wifi列表发生变化
        private void NetWorkViewModel_SelectedWifiChanged(object sender, List<WifiConfigInfo> e)
        {
            // Runs on a thread-pool task, not on the raising thread. It replaces the list and
            // records _lastTime, which CheckDeviceConnection compares with its own start time so
            // that it ignores lists delivered before the connect request.
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                CurrentWifiList = e;
                _lastTime = DateTime.Now;
                // 从最新的扫描列表找找，看着WIFI是什么状态
                WifiConfigInfo item = CurrentWifiList.Find(x => x.Name == WiFiAccount);
                if (item != null)
                {
                    NLogHelper.LogDebug($"操作的WIFI【{item.Name}】状态为【{item.State.ToString()}】");
                }
            });
        }
        #endregion

        #region 属性
        public bool SetStaticIPAbility
        {
            get { return _setStaticIPAbility; }
            set { SetProperty(ref _setStaticIPAbility, value); }
        }
        public string WiFiAccount
        {
            get { return _wifiAccount; }
            set { SetProperty(ref _wifiAccount, value); }
        }
        public string WiFiPassword
        {
            get { return _wifiPassword; }
            set
            {
                // Any character outside printable ASCII (space through tilde) rejects the whole
                // new value and keeps the previous password. For example, adding an accented
                // letter leaves WiFiPassword unchanged.
                if (RegexHelper.IsTryMatch(value, @"[^\u0020-\u007E]"))
                    return;
                SetProperty(ref _wifiPassword, value);
            }
        }
        public ObservableCollection<MemberValue> EncryptionModeList
        {
            get { return _encryptionModeList; }
            set { SetProperty(ref _encryptionModeList, value); }
        }
        public MemberValue EncryptionType
        {
            get { return _encryptionType; }
            set
            {
                SetProperty(ref _encryptionType, value);
                // Mvalue 0 is the None entry and hides the password field; any other value shows
                // it.
                if (_encryptionType.Mvalue == 0)
                {
                    ShowPassword = false;
                }
                else
                {
                    ShowPassword = true;
                }
            }
        }
        public bool ShowPassword
        {
            get { return _showPassword; }
            set { SetProperty(ref _showPassword, value); }
        }
        public bool IsDHCPChecked
        {
            get { return _enableDHCP; }
            set { SetProperty(ref _enableDHCP, value); }
        }
        public bool IsParamEnabled
        {
            get { return _isParamEnabled; }
            set { SetProperty(ref _isParamEnabled, value); }
        }
        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }
        public string SubnetMask
        {
            get { return _subnetMask; }
            set { SetProperty(ref _subnetMask, value); }
        }
        public string Gateway
        {
            get { return _gateway; }
            set { SetProperty(ref _gateway, value); }
        }
        public string Dns
        {
            get { return _dns; }
            set { SetProperty(ref _dns, value); }
        }

        public bool IsEthenetEnabled
        {
            get { return _isEthenetEnabled; }
            set { SetProperty(ref _isEthenetEnabled, value); }
        }
        public string DnsT
        {
            get { return _dnsT; }
            set { SetProperty(ref _dnsT, value); }
        }

        public bool IsSupportMultiDns
        {
            get { return _isSupportMultiDns; }
            set { SetProperty(ref _isSupportMultiDns, value); }
        }
        public string ConfirmPasswordError
        {
            get { return _confirmPasswordError; }
            set { SetProperty(ref _confirmPasswordError, value); }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set { SetProperty(ref _isSending, value); }
        }
        #endregion

        #region 函数
        /// <summary>
        /// Mvalue is 0 for no security and 2 for WPA2-PSK. OnConfirm and the EncryptionType setter
        /// only test for 0, so any nonzero entry is handled as WPA2.
        /// </summary>
        public ObservableCollection<MemberValue> GetEncryptionModeList()
        {
            var items = new ObservableCollection<MemberValue>
            {
                new MemberValue { Member = ResourceDictionaryManager.GetResource("None"), Mvalue = 0 },
                new MemberValue { Member = ResourceDictionaryManager.GetResource("WPA2-PSKMode"), Mvalue = 2 },
            };
            return items;
        }
        #endregion

        #region 命令函数
        public ICommand DHCPOpra => new DelegateCommand<object>(OnDHCPOpra, (arg) =>
        {
            return true;
        });

        public void OnDHCPOpra(object obj)
        {
            // Expects the Window as the command parameter. It shrinks the window by 200 while
            // IsDHCPChecked is true and grows it by 200 otherwise.
            win = (Window)obj;
            if (IsDHCPChecked)
            {
                win.Height -= 200;
            }
            else
            {
                win.Height += 200;
            }
        }

        public ICommand Confirm => new DelegateCommand<object>(OnConfirm, (arg) => { return true; });

        private void OnConfirm(object obj)
        {
            // The checks run in order and stop at the first failure, putting a localized message
            // into ConfirmPasswordError. The name must be 1 to 64 characters, then the password 8
            // to 64. For example, a 7-character password stops here with the PWDisNull text. The
            // password is required even when the None entry is selected.
            if (string.IsNullOrEmpty(WiFiAccount))
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_NameisNull");
                return;
            }

            if (WiFiAccount.Length < 1 || WiFiAccount.Length > 64)
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_NameisNull");
                return;
            }


            if (string.IsNullOrEmpty(WiFiPassword))
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDisNull");
                return;
            }

            if (WiFiPassword.Length < 8 || WiFiPassword.Length > 64)
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDisNull");
                return;
            }


            string security;
            // When the entry is the "None" entry (Mvalue 0) the device is sent "NONE". Otherwise it
            // is the WPA2-PSK entry, sent as the protocol value "WPA2".
            if (this.EncryptionType.Mvalue == 0)
            {
                security = "NONE";
            }
            else
            {
                security = "WPA2";
            }

            // IsSending is set before the request and cleared on every path of the callback below,
            // including a null result.
            IsSending = true;
            NetWorkService.Instance.TryConnect(WiFiAccount, WiFiPassword, true, security, (result) =>
            {

                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("连接wifi成功");
                    ConfirmPasswordError = string.Empty;
                    // Once the device accepts the request, a background task waits in
                    // CheckDeviceConnection for up to maxWaitingTime. The window is closed on the
                    // UI dispatcher only when that returns true; otherwise the message it set
                    // stays shown and the dialog remains open.
                    var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        if (CheckDeviceConnection())
                        {
                            IsSending = false;
                            Application.Current.Dispatcher.Invoke(((Action)(() =>
                            {
                                if (obj != null)
                                {
                                    // A successful connect reports 1 to the caller.
                                    _isNeedNotice = false;
                                    (obj as Window).Close();
                                    _isNeedNotice = true;
                                    OprResult?.Invoke(1);
                                }
                            })));

                        }
                        else
                        {
                            IsSending = false;
                        }

                    });
                }
                else
                {
                    IsSending = false;
                    NLogHelper.LogDebug("连接wifi失败");
                    // A generic message is set first and then replaced: code -1004 gives the
                    // no-response text, and any other failure, including a null result, gives the
                    // response-error text.
                    ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_WiFiPSTip");

                    if (result?.Code == -1004)
                    {

                        ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        return;
                    }
                    ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                }

            });

        }

        /// <summary>
        /// Loops without sleeping until maxWaitingTime (15 s) passes. It looks only at a non-empty
        /// list that arrived after the call started, meaning _lastTime is later than dt. A state
        /// change made in place by the subscription is therefore seen only once a newer list has
        /// also arrived. It returns true when the WiFiAccount entry is Connected, false at once on
        /// PasswordError or OtherFailed, and false with a timeout message otherwise. Every exit
        /// writes ConfirmPasswordError.
        /// </summary>
        private bool CheckDeviceConnection()
        {

            Stopwatch stopwatch = Stopwatch.StartNew();
            DateTime dt = DateTime.Now;
            while (stopwatch.Elapsed < maxWaitingTime)
            {
                // 检查设备状态
                if (CurrentWifiList != null && CurrentWifiList.Count > 0 && _lastTime > dt)
                {
                    WifiConfigInfo item = CurrentWifiList.Find(x => x.Name == WiFiAccount);
                    if (item != null)
                    {
                        if (item.State == AccessPointState.Connected) // 连接成功
                        {
                            ConfirmPasswordError = string.Empty;
                            NLogHelper.LogDebug($"WIFI连接【{AccessPointState.Connected}】");
                            stopwatch.Stop();
                            return true;
                        }
                        else if (item.State == AccessPointState.PasswordError || item.State == AccessPointState.OtherFailed)
                        {

                            ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorPwd");
                            NLogHelper.LogError("WIFI连接【PasswordError、OtherFailed】");
                            stopwatch.Stop();
                            //密码错误，显示密码错误
                            return false;
                        }
                    }
                }
            }
            ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout");
            NLogHelper.LogDebug("检测设备状态超时:" + maxWaitingTime);

            stopwatch.Stop();
            return false;
        }

        public ICommand Cancel => new DelegateCommand<object>(OnCancel, (arg) => { return true; });

        private void OnCancel(object obj)
        {
            Window w = (Window)obj;
            // Clearing _isNeedNotice around Close keeps OnClosed, run by the window's close
            // command, from reporting a second result of 0 after this one.
            _isNeedNotice = false;
            w.Close();
            _isNeedNotice = true;
            OprResult?.Invoke(0);
        }
        public ICommand Skip => new DelegateCommand<object>(OnSkip, (arg) => { return true; });

        private void OnSkip(object obj)
        {
            // Uses the same close sequence as Cancel but reports 2.
            Window w = (Window)obj;
            _isNeedNotice = false;
            w.Close();
            _isNeedNotice = true;
            OprResult?.Invoke(2);
        }

        public ICommand Closed => new DelegateCommand<object>(OnClosed, (arg) => { return true; });

        /// <summary>
        /// The handler acts only on a close not started by Cancel, Skip or a successful connect,
        /// such as the title-bar button, and reports 0.
        /// </summary>
        private void OnClosed(object obj)
        {
            if (_isNeedNotice)
            {
                Window w = (Window)obj;
                w.Close();
                OprResult?.Invoke(0);
            }
        }
        #endregion

        #region 变量定义
        /// <summary>
        /// True except while Cancel, Skip or a confirmed connection is closing the window; during
        /// that time OnClosed does nothing.
        /// </summary>
        bool _isNeedNotice = true;
        bool _enableDHCP = true;
        bool _setStaticIPAbility = true;
        Window win;
        /// <summary>
        /// Static, so every instance shares the same 15-second limit.
        /// </summary>
        static TimeSpan maxWaitingTime = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Time of the last WifiListChanged update. It starts at construction, so a list must
        /// arrive after a connect request starts before CheckDeviceConnection will use it.
        /// </summary>
        DateTime _lastTime = DateTime.Now;
        #endregion
    }
}
