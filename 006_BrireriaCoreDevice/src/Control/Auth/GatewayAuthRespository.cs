/*
 * Logs in to a gateway device and gathers what the app needs after login. The blocking Connect and
 * the task-based ConnectAsync follow the same steps: post the credentials, store the returned
 * token in DeviceManager, fetch firmware version info, check the device's supported regions
 * against the app language's region, then get the supported-function config. Each step's failure
 * returns its own ConnectResult subtype, and a run that passes every step returns ConnectSuccess.
 * Both methods share the _isConnecting flag, so a first call made while another attempt is running
 * gets Connecting. The remaining methods forward screen user info and password requests, or reset
 * the device's local login status.
 */
using Config;
using System.Linq;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.Login;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.Auth;

class GatewayAuthRespository : BaseRepository, IAuthRepository
{
    public GatewayAuthRespository(Model.Device.DeviceModel deviceModel) : base(deviceModel)
    {
    }

    /// <summary>
    /// Blocking read of firmware info that returns the response Data as is; Connect treats null as
    /// GetVersionFail.
    /// </summary>
    private FirmwareVersionInfo? GetVersion()
    {
        var res = GatewayProtocol.Instance.Get<FirmwareVersionInfo>(DeviceModel, "/terminal/core/v1/version");
        return res.Data;
    }

    /// <summary>
    /// Blocking read that Connect does not call itself; it only hands this method as a delegate to
    /// AuthRepositoryUtil.GetSupportFunConfig.
    /// </summary>
    private SupportedFunctionConfig? GetSupportFunConfig()
    {
        var res = GatewayProtocol.Instance.Get<SupportedFunctionConfig>(DeviceModel,
            "/terminal/core/v1/support/function/config");
        return res.Data;
    }

    /// <summary>
    /// Set while a login attempt runs and shared by Connect and ConnectAsync, so a sync call made
    /// during an async attempt, or the reverse, also gets Connecting.
    /// </summary>
    private bool _isConnecting = false;

    private ConnectResult OnConnectResult(ConnectResult connectResult)
    {
        // Every exit path except the Connecting rejection is meant to return through here so the
        // in-progress flag is cleared. A return that skips it would make later calls get Connecting.
        _isConnecting = false;
        return connectResult;
    }
    /// <summary>
    /// Cap on retryCount: a chain started with isRetry true and retryCount 0 sends at most four
    /// login posts, for counts 0 to 3, before giving up.
    /// </summary>
    private const int MAX_RETRY_COUNT = 3;
    
    /// <summary>
    /// Only a caller passing isRetry true gets retries, and only for code -1007; with isRetry false
    /// any login error fails at once. Each retry resends the same username and password.
    /// </summary>
    public ConnectResult Connect(bool autoLogin, string password, string username = "admin", bool isRetry = false, int retryCount = 0)
    {
        // Recursive retries pass isRetry true, so they get past the guard that the outer call set.
        if (!isRetry && _isConnecting)
        {
            return new Connecting();
        }

        // Set on every attempt, retries included, and cleared when a result passes through
        // OnConnectResult.
        _isConnecting = true;

        var loginRequestData = new LoginRequestData(DeviceModel.Sn, username, password, 9,
            new()
            {
                type = Model.Publish.SourceType.Set,
                platform = Model.Publish.SourcePlatform.Mobile,
                platformVersion = CommonAppConfig.GetLoginVersion()
            }, DeviceIdHelper.UserKey, Environment.MachineName);

        var loginTokenRes =
            GatewayProtocol.Instance.Post<LoginResponseData>(DeviceModel, "/terminal/core/v1/login", null, loginRequestData);
        // The property pattern also fails when Data is null, so a success code with no body counts
        // as a failed login.
        if (!loginTokenRes.IsSuccess || loginTokenRes.Data is not { logined: true, validition: true })
        {
            Brireria.Base.Log.NLogHelper.LogError(
                $"登录设备{DeviceModel.Sn} 登录返回 code:{loginTokenRes.Code} data:{loginTokenRes.OriginalData} msg:{loginTokenRes.OriginalMessage}");
            
            // 如果是用户名或密码错误(-1007)且允许重试
            if (isRetry && loginTokenRes.Code == -1007)
            {
                if (retryCount < MAX_RETRY_COUNT)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug($"登录设备{DeviceModel.Sn} 登录失败，重试第{retryCount + 1}次");
                    // 递归调用，重试登录
                    return Connect(autoLogin, password, username, true, retryCount + 1);
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug($"登录设备" + DeviceModel.Sn + " 登录失败，重试次数达到上限:" + retryCount);
                    // 重试次数达到上限，返回登录失败
                    return AuthRepositoryUtil.HandleLoginFailure(loginTokenRes, OnConnectResult);
                }
            }
            
            // Any other failure code, or -1007 when isRetry is false, ends here without a retry.
            return AuthRepositoryUtil.HandleLoginFailure(loginTokenRes, OnConnectResult);
        }

