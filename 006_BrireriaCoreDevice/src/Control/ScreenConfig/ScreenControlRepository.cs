/*
 * Wraps the device gateway's screen configuration endpoints for one device. Each method sends a
 * single asynchronous GET, PUT, POST or upload through GatewayProtocol.Instance, using DeviceModel
 * and a fixed path. It then passes the ResultData unchanged to onResult, and the ?. call skips a
 * null onResult. No state is kept between calls, and the order of calls is up to the caller.
 */
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using brireria.Core.Device.Control;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using System.Collections.Generic;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Log;

namespace Brireria.Core.Device.Control.ScreenConfig
{
    /// <summary>
    /// ScreenControlRepositoryFactory creates this for non-virtual devices whose HTTPS entrance
    /// port is 16674.
    /// </summary>
    public class ScreenControlRepository : BaseRepository, IScreenControlRepository
    {
        public ScreenControlRepository(brireria.Core.Device.Model.Device.DeviceModel deviceModel) : base(deviceModel)
        {
        }
        /// <summary>
        /// 发送灭屏状态
        /// </summary>
        /// <param name="state"></param>
        /// <param name="onResult"></param>
        public void SetMappingStatus(MappingInfo state, System.Action<ResultData<object>> onResult)
        {
            // Posts the MappingInfo state as the body; the reply carries no typed data.
            GatewayProtocol.Instance.PostAsync<object>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/receiverCard/display/mapping/status", null, state);
        }

        public void GetLinkStates(System.Action<ResultData<List<PortLinkInfo>>> onResult)
        {
            // Reads link states with a PUT rather than a GET and sends the integer 0 as the body;
            // the reply is a list of PortLinkInfo.
            GatewayProtocol.Instance.PutAsync<List<PortLinkInfo>>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/monitor/ledport/state/get", null, 0);
        }

        public void GetScreenConfigInfo(System.Action<ResultData<ScreenConfigInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<ScreenConfigInfo>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/screen/config");
        }

        public void SetScreenConfigInfo(ScreenConfigInfo screenConfgInfo, System.Action<ResultData<OverLoadInfo>> onResult)
        {
            // Writes to the same path that GetScreenConfigInfo reads, with a 30-second timeout
            // instead of the value used when none is given. The reply's OverLoadInfo reports
            // per-port load and an error code.
            GatewayProtocol.Instance.PutAsync<OverLoadInfo>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/screen/config", null, screenConfgInfo, timeout: System.TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// 获取连接首块的扫描板信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFirstLinkScanBoardCardInfo(System.Action<ResultData<ScanBoardSize>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<ScanBoardSize>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/receiverCard/first/link/info");
        }

        public void SetBackupPortsInfo(Model.BackupPortsInfo portsInfo, System.Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/receiverCard/redundancy/ports/config", null, portsInfo);
        }

        /// <summary>
        /// 配屏参数设置
        /// </summary>
        /// <param name="screenConfgInfo"></param>
        /// <param name="onResult"></param>
        public void SetPortConfigInfo(ScreenConfigInfo screenConfgInfo, System.Action<ResultData<object>> onResult)
        {
            // Posts the whole ScreenConfigInfo to the port load info path, not the screen config
            // path, and the reply is untyped.
            GatewayProtocol.Instance.PostAsync<object>((result) =>
            {
                onResult?.Invoke(result);
            }
            ,
            DeviceModel, "/terminal/core/v1/monitor/ports/load/info", null, screenConfgInfo);
        }

        public void UploadFile(string localPath, string romatePath, System.Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback? httpProgressCallback = null)
        {
            // When the caller gives no progress callback, the empty defaultHttpProgressCallback is
            // passed instead, so the upload always gets a non-null callback. The reply carries a
            // GatewayFilePath.
            GatewayProtocol.Instance.UploadAsync(result =>
            {
                onResult?.Invoke(result);

            }, DeviceModel, "/terminal/tools/v2/file/upload", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback);
        }
        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        {
        }

        public void SetConfigFileInfo(ScanBoardConfig configInfo, System.Action<ResultData<object>> onResult)
        {
            // Posts the ScanBoardConfig with its parameter file paths and MD5s to the receiver
            // card config path.
            GatewayProtocol.Instance.PostAsync<object>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/receiverCard/config", null, configInfo);
        }

        public void CheckResolutionStatus(int width, int height, System.Action<ResultData<ResolutionCheckStatus>> onResult)
        {
            // The anonymous object serializes with its member names: width 1920 and height 1080
            // become {"width":1920,"height":1080}. The timeout is 10000 ms, that is 10 seconds.
            GatewayProtocol.Instance.PostAsync<ResolutionCheckStatus>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/screen/config/match-resolution", null, new { width, height }, timeout: System.TimeSpan.FromMilliseconds(10000));
        }

        public void ReportScreenConfigFinished()
        {
            // The callback is empty, so the notification's success or failure is never seen, and
            // no body argument is given.
            GatewayProtocol.Instance.PostAsync<object>((obj) =>
            {
            }, DeviceModel, "/terminal/core/v1/screen/config/notify", null);
        }

        /// <summary>
        /// 设置用户选择的实时分辨率
        /// </summary>
        public void SetRealScreenResolution(int width, int height, System.Action<ResultData<object>> onResult)
        {
            // Sets the resolution with a POST of width and height; GetRealScreenResolution reads
            // the same path with a GET.
            GatewayProtocol.Instance.PostAsync<object>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/screen/config/real-resolution", null, new { width, height });
        }

        /// <summary>
        /// 获取所有端口支持的最小分辨率
        /// </summary>
        public void GetRealScreenResolution(System.Action<ResultData<ScreenSize>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<ScreenSize>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/screen/config/real-resolution");
        }
    }
}
