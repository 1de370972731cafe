/*
 * Logs a device in over TCP and gathers what a session needs: it opens the connection, sends a
 * login command, then fetches the firmware version and the supported-function config, and reports
 * one ConnectResult subtype. Connect and ConnectAsync guard a single attempt with _isConnecting,
 * then run the public ConnectTcp, which calls CommandLogin, which first calls the private
 * ConnectTcp. Replies come back through request-queue callbacks, and each step turns them into a
 * blocking result: the callback writes a captured local or a field, and a Thread.Sleep loop polls
 * it until it is set or the time runs out. The other public methods queue screen-account and
 * password requests and report through a callback instead of blocking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brireria.Base.Network.Tcp;
using brireria.Core.Device.Control.Login;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Util;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;

namespace brireria.Core.Device.Control.Auth
{
    /// <summary>
    /// Every request and session lookup is keyed by DeviceModel.Sn, and the login result writes
    /// Token and user back onto that same DeviceModel.
    /// </summary>
    internal class CommodAuthRespository(DeviceModel deviceModel) : BaseRepository(deviceModel), IAuthRepository
    {
        /// <summary>
        /// 是否正在登录
        /// </summary>
        private bool _isConnecting = false;

        /// <summary>
        /// Guards only the check-and-set of _isConnecting, so the lock is never held during the
        /// long connect and login waits.
        /// </summary>
        private readonly object _connectLock = new object();

        /// <summary>
        /// Reset to Default before each TCP connect, set by TcpConnectManager_CompleteEvent, and
        /// polled until it leaves Default.
        /// </summary>
        private TcpConnectErrorCode _tcpConnectErrorCode;

        /// <summary>
        /// The session type of the pending TCP connect, so the completion handler can ignore
        /// completions for other session types.
        /// </summary>
        private LoginType _loginType;

        /// <summary>
        /// Public ConnectTcp sends each of its returns through here, and it also hands this method
        /// to AuthRepositoryUtil.HandleLoginFailure, so those results clear the in-progress flag.
        /// </summary>
        private ConnectResult OnConnectResult(ConnectResult connectResult)
        {
            _isConnecting = false;
            return connectResult;
        }

        /// <summary>
        /// 连接
        /// </summary>
        public ConnectResult Connect(bool autoLogin, string password, string username = "admin", bool isRetry = false, int retryCount = 0)
        {
            // Only one connect may run at a time; a second caller gets Connecting, and the flag
            // the first attempt set is left in place.
            lock (_connectLock)
            {
                if (_isConnecting)
                {
                    return new Connecting();
                }
                _isConnecting = true;
            }
            // Blocks the caller for the whole chain; the waits inside can add up to several
            // minutes on rk312x devices.
            return ConnectTcp(autoLogin, password, username, LoginType.Screen);
        }

        /// <summary>
        /// Uses the same guard as Connect but runs the blocking ConnectTcp on a thread-pool thread.
        /// </summary>
        public async Task<ConnectResult> ConnectAsync(bool autoLogin, string password, string username = "admin", bool isRetry = false, int retryCount = 0)
        {
            lock (_connectLock)
            {
                if (_isConnecting)
                {
                    return new Connecting();
                }
                _isConnecting = true;
            }
            try
            {
                return await Task.Run(() => ConnectTcp(autoLogin, password, username, LoginType.Screen));
            }
            finally
            {
                // Clears the flag even when ConnectTcp throws, which the synchronous Connect does
                // not do.
                _isConnecting = false;
            }
        }

        #region 取屏幕账户信息

        /// <summary>
        /// 取屏幕账户信息
        /// </summary>
        public void GetScreenUserInfo(GatewayProtocolCallBack<ScreenUserInfo> callback)
        {
            // The success path reports code 0 whatever reply code c arrives; the error path keeps
            // the device's error code and puts the error description into OriginalMessage.
            ObjectRequest<object, ScreenUserInfo> request = new ObjectRequest<object, ScreenUserInfo>(21, 5, 00, 00, null,
                delegate (ScreenUserInfo userInfo, int code)
                {
                    callback.Invoke(ResultData<ScreenUserInfo>.Create(0, userInfo));
                }, delegate (ErrorResult description, int errorCode)
                {
                    ResultData<ScreenUserInfo> result = ResultData<ScreenUserInfo>.Create(errorCode, null);
                    result.OriginalMessage = description.errorDiscription;
                    callback.Invoke(result);
                });
            // The queue comes from a newly created SessionManager; if it has none for this Sn, no
            // request is sent and the callback gets error 1 at once.
            RequestQueue rQueue = new Brireria.Base.Network.Tcp.SessionManager().GetRequestQueue(this.DeviceModel.Sn);
            if (rQueue != null)
            {
                rQueue.Add(request);
            }
            else
            {
                callback.Invoke(ResultData<ScreenUserInfo>.Error(1));
            }
        }

        #endregion

        #region 改屏幕账户信息

        /// <summary>
        /// 改屏幕账户信息
        /// </summary>
        public void ModifyScreenUserInfo(GatewayProtocolCallBack<object> callback, ScreenInfo screenInfo)
        {
            // Any reply counts as success with code 0, and the returned object is dropped.
            ObjectRequest<ScreenInfo, object> request = new ObjectRequest<ScreenInfo, object>(21, 1, 00, 00, screenInfo,
                delegate (object o, int c)
                {
                    callback.Invoke(ResultData<object>.Success((short)0));
                }, delegate (ErrorResult description, int errorCode)
                {
                    callback.Invoke(ResultData<object>.Error(errorCode));
                });

            RequestQueue rQueue = new Brireria.Base.Network.Tcp.SessionManager().GetRequestQueue(this.DeviceModel.Sn);
            if (rQueue != null)
            {
                rQueue.Add(request);
            }
            else
            {
                // With no session queue for this Sn the request is never sent, and the caller gets
                // error 18 at once.
                callback.Invoke(ResultData<object>.Error(18));
            }
        }

        #endregion

        #region 断开设备

        public void DisConnect()
        {
            // Closes the main business session, then resets the device's status to OnlineNotLogged
            // with cleared fields.
            BaseComponent.Services.NetworkServices.TcpManager.Instance.MainBusinessSessionManager.Close(this.DeviceModel.Sn);
            DeviceManager.Instance.UpdateDeviceStatusInfo(this.DeviceModel.Sn, new DeviceUpdateModel(DeviceStatus.OnlineNotLogged, "", null, "", false, null, null), true);
        }
        #endregion

        public void ChangePwd(GatewayProtocolCallBack<object> callBack, ChangePwdReqData reqData)
        {
            // Uses the same command codes as ModifyScreenUserInfo and differs only in the payload
            // type.
            ObjectRequest<ChangePwdReqData, object> request = new ObjectRequest<ChangePwdReqData, object>(21, 1, 00, 00, reqData,
               delegate (object o, int c)
               {
                   callBack.Invoke(ResultData<object>.Success((short)0));
               }, delegate (ErrorResult description, int errorCode)
               {
                   callBack.Invoke(ResultData<object>.Error(errorCode));
               });

            RequestQueue rQueue = new Brireria.Base.Network.Tcp.SessionManager().GetRequestQueue(this.DeviceModel.Sn);
            if (rQueue != null)
            {
                rQueue.Add(request);
            }
            else
            {
                callBack.Invoke(ResultData<object>.Error(18));
            }
        }

        /// <summary>
        /// 发起tcp连接
        /// </summary>
        /// <param name="autoLogin"></param>
        /// <param name="password"></param>
        public ConnectResult ConnectTcp(bool autoLogin, string password, string username = "admin", LoginType loginType = LoginType.Screen)
        {
            // CommandLogin opens the TCP session itself if none is connected, so this is the first
            // network step.
            var commandLoginRes = CommandLogin(password, username, loginType);

            // 防爆屏特殊处理
            if (DeviceModel.Platform == "rk312x")
            {
                // 防爆屏特殊处理
                for (int i = 0; !commandLoginRes.IsSuccess && i < 5; i++)
                {
                    NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} 登录第{i}次返回 code:{commandLoginRes.Code} data:{commandLoginRes.OriginalData} msg:{commandLoginRes.OriginalMessage}");
                    // Only for the rk312x platform: up to 5 more login attempts, each after a 30 s
                    // pause, stopping at the first success. In the worst case that is 5 × 30 = 150
                    // s of sleeping, plus up to 30 s of reply waiting inside each CommandLogin.
                    Thread.Sleep(30000);
                    commandLoginRes = CommandLogin(password, username, loginType);
                }
            }

            // A successful transport result still fails here unless Data is present with both
            // logined and validition true.
            if (!commandLoginRes.IsSuccess || commandLoginRes.Data is not { logined: true, validition: true })
            {
                NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} 登录返回 code:{commandLoginRes.Code} data:{commandLoginRes.OriginalData} msg:{commandLoginRes.OriginalMessage}");
                return AuthRepositoryUtil.HandleLoginFailure(commandLoginRes, OnConnectResult);
            }

            // A blank token in the reply keeps the token the model already held, but
            // ConnectSuccess below still receives the reply's token, which may be null.
            if (!string.IsNullOrWhiteSpace(commandLoginRes.Data?.token))
            {
                this.DeviceModel.Token = commandLoginRes.Data.token;
            }
            this.DeviceModel.user = username;

            // 获取屏幕固件版本
            FirmwareVersionInfo firmwareVersion = GetVersion();

            // GetVersion returns null on a device error, when there is no session queue, or when
            // no reply arrives within its 10 s wait.
            if (firmwareVersion == null)
            {
                NLogHelper.LogInfo(LogModuleType.Device, this.DeviceModel.Sn + " 获取版本号为null");
                return OnConnectResult(new GetVersionFail());
            }

            // The util receives the firmware version and GetSFConfig as a delegate; a null result
            // from it ends the attempt with GetSFConfigFail.
            var sfCOnfig = AuthRepositoryUtil.GetSupportFunConfig(firmwareVersion, GetSFConfig);
            if (sfCOnfig == null)
            {
                NLogHelper.LogInfo(LogModuleType.Device, this.DeviceModel.Sn + " 获取能力集为null");
                return OnConnectResult(new GetSFConfigFail());
            }
            // The result carries the password as the caller passed it, along with the autoLogin
            // flag, for whoever stores the session.
            return OnConnectResult(new ConnectSuccess(this.DeviceModel.Sn, username, commandLoginRes.Data?.token, password, autoLogin,
                firmwareVersion, sfCOnfig));
        }

        /// <summary>
        /// 获取能力集
        /// </summary>
        private SupportedFunctionConfig GetSFConfig()
        {
            // The reply callback writes this captured local, and the poll below reads it. The
            // error callback is empty, so a device error shows up only as the full timeout.
            SupportedFunctionConfig sFConfig = null;
            ObjectRequest<object, SupportedFunctionConfig> request = new ObjectRequest<object, SupportedFunctionConfig>(0x38, 0x05, 0x01, 0x00, null,
                delegate (SupportedFunctionConfig o, int c)
                {
                    if (o != null)
                    {
                        sFConfig = o;
                    }
                }, delegate (ErrorResult description, int errorCode)
                {

                });

            // Uses the main business session, not the newly created SessionManager that the
            // screen-account methods use.
            RequestQueue rQueue = BaseComponent.Services.NetworkServices.TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(this.DeviceModel.Sn);
            if (rQueue != null)
            {
                rQueue.Add(request);
                // Polls at most 50 × 200 ms = 10 s and returns null if no config arrived.
                for (int i = 0; i < 50 && sFConfig == null; i++)
                {
                    Thread.Sleep(200);
                }
                return sFConfig;
            }
            return null;
        }

        /// <summary>
        /// 获取屏幕固件版本
        /// </summary>
        private FirmwareVersionInfo GetVersion()
        {
            FirmwareVersionInfo version = null;
            ObjectRequest<object, FirmwareVersionInfo> request = new ObjectRequest<object, FirmwareVersionInfo>(0x01, 0x05, 0x02, 0x00, null,
                new Action<object, int>(delegate (object o, int c)
                {
                    FirmwareVersionInfo jObject = o as FirmwareVersionInfo;
                    if (jObject != null)
                    {
                        version = jObject;
                    }
                }), delegate (ErrorResult description, int errorCode)
                {
                    NLogHelper.LogInfo(LogModuleType.Device, $"GetVersion error {errorCode} {description}");
                });

            // When there is no queue, ?. skips the send, but the loop below still waits the full
            // 10 s before it returns null.
            BaseComponent.Services.NetworkServices.TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(this.DeviceModel.Sn)?.Add(request);
            for (int i = 0; i < 50 && version == null; i++)
            {
                Thread.Sleep(200);
            }
            return version;
        }

        /// <summary>
        /// Returns a result with code -1 when the TCP connect fails, when there is no session
        /// queue, or when no reply arrives within 30 s.
        /// </summary>
        public ResultData<LoginResponseData> CommandLogin(string password, string username, LoginType loginType = LoginType.Screen)
        {
            if (!TcpConnectManager.Instance.IsConnected(DeviceModel.Sn, loginType))
            {
                // The two-argument LoginType overload resolves to the private void ConnectTcp,
                // which reports only through _tcpConnectErrorCode.
                ConnectTcp(loginType);
                if (_tcpConnectErrorCode != TcpConnectErrorCode.Success)
                {
                    NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} CommandLogin error {loginType} tcp {DeviceModel.TcpPort} {DeviceModel.SyssetTcpPort} 连接失败");

                    // 同步屏转同步端口失败，尝试直接连接默认端口
                    if (loginType == LoginType.Screen)
                    {
                        NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} CommandLogin error {loginType} tcp {DeviceModel.TcpPort} {DeviceModel.SyssetTcpPort} 尝试使用默认端口连接");
                        // Only Screen logins get this second try with isUseDeaultPort set to true;
                        // Setting logins fail at once.
                        ConnectTcp(loginType, true);

                        if (_tcpConnectErrorCode != TcpConnectErrorCode.Success)
                            return new ResultData<LoginResponseData>(-1);
                    }
                    else
                        return new ResultData<LoginResponseData>(-1);
                }
            }

            ResultData<LoginResponseData> result = default;
            // Setting logins go over the sysset session; every other login type uses the main
            // business session.
            RequestQueue rQueue = loginType switch
            {
                LoginType.Setting => BaseComponent.Services.NetworkServices.TcpManager.Instance.SyssetSessionManager.GetRequestQueue(this.DeviceModel.Sn),
                _ => BaseComponent.Services.NetworkServices.TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(this.DeviceModel.Sn),
            };
            if (rQueue != null)
            {
                LoginRequestData requestData = new LoginRequestData(this.DeviceModel.Sn, username, password, (int)loginType,
                    new Source()
                    {
                        type = 0,
                        platform = 2,
                    }, null, null);
                ObjectRequest<LoginRequestData, LoginResponseData> request = new ObjectRequest<LoginRequestData, LoginResponseData>((short)0x00, 0x00, 0x00, (short)0x0, requestData,
                    delegate (LoginResponseData o, int c)
                    {
                        // Keeps the device's reply code and a serialized copy of the reply as
                        // OriginalData, so callers and the logs can show it.
                        result = new ResultData<LoginResponseData>(code: c, data: o,
                            originalData: iJsonConvert.SerializeObject(o), originalMessage: null);
                    }, delegate (ErrorResult description, int errorCode)
                    {
                        NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} CommandLogin error {loginType} {errorCode} {description}");
                        // On error the serialized error description becomes OriginalData, so the
                        // result is no longer null and the poll ends.
                        result = new ResultData<LoginResponseData>(code: errorCode, data: null,
                            originalData: iJsonConvert.SerializeObject(description), originalMessage: null);
                    });
                rQueue.Add(request);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} CommandLogin error {loginType} rQueue null");
                result = new ResultData<LoginResponseData>(-1);
            }

            // The loop is skipped when the missing-queue branch has already set result; otherwise
            // it waits at most 100 × 300 ms = 30 s.
            for (int i = 0; i < 100 && result == null; i++)
            {
                Thread.Sleep(300);
            }

            return result ?? new ResultData<LoginResponseData>(-1);
        }

        #region connect tcp

        /// <summary>
        /// 连接tcp
        /// </summary>
        private void ConnectTcp(LoginType loginType, bool isUseDeaultPort = false)
        {
            // Resetting first keeps an outcome from an earlier attempt from ending this wait
            // early.
            _tcpConnectErrorCode = TcpConnectErrorCode.Default;
            _loginType = loginType;
            // The handler is subscribed before Connect, so a completion raised during the call is
            // not missed.
            TcpConnectManager.Instance.CompleteEvent += TcpConnectManager_CompleteEvent;
            TcpConnectManager.Instance.Connect(DeviceModel, loginType, isUseDeaultPort);

            // Waits at most 100 × 300 ms = 30 s. On timeout the code stays Default, which
            // CommandLogin treats as a failure because it is not Success.
            for (int i = 0; i < 100 && _tcpConnectErrorCode == TcpConnectErrorCode.Default; i++)
            {
                Thread.Sleep(300);
            }
            // Unsubscribes whether or not a completion arrived, so later attempts don't receive
            // duplicate handlers.
            TcpConnectManager.Instance.CompleteEvent -= TcpConnectManager_CompleteEvent;
        }

        /// <summary>
        /// The event is raised for any device and session, so only a completion matching this Sn
        /// and the pending login type is recorded.
        /// </summary>
        private void TcpConnectManager_CompleteEvent(string sn, TcpConnectErrorCode tcpConnectError, LoginType loginType)
        {
            if (this.DeviceModel.Sn == sn && loginType == _loginType)
            {
                _tcpConnectErrorCode = tcpConnectError;
            }
        }
        #endregion

    }
}
