/*
 * Display echo and screenshot operations go to a device through GatewayProtocol, and each callback
 * method maps to one endpoint under /terminal/core/v1. The gateway result is forwarded to the
 * callback unchanged. The config and ability endpoints are read with GET, while ability, start and
 * stop are written with POST. A screenshot takes two steps: a PUT to /screen/shot/get returns a
 * path on the device, and DownlaodByStream then fetches the bytes from that path. GetScreenShotV2
 * chains both steps with awaits, while GetScreenShotStreamAsync performs only the download, for a
 * path the caller already holds.
 */
using brireria.Core.Device.Control.DisplayEcho.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace brireria.Core.Device.Control.DisplayEcho;

public class DisplayEchoRepository : BaseRepository, IDisplayEchoRepository
{
    public DisplayEchoRepository(DeviceModel deviceModel) : base(deviceModel)
    {

    }

    /// <summary>
    /// 获取显示回显的状态和配置信息
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetDisplayEchoSatteAndConfig(Action<ResultData<DisplayEchoStateAndConfigData>> onResult)
    {
        // The reply combines the state string with the current width, height, fps, port and path
        // configuration.
        GatewayProtocol.Instance.GetAsync<DisplayEchoStateAndConfigData>(new GatewayProtocolCallBack<DisplayEchoStateAndConfigData>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/video/source/displayecho/config"
        );
    }

    /// <summary>
    /// 启动显示回显功能
    /// </summary>
    /// <param name="configData">显示回显配置数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void StartDisplayEcho(BaseDisplayEchoConfigData configData, Action<ResultData<DisplayEchoResult>> onResult)
    {
        // The body is the base config (width, height, fps only). The port and path come back later
        // through GetDisplayEchoSatteAndConfig.
        GatewayProtocol.Instance.PostAsync<DisplayEchoResult>(new GatewayProtocolCallBack<DisplayEchoResult>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/video/source/displayecho/start",
            null,
            configData
        );
    }

    /// <summary>
    /// 停止显示回显功能
    /// </summary>
    /// <param name="stopData">停止显示回显功能的数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void StopDisplayEcho(StopDisplayEchoData stopData, Action<ResultData<DisplayEchoResult>> onResult)
    {
        GatewayProtocol.Instance.PostAsync<DisplayEchoResult>(new GatewayProtocolCallBack<DisplayEchoResult>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/video/source/displayecho/stop",
            null,
            stopData
        );
    }

    /// <summary>
    /// 获取显示回显是否启用的状态
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetDisplayEchoEnabled(Action<ResultData<DisplayEchoEnableData>> onResult)
    {
        // The same ability path is read here and written by SetDisplayEchoEnabled, using the same
        // DisplayEchoEnableData shape.
        GatewayProtocol.Instance.GetAsync<DisplayEchoEnableData>(new GatewayProtocolCallBack<DisplayEchoEnableData>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/video/source/displayecho/ability"
        );
    }

    /// <summary>
    /// 设置显示回显是否启用
    /// </summary>
    /// <param name="enabledData">设置显示回显启用状态的数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void SetDisplayEchoEnabled(DisplayEchoEnableData enabledData, Action<ResultData<DisplayEchoResult>> onResult)
    {
        GatewayProtocol.Instance.PostAsync<DisplayEchoResult>(new GatewayProtocolCallBack<DisplayEchoResult>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/video/source/displayecho/ability",
            null,
            enabledData
        );
    }

    /// <summary>
    /// 获取屏幕截图
    /// </summary>
    /// <param name="requestData">屏幕截图请求数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetScreenShot(ScreenShotRequestData requestData, Action<ResultData<ScreenShotResultData>> onResult)
    {
        // This uses PUT rather than GET. The result holds only a Path, so the image itself must
        // still be fetched, for example with GetScreenShotStreamAsync.
        GatewayProtocol.Instance.PutAsync<ScreenShotResultData>(new GatewayProtocolCallBack<ScreenShotResultData>(
            (result) =>
            {
                onResult?.Invoke(result);
            }),
            DeviceModel,
            $"/terminal/core/v1/screen/shot/get",
            null,
            requestData
        );
    }

    /// <summary>
    /// Returns null in three cases: the PUT gives no response, the response has no Data or no Path,
    /// or the download yields null. cancellationToken reaches only the PUT, not the download.
    /// </summary>
    public async Task<byte[]?> GetScreenShotV2(ScreenShotRequestData requestData, CancellationToken cancellationToken)
    {
        byte[]? result = null;
        var screenShot = await GatewayProtocol.Instance.PutTask<ScreenShotResultData>(
                     DeviceModel,
                     $"/terminal/core/v1/screen/shot/get",
                     null,
                     requestData,
                     null,
                     cancellationToken
              );

        // The null-conditional check covers both a missing Data and a missing Path, so the
        // download only runs when a path exists.
        if (screenShot != null && screenShot.Data?.Path != null)
        {
            result = await GatewayProtocol.Instance.DownlaodByStream(DeviceModel, screenShot.Data.Path);
        }
        return result;
    }

    /// <summary>
    /// The download is awaited before the callback fires. The callback gets either the bytes or
    /// null, and it is skipped entirely when onResult is null.
    /// </summary>
    public async Task GetScreenShotStreamAsync(string path, Action<byte[]?> onResult)
    {


        var result = await GatewayProtocol.Instance.DownlaodByStream(DeviceModel, path);

        if (result != null)
        {

            onResult?.Invoke(result);
        }
        else
        {

            // The failure is written to the console, and null is still passed on so the caller is
            // not left waiting.
            Console.WriteLine("下载的流数据为 null");

            onResult?.Invoke(null);
        }



    }
}
