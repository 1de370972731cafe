/*
 * Turns calls against a device's HTTPS gateway into ResultData values that are either returned or
 * passed to a callback. Every device-bound entry point first runs ParameterVerification. If that
 * passes, the entry point builds the URL with GetUrlByDevice and the Authorization header with
 * GetTokenByDevice, then sends the request through one of two named clients: the default client,
 * which has a retry policy, handles JSON calls, and the transfer client, which has none, handles
 * uploads and downloads. The HTTP status and then the gateway Code in the body are mapped into one
 * code space. That space holds the gateway's own codes plus the negative local constants below. An
 * authentication failure sets the device to OnlineNotLogged in DeviceManager, and later calls with
 * a device in that status are refused before sending unless their path is exempt.
 */
#nullable enable

using System.IO;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Brireria.Base.Log;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System.Windows.Threading;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;
using static Brireria.Base.Utils.Helper.TaskAsyncHelper;
using static brireria.Core.Device.DeviceManager;
using static Brireria.Base.Utils.Helper.iJsonConvert;


namespace brireria.Core.Device.Protocol
{
    /// <summary>
    /// 设备协议协议类
    /// </summary>
    public class GatewayProtocol
    {
        /// <summary>
        /// Number of retries the default client's policy adds after the first attempt, so one
        /// request can be sent at most three times.
        /// </summary>
        private const int TRY_COUNT = 2;
        /// <summary>
        /// Base of the exponential back-off: retry n waits TRY_INTERVAL_POW_START^n seconds, so 2^1
        /// = 2 s before the first retry and 2^2 = 4 s before the second.
        /// </summary>
        private const int TRY_INTERVAL_POW_START = 2;
        /// <summary>
        /// Gateway body Code for an authentication failure; an HTTP 401 is also reported to callers
        /// under this same code, so both kinds of failure look alike to them.
        /// </summary>
        public const int GATEWAY_AUTHENTICATION_FAIL_CODE = 39; // 网关协议返回的鉴权失败的错误码
        public const int GATEWAY_SUCCESS = 0; // 网关协议返回成功
        /// <summary>
        /// The negative codes from here down are produced locally by this class and travel in the
        /// same Code field of ResultData as the codes the gateway returns.
        /// </summary>
        public const int DEVICE_OFFLINE_ERROR = -998; // 设备离线
        public const int DEVICE_ONLINE_NOTLOGIN_ERROR = -999; // 设备在线未登录
        /// <summary>
        /// Returned by ParameterVerification when the device is null, its Sn is empty, or the
        /// resource path is empty.
        /// </summary>
        public const int PARAMETER_VERIFICATION_ERROR = -1000; // 其他错误-参数效验错误
        /// <summary>
        /// HTTP status was 200 but the body could not be read into a GatewayResultData.
        /// </summary>
        public const int HTTP_RESPONSE_DATA_IS_NULL = -1001; // HTTP 响应返回200但是 data 为空
        /// <summary>
        /// Used for a null HTTP response in the synchronous path and for any HTTP status without
        /// its own mapping, such as 404.
        /// </summary>
        public const int HTTP_ERROR = -1002; // HTTP 错误
        /// <summary>
        /// The gateway reported success, but its Data could not be deserialized into the requested
        /// T.
        /// </summary>
        public const int INCONSISTENT_EXPECTED_RESULTS = -1003; // 返回数据与预期结果不一致

        /// <summary>
        /// Mapped from HTTP 513 in both response analysers.
        /// </summary>
        public const int GATEWAY_TIMEOUT = -1004; // 网关协议返回超时 (Code == 513)

        /// <summary>
        /// Mapped from HTTP 515, but only by the synchronous Download; DownloadAsync passes 515
        /// through unchanged.
        /// </summary>
        public const int FILW_WRITE_ERROR = -1005;// 文件本地写入异常(Code ==  515)

        /// <summary>
        /// Mapped from HTTP 516, again only in the synchronous Download.
        /// </summary>
        public const int REMOTE_FILW_NOT_FOUND_ERROR = -1006; // 远程文件不存在(Code == 516)

        /// <summary>
        /// Mapped from HTTP 518; the result message carries the original HTTP code and message
        /// text.
        /// </summary>
        public const int GATEWAY_HTTP_EXCEPTION = -1007; // 网关协议HTTP异常 (Code == 518)

        /// <summary>
        /// 应用程序名称或路径设置失败
        /// </summary>
        public const int APNameSetFail = 3;
        /// <summary>
        /// 名称设置不合法（子站不可用）
        /// </summary>
        public const int NameSetFail = 72;

        // 不检查登录状态的路径
        private static readonly List<string> NotCheckLoginStatusPaths = new List<string>
        {
            @"/terminal/core/v1/login",
            @"/terminal/core/v1/version",
            @"/terminal/core/v1/support/function/config"
        };

        /// <summary>
        /// Lazily created single instance, shared by every caller; it owns both HTTP clients.
        /// </summary>
        private static GatewayProtocol? _gatewayProtocol = null;

        /// <summary>
        /// 网关协议协议类单例
        /// </summary>
        public static GatewayProtocol Instance
        {
            get
            {
                // The first check skips the lock once the instance exists, so ordinary reads cost
                // no locking.
                if (_gatewayProtocol == null)
                {
                    lock (syncRoot)
                    {
                        // The second check inside the lock stops two threads that both passed the
                        // outer check from each building an instance and its two clients.
                        if (_gatewayProtocol == null)
                        {
                            _gatewayProtocol = new GatewayProtocol();
                        }
                    }
                }
                return _gatewayProtocol;
            }
        }

