/*
 * Sends each log and service-status request of ILogRepository to the device's HTTP gateway through
 * the shared GatewayProtocol.Instance, addressing it with the DeviceModel kept by BaseRepository.
 * Every method only forwards: it picks the verb (GetAsync, PutAsync, PostAsync or DownloadAsync),
 * the endpoint path, optional parameters and body, and relays the ResultData unchanged to the
 * caller. Because the callback is invoked with ?., a null onResult discards the answer. Running
 * logs and system logs use separate zip, check and path endpoints, and the two file methods share
 * one download endpoint.
 */
using brireria.Core.Device.Control;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;
using System.Threading;
using Brireria.Core.Device.Log.Model;
using Brireria.Core.Device.Log.Mode;

namespace Brireria.Core.Device.Log
{
    public class LogRepository : BaseRepository, ILogRepository
    {
        public LogRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void CheckRunningLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<LogStateMode>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/running/log/zip/check");
        }

        public void GetRunningLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        { 
            // The async flag goes out with this request and with the system-log zip/get below; no
            // other call here passes parameters.
            var parameters = new Dictionary<string, string>
            {
                { "async", "True" },
            };
            GatewayProtocol.Instance.PutAsync<LogPathMode>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/log/running/zip/get", null, parameters);
        }

        /// <summary>
        /// Fetches romatePath from the device into localPath; a null progress callback is swapped
        /// for the no-op below so DownloadAsync always receives a delegate, and the optional
        /// cancellation token is forwarded as is.
        /// </summary>
        public void DownloadLog(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null, CancellationToken? cancellationToken = null)
        {
            GatewayProtocol.Instance.DownloadAsync(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/tools/v1/file/download", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback,
                null, cancellationToken
            );
        }

        /// <summary>
        /// Same endpoint and arguments as DownloadLog, except that no cancellation token is passed.
        /// </summary>
        public void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            GatewayProtocol.Instance.DownloadAsync(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/tools/v1/file/download", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback);
        }
        /// <summary>
        /// Matches the HttpProgressCallback shape (total bytes, bytes transferred) and ignores both
        /// values.
        /// </summary>
        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        {
        }

        public void GetSysLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        {
            var parameters = new Dictionary<string, string>
            {
                { "async", "True" },
            };
            GatewayProtocol.Instance.PutAsync<LogPathMode>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/log/sys/running/zip/get", null, parameters);
        }

        public void CheckSysLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<LogStateMode>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/sys/log/zip/check");
        }

        /// <summary>
        /// A PUT with no body; the typed result is object, so callers get no structured payload
        /// back.
        /// </summary>
        public void CleanSysLog(Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<object>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/sys/log/clear");
        }

        public void GetSysLogConfig(Action<ResultData<SysLogConfigPara>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<SysLogConfigPara>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/sys/log/properties");
        }

        /// <summary>
        /// Reads and writes share the properties endpoint: GET in GetSysLogConfig, POST here with
        /// para as the body, and the reply is read as the resulting SysLogConfigPara.
        /// </summary>
        public void SetSysLogConfig(SetSysLogConfigPara para, Action<ResultData<SysLogConfigPara>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<SysLogConfigPara>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/sys/log/properties", null, para);
        }

        /// <summary>
        /// A PUT rather than a GET, carrying getServiceStatusData as its body to ask for the status
        /// of the services named in its value list.
        /// </summary>
        public void GetSshAndMonitorWeb(GetServiceStatusData getServiceStatusData, Action<ResultData<ServiceStatusObj>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<ServiceStatusObj>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/ssh/service/status/get", null, getServiceStatusData);
        }

        public void SetSshAndMonitorWeb(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<ServiceStatusObj>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/ssh/service/status", null, serviceStatusObj);
        }

        /// <summary>
        /// Same verb and body as SetSshAndMonitorWeb, but sent to the emergency path instead of the
        /// core one.
        /// </summary>
        public void SetSshAndMonitorWebSyssetting(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<ServiceStatusObj>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/emergency/v1/ssh/service/status", null, serviceStatusObj);
        }

        /// <summary>
        /// Accepts any object as the body, named serviceStatusObj here and value in the demo class,
        /// and parses the reply as ServiceStatusObj.
        /// </summary>
        public void SetLogcatSetting(object serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<ServiceStatusObj>(result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/logcat/config", null, serviceStatusObj);
        }
    }
}
