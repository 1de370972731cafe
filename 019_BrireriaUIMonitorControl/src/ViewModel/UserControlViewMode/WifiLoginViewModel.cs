/*
 * Drives a Wi-Fi login dialog: it holds the chosen network name and password, checks the password,
 * asks NetWorkService to connect, then waits up to 15 seconds for the result before closing the
 * dialog. Two sources feed that wait. The WifiListChanged events replace CurrentWifiList and stamp
 * _lastTime. WebSocket state messages change the State of the matching entry in that same list.
 * CheckDeviceConnection reads both from a background task, so the list and timestamp are shared
 * across threads. Callers set the network name through UpdateScreenInfo before the confirm command
 * runs, and Dispose detaches the two list events.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Brireria.Base.Network;
using Brireria.Base.Network.WebSocket;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class WifiLoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Time of the most recent list update; CheckDeviceConnection ignores the list until this
        /// is later than the moment its polling began.
        /// </summary>
        private DateTime _lastTime = DateTime.Now;
        /// <summary>
        /// Static, so every instance shares the same 15-second limit on the wait in
        /// CheckDeviceConnection.
        /// </summary>
        static TimeSpan maxWaitingTime = TimeSpan.FromSeconds(15);
        private string _wifiAccountName;
        private string _wifiAccountNameFormat;
        private string _wifiPassword;
        private string _confirmPasswordError;
        private bool _isSending;
        private bool disposed = false;
        /// <summary>
        /// Replaced wholesale by each list event, never edited in place; the WebSocket handler
        /// changes only the State of its items.
        /// </summary>
        private List<WifiConfigInfo> _currentWifiList;
        /// <summary>
        /// 账户名
        /// </summary>
        public string WifiAccountName
        {
            get { return _wifiAccountName; }
            set
            {
                if (SetProperty(ref _wifiAccountName, value))
                {
                    // The display text is rebuilt only when SetProperty reports that the name
                    // changed.
                    this.WifiAccountNameFormat = string.Format(ResourceDictionaryManager.GetResource("ScreenCtl_WIFIInputFormat"), _wifiAccountName);
                }
            }
        }

        /// <summary>
        /// WIFI名称格式化
        /// </summary>
        public string WifiAccountNameFormat
        {
            get { return _wifiAccountNameFormat; }
            private set
            {
                SetProperty(ref _wifiAccountNameFormat, value);
            }
        }

        /// <summary>
        /// WIFI密码
        /// </summary>
        public string WifiPassword
        {
            get { return _wifiPassword; }
            set
            {
                //验证密码时禁止用户输入中文和所有非UNICODE 0020-007E之间的字符；

                string namepattern = "[^\\u0020-\\u007E]";
                // If any character lies outside printable ASCII (space to tilde), the whole
                // assignment is dropped and the previous password stays. For example, "pass中word"
                // is ignored, while "P@ss w0rd!" is stored.
                if (RegexHelper.IsTryMatch(value, namepattern))
                {
                    return;
                }
                SetProperty(ref _wifiPassword, value);
            }
        }

        public string ConfirmPasswordError
        {
            get { return _confirmPasswordError; }
            set
            {
                SetProperty(ref _confirmPasswordError, value);
            }
        }

        public bool IsSending
        {
            get => _isSending; set
            {
                // The debug log is written only when the flag actually changes value.
                if (SetProperty(ref _isSending, value))
                {
                    NLogHelper.LogDebug($"IsSending:{value.ToString()}");
                }
            }
        }
        /// <summary>
        /// StartConnAction runs in the connect callback once the request succeeds. EndConnAction
        /// runs on the UI dispatcher when the background wait ends, whatever its outcome; neither
        /// runs if the request itself fails.
        /// </summary>
        public Action StartConnAction { get; set; }
        public Action EndConnAction { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WifiLoginViewModel()
        {
            // Removing the handler before adding it keeps this instance from being registered
            // twice on each event, so one update is handled only once.
            ControlChildVM.NetworkControlVM.WifiListChanged -= NetWorkViewModel_SelectedWifiChanged;
            ControlChildVM.NetworkControlVM.WifiListChanged += NetWorkViewModel_SelectedWifiChanged;
            NetWorkPageVM.WifiListChanged -= NetWorkViewModel_SelectedWifiChanged;
            NetWorkPageVM.WifiListChanged += NetWorkViewModel_SelectedWifiChanged;

            // Pushed state changes are applied only when the message SSID equals WifiAccountName
            // and the list holds an entry with that name. Messages for other networks are only
            // logged, and so are unparsable payloads.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.wifi_connect_state_changed, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.wifi_connect_state_changed.ToString())
                {
                    var wsMessage = iJsonConvert.DeserializeObject<WSMessage<WSNetworkWifiState>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogInfo($"WebSocket-WIFI收到消息:{wsMessage}");
                    var wifistate = wsMessage?.data;
                    if (wifistate != null)
                    {
                        NLogHelper.LogInfo($"WebSocket-WIFI收到消息:{wifistate.Ssid}");
                        if (wifistate.Ssid == this.WifiAccountName)
                        {
                            // This entry is the same object CheckDeviceConnection searches for, so
                            // changing its State here is how a pushed result reaches the waiting
                            // loop. Note that a failed connect and a failed disconnect both become
                            // OtherFailed.
                            var find = this.CurrentWifiList?.Find(x => x.Name == this.WifiAccountName);
                            if (find != null)
                            {
                                //1 连接成功
                                if (wifistate != null && wifistate.State == WifiConnectState.WIFI_CONNECT_STATE_SUCCESS)
                                {
                                    find.State = AccessPointState.Connected;
                                    NLogHelper.LogInfo($"WebSocket-WIFI连接成功:{this.WifiAccountName}");
                                }
                                //2 连接失败
                                else if (wifistate != null && wifistate.State == WifiConnectState.WIFI_CONNECT_STATE_FAILED)
                                {
                                    find.State = AccessPointState.OtherFailed;
                                    NLogHelper.LogInfo($"WebSocket-WIFI连接失败:{this.WifiAccountName}");
                                }
                                //3 断开成功
                                else if (wifistate != null && wifistate.State == WifiConnectState.WIFI_DISCONNECT_STATE_SUCCESS)
                                {
                                    find.State = AccessPointState.Disconnected;
                                    NLogHelper.LogInfo($"WebSocket-WIFI断开成功:{this.WifiAccountName}");
                                }
                                //4 断开失败
                                else if (wifistate != null && wifistate.State == WifiConnectState.WIFI_DISCONNECT_STATE_FAILED)
                                {
                                    find.State = AccessPointState.OtherFailed;
                                    NLogHelper.LogInfo($"WebSocket-WIFI断开失败:{this.WifiAccountName}");
                                }
                                //5 连接失败（密码错误）
                                else if (wifistate != null && wifistate.State == WifiConnectState.WIFI_CONNECT_PWD_ERROR)
                                {
                                    find.State = AccessPointState.PasswordError;
                                    NLogHelper.LogInfo($"WebSocket-WIFI连接失败密码错误:{this.WifiAccountName}");
                                }
                                else
                                {
                                    NLogHelper.LogInfo($"WebSocket-WIFI收到消息未知状态");
                                }
                            }
                        }
                        else
                        {
                            NLogHelper.LogInfo($"WebSocket-WIFI收到消息不匹配:{wifistate.Ssid}");
                        }
                    }
                    else
                    {
                        NLogHelper.LogInfo($"WebSocket-WIFI收到消息解析失败:{Encoding.UTF8.GetString(data.Span)}");
                    }
                }
            });
        }

        public void Dispose()
        {
            // Suppressing finalization after an explicit dispose stops the finalizer from running
            // the same cleanup again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes every call after the first do nothing.
            if (!disposed)
            {
                // The events are detached only on an explicit Dispose; the finalizer path
                // (disposing false) only sets the flag.
                if (disposing)
                {
                    // 释放事件处理器
                    ControlChildVM.NetworkControlVM.WifiListChanged -= NetWorkViewModel_SelectedWifiChanged;
                    NetWorkPageVM.WifiListChanged -= NetWorkViewModel_SelectedWifiChanged;
                }
                disposed = true;
            }
        }
        ~WifiLoginViewModel()
        {
            Dispose(false);
        }

        public List<WifiConfigInfo> CurrentWifiList { get => _currentWifiList; set => SetProperty(ref _currentWifiList, value); }

        private void NetWorkViewModel_SelectedWifiChanged(object? sender, List<WifiConfigInfo> e)
        {
            // Runs on a thread-pool task, so CurrentWifiList and _lastTime change off the UI
            // thread while the wait loop may be reading them.
            Task tast = Task.Factory.StartNew(() =>
            {
                this.CurrentWifiList = e;
                _lastTime = DateTime.Now;
                var find = this.CurrentWifiList.Find(x => x.Name == this.WifiAccountName);
                if (find != null)
                {
                    NLogHelper.LogDebug($"连接WIFI【{find.Name}】轮训到状态为【{find.State.ToString()}】");
                }
            });
        }
        /// <summary>
        /// Each read of this property creates a new command, and the command can always execute;
        /// all checks happen inside OnWifiLoginConfirm.
        /// </summary>
        public ICommand WifiLoginConfirm => new DelegateCommand<object>(OnWifiLoginConfirm, (arg) => true);

        private void OnWifiLoginConfirm(object obj)
        {
            // The password is checked before the name. The empty case and the length case show the
            // same message.
            if (string.IsNullOrEmpty(WifiPassword))
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDisNull");
                return;
            }
            // Valid lengths are 8 to 64 inclusive: 7 characters is rejected, while 8 and 64 are
            // accepted.
            if (WifiPassword.Length < 8 || WifiPassword.Length > 64)
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDisNull");
                return;
            }
            if (string.IsNullOrEmpty(WifiAccountName))
            {
                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_NameisNull");
                return;
            }
            NLogHelper.LogDebug($"连接WIFI【{WifiAccountName}】开始");
            // IsSending stays true until the request fails or the background wait finishes, on
            // every path.
            IsSending = true;
            // The callback does not block. On success it hands the wait to a background task so
            // the thread delivering the result is not held for up to 15 seconds.
            NetWorkService.Instance.TryConnect(WifiAccountName, WifiPassword, false, "", new Action<brireria.Core.Device.Model.Protocol.ResultData<object>>((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug($"连接WIFI【{WifiAccountName}】接口返回成功");
                    ConfirmPasswordError = string.Empty;
                    this.StartConnAction?.Invoke();
                    Task tast = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // This blocks the task until the network is connected, fails, or the
                            // limit runs out. Only a true result closes the window passed as the
                            // command parameter, and that happens on the UI dispatcher.
                            if (CheckDeviceConnection())
                            {
                                IsSending = false;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (obj != null)
                                    {
                                        (obj as Window).Close();
                                    }
                                });
                            }
                            else
                            {
                                IsSending = false;
                            }
                        }
                        finally
                        {
                            // Sits in finally so EndConnAction still runs if the wait or closing
                            // the window throws.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.EndConnAction?.Invoke();
                            });

                        }
                    });
                }
                else
                {
                    // A failed or null result shows a generic error and clears IsSending without
                    // starting the wait, so neither connection action is invoked.
                    ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode");
                    NLogHelper.LogDebug($"连接WIFI【{WifiAccountName}】接口返回【失败】:{result?.Code}");
                    IsSending = false;
                }
            }));
        }

        private bool CheckDeviceConnection()
        {
            // tt marks when waiting began. Only a list update stamped after it counts, so a state
            // such as Connected left over from an earlier list cannot end the wait early.
            Stopwatch stopwatch = Stopwatch.StartNew();
            DateTime tt = DateTime.Now;
            // The loop re-checks with no pause between passes. States other than Connected,
            // PasswordError and OtherFailed (Disconnected, for example) keep it going until the
            // 15-second limit.
            while (stopwatch.Elapsed < maxWaitingTime)
            {
                if (CurrentWifiList != null && this.CurrentWifiList.Count > 0)
                {
                    // Worked case: the wait begins at tt and a list update arrives 3 s later with
                    // the entry Connected; _lastTime is now later than tt, so the method returns
                    // true after about 3 s.
                    if (_lastTime > tt)
                    {
                        var find = this.CurrentWifiList.Find(x => x.Name == this.WifiAccountName);
                        if (find != null)
                        {
                            if (find.State == AccessPointState.Connected)
                            {
                                ConfirmPasswordError = string.Empty;
                                NLogHelper.LogDebug($"连接WIFI【{WifiAccountName}】【Connected】");
                                stopwatch.Stop();
                                return true;
                            }
                            else if (find.State == AccessPointState.PasswordError || find.State == AccessPointState.OtherFailed)
                            {
                                ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorPwd");
                                NLogHelper.LogError($"连接WIFI【{WifiAccountName}】【{find.State.ToString()}】");
                                stopwatch.Stop();
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached only when 15 seconds pass without a decisive state, for example when no
            // newer list arrives or the entry is missing from it.
            ConfirmPasswordError = ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout");
            NLogHelper.LogDebug($"连接WIFI【{WifiAccountName}】超时:【{maxWaitingTime}】");
            stopwatch.Stop();
            return false;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="wifiConfigInfo">WIFI信息</param>
        public void UpdateScreenInfo(WifiConfigInfo wifiConfigInfo)
        {
            // The name is set asynchronously on the UI dispatcher, so it may not be updated yet
            // when this method returns. A null argument sets the name to null, which still
            // rebuilds the display text.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                this.WifiAccountName = wifiConfigInfo?.Name;
            });
        }
    }
}