        /// <summary>
        /// 初始化 GatewayProtocol类
        /// </summary>
        private GatewayProtocol()
        {
            // Holds the service collection that the named clients are registered into and the
            // factory that later creates them.
            _services = new HttpClientServices();
            // Both registrations run before either CreateClient call, because CreateClient looks
            // the clients up by the names registered here.
            RegisterTransferHttpClient();
            RegisterDefaultHttpClient();
            // The transfer client has no retry policy, so an upload or download is never resent
            // automatically.
            _transferHttpClient =
                new NetHttpClient(
                    _services.HttpClientFactory.CreateClient(TRANSFER_HTTPCLIENT));
            // The default client carries the retry policy for 501 responses and
            // HttpRequestException.
            _defaultHttpClient =
                new NetHttpClient(
                    _services.HttpClientFactory.CreateClient(DEFAULT_HTTPCLIENT));
        }

        /// <summary>
        /// 局部协议转协议
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="gatewayResultData"></param>
        /// <param name="device"></param>
        /// <typeparam name="T"></typeparam>
        private void AnalysisGatewayResultDataAndCallback<T>(GatewayResultData gatewayResultData,
            GatewayProtocolCallBack<T> gatewayProtocolCallBack, DeviceModel? device)
        {
            // Only gateway Code 0 counts as success; any other value, including the positive codes
            // such as APNameSetFail, goes to the else branch.
            if (gatewayResultData.Code == GatewayProtocol.GATEWAY_SUCCESS)
            {
                if (gatewayResultData.Data == null)
                {
                    
                    NLogHelper.LogDebug($"{device?.Sn} 网关协议返回数据为空");
                    // A success with no Data still reports code 0 to the callback, with default(T)
                    // as the value and the gateway message kept. Callers must not assume a success
                    // always carries a value.
                    gatewayProtocolCallBack!.Invoke(ResultData<T>.Create(gatewayResultData.Code, default!,
                        gatewayResultData.Message,
                        null, device?.Sn));
                }
                else
                {
                    // string and bool are not parsed; Data is cast straight to T. The cast works
                    // only when Data already holds that runtime type at this point, otherwise the
                    // cast throws InvalidCastException.
                    if (typeof(T) == typeof(string) || typeof(T) == typeof(bool))
                    {
                        gatewayProtocolCallBack.Invoke(ResultData<T>.Create(gatewayResultData.Code, (T)gatewayResultData.Data,
                            null, null,
                            device.Sn));
                    }
                    else
                    {
                        // For every other T, Data is turned back into text with ToString and
                        // parsed by iJsonConvert, so it must print as the JSON of T.
                        var gatewayResultDatumDeserialize = iJsonConvert.DeserializeObject<T>(gatewayResultData.Data?.ToString());
                        if (gatewayResultDatumDeserialize != null)
                        {
                            NLogHelper.LogDebug($"{device?.Sn} 网关响应:反序列化成功");
                            // Message and raw data are left null on success; only the typed value
                            // and the device serial number are passed on.
                            gatewayProtocolCallBack.Invoke(ResultData<T>.Create(gatewayResultData.Code, gatewayResultDatumDeserialize,
                            null,
                            null, device?.Sn));
                        }
                        else
                        {
                            NLogHelper.LogError($"{device?.Sn} 网关响应:反序列化失败");
                            // When parsing yields null, the code becomes
                            // INCONSISTENT_EXPECTED_RESULTS (-1003). The raw Data text is kept in
                            // the third argument so the mismatched payload can still be inspected.
                            gatewayProtocolCallBack.Invoke(ResultData<T>.Create(INCONSISTENT_EXPECTED_RESULTS, default!,
                                gatewayResultData.Message,
                                gatewayResultData.Data?.ToString(), device?.Sn));
                        }
                    }
                }
            }
            else
            {
                // On the gateway-level authentication failure, the device status is changed before
                // the callback runs. The callback therefore already sees OnlineNotLogged in
                // DeviceManager.
                if (gatewayResultData.Code == GatewayProtocol.GATEWAY_AUTHENTICATION_FAIL_CODE)
                {
                    NLogHelper.LogInfo($"{device.Sn} 网关响应:失败：鉴权失败；更新设备状态为未登录");
                    UpdateAuthenticationFailureStatus(device);
                }

                // Every non-zero gateway code, 39 included, reaches the callback unchanged, with
                // default(T) as the value and the raw Data as text.
                gatewayProtocolCallBack.Invoke(ResultData<T>.Create(gatewayResultData.Code, default!, gatewayResultData.Message,
                    gatewayResultData.Data?.ToString(), device.Sn));
            }
        }

