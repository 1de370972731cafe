/*
 * Declares the screen configuration steps the app drives on a device: mirroring, port link states,
 * screen and port config, backup ports, scan board config files, resolution checks and the real
 * display area. Results come back through onResult callbacks, except for
 * ReportScreenConfigFinished, which takes no callback and returns nothing. UploadFile sends a
 * local file to a remote path and is the only member that can report transfer progress.
 */
using Brireria.Base.Network.Http.Interface;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Control.ScreenConfig
{
    /// <summary>
    /// SetScreenConfigInfo answers with OverLoadInfo rather than echoing the config.
    /// SetPortConfigInfo takes the same ScreenConfigInfo type but returns no typed data.
    /// </summary>
    public interface IScreenControlRepository
    {
        /// <summary>
        /// 设置镜像
        /// </summary>
        public void SetMappingStatus(MappingInfo state, Action<ResultData<object>> onResult);

        /// <summary>
        /// 获取连接状态
        /// </summary>
        public void GetLinkStates(Action<ResultData<List<PortLinkInfo>>> onResult);

        /// <summary>
        /// 获取屏配置信息
        /// </summary>
        public void GetScreenConfigInfo(Action<ResultData<ScreenConfigInfo>> onResult);

        /// <summary>
        /// 设置屏配置信息
        /// </summary>
        public void SetScreenConfigInfo(ScreenConfigInfo screenConfgInfo, Action<ResultData<OverLoadInfo>> onResult);
        /// <summary>
        /// 获取首级接口的接收文件
        /// </summary>
        public void GetFirstLinkScanBoardCardInfo(Action<ResultData<ScanBoardSize>> onResult);

        /// <summary>
        /// 设置备用口
        /// </summary>
        public void SetBackupPortsInfo(BackupPortsInfo portsInfo, Action<ResultData<object>> onResult);

        /// <summary>
        /// 设置屏幕尺寸（port口配置）
        /// </summary>
        public void SetPortConfigInfo(ScreenConfigInfo screenConfgInfo, Action<ResultData<object>> onResult);


        /// <summary>
        /// The progress callback is optional and defaults to null; the result carries a
        /// GatewayFilePath.
        /// </summary>
        public void UploadFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback? httpProgressCallback = null);

        /// <summary>
        /// 配置文件
        /// </summary>
        public void SetConfigFileInfo(ScanBoardConfig configInfo, Action<ResultData<object>> onResult);

        /// <summary>
        /// 检查分辨率是否重启
        /// </summary>
        public void CheckResolutionStatus(int width, int height, Action<ResultData<ResolutionCheckStatus>> onResult);

        /// <summary>
        /// 上报配屏结束
        /// </summary>
        public void ReportScreenConfigFinished();

        /// <summary>
        /// 设置显示区域
        /// </summary>
        public void SetRealScreenResolution(int width, int height, Action<ResultData<object>> onResult);

        /// <summary>
        /// 获取实际显示区域
        /// </summary>
        public void GetRealScreenResolution(Action<ResultData<ScreenSize>> onResult);
    }
}
