/*
 * Supplies fixed self-check results for virtual devices through the same ISelfCheckRepository
 * interface as the gateway-backed repository. No network call is made; each method builds a canned
 * ResultData.Success value. Callers can therefore run the self-check flow without any branch for
 * demo mode.
 */
using System;
using System.Collections.Generic;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.SelfCheck.Model;

namespace Brireria.Core.Device.SelfCheck
{
    public class DemoSelfCheckRepository : BaseRepository, ISelfCheckRepository
    {
        public DemoSelfCheckRepository(DeviceModel deviceModel) : base(deviceModel)
        {

        }
        public void DownloadSelfCheckResult(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            // Echoes the caller's localPath back as the downloaded path and ignores romatePath and
            // the progress callback. The result goes through ToUiThread rather than being invoked
            // directly.
            ToUiThread(onResult, ResultData<GatewayFilePath>.Success(new GatewayFilePath
            {
                Path = localPath
            }));
            return;
        }

        public void DownloadTestResultCore(Action<ResultData<PdfResult>> onResult)
        {
            // The callback runs synchronously, before this method returns, with a fixed PDF path.
            onResult?.Invoke(ResultData<PdfResult>.Success(new PdfResult { PdfPath = "/sdcard/selfcheck/test.pdf" }));
        }

        public ResultData<TestInfoResult> GetTestStatusCore()
        {
            return ResultData<TestInfoResult>.Success(new TestInfoResult() { CheckTime = "2023-05-05 12:00:00", CompletedCheckNum = 10, ModuleResultList = new List<ModuleResult>(), State = 0, TotalCheckNum = 10 });
        }

        public ResultData<TestStarOrStoptResult> StartTestCore()
        {
            return ResultData<TestStarOrStoptResult>.Success(new TestStarOrStoptResult() { Code = 0, Des = "成功", Msg = "成功" });
        }
    }
}