        /// <summary>
        /// HTTP 协议结果转协议对象
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="httpResponse"></param>
        /// <typeparam name="T"></typeparam>
        private void AnalysisHttpResultDataAndCallback<T>(DeviceModel? device,
            HttpResponseData<GatewayResultData>? httpResponse,
            GatewayProtocolCallBack<T> gatewayProtocolCallBack)
        {
            // HTTP 200 only means the gateway answered; whether the call worked is decided by the
            // gateway Code inside the body.
            if (httpResponse.Code == 200) // 表示服务器响应成功；接下来检查网关协议状态
            {
                if (httpResponse.Data != null)
                {
                    AnalysisGatewayResultDataAndCallback(httpResponse.Data, gatewayProtocolCallBack, device);
                }
                else
                {
                    // A 200 with an unreadable body is reported as HTTP_RESPONSE_DATA_IS_NULL
                    // (-1001), not as a gateway code.
                    gatewayProtocolCallBack.Invoke(ResultData<T>.Error(GatewayProtocol.HTTP_RESPONSE_DATA_IS_NULL, null,
                        null,
                        device!.Sn));
                }

                return;
            }

            // HTTP 401 is reported as GATEWAY_AUTHENTICATION_FAIL_CODE (39). In this callback path
            // the callback is invoked before the device status is changed, the reverse of the
            // gateway-code branch above.
            if (httpResponse.Code == 401)
            {
                NLogHelper.LogError($"{device?.Sn} Http响应:鉴权失败");
                gatewayProtocolCallBack.Invoke(ResultData<T>.Error(GatewayProtocol.GATEWAY_AUTHENTICATION_FAIL_CODE, null,
                    null,
                    device?.Sn));
                UpdateAuthenticationFailureStatus(device);
            }
            else if (httpResponse.Code == 513) // Http响应:超时
            {
                // 513 becomes GATEWAY_TIMEOUT (-1004) with no message text.
                NLogHelper.LogError(device?.Sn + " Http响应:超时");
                gatewayProtocolCallBack.Invoke(ResultData<T>.Error(GatewayProtocol.GATEWAY_TIMEOUT, null, null,
                    device?.Sn));
                return;
            }
            else if (httpResponse.Code == 518)
            {
                // 518 becomes GATEWAY_HTTP_EXCEPTION (-1007); the original code and message are
                // folded into the message, e.g. "Code: 518, Message: ...".
                NLogHelper.LogError(device?.Sn + " Http响应:HTTP异常（网络通讯异常）");
                gatewayProtocolCallBack.Invoke(ResultData<T>.Error(GatewayProtocol.GATEWAY_HTTP_EXCEPTION,
                    $"Code: {httpResponse.Code}, Message: {httpResponse.Message}",
                    httpResponse.Data?.ToString(),
                    device?.Sn));
                return;
            }
            else
            {
                // Every other status becomes HTTP_ERROR (-1002). For example, a 404 gives Code
                // -1002 and message "Code: 404, Message: <server text>".
                NLogHelper.LogError(
                    $"{device?.Sn} Http响应:错误({GatewayProtocol.HTTP_ERROR})  Code: {httpResponse.Code}, Message: {httpResponse.Message}");
                gatewayProtocolCallBack.Invoke(ResultData<T>.Error(GatewayProtocol.HTTP_ERROR,
                    $"Code: {httpResponse.Code}, Message: {httpResponse.Message}",
                    httpResponse.Data?.ToString(),
                    device?.Sn));
            }
        }

        #region sync

        /// <summary>
        /// 网关协议 协议转对象 分离
        /// </summary>
        /// <param name="gatewayResultData"></param>
        /// <param name="device"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private ResultData<T> AnalysisGatewayResultData<T>(GatewayResultData gatewayResultData,
            DeviceModel? device)
        {
            // Unlike the callback path, every T, string and bool included, goes through
            // iJsonConvert. The result is wrapped with Success whatever it deserializes to, so a
            // null parse still reports success here.
            if (gatewayResultData.Code == GatewayProtocol.GATEWAY_SUCCESS)
            {
                return ResultData<T>.Success(iJsonConvert.DeserializeObject<T>(gatewayResultData.Data?.ToString()),
                    null,
                    null, device.Sn);
            }
            else
            {
                // Every gateway failure is logged with its numeric code before the authentication
                // check.
                NLogHelper.LogError($"{device?.Sn} 网关响应:失败：{gatewayResultData.Code}");
                if (gatewayResultData.Code == GatewayProtocol.GATEWAY_AUTHENTICATION_FAIL_CODE)
                {
                    NLogHelper.LogDebug($"网关响应:失败：鉴权失败；更新设备状态为未登录");
                    // As in the callback path, code 39 flips the device to OnlineNotLogged before
                    // the error result is built.
                    UpdateAuthenticationFailureStatus(device);
                }

                // The gateway code is returned as is; callers compare it against the constants
                // declared at the top of the class.
                return ResultData<T>.Error(gatewayResultData.Code, gatewayResultData.Message,
                    gatewayResultData.Data?.ToString(), device?.Sn);
            }
        }