        Brireria.Base.Log.NLogHelper.LogDebug(
            $"登录设备{DeviceModel.Sn} 登录成功");
        
        // 第一次登陆成功后是不需要重连的
        DeviceManager.Instance.UpdateDeviceStatusInfo(DeviceModel.Sn,
            new DeviceUpdateModel(Token: loginTokenRes.Data.token, User: username));
        // Runs only after the token has been stored in DeviceManager.
        var firmwareVersionInfo = GetVersion();
        if (firmwareVersionInfo == null)
        {
            return OnConnectResult(new GetVersionFail());
        }

        var supportRegionList = firmwareVersionInfo.SupportRegion;
        // Rejects only when the device lists regions and none of them is GLOBAL or the app
        // language's region. A null list passes, but an empty list rejects because All is true for
        // no items. For example, [EU] passes when the app region is EU and fails when it is US.
        if (supportRegionList != null && supportRegionList.All(x => x.Region != "GLOBAL") &&
            supportRegionList.All(x => x.Region != CommonAppConfig.AppCurrentLanguage.GetRegion()))
        {
            return OnConnectResult(new UnSupportRegion());
        }

        // The fetch is passed as a delegate, so AuthRepositoryUtil decides whether the
        // function-config request is sent; a null result ends with GetSFConfigFail.
        var supportedFunctionConfig = AuthRepositoryUtil.GetSupportFunConfig(firmwareVersionInfo, GetSupportFunConfig);
        if (supportedFunctionConfig == null)
        {
            return OnConnectResult(new GetSFConfigFail());
        }

