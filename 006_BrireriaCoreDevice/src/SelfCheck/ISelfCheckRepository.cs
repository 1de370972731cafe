using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.SelfCheck.Model;
using System;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.SelfCheck
{
    /// <summary>
    /// 设备自检仓储类
    /// </summary>
    public interface ISelfCheckRepository
    {
        /// <summary>
        /// 开始设备自检
        /// </summary>
        public ResultData<TestStarOrStoptResult> StartTestCore();

        /// <summary>
        /// 获取设备自检状态
        /// </summary>
        public ResultData<TestInfoResult> GetTestStatusCore();

        /// <summary>
        /// 下载设备自检报告
        /// </summary>
        /// <param name="onResult"></param>
        public void DownloadTestResultCore(Action<ResultData<PdfResult>> onResult);

        /// <summary>
        /// 下载自检结果
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="romatePath"></param>
        /// <param name="onResult"></param>
        public void DownloadSelfCheckResult(string localPath, 
                                            string romatePath, 
                                            Action<ResultData<GatewayFilePath>> onResult,
                                            HttpProgressCallback httpProgressCallback=null);
    }
}