        /// <summary>
        /// Synchronous counterpart of AnalysisHttpResultDataAndCallback, shared by the blocking and
        /// Task-returning request methods. It maps the same statuses to the same codes, and in
        /// addition treats a null response as HTTP_ERROR. On 401 it updates the device status
        /// before building the result.
        /// </summary>
        private ResultData<T> AnalysisHttpResultData<T>(HttpResponseData<GatewayResultData>? httpResponse,
            DeviceModel? device)
        {
            // 如果 httpResponse 为null 表示服务器响失败
            if (httpResponse == null)
            {
                // A null response carries no status to inspect, so it gets the generic HTTP_ERROR
                // code with empty message and data strings.
                return ResultData<T>.Error(GatewayProtocol.HTTP_ERROR, string.Empty, string.Empty,
                    device?.Sn);
            }

            if (httpResponse.Code == 200) // 表示服务器响应成功；接下来检查网关协议状态
            {
                if (httpResponse.Data != null)
                {
                    // Everything after a 200 is decided by the gateway Code inside the body.
                    return AnalysisGatewayResultData<T>(httpResponse.Data, device);
                }
                else
                {
                    NLogHelper.LogError($"{device?.Sn} Http响应:数据为空({GatewayProtocol.HTTP_RESPONSE_DATA_IS_NULL})");
                    return ResultData<T>.Error(GatewayProtocol.HTTP_RESPONSE_DATA_IS_NULL, " data is null", null,
                        device?.Sn);
                }
            }
            else if (httpResponse.Code == 401)
            {
                NLogHelper.LogError($"{device?.Sn} Http响应:鉴权失败");
                // Here the status update comes first and the result is returned afterwards, so by
                // the time the caller sees the result the device is already OnlineNotLogged.
                UpdateAuthenticationFailureStatus(device);
                return ResultData<T>.Error(GatewayProtocol.GATEWAY_AUTHENTICATION_FAIL_CODE, null,
                    null,
                    device?.Sn);
            }
            else if (httpResponse?.Code == 513) // Http响应:超时
            {
                NLogHelper.LogError($"{device?.Sn} Http响应:超时");
                // 513 maps to GATEWAY_TIMEOUT (-1004).
                return ResultData<T>.Error(GatewayProtocol.GATEWAY_TIMEOUT, null, null,
                    device?.Sn);
            }
            else if (httpResponse.Code == 518)
            {
                NLogHelper.LogError(device?.Sn + " Http响应:HTTP异常（网络通讯异常）");
                // 518 maps to GATEWAY_HTTP_EXCEPTION (-1007), keeping the HTTP code and message in
                // the text.
                return ResultData<T>.Error(GatewayProtocol.GATEWAY_HTTP_EXCEPTION,
                    $"Code: {httpResponse.Code}, Message: {httpResponse.Message}",
                    httpResponse.Data?.ToString(),
                    device?.Sn);
            }
            else
            {
                NLogHelper.LogError(
                    $"{device?.Sn} Http响应:错误({GatewayProtocol.HTTP_ERROR})  Code: {httpResponse.Code}, Message: {httpResponse.Message}");
                // Every other status is folded into HTTP_ERROR (-1002); the actual HTTP code
                // appears only in the message text.
                return ResultData<T>.Error(GatewayProtocol.HTTP_ERROR,
                    $"Code: {httpResponse.Code}, Message: {httpResponse.Message}",
                    httpResponse.Data?.ToString(),
                    device?.Sn);
            }
        }

        #endregion


        /// <summary>
        /// Decides whether a request may be sent. It returns null to let the request go ahead, or
        /// the ResultData to hand back instead. The checks run in order: missing input, then
        /// virtual device, then login status.
        /// </summary>
        private static ResultData<T>? ParameterVerification<T>(DeviceModel? device, string resourcePath)
        {
            // The device, its serial number and the path must all be present; any one missing
            // gives PARAMETER_VERIFICATION_ERROR (-1000).
            if (device == null || string.IsNullOrEmpty(device.Sn) || string.IsNullOrEmpty(resourcePath))
            {
                NLogHelper.LogError($"{device?.Sn} 参数校验错误(设备为空或路径为空) {resourcePath} ");
                return ResultData<T>.Error(GatewayProtocol.PARAMETER_VERIFICATION_ERROR, null, null, device?.Sn);
            }

            // A VirtualDevice never reaches the network: every public call returns a Success
            // holding default(T). For DownloadBytes with a device, this non-null result also makes
            // it return null.
            if (device.DeviceType == DeviceType.VirtualDevice)
            {
                return ResultData<T>.Success(default!,
                    null,
                    null, device?.Sn);
            }

            if (NotCheckLoginStatusPaths.All(x =>
                    !x.Contains(resourcePath, StringComparison.OrdinalIgnoreCase)))
            {
                // Only OnlineLogged passes without a check; Offline and OnlineNotLogged are
                // refused below. Any status that is none of these three falls through to null, and
                // the request goes ahead.
                if (device.Status != DeviceStatus.OnlineLogged)
                {
                    if (device.Status == DeviceStatus.Offline)
                    {
                        NLogHelper.LogError($"{device?.Sn} 参数校验错误(设备状态为离线){resourcePath} ");
                        // Offline gives DEVICE_OFFLINE_ERROR (-998) without contacting the device.
                        return ResultData<T>.Error(GatewayProtocol.DEVICE_OFFLINE_ERROR, null, null, device?.Sn);
                    }
                    else if (device.Status == DeviceStatus.OnlineNotLogged)
                    {
                        NLogHelper.LogError($"{device?.Sn} 参数校验错误(设备状态为在线未登录){resourcePath}");
                        // OnlineNotLogged gives DEVICE_ONLINE_NOTLOGIN_ERROR (-999). This is the
                        // state the authentication-failure handling sets, so after a 401 or a
                        // gateway code 39, later calls on non-exempt paths stop here.
                        return ResultData<T>.Error(GatewayProtocol.DEVICE_ONLINE_NOTLOGIN_ERROR, null, null, device?.Sn);
                    }
                }
            }

            // Null is the signal that every check passed.
            return null;
        }

