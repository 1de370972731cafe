/*
 * Queues automatic logins for common devices and runs them with at most 20 in flight, tracking a
 * status and pending callbacks for each serial number. CheckAndAutoLogin asks ShouldAutoLogin,
 * stores a fresh DeviceAutoLoginInfo under the serial and enqueues the device. A background loop
 * dequeues each device, marks it LoggingIn and starts ExecuteSingleLogin without awaiting it.
 * Every login ends in HandleLoginResult, which sets LoginSuccess or LoginFailed through
 * UpdateDeviceAutoLoginStatus. That method then invokes and clears the stored callbacks, and
 * re-checks a device that succeeded but is again online-not-logged.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Brireria.Base.Log;
using brireria.Core.Device;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Device;
using Log = Brireria.Base.Log;

namespace Brireria.Bll.Device
{
    /// <summary>
    /// 自动登录
    /// </summary>
    internal class AutoLoginHelper : IDisposable
    {
        private Task _autoLoginTask;
        public static AutoLoginHelper Instance => _instance.Value;

        /// <summary>
        /// Lazy with its default thread-safe mode builds the shared instance once, on the first
        /// read of Instance; the constructor is still public, and any other instance gets its own
        /// queue and status map.
        /// </summary>
        private static readonly Lazy<AutoLoginHelper> _instance = new Lazy<AutoLoginHelper>(() => new AutoLoginHelper());

        public AutoLoginHelper()
        {
        }

        #region Private Fields

        private readonly string AutoLoginInfoPath = Config.CommonFolderHelper.GetStartupPath("AutoLoginInfo.json", "Config");

        /// <summary>
        /// Caps concurrent logins at 20: the loop takes one permit per dequeued device and
        /// ExecuteSingleLogin returns it in finally, so a 21st queued device waits until some login
        /// finishes.
        /// </summary>
        private readonly SemaphoreSlim _loginSemaphore = new SemaphoreSlim(20, 20);

        private readonly ConcurrentQueue<DeviceModel> _autoLoginQueue = new ConcurrentQueue<DeviceModel>();

        /// <summary>
        /// Cancelled only in Dispose; it ends the processing loop and any pending delay or
        /// semaphore wait inside it.
        /// </summary>
        private readonly CancellationTokenSource _autoLoginCts = new CancellationTokenSource();

        /// <summary>
        /// Status and callbacks keyed by serial; an entry is replaced when a new login is queued
        /// and is not removed here, so a finished status stays readable.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceAutoLoginInfo> _autoLoginDeviceStatusDic = new ConcurrentDictionary<string, DeviceAutoLoginInfo>();

        /// <summary>
        /// Guards the creation of new entries and the writes to LoginStatus and LoginTime.
        /// </summary>
        private readonly object _updateStatusLock = new object();

        #endregion Private Fields

        /// <summary>
        /// 检查是否需要自动登录,需要的话就加入队列
        /// </summary>
        /// <param name="res"></param>
        /// <param name="checkAutoFlag">是否检查设备的自动登录开关</param>
        /// <param name="actionTag">调用者身份</param>
        public void CheckAndAutoLogin(DeviceModel res, bool checkAutoFlag = true,Action<bool> loginCallback = null, string actionTag = "def")
        {
            // Only CommonDevice takes part; other types return at once without invoking
            // loginCallback.
            if (res.DeviceType!=DeviceType.CommonDevice)
            {
                return;
            }
            // status is null when the serial has no entry yet.
            var (shouldLogin, status) = ShouldAutoLogin(res,checkAutoFlag);
            if (!shouldLogin)
            {
                // Waiting or LoggingIn means a login is already queued. The callback is not
                // invoked here; it is attached to that login instead.
                if (status!=DeviceAutoLoginStatus.Waiting&&status!=DeviceAutoLoginStatus.LoggingIn)
                {
                    // 如果不满足条件且不是正常的排队状态，回调返回失败
                    loginCallback?.Invoke(false);
                }
                else
                {
                    // The result is ignored: with a Waiting or LoggingIn entry this only stores
                    // the callback under actionTag, replacing an earlier callback with the same
                    // tag.
                    CanAddToQueue(res.Sn, loginCallback, actionTag);
                }
                return;
            }

            // Checks the map again so that an entry set to Waiting or LoggingIn after
            // ShouldAutoLogin read the status gets the callback attached instead of a second queue
            // entry.
            if (!CanAddToQueue(res.Sn, loginCallback, actionTag))
            {
                return;
            }

            lock (_updateStatusLock)
            {
                // A fresh entry replaces the old one, discarding its LoginTime and any leftover
                // callbacks.
                var info = new DeviceAutoLoginInfo();
                info.LoginCallbackDic[actionTag] = loginCallback;
                _autoLoginDeviceStatusDic[res.Sn] = info;
            }

            AddToAutoLoginQueue(res);
        }

        /// <summary>
        /// 自动登录:第一次打开上线的设备(自动登录开关开)和密码不为空
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public (bool shouldLogin, DeviceAutoLoginStatus? status) ShouldAutoLogin(DeviceModel device, bool checkAutoFlag = true)
        {
            bool autoLogin;
            // With a saved password, the device's own AutoLogin flag decides. Without one, the
            // app-wide IsAutoLogin setting decides and, when it is on, writes the default password
            // and AutoLogin = true into the model passed in.
            if (!string.IsNullOrEmpty(device.Password))
            {
                autoLogin = device.AutoLogin;
            }
            else
            {
                autoLogin = Config.CommonAppConfig.IsAutoLogin;
                if (autoLogin)
                {
                    NLogHelper.LogInfo($"{device.Sn} ShouldAutoLogin IsAutoLoginByFile {string.IsNullOrEmpty(device.Password)}");
                    device.Password = Config.CommonAppConfig.DefaultDevicePwd;
                    device.AutoLogin = true;
                }
            }

            var status = GetDeviceAutoLoginInfo(device.Sn)?.LoginStatus;
            // The device must be OnlineNotLogged and have a password after the fallback above;
            // checkAutoFlag false skips only the switch, so a device with AutoLogin off but with a
            // password still passes.
            var canAutoLogin = device.Status == DeviceStatus.OnlineNotLogged && !string.IsNullOrEmpty(device.Password);
            if (checkAutoFlag)
            {
                canAutoLogin &= autoLogin;
            }
            //只有没有记录或上次登录成功才可以操作,其他状态都不行
            canAutoLogin = canAutoLogin && (status == DeviceAutoLoginStatus.LoginSuccess || status == null);

            NLogHelper.LogInfo($"{device.Sn} ShouldAutoLogin {device.Status} canAutoLogin {canAutoLogin} deviceAutoLoginStatus {status}");
            return (canAutoLogin, status);
        }

        /// <summary>
        /// 将设备加入自动登录队列，但只有在不存在现有自动登录时才添加
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="loginCallback"></param>
        /// <returns></returns>
        private bool CanAddToQueue(string sn, Action<bool> loginCallback = null, string actionTag = "def")
        {
            // No entry means the serial was never queued, so queuing is allowed.
            if (!_autoLoginDeviceStatusDic.TryGetValue(sn, out var existingLoginInfo))
            {
                return true;
            }

            // 状态为等待或登录中时不再加入队列
            if (existingLoginInfo.LoginStatus == DeviceAutoLoginStatus.Waiting || existingLoginInfo.LoginStatus == DeviceAutoLoginStatus.LoggingIn)
            {
                // 此处回调，向队列加入新来的回调事件
                if (loginCallback != null)
                {
                    existingLoginInfo.LoginCallbackDic[actionTag] = loginCallback;
                }

                NLogHelper.LogInfo($"设备 {sn} already exist auto login queue");
                return false;
            }

            // A settled status such as LoginSuccess, LoginFailed or Logout allows a new queue
            // entry.
            return true;
        }

        private void AddToAutoLoginQueue(DeviceModel device)
        {
            _autoLoginQueue.Enqueue(device);
            StartProcessingTaskIfNeeded();
        }

        private void StartProcessingTaskIfNeeded()
        {
            // Starts a loop only when none is running; the loop exits on cancellation, so later
            // enqueues reuse the running one.
            if (_autoLoginTask == null || _autoLoginTask.IsCompleted)
            {
                _autoLoginTask = Task.Run(() => ProcessAutoLoginQueue(_autoLoginCts.Token));
            }
            else
            {
                NLogHelper.LogInfo($"StartProcessingTaskIfNeeded _autoLoginTask {_autoLoginTask} is completed {_autoLoginTask?.IsCompleted}");
            }
        }

        private async Task ProcessAutoLoginQueue(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A permit is taken before dequeueing; with an empty queue it is handed back
                    // and the loop polls again after 100 ms.
                    await _loginSemaphore.WaitAsync(cancellationToken);
                    if (!_autoLoginQueue.TryDequeue(out var device))
                    {
                        _loginSemaphore.Release();
                        await Task.Delay(100, cancellationToken);
                        continue;
                    }

                    UpdateDeviceAutoLoginStatus(device.Sn, DeviceAutoLoginStatus.LoggingIn);

                    // Not awaited, so the next device can start at once; the permit is released in
                    // ExecuteSingleLogin's finally.
                    _ = ExecuteSingleLogin(device);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        internal DeviceAutoLoginInfo GetDeviceAutoLoginInfo(string sn)
        {
            if (_autoLoginDeviceStatusDic.TryGetValue(sn, out var info))
            {
                NLogHelper.LogInfo($"设备 {sn} 的自动登录状态 {info.LoginStatus}");
                return info;
            }
            NLogHelper.LogInfo($"设备 {sn} 没有自动登录信息");
            return null;
        }

        public void UpdateLogoutStatus(string sn)
        {
            UpdateDeviceAutoLoginStatus(sn, DeviceAutoLoginStatus.Logout);
        }

        /// <summary>
        /// Serials without an entry are ignored, so UpdateLogoutStatus does nothing for a device
        /// that was never queued.
        /// </summary>
        private void UpdateDeviceAutoLoginStatus(string sn, DeviceAutoLoginStatus status)
        {
            NLogHelper.LogInfo($"更新设备 {sn} 的自动登录状态 {status}");
            // 这个地方用到了锁,标记
            if (_autoLoginDeviceStatusDic.TryGetValue(sn, out var info))
            {
                lock (_updateStatusLock)
                {
                    info.LoginStatus = status;
                    if (status == DeviceAutoLoginStatus.LoginSuccess)
                    {
                        info.LoginTime = DateTime.UtcNow;
                    }
                }

                // Only a settled result fires the callbacks, with true only on success; clearing
                // them afterwards makes each callback fire once per queued login. They run outside
                // the lock.
                if (status == DeviceAutoLoginStatus.LoginFailed || status == DeviceAutoLoginStatus.LoginSuccess)
                {
                    foreach (var callback in info.LoginCallbackDic)
                    {
                        callback.Value?.Invoke(status == DeviceAutoLoginStatus.LoginSuccess);
                    }
                    info.LoginCallbackDic.Clear();

                    // The device may have dropped during login; CheckAndAutoLogin can queue it
                    // again because LoginSuccess allows a new entry.
                    if (status == DeviceAutoLoginStatus.LoginSuccess && DeviceManager.Instance.QueryDeviceModelsBySn(sn, out var deviceModel) && deviceModel != null &&  deviceModel.Status == DeviceStatus.OnlineNotLogged)
                    {
                        NLogHelper.LogInfo(sn + " 设备登录成功，但是状态为在线未登录，重新检测是否需要再次登录");// 登录成功后，可能断开了设备，导致状态为未登录；此时再次检查是否需要登录
                        CheckAndAutoLogin(deviceModel);
                    }
                }
            }
        }

        private async Task ExecuteSingleLogin(DeviceModel device)
        {
            try
            {
                ConnectResult res;
                //重复点击登录,这个时候检查是否已经登录
                if (device.Status == DeviceStatus.OnlineLogged && device.Version != null && device.SFConfig != null)
                {
                    NLogHelper.LogInfo("设备 " + device.Sn + " 已经登录，不需要自动登录");
                    res = new ConnectSuccess(
                                device.Sn,
                                device.user ?? "admin",
                                device.Token,
                                device.Password ?? "",
                                device.AutoLogin,
                                device.Version,
                                device.SFConfig);
                }
                else
                {
                    res = await DeviceListService.Instance.ConnectAsync(device.AutoLogin, device.Password ?? "", device, true);
                }

                HandleLoginResult(device.Sn, res, true);
            }
            catch (Exception e)
            {
                // Any exception counts as a failed login, so the stored callbacks still get false.
                NLogHelper.LogError("自动登录异常: " + e.Message, e);
                UpdateDeviceAutoLoginStatus(device.Sn, DeviceAutoLoginStatus.LoginFailed);
            }
            finally
            {
                // Returns the permit taken in ProcessAutoLoginQueue whether the login succeeded,
                // failed or threw.
                _loginSemaphore.Release();
            }
        }

        /// <summary>
        /// Also takes results of non-automatic logins; if the serial has no entry, the status
        /// update is skipped but the device action is still handled.
        /// </summary>
        public void HandleLoginResult(string sn, ConnectResult result, bool autoLogin = false)
        {
            var newStatus = result is ConnectSuccess ? DeviceAutoLoginStatus.LoginSuccess : DeviceAutoLoginStatus.LoginFailed;
            UpdateDeviceAutoLoginStatus(sn, newStatus);

            var action = DeviceManager.Instance.GetDeviceAction(sn);
            // 不会触发自动登录进来的，LogOut的记录删除；自动登录的：非重连的情况下的LogOut不用删除
            if (!autoLogin || action == DeviceAction.Login)
            {
                if (action != DeviceAction.Reboot)
                {
                    DeviceManager.Instance.UpdateDeviceAction(sn, DeviceAction.None);
                }
            }
            NLogHelper.LogInfo(result is ConnectSuccess ? $"{sn}自动 {autoLogin} 登录成功：" : $"{sn}自动 {autoLogin} 登录失败： {result}");
        }

        #region Dispose

        public void Dispose()
        {
            // Cancels first so that the loop can exit before Wait blocks on it; logins already
            // started are not awaited.
            _autoLoginCts.Cancel();
            _autoLoginTask?.Wait();
            _loginSemaphore.Dispose();
            _autoLoginCts.Dispose();
        }

        #endregion Dispose
    }

    /// <summary>
    /// Per-serial record of the status, the UTC time of the last success, and callbacks keyed by
    /// actionTag, so each caller tag holds one callback.
    /// </summary>
    internal class DeviceAutoLoginInfo
    {
        public DeviceAutoLoginStatus LoginStatus { get; set; }
        public DateTime? LoginTime { get; set; }
        public ConcurrentDictionary<string, Action<bool>> LoginCallbackDic = new ConcurrentDictionary<string, Action<bool>>();
    }
}
