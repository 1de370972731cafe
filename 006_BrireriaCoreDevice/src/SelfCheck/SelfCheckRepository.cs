/*
 * Talks to the device gateway for self-check: starting a run, polling progress, fetching the
 * result and downloading a file. Status and start are blocking calls that return ResultData
 * directly. The result fetch and file download are asynchronous and report through the caller's
 * callback, which may be null.
 */
using System;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.SelfCheck.Model;

namespace Brireria.Core.Device.SelfCheck
{
    public class SelfCheckRepository : BaseRepository, ISelfCheckRepository
    {
        public SelfCheckRepository(DeviceModel deviceModel) : base(deviceModel)
        {

        }

        public void DownloadSelfCheckResult(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            // Passes a no-op progress handler when none is given, so the download call here always
            // gets a non-null progress callback.
            GatewayProtocol.Instance.DownloadAsync((result) =>
            {
                onResult?.Invoke(result);

            }, DeviceModel, "/terminal/tools/v1/file/download", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback);
        }

        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        {

        }


        public void DownloadTestResultCore(Action<ResultData<PdfResult>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<PdfResult>((result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/selfcheck/result", null, null);
        }

        public ResultData<TestInfoResult> GetTestStatusCore()
        {
            return GatewayProtocol.Instance.Get<TestInfoResult>(DeviceModel, "/terminal/core/v1/selfcheck/process/screen");
        }

        public ResultData<TestStarOrStoptResult> StartTestCore()
        {

            // Sends one form field named param whose value is a JSON string with a source field;
            // the response is parsed as TestStarOrStoptResult.
            return GatewayProtocol.Instance.Post<TestStarOrStoptResult>(DeviceModel, "/terminal/core/v1/selfcheck/start", new System.Collections.Generic.Dictionary<string, string> { { "param", "{\"source\":2}" } });
        }
    }
}