        /// <summary>
        /// 更新设备状态为 OnlineNotLogged
        /// </summary>
        /// <param name="device"></param>
        private void UpdateAuthenticationFailureStatus(DeviceModel? device)
        {
            // A null device has no serial number to look up, so nothing is updated.
            if (device is null)
            {
                return;
            }

            // DeviceManager finds the device by Sn, so the stored entry changes even if the
            // caller's DeviceModel is a different object.
            DeviceManager.Instance.UpdateDeviceStatusInfo(device.Sn,
                new DeviceUpdateModel(DeviceStatus.OnlineNotLogged));
        }

        private static string GetUrlByDevice(DeviceModel deviceModel, string resourcePath)
        {
            if (resourcePath != null && resourcePath.StartsWith("http"))
            {
                return resourcePath;
            }

            // Relative paths always go over HTTPS to the device's TerminalEntrancePortHttps, and
            // resourcePath must start with "/" to form a valid URL.
            return $"https://{deviceModel.IpAddress}:{deviceModel.TerminalEntrancePortHttps}{resourcePath}";
        }

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static Dictionary<string, string> GetTokenByDevice(DeviceModel? device)
        {
            // Starts from the token on the model passed in; a null token counts as empty.
            string token = (device.Token ?? "");

            // If DeviceManager holds a device with the same Sn and a non-null token, that stored
            // token takes precedence over the one on the passed model.
            if (DeviceManager.Instance.QueryDeviceModelsBySn(device.Sn, out var repoDevice))
            {
                if (repoDevice?.Token != null)
                {
                    token = repoDevice?.Token!;
                }
            }

            // An empty token produces an empty header dictionary, so the request goes out with no
            // Authorization header at all rather than an empty one.
            if (string.IsNullOrEmpty(token))
            {
                return new();
            }

            // The token is sent as the raw header value under "Authorization", with no scheme
            // prefix added here.
            return new()
            {
                { AUTHORIZATION, token }
            };
        }

        #region 异步版本

