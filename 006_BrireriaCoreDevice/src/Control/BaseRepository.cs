/*
 * Shared base for device repositories: it keeps the DeviceModel passed to every GatewayProtocol
 * call, sends result callbacks to the UI dispatcher, and wraps gateway file upload in a Polly
 * retry. RetryTransferFile returns at once; its outcome arrives later through transferFileResult,
 * and progress goes out as byte deltas.
 */
using System.Windows.Threading;
using brireria.Core.Device.Model.Auth;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Polly;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control;

public class BaseRepository(DeviceModel deviceModel)
{
    /// <summary>
    /// Target device for every gateway request made here and in subclasses; its Sn also tags the
    /// retry log lines.
    /// </summary>
    protected readonly DeviceModel DeviceModel = deviceModel;

    /// <summary>
    /// 切换到UI线程执行回调
    /// </summary>
    /// <param name="onResult"></param>
    /// <param name="data"></param>
    /// <typeparam name="T"></typeparam>
    protected static void ToUiThread<T>(Action<ResultData<T>> onResult, ResultData<T> data)
    {
        // The callback is queued through TaskAsyncHelper.ToUiDispatcher at Normal priority rather
        // than invoked directly.
        TaskAsyncHelper.ToUiDispatcher(() =>
        {
            onResult.Invoke(data);
        }, false, DispatcherPriority.Normal);
    }

    protected void RetryTransferFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> transferFileResult, Action<long> calculateProgress,CancellationToken publishCt)
    {
        // 传输过程中可能会因为网络等原因导致传输失败 这里针对传输报错的操作进行自动重试
        // 3次重试 每次延迟15s
        long transferredTemp = 0;
        // A failed result is retried only while publishCt is not cancelled, and any thrown
        // exception is retried; three retries 15 seconds apart give up to four upload attempts per
        // call.
        Policy.HandleResult<ResultData<GatewayFilePath>>(r => r.IsSuccess == false && !publishCt.IsCancellationRequested)
            .Or<Exception>()
            .WaitAndRetryAsync(3, _ => TimeSpan.FromSeconds(15),
                (outcome, delay, retryCount, context) =>
                {
                    // 重试打印日志
                    NLogHelper.LogInfo(LogModuleType.Publish, $"{DeviceModel.Sn} 第 {retryCount} 次重试，间隔 {delay.TotalSeconds}秒，错误：{outcome.Exception?.Message ?? outcome.Result?.Message}");
                }).ExecuteAsync(async () =>
            {
                // Each attempt gets its own TaskCompletionSource, which turns UploadAsync's
                // callback into a result the Polly delegate can await.
                TaskCompletionSource<ResultData<GatewayFilePath>> tcs = new();
                GatewayProtocol.Instance.UploadAsync(result => { tcs.SetResult(result);}, DeviceModel
                    , "/terminal/tools/v1/file/uploadUseBinary",
                    localPath, romatePath, (transerfered, total) =>
                    {
                        // transferredTemp lives outside the retry loop, so only bytes beyond the
                        // highest count seen are reported: if attempt one reached 600 and a retry
                        // restarts at 0, nothing is reported until it passes 600, and 700 then
                        // reports 100.
                        if (transferredTemp < transerfered)
                        {
                            calculateProgress(transerfered - transferredTemp);
                            transferredTemp = transerfered;
                        }
                    }, cancellationToken: publishCt);
                return await tcs.Task;
            }).ContinueWith(t =>
            {
                transferFileResult(t.Result);
            });
    }
    
    /// <summary>
    /// 远程固件版本信息
    /// </summary>
    /// <returns></returns>
    public Task<ResultData<FirmwareVersionInfo>> GetFirmwareVersionInfoAsync()
    {
        return GatewayProtocol.Instance
            .GetTask<FirmwareVersionInfo>(DeviceModel, $"/terminal/core/v1/version");
    }
}