        return OnConnectResult(new ConnectSuccess(DeviceModel.Sn, username, loginTokenRes.Data.token, password,
            autoLogin, firmwareVersionInfo, supportedFunctionConfig));
    }

    /// <summary>
    /// Awaits each request. Only the outermost call, with isRetry false, sets the flag, and its
    /// finally block clears it even when a request throws.
    /// </summary>
    public async Task<ConnectResult> ConnectAsync(bool autoLogin, string password, string username = "admin", bool isRetry = false, int retryCount = 0)
    {
        if (!isRetry && _isConnecting)
        {
            return new Connecting();
        }

        if (!isRetry)
        {
            _isConnecting = true;
        }

        try
        {
        var loginRequestData = new LoginRequestData(DeviceModel.Sn, username, password, 9,
            new()
            {
                type = Model.Publish.SourceType.Set,
                platform = Model.Publish.SourcePlatform.Mobile,
                platformVersion = CommonAppConfig.GetLoginVersion()
            }, DeviceIdHelper.UserKey, Environment.MachineName);

        var loginTokenRes =
                await GatewayProtocol.Instance.PostTask<LoginResponseData>(DeviceModel, "/terminal/core/v1/login", null, loginRequestData);
        if (!loginTokenRes.IsSuccess || loginTokenRes.Data is not { logined: true, validition: true })
        {
            Brireria.Base.Log.NLogHelper.LogError(
                $"异步登录设备{DeviceModel.Sn} 登录返回 code:{loginTokenRes.Code} data:{loginTokenRes.OriginalData} msg:{loginTokenRes.OriginalMessage}");
            
            // 如果是用户名或密码错误(-1007)且允许重试
            if (isRetry && loginTokenRes.Code == -1007)
            {
                if (retryCount < MAX_RETRY_COUNT)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug($"异步登录设备{DeviceModel.Sn} 登录失败，重试第{retryCount + 1}次");
                    // 递归调用，重试登录
                    return await ConnectAsync(autoLogin, password, username, true, retryCount + 1);
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug($"异步登录设备" + DeviceModel.Sn + " 登录失败，重试次数达到上限:" + retryCount);
                    // 重试次数达到上限，返回登录失败
                    return AuthRepositoryUtil.HandleLoginFailure(loginTokenRes, OnConnectResult);
                }
            }
            
            return AuthRepositoryUtil.HandleLoginFailure(loginTokenRes, OnConnectResult);
        }

        Brireria.Base.Log.NLogHelper.LogDebug(
                $"异步登录设备{DeviceModel.Sn} 登录成功");
        
        // 第一次登陆成功后是不需要重连的
        DeviceManager.Instance.UpdateDeviceStatusInfo(DeviceModel.Sn,
            new DeviceUpdateModel(Token: loginTokenRes.Data.token, User: username));
        var firmwareVersionInfo = await GatewayProtocol.Instance.GetTask<FirmwareVersionInfo>(DeviceModel, "/terminal/core/v1/version");
            // Unlike GetVersion, a response with IsSuccess false counts as missing even if it
            // carries Data.
            var fwInfo = firmwareVersionInfo.IsSuccess ? firmwareVersionInfo.Data : null;
            if (fwInfo == null)
        {
                return OnConnectResult(new GetVersionFail());
            }

            var supportRegionList = fwInfo.SupportRegion;
        if (supportRegionList != null && supportRegionList.All(x => x.Region != "GLOBAL") &&
            supportRegionList.All(x => x.Region != CommonAppConfig.AppCurrentLanguage.GetRegion()))
        {
            return OnConnectResult(new UnSupportRegion());
        }

            var sfConfigResult = await GatewayProtocol.Instance.GetTask<SupportedFunctionConfig>(DeviceModel, "/terminal/core/v1/support/function/config");
            // The config request has already been sent at this point; the lambda only wraps the
            // received Data so that the same AuthRepositoryUtil helper produces the result.
            var supportedFunctionConfig = sfConfigResult.IsSuccess && sfConfigResult.Data != null
                ? AuthRepositoryUtil.GetSupportFunConfig(fwInfo, () => sfConfigResult.Data)
                : null;
        if (supportedFunctionConfig == null)
        {
            return OnConnectResult(new GetSFConfigFail());
        }

            return OnConnectResult(new ConnectSuccess(DeviceModel.Sn, username, loginTokenRes.Data.token, password,
                autoLogin, fwInfo, supportedFunctionConfig));
        }
        finally
        {
            // Only the call that set the flag clears it here.
            if (!isRetry)
            {
        _isConnecting = false;
            }
        }
    }

    /// <summary>
    /// Returns nothing; the screen user info arrives later through the callback passed to
    /// GatewayProtocol.GetAsync.
    /// </summary>
    public void GetScreenUserInfo(GatewayProtocolCallBack<ScreenUserInfo> callback)
    {
        GatewayProtocol.Instance.GetAsync<ScreenUserInfo>(callback, DeviceModel, "/terminal/core/v1/screen/name/address");
    }

    public void ModifyScreenUserInfo(GatewayProtocolCallBack<object?> callback, ScreenInfo screenInfo)
    {
        GatewayProtocol.Instance.PutAsync(callback, DeviceModel, "/terminal/core/v1/version/userinfo/modify",null, screenInfo);
    }

    public void ChangePwd(GatewayProtocolCallBack<object?> callBack, ChangePwdReqData reqData)
    {
        GatewayProtocol.Instance.PutAsync(callBack, DeviceModel, "/terminal/core/v1/login/account/modify",null, reqData);
    }

    /// <summary>
    /// Changes only local state in DeviceManager: the status becomes OnlineNotLogged, the token is
    /// blanked and auto-login is turned off. No request is sent to the device here.
    /// </summary>
    public void DisConnect()
    {
        DeviceManager.Instance.UpdateDeviceStatusInfo(DeviceModel.Sn,
            new DeviceUpdateModel(Status: DeviceStatus.OnlineNotLogged, Token: "", Autologin: false));
    }
}