        /// <summary>
        /// Post 请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public void PostAsync<T>(GatewayProtocolCallBack<T>? gatewayProtocolCallBack, DeviceModel? device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // A failed check is delivered to the callback on the caller's thread, before any
            // request is sent. A null callback simply drops it.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // JSON requests use the default client, so a 501 response or an HttpRequestException
            // is retried up to twice before the callback runs.
            _defaultHttpClient.PostAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                res =>
                {
                    // The response is mapped by the callback analyser, which invokes
                    // gatewayProtocolCallBack exactly once for each response it receives.
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout);
        }

        /// <summary>
        /// Post 请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public ResultData<T> Post<T>(DeviceModel? device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // The check result is returned directly as the call's outcome, with no request made.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // .Result blocks the calling thread until the request and any retries have finished,
            // which can take the request time plus 2 s and 4 s of back-off.
            var resData = _defaultHttpClient.Post<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                timeout).Result;
            // Mapping goes through the synchronous analyser, which also handles a null response.
            return AnalysisHttpResultData<T>(resData, device);
        }

        /// <summary>
        /// Get 请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public void GetAsync<T>(GatewayProtocolCallBack<T>? gatewayProtocolCallBack, DeviceModel device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // Same pre-check as PostAsync; an exempt path such as the version endpoint works even
            // while the device is OnlineNotLogged.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // parameter and content are passed to the client unchanged; how a GET uses them is
            // decided inside NetHttpClient.
            _defaultHttpClient.GetAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                res =>
                {
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout);
        }

        /// <summary>
        /// Get 请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public ResultData<T> Get<T>(DeviceModel? device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // A refused check returns before any URL is built or any token lookup is done.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // Blocks on .Result like Post; call it off the UI thread if the caller must stay
            // responsive.
            var resData = _defaultHttpClient.Get<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                timeout).Result;

            // HTTP and gateway codes are merged into one ResultData by AnalysisHttpResultData.
            return AnalysisHttpResultData<T>(resData, device);
        }

        /// <summary>
        /// Put 请求异步
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public void PutAsync<T>(GatewayProtocolCallBack<T>? gatewayProtocolCallBack, DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // A refused check ends the call through the callback, just as a server reply would.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // Goes through the default client with its retry policy, so a PUT may be sent more
            // than once when the gateway answers 501.
            _defaultHttpClient.PutAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                res =>
                {
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout);
        }

        /// <summary>
        /// Put 请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public ResultData<T> Put<T>(DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // Identical flow to Get and Post, only the HTTP verb differs.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // The calling thread waits here for the response.
            var resData = _defaultHttpClient.Put<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                timeout).Result;

            return AnalysisHttpResultData<T>(resData, device);
        }

        /// <summary>
        /// Delete 请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public void DeleteAsync<T>(GatewayProtocolCallBack<T>? gatewayProtocolCallBack, DeviceModel? device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // Same refusal path as the other asynchronous verbs.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // DELETE also uses the retrying default client.
            _defaultHttpClient.DeleteAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                res =>
                {
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout);
        }

        /// <summary>
        /// Delete 请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public ResultData<T> Delete<T>(DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // Check first; no request is sent for null input, a virtual device or a refused login
            // state.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // Blocks until the response arrives, then maps it synchronously.
            var resData = _defaultHttpClient.Delete<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                timeout).Result;

            return AnalysisHttpResultData<T>(resData, device);
        }

        /// <summary>
        /// Upload 请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="localPath"></param>
        /// <param name="remotePath"></param>
        /// <param name="httpProgressCallback"></param>
        /// <param name="timeout"></param>
        /// <param name="cancellationToken"></param>
        public void UploadAsync(GatewayProtocolCallBack<GatewayFilePath>? gatewayProtocolCallBack,
            DeviceModel? device, string resourcePath, string localPath,
            string remotePath,
            HttpProgressCallback? httpProgressCallback
            , TimeSpan? timeout = null,
            CancellationToken? cancellationToken = null)
        {
            // Verification is typed to GatewayFilePath, the value the gateway returns for a stored
            // upload.
            var parameterVerification = ParameterVerification<GatewayFilePath>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // Uploads use the transfer client, which has no retry policy, and they pass the
            // progress callback and the cancellation token straight through.
            _transferHttpClient.UploadAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), localPath, remotePath,
                httpProgressCallback,
                res =>
                {
                    // The gateway body is parsed into a GatewayFilePath by the callback analyser.
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout, cancellationToken);
        }

        /// <summary>
        /// Upload 请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="localPath"></param>
        /// <param name="remotePath"></param>
        /// <param name="httpProgressCallback"></param>
        /// <param name="timeout"></param>
        public ResultData<GatewayFilePath> Upload(DeviceModel? device,
            string resourcePath, string localPath,
            string remotePath,
            HttpProgressCallback? httpProgressCallback
            , TimeSpan? timeout = null)
        {
            // A refused check returns before the local file is touched.
            var parameterVerification = ParameterVerification<GatewayFilePath>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // Blocks until the whole file has been sent; the transfer client's own timeout is
            // infinite, so only the timeout argument can limit it.
            var resData = _transferHttpClient.Upload<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), localPath, remotePath,
                httpProgressCallback, timeout).Result;

            // Unlike Download, the upload reply is a normal gateway body and goes through the
            // usual analyser.
            return AnalysisHttpResultData<GatewayFilePath>(resData, device);
        }

        /// <summary>
        /// Download  请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="localPath"></param>
        /// <param name="remotePath"></param>
        /// <param name="httpProgressCallback"></param>
        /// <param name="timeout"></param>
        /// <param name="cancellationToken"></param>
        public void DownloadAsync(GatewayProtocolCallBack<GatewayFilePath>? gatewayProtocolCallBack,
            DeviceModel? device, string resourcePath, string localPath,
            string remotePath, HttpProgressCallback? httpProgressCallback,
            TimeSpan? timeout = null, CancellationToken? cancellationToken = null)
        {
            // Downloads check the device and path like every other request.
            var parameterVerification = ParameterVerification<GatewayFilePath>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // The remote file is named in a query string, e.g. remotePath "/logs/a.txt" gives
            // "?filePath=/logs/a.txt".
            _transferHttpClient.DownloadAsync<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), localPath, "?filePath=" + remotePath,
                httpProgressCallback,
                res =>
                {
                    // The callback path only distinguishes 200 from everything else. Success
                    // carries null data rather than the local path, and failures keep the raw HTTP
                    // code; 515 and 516 are not remapped here.
                    if (res.Code == 200)
                    {
                        gatewayProtocolCallBack?.Invoke(ResultData<GatewayFilePath>.Create(GATEWAY_SUCCESS,
                            null,
                            null,
                            null, null));
                    }
                    else
                    {
                        gatewayProtocolCallBack?.Invoke(ResultData<GatewayFilePath>.Error(res.Code,
                            res.Message?.ToString(),
                            res.Data?.ToString(),
                            null));
                    }
                }
                , timeout, cancellationToken);
        }

        /// <summary>
        /// Fetches bytes from a device-relative or absolute URL without ParameterVerification and
        /// without an Authorization header; the device supplies only the address.
        /// </summary>
        public Task<byte[]> DownlaodByStream(DeviceModel? device, string resourcePath,
            TimeSpan? timeout = null)
        {
            var url = GetUrlByDevice(device, resourcePath);
            return _transferHttpClient.DownloadBytes(url, null, "", timeout);
        }

        /// <summary>
        /// Download  请求
        /// </summary>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="localPath"></param>
        /// <param name="remotePath"></param>
        /// <param name="httpProgressCallback"></param>
        /// <param name="timeout"></param>
        public ResultData<GatewayFilePath> Download(DeviceModel? device, string resourcePath,
            string localPath,
            string remotePath, HttpProgressCallback? httpProgressCallback,
            TimeSpan? timeout = null)
        {
            // Check first, as for every device-bound call.
            var parameterVerification = ParameterVerification<GatewayFilePath>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // The remote path goes into the "?filePath=" query and the file is written to
            // localPath; the call blocks until the transfer ends.
            var resData = _transferHttpClient.Download<GatewayResultData>(
                GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), localPath, "?filePath=" + remotePath,
                httpProgressCallback,
                timeout).Result;
            // On 200 the result carries the local path the file was written to.
            if (resData.Code == 200)
                return ResultData<GatewayFilePath>.Create(GATEWAY_SUCCESS,
                    new GatewayFilePath { Path = localPath },
                    null,
                    null, null);

            // 515 becomes FILW_WRITE_ERROR (-1005).
            if (resData.Code == 515)
                return ResultData<GatewayFilePath>.Error(FILW_WRITE_ERROR,
                    resData.Message?.ToString(),
                    resData.Data?.ToString(),
                    null);

            // 516 becomes REMOTE_FILW_NOT_FOUND_ERROR (-1006).
            if (resData.Code == 516)
                return ResultData<GatewayFilePath>.Error(REMOTE_FILW_NOT_FOUND_ERROR,
                    resData.Message?.ToString(),
                    resData.Data?.ToString(),
                    null);

            // Any other status, e.g. 404, is returned with the raw HTTP code as its Code, not
            // HTTP_ERROR.
            return ResultData<GatewayFilePath>.Error(resData.Code,
                resData.Message?.ToString(),
                resData.Data?.ToString(),
                null);
        }
        
        /// <summary>
        /// 下载文件并将内容返回
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        public async Task<byte[]> DownloadBytes(string url,
            TimeSpan? timeout = null)
        {
            // The URL is used exactly as given, with no device check and no token.
            return await _transferHttpClient.DownloadBytes(url, null, "", timeout);
        }

        /// <summary>
        /// 下载文件并将内容返回
        /// </summary>
        /// <param name="device"></param>
        /// <param name="remotePath"></param>
        /// <param name="action"></param>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        public void DownloadBytesAsync(DeviceModel? device, string remotePath, Action<byte[]?> action,
            string url = "/terminal/tools/v1/file/download",
            TimeSpan? timeout = null)
        {
            // Runs the device overload on a worker through TaskAsyncHelper.Run, blocking inside
            // that delegate on .Result. The byte array is handed to action with
            // DispatcherPriority.Normal; it is null whenever verification refused the request.
            TaskAsyncHelper.Run<byte[]>(() => { return DownloadBytes(device, remotePath, url, timeout).Result!; }, (result) =>
            {
                action?.Invoke(result);
            }, false, DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// 下载文件并将内容返回
        /// </summary>
        /// <param name="device"></param>
        /// <param name="remotePath"></param>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        public async Task<byte[]?> DownloadBytes(DeviceModel? device, string remotePath,
            string url = "/terminal/tools/v1/file/download",
            TimeSpan? timeout = null)
        {
            // The url argument doubles as the resource path for the check. Because the default
            // download path is not in the exempt list, the device must be OnlineLogged.
            var parameterVerification = ParameterVerification<GatewayFilePath>(device, url);
            if (parameterVerification != null)
            {
                // Any non-null check result gives null, including the Success produced for a
                // VirtualDevice, so callers cannot tell a refusal from a virtual device.
                return null;
            }

            // Unlike DownlaodByStream, this sends the device token and the "?filePath=" query.
            return await _transferHttpClient.DownloadBytes(GetUrlByDevice(device, url),
                GetTokenByDevice(device), "?filePath=" + remotePath,
                timeout);
        }

        /// <summary>
        /// 以返回stream 的方式获取内容
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        public HttpResponseData<Stream> DownloadStream(string url,
            TimeSpan? timeout = null)
        {
            // Returns the raw HttpResponseData<Stream> without any gateway or HTTP code mapping,
            // and blocks until the response is available.
            return _transferHttpClient.DownloadStream(url, timeout).Result;
        }

        /// <summary>
        /// 以返回stream 的方式获取内容
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <param name="responseCallBack"></param>
        public void DownloadStreamAsync(string url,
            HttpResponseCallback<Stream> responseCallBack,
            TimeSpan? timeout = null)
        {
            // Moves the blocking DownloadStream onto TaskAsyncHelper.Run and hands its response to
            // responseCallBack with DispatcherPriority.Normal.
            TaskAsyncHelper.Run<HttpResponseData<Stream>>(() => { return DownloadStream(url, timeout); }, (result) =>
            {
                responseCallBack?.Invoke(result);
            }, false, DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Get 请求
        /// </summary>
        /// <param name="gatewayProtocolCallBack"></param>
        /// <param name="device"></param>
        /// <param name="resourcePath"></param>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="timeout"></param>
        public void GetAsyncV2<T>(GatewayProtocolCallBack<T>? gatewayProtocolCallBack, DeviceModel device,
            string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            // Same check and mapping as GetAsync; the only difference is the client method called
            // below.
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                gatewayProtocolCallBack?.Invoke(parameterVerification);
                return;
            }

            // Calls the client's GetAsyncV2, so any difference in behaviour from GetAsync comes
            // from NetHttpClient.
            _defaultHttpClient.GetAsyncV2<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device),
                parameter, content,
                res =>
                {
                    AnalysisHttpResultDataAndCallback(device, res, gatewayProtocolCallBack);
                }
                , timeout);
        }

        #endregion

        #region sync

        /// <summary>
        /// Awaits instead of blocking. It is the only Task variant that passes a cancellation token
        /// through, and it shares verification and mapping with the blocking Put.
        /// </summary>
        public async Task<ResultData<T>> PutTask<T>(DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null,
            CancellationToken? cancellationToken = null)
        {
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            // The same Put client method as the blocking version, awaited here instead of read
            // through .Result.
            var jsonHttpResponse = await _defaultHttpClient.Put<GatewayResultData>(
                GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), parameter, content,
                timeout, cancellationToken);

            return AnalysisHttpResultData<T>(jsonHttpResponse, device);
        }

        /// <summary>
        /// Task-based GET: refused checks come back as a completed task holding the check result.
        /// </summary>
        public async Task<ResultData<T>> GetTask<T>(DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            var jsonHttpResponse =
                await _defaultHttpClient.Get<GatewayResultData>(GetUrlByDevice(device, resourcePath),
                    GetTokenByDevice(device), parameter, content, timeout);

            return AnalysisHttpResultData<T>(jsonHttpResponse, device);
        }

        /// <summary>
        /// Task-based POST with the same retry behaviour as Post, since it uses the default client.
        /// </summary>
        public async Task<ResultData<T>> PostTask<T>(DeviceModel? device, string resourcePath,
            Dictionary<string, string>? parameter = null, object? content = null, TimeSpan? timeout = null)
        {
            var parameterVerification = ParameterVerification<T>(device, resourcePath);
            if (parameterVerification != null)
            {
                return parameterVerification;
            }

            var jsonHttpResponse = await _defaultHttpClient.Post<GatewayResultData>(
                GetUrlByDevice(device, resourcePath),
                GetTokenByDevice(device), parameter, content, timeout);

            return AnalysisHttpResultData<T>(jsonHttpResponse, device);
        }

        #endregion

        /// <summary>
        /// Registers the named client used for uploads and downloads; it has no retry policy, so
        /// streamed bodies are sent once.
        /// </summary>
        private void RegisterTransferHttpClient()
        {
            _services.ServiceCollection.AddHttpClient(TRANSFER_HTTPCLIENT, httpClient =>
                {
                    // Disables HttpClient's built-in 100-second default so that long file
                    // transfers are not cut off by the client itself.
                    httpClient.Timeout = Timeout.InfiniteTimeSpan;
                    httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
                    // Asks for JSON replies, matching the GatewayResultData bodies that the
                    // analysers parse.
                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                }
            ).ConfigurePrimaryHttpMessageHandler(() =>
            {
                // UseProxy = false sends requests straight to the device, ignoring any system
                // proxy.
                var httpClientHandler = new HttpClientHandler()
                {
                    // 设备端口使用自签名证书，不做严格校验
                    ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                    {
                        // Any certificate is accepted when the full request URI text contains
                        // "16674"; the digits may appear anywhere in the URI. For every other URI,
                        // the certificate is accepted only when there are no SSL policy errors.
                        if ((message.RequestUri?.ToString() ?? "").Contains(16674.ToString()))
                        {
                            // 不需要严格校验时直接返回true
                            return true;
                        }

                        // 根据错误类型确定是否接受
                        return errors == System.Net.Security.SslPolicyErrors.None;
                    },
                    UseProxy = false,
                };
                return httpClientHandler;
            });
        }

        /// <summary>
        /// Registers the client for JSON requests, with the same headers and certificate rules as
        /// the transfer client plus a retry policy.
        /// </summary>
        private void RegisterDefaultHttpClient()
        {
            _services.ServiceCollection.AddHttpClient(DEFAULT_HTTPCLIENT, httpClient =>
                {
                    // With no client-level timeout, the per-call timeout argument and the retry
                    // back-off are what bound a request.
                    httpClient.Timeout = Timeout.InfiniteTimeSpan;
                    httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                }
            ).ConfigurePrimaryHttpMessageHandler(() =>
            {
                var httpClientHandler = new HttpClientHandler()
                {
                    // 设备端口使用自签名证书，不做严格校验
                    ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                    {
                        // Same certificate rule as the transfer client: a URI containing "16674"
                        // skips validation, and any other URI needs a certificate with no policy
                        // errors.
                        if ((message.RequestUri?.ToString() ?? "").Contains(16674.ToString()))
                        {
                            // 不需要严格校验时直接返回true
                            return true;
                        }

                        // 根据错误类型确定是否接受
                        return errors == System.Net.Security.SslPolicyErrors.None;
                    },
                    UseProxy = false,
                };
                // The retry policy covers HTTP 501 responses and HttpRequestException. It retries
                // twice, waiting 2^1 = 2 s and then 2^2 = 4 s, so a request can take three
                // attempts and 6 s of waiting in total.
                return httpClientHandler;
            }).AddPolicyHandler(
                Policy<HttpResponseMessage>
                    .HandleResult(r => r.StatusCode == System.Net.HttpStatusCode.NotImplemented) // 501错误码时重试
                    .Or<System.Net.Http.HttpRequestException>()
                    .WaitAndRetryAsync(TRY_COUNT,
                        retryAttempt => TimeSpan.FromSeconds(Math.Pow(TRY_INTERVAL_POW_START, retryAttempt))));
        }

        /// <summary>
        /// The name must match between AddHttpClient and CreateClient, otherwise the factory hands
        /// back a client without this configuration.
        /// </summary>
        private const string TRANSFER_HTTPCLIENT = "TransferHttpClient";
        private readonly HttpClientServices _services;
        /// <summary>
        /// Wraps the transfer client; used for uploads and downloads.
        /// </summary>
        private readonly IHttpClient _transferHttpClient;
        /// <summary>
        /// Wraps the retrying default client; used for GET, POST, PUT and DELETE.
        /// </summary>
        private readonly IHttpClient _defaultHttpClient;
        private const string DEFAULT_HTTPCLIENT = "DefaultHttpClient";
        /// <summary>
        /// Header key under which GetTokenByDevice places the device token.
        /// </summary>
        private const string AUTHORIZATION = "Authorization";

        /// <summary>
        /// 初始化同步锁对象
        /// </summary>
        private static readonly object syncRoot = new object();
    }
}
