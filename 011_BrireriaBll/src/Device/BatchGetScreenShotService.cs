/*
 * Builds a screenshot state for each device by walking a chain of callback-driven checks: device
 * status, current video source, display mode, and then program state. Each check either records a
 * final state on the DeviceModelScreenShotInfo or queues a screenshot request. A single background
 * loop takes requests from a blocking queue and calls GetScreenShotV2. Each result is written
 * back, and the same request is queued again after a one-second delay, so an automatic screenshot
 * keeps refreshing. A Guid stored per serial number in _needRetryTasks marks which chain is
 * current. Each step stops once its Guid is no longer the stored one, so replacing, removing or
 * clearing the entry ends that chain and its retries.
 */
using BLL.Program;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using brireria.Core.Device;
using brireria.Core.Device.Control.DisplayEcho;
using brireria.Core.Device.Control.DisplayEcho.Model;
using brireria.Core.Device.Control.VideoSource;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Program.Model;
using brireria.Core.Program;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static Brireria.Core.Device.Control.DisplayControl.Model.DisplayControlModel;

namespace Brireria.Bll.Device
{
    /// <summary>
    /// 批量获取设备截图服务类（改进版：支持取消、队列管理、.NET 8优化）
    /// </summary>
    public sealed class BatchGetScreenShotService : IDisposable
    {
        /// <summary>
        /// 最大尺寸
        /// </summary>
        public const int MAX_SCREENSHOT_WIDTH = 1920;
        /// <summary>
        /// Upper bounds passed with the device size to ImageHelper.GetPicSize when building each
        /// request in GetScreenShotRequestData.
        /// </summary>
        public const int MAX_SCREENSHOT_HEIGHT = 1080;

        /// <summary>
        /// 尺寸
        /// </summary>
        public const int SCREENSHOT_WIDTH = 800;
        public const int SCREENSHOT_HEIGHT = 600;

        /// <summary>
        /// 后缀
        /// </summary>
        public const string SCREENSHOT_SUFFIX = "jpg";

        /// <summary>
        /// 重试延迟（毫秒）
        /// </summary>
        public const int RETRY_DELAY_MS = 1000;

        /// <summary>
        /// 单例实例（线程安全惰性初始化）
        /// </summary>
        private static readonly Lazy<BatchGetScreenShotService> _instance =
            new Lazy<BatchGetScreenShotService>(() => new BatchGetScreenShotService());
        /// <summary>
        /// The constructor is private, so this is the only way to get an instance. Lazy's default
        /// thread-safe mode creates exactly one instance, even when first touched from several
        /// threads at once.
        /// </summary>
        public static BatchGetScreenShotService Instance => _instance.Value;

        /// <summary>
        /// 请求队列（线程安全）
        /// </summary>
        private readonly BlockingCollection<GetScreenShotTask> _requestQueue
            = new BlockingCollection<GetScreenShotTask>();

        /// <summary>
        /// 需要重试的任务列表（线程安全）
        /// </summary>
        private readonly ConcurrentDictionary<string, Guid> _needRetryTasks = new ConcurrentDictionary<string, Guid>();

        /// <summary>
        /// 请求任务
        /// </summary>
        private readonly struct GetScreenShotTask
        {
            /// <summary>
            /// Bundles what the processing loop needs to issue one request. The callback captures
            /// the device info and guid, so the loop hands raw bytes back without knowing about
            /// screenshot states or retries.
            /// </summary>
            public GetScreenShotTask(IDisplayEchoRepository repository, ScreenShotRequestData requestData, DeviceModel device, Action<byte[]> callback, Guid guid)
            {
                Repository = repository;
                RequestData = requestData;
                Device = device;
                Callback = callback;
                Guid = guid;
            }

            public IDisplayEchoRepository Repository { get; }
            public ScreenShotRequestData RequestData { get; }
            public DeviceModel Device { get; }
            public Action<byte[]> Callback { get; }

            public Guid Guid { get; }
        }

        /// <summary>
        /// 取消令牌源
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Set at the end of Dispose so that a second call returns immediately instead of
        /// cancelling and disposing again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Private so that the Lazy factory is the only creator.
        /// </summary>
        private BatchGetScreenShotService()
        {
        }

        private ScreenShotRequestData GetScreenShotRequestData(DeviceModel deviceModel)
        {
            // Passes the device's own width and height together with the 1920×1080 maximum to
            // ImageHelper.GetPicSize to get the requested size.
            var (width, height) = ImageHelper.GetPicSize(deviceModel.Width, deviceModel.Height,
                MAX_SCREENSHOT_WIDTH, MAX_SCREENSHOT_HEIGHT);

            // A non-positive dimension from GetPicSize falls back to the device's own value. For
            // example, if it returned (0, 0) for a 3840×2160 device, the request would ask for
            // 3840×2160. The format is always jpg.
            return new ScreenShotRequestData(
                width > 0 ? width : deviceModel.Width,
                height > 0 ? height : deviceModel.Height,
                SCREENSHOT_SUFFIX);
        }

        /// <summary>
        /// 获取一次截图
        /// </summary>
        /// <param name="deviceModelScreenShotInfo"></param>
        /// <returns></returns>
        public async Task<(bool isCanceled, bool isSuccess)> GetScreenShot(DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            // isCanceled reports that the result was dropped because the chain was superseded or
            // the service was cancelled. isSuccess is true only when a non-null image was stored.
            var isCanceled = false;
            var isSuccess = false;
            // A missing device model is reported as VersionLow and returns (false, false) before
            // any guid is registered.
            if (deviceModelScreenShotInfo.DeviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.Device, "deviceModel is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return (isCanceled, isSuccess);
            }

            var device = deviceModelScreenShotInfo.DeviceModel;

            // 获取设备截图的详细日志
            LogInfo(device, "开始手动获取屏幕截图");

            // 获取设备控制仓库
            var controlRepos = new DeviceControlRepositories(device);

            // Without a display-echo repository no request can be made, so the device is marked
            // VersionLow and nothing is registered.
            if (controlRepos.DisplayEchoRepository == null)
            {
                LogFailure(device, "DisplayEchoRepository is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return (isCanceled, isSuccess);
            }

            // TryAdd never overwrites an existing key, so the old entry must be removed first.
            // Otherwise the previous guid would stay stored and this call would see itself as
            // cancelled after the await. Replacing the guid also stops any automatic chain or
            // queued retry for this device at its next check.
            RemoveGetScreenShotTask(deviceModelScreenShotInfo);

            var guid = Guid.NewGuid();
            _needRetryTasks.TryAdd(device.Sn, guid);

            // This manual path bypasses the queue and awaits the request directly. It uses the
            // service-wide token, so Dispose also aborts it.
            var requestData = GetScreenShotRequestData(device);
            try
            {
                var result = await controlRepos.DisplayEchoRepository.GetScreenShotV2(requestData, _cts.Token);
                // 检查是否被取消
                if (_cts.IsCancellationRequested || !_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
                {
                    // While the request was in flight, the guid may have been replaced by
                    // AddGetScreenShotTask or another GetScreenShot, removed by
                    // RemoveGetScreenShotTask, or cleared by RestartProcessingLoop. In that case
                    // the image is discarded so it cannot overwrite a newer state.
                    NLogHelper.LogInfo(LogModuleType.Device, $"{device.Sn} 手动GetScreenShot 任务已被取消 {this.GetHashCode()}");
                    isCanceled = true;
                    return (isCanceled, isSuccess);
                }

                // A null result leaves the info's state as it was and only logs the failure.
                if (result != null)
                {
                    LogInfo(device, $"手动GetScreenShot 成功 {this.GetHashCode()}");
                    // Stored as ManualScreenShot rather than ScreenShot, which separates this
                    // one-off capture from the repeating queued one.
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.ManualScreenShot, result, "");
                    isSuccess = true;
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Device, $"{device.Sn} 手动GetScreenShot 失败 {this.GetHashCode()}");
                }
            }
            catch (TaskCanceledException tcex)
            {
                // A cancelled request, for example after Dispose, is reported as cancelled. Any
                // other exception leaves both flags false.
                NLogHelper.LogError(LogModuleType.Device, $"{device.Sn} 手动GetScreenShot 任务取消异常 {this.GetHashCode()}", tcex);
                isCanceled = true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Device, $"{device.Sn} 手动GetScreenShot 异常 {this.GetHashCode()}", ex);
            }
            return (isCanceled, isSuccess);
        }

        /// <summary>
        /// 获取所有设备截图
        /// </summary>
        /// <param name="deviceModels"></param>
        public List<DeviceModelScreenShotInfo> GetScreenShotInfos(List<DeviceModel> deviceModels)
        {
            // Clears every stored guid, so chains started by earlier calls stop at their next
            // check. It also starts the processing loop if none is running.
            RestartProcessingLoop();

            var tempProgressInfos = new List<DeviceModelScreenShotInfo>();
            // Each device gets an info entry added to the list before any check, so the returned
            // list matches the input order and count, including skipped devices. An empty input
            // returns an empty list.
            foreach (var device in deviceModels)
            {
                // The list is returned at once. States for devices that pass the checks below are
                // filled in later by repository callbacks.
                var deviceModelScreenShotInfo = new DeviceModelScreenShotInfo();
                tempProgressInfos.Add(deviceModelScreenShotInfo);
                deviceModelScreenShotInfo.Name = device.AliasName;
                deviceModelScreenShotInfo.Sn = device.Sn;
                deviceModelScreenShotInfo.DeviceStatus = device.Status;
                deviceModelScreenShotInfo.DeviceModel = device;

                // Checks run in a fixed order: offline, online but not logged in, unsupported,
                // then missing capability set. The first match sets its state and skips the
                // device.
                if (device.Status == DeviceStatus.Offline)
                {
                    LogFailure(device, "设备离线");
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.Offline, null, "");
                    continue;
                }

                if (device.Status == DeviceStatus.OnlineNotLogged)
                {
                    LogFailure(device, "设备在线未登录");
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.LogOut, null, "");
                    continue;
                }

                if (!device.IsSupport())
                {
                    LogFailure(device, "不支持的设备");
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                    continue;
                }

                var supportedFunctionConfig = device.SFConfig;
                if (supportedFunctionConfig == null)
                {
                    LogFailure(device, "能力集为空 device.SFConfig == null");
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                    continue;
                }

                var controlRepos = new DeviceControlRepositories(device);

                // The dictionary was just cleared, so TryAdd succeeds for the first occurrence of
                // a serial number. If the same Sn appears twice, the second TryAdd fails, that
                // entry's chain finds a guid mismatch in GetCurrentSource and stops, and its state
                // is never set.
                var guid = Guid.NewGuid();
                _needRetryTasks.TryAdd(device.Sn, guid);

                // Starts the asynchronous chain and does not wait for it.
                GetCurrentSource(device, supportedFunctionConfig, controlRepos, deviceModelScreenShotInfo, guid);
            }
            return tempProgressInfos;
        }

        /// <summary>
        /// 增加截图任务
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <param name="deviceModelScreenShotInfo"></param>
        public void AddGetScreenShotTask(DeviceModel deviceModel, DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            // Skips the source, display and program checks and goes straight to OnScreenShot. A
            // null device is only logged.
            if (deviceModel == null)
            {
                NLogHelper.LogError(LogModuleType.Device, "AddGetScreenShotTask deviceModel is null");
                return;
            }

            var controlRepos = new DeviceControlRepositories(deviceModel);

            // Same remove-then-add pattern as GetScreenShot, so this call's guid replaces any
            // earlier one for the device.
            RemoveGetScreenShotTask(deviceModelScreenShotInfo);

            var guid = Guid.NewGuid();
            _needRetryTasks.TryAdd(deviceModel.Sn, guid);

            OnScreenShot(deviceModel, controlRepos, deviceModelScreenShotInfo, guid);
        }

        /// <summary>
        /// 移除截图任务
        /// </summary>
        /// <param name="deviceModelScreenShotInfo"></param>
        public void RemoveGetScreenShotTask(DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            // ConcurrentDictionary rejects null keys, so an info with no serial number is ignored
            // here.
            if (deviceModelScreenShotInfo.Sn == null)
            {
                return;
            }
            // Removing the entry makes every pending step, queued request and delayed retry for
            // this device stop at its next guid check.
            _needRetryTasks.TryRemove(deviceModelScreenShotInfo.Sn, out _);
        }

        /// <summary>
        /// 获取当前源
        /// </summary>
        private void GetCurrentSource(DeviceModel device, SupportedFunctionConfig supportedFunctionConfig, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            //前置任务是否取消
            if (!_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
            {
                // The guid check compares both key and value. A missing key or a different guid
                // means this chain was superseded or cleared, so it ends without changing the
                // state.
                LogFailure(device, $"GetCurrentSource 任务已取消 {deviceModelScreenShotInfo.GetHashCode()}");
                return;
            }

            LogInfo(device, "开始获取当前源");

            // A missing video-source repository is treated like an unsupported device.
            if (controlRepos.VideoSourceRepository == null)
            {
                LogFailure(device, "VideoSourceRepository is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return;
            }

            // The capability flag picks between the V2 query for all sources and the V1 HDMI
            // configuration query.
            if (supportedFunctionConfig.ConfigInfo.VideoSource.VideoVersion2)
            {
                LogInfo(device, "开始获取V2版本当前源");
                // The current source is the list entry whose SourceNum equals CurrentSource. If
                // none matches, FirstOrDefault gives null and CheckVideoSourceV2 records None.
                controlRepos.VideoSourceRepository.GetALLVideoSourceInfo(result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        var allVideoSourceInfo = result.Data;
                        if (allVideoSourceInfo != null)
                        {
                            var videoSource = allVideoSourceInfo.VideoSourceList.FirstOrDefault(x => x.SourceNum == allVideoSourceInfo.CurrentSource);
                            CheckVideoSourceV2(videoSource, device, supportedFunctionConfig, controlRepos, deviceModelScreenShotInfo, guid);
                            return;
                        }
                    }
                    // Reached on a null result, a failed result or null data. The state becomes
                    // None, and result?.Message keeps logging safe when result is null.
                    LogFailure(device, "GetALLVideoSourceInfo " + result?.Message);
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
                });
            }
            else
            {
                LogInfo(device, "开始获取V1版本当前源");
                controlRepos.VideoSourceRepository.GetHDMIConfig(result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        var allVideoSourceInfo = result.Data;
                        if (allVideoSourceInfo != null)
                        {
                            CheckVideoSourceV1(allVideoSourceInfo, device, supportedFunctionConfig, controlRepos, deviceModelScreenShotInfo, guid);
                            return;
                        }
                    }
                    LogFailure(device, "GetHDMIConfig " + result?.Message);
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
                });
            }
        }

        /// <summary>
        /// IsInternalSource is recorded before branching. Only an internal source continues toward
        /// a screenshot. An external source is shown by its name with no image.
        /// </summary>
        private void CheckVideoSourceV2(VideoSourceInfo videoSource, DeviceModel device, SupportedFunctionConfig supportedFunctionConfig, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            if (videoSource == null)
            {
                LogFailure(device, "videoSource == null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
                return;
            }
            deviceModelScreenShotInfo.IsInternalSource = videoSource.IsInternalSource;
            if (videoSource.IsInternalSource)
            {
                LogInfo(device, "内部源：获取屏幕状态");
                GetScreenState(device, supportedFunctionConfig, controlRepos, deviceModelScreenShotInfo, guid);
            }
            else
            {
                LogInfo(device, "外部源：回显界面");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.OutsideSource, null, videoSource.Name);
            }
        }

        private void CheckVideoSourceV1(VideoSourceConfigData videoSource, DeviceModel device, SupportedFunctionConfig supportedFunctionConfig, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            if (videoSource == null)
            {
                LogFailure(device, "videoSource == null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
                return;
            }

            // In the V1 configuration the code treats a VideoSource value of 0 as internal. Any
            // other value is labelled "HDMI 1" regardless of the actual number.
            deviceModelScreenShotInfo.IsInternalSource = videoSource.VideoSource == 0;
            if (videoSource.VideoSource == 0)
            {
                LogInfo(device, "内部源：获取屏幕状态");
                GetScreenState(device, supportedFunctionConfig, controlRepos, deviceModelScreenShotInfo, guid);
            }
            else
            {
                LogInfo(device, "外部源：回显界面");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.OutsideSource, null, "HDMI 1");
            }
        }

        private void GetScreenState(DeviceModel device, SupportedFunctionConfig supportedFunctionConfig, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            //前置任务是否取消
            if (!_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
            {
                // Same guid check as in GetCurrentSource, repeated because the source query
                // callback runs later and the chain may have been superseded meanwhile.
                LogFailure(device, $"GetScreenState 任务已取消 {deviceModelScreenShotInfo.GetHashCode()}");
                return;
            }

            LogInfo(device, "开始获取屏幕状态");
            // Without display-control support, the screen mode cannot be read, so the chain goes
            // straight to program state.
            if (!supportedFunctionConfig.ConfigInfo.Displaycontrol)
            {
                LogInfo(device, "不支持获取屏幕状态：获取节目状态");
                GetProgramState(device, controlRepos, deviceModelScreenShotInfo, guid);
                return;
            }

            if (controlRepos.DisplayControlRepository == null)
            {
                LogFailure(device, "DisplayControlRepository is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return;
            }

            // A mode State of 0 leads to program state. Any other State value, for example 1,
            // skips the program check and goes straight to OnScreenShot. A failed or empty reply
            // records None.
            controlRepos.DisplayControlRepository.GetDisplayControlMode(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    if (result.Data.State == 0)
                    {
                        LogInfo(device, "屏幕状态为正常显示：获取节目状态");
                        GetProgramState(device, controlRepos, deviceModelScreenShotInfo, guid);
                        return;
                    }
                    else
                    {
                        LogInfo(device, "屏幕状态为黑屏或者测试画面：获取屏幕截图");
                        OnScreenShot(device, controlRepos, deviceModelScreenShotInfo, guid);
                        return;
                    }
                }
                LogFailure(device, "GetDisplayControlMode " + result?.Message);
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
            });
        }

        private void GetProgramState(DeviceModel device, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            //前置任务是否取消
            if (!_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
            {
                // Guid checked again because this can run from the display-mode callback after a
                // delay.
                LogFailure(device, $"GetProgramState 任务已取消 {deviceModelScreenShotInfo.GetHashCode()}");
                return;
            }

            LogInfo(device, "开始获取节目状态");
            // The repository is only checked here, while the program list itself is fetched
            // through the shared DeviceProgramManager singleton for this device.
            if (controlRepos.DeviceProgramRepository == null)
            {
                LogFailure(device, "DeviceProgramRepository is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return;
            }
            NormalSingleton<DeviceProgramManager>.Instance.GetDeviceProgramList(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // A null program list is treated as empty, which ends in NoProgramPlay rather
                    // than an error.
                    var tempProgramInfos = result.Data.programInfos;
                    if (tempProgramInfos == null)
                    {
                        tempProgramInfos = new List<ProgramInfo>();
                    }
                    // statusCode 1 takes precedence over 2. A list with codes {2, 1} leads to
                    // OnScreenShot, while a list with only 2 leads to a single manual capture.
                    if (tempProgramInfos.Any(x => x.statusCode == 1))
                    {
                        LogInfo(device, "有节目正在播放，获取屏幕截图");
                        OnScreenShot(device, controlRepos, deviceModelScreenShotInfo, guid);
                        return;
                    }
                    else if (tempProgramInfos.Any(x => x.statusCode == 2))
                    {
                        LogFailure(device, "没有节目正在播放，有节目暂停中，手动截图");
                        // The returned task is not awaited, and its tuple is ignored.
                        // GetScreenShot replaces this chain's guid with its own and sets the state
                        // itself.
                        GetScreenShot(deviceModelScreenShotInfo);
                        return;
                    }
                    else
                    {
                        LogFailure(device, "没有节目播放");
                        deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.NoProgramPlay, null, "");
                        return;
                    }
                }
                LogFailure(device, "GetDeviceProgramList " + result?.Message);
                // Reached when the list request fails or returns no data. The state becomes None.
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
            }, device, null);
        }

        private void OnScreenShot(DeviceModel device, DeviceControlRepositories controlRepos, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            //前置任务是否取消
            if (!_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
            {
                LogFailure(device, $"GetProgramState 任务已取消 {deviceModelScreenShotInfo.GetHashCode()}");
                return;
            }

            // If the device lacks screenshot support or the app setting turns off automatic
            // screenshots, it takes one manual capture instead of the repeating queued one.
            if (device.SFConfig?.ConfigInfo.Screenshots == null || !device.SFConfig.ConfigInfo.Screenshots.IsSupport
                || !Config.CommonAppConfig.IsAutoScreenShot)
            {
                LogInfo(device, "不支持自动获取屏幕截图，手动获取一次");
                GetScreenShot(deviceModelScreenShotInfo);
                return;
            }

            LogInfo(device, "开始自动获取屏幕截图");

            if (controlRepos.DisplayEchoRepository == null)
            {
                LogFailure(device, "DisplayEchoRepository is null");
                deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.VersionLow, null, "");
                return;
            }

            // The request size is computed once here and reused unchanged by every later retry of
            // this chain.
            var requestData = GetScreenShotRequestData(device);

            AddRequest(controlRepos.DisplayEchoRepository, requestData, device, deviceModelScreenShotInfo, guid);
        }

        /// <summary>
        /// 添加截图请求到队列
        /// </summary>
        private void AddRequest(IDisplayEchoRepository repository, ScreenShotRequestData requestData, DeviceModel device, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            // The callback captures the repository, request data and guid, so ProcessResult can
            // queue the identical request again for the next refresh.
            var task = new GetScreenShotTask(repository, requestData, device, result =>
            {
                ProcessResult(result, device, repository, requestData, deviceModelScreenShotInfo, guid);
            }, guid);

            // The queue is created without a capacity bound, so adding never waits for room.
            if (_requestQueue.TryAdd(task))
            {
                LogInfo(device, "Screenshot queued Success");
            }
            else
            {
                LogFailure(device, "Screenshot queued Failed");
            }
        }

        /// <summary>
        /// 处理截图结果
        /// </summary>
        private void ProcessResult(byte[] result, DeviceModel device, IDisplayEchoRepository repository, ScreenShotRequestData requestData, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            try
            {
                // A result arriving after its guid was replaced or removed is discarded, and no
                // retry is scheduled, which ends that device's refresh cycle.
                if (!_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
                {
                    LogFailure(device, $"Screenshot Get 任务已取消 {deviceModelScreenShotInfo.GetHashCode()}");
                    return;
                }

                if (result != null)
                {
                    // On success the image is stored. On a null result the previous image stays as
                    // it is.
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.ScreenShot, result, "");
                    LogInfo(device, $"Screenshot Get Success {deviceModelScreenShotInfo.GetHashCode()}");
                }
                else
                {
                    LogFailure(device, "Screenshot Get Failed");

                }
                // A retry is scheduled after both success and failure, so a valid chain keeps
                // refreshing about once per delay plus request time until its guid is removed.
                HandleRetry(device, repository, requestData, deviceModelScreenShotInfo, guid);
            }
            catch (Exception ex)
            {
                // If an exception is thrown before HandleRetry runs, no retry is scheduled and the
                // chain ends.
                LogError("Screenshot Get Exception", ex);
            }
        }

        /// <summary>
        /// 处理重试逻辑
        /// </summary>
        private void HandleRetry(DeviceModel device, IDisplayEchoRepository repository, ScreenShotRequestData requestData, DeviceModelScreenShotInfo deviceModelScreenShotInfo, Guid guid)
        {
            // 添加1秒延迟
            Task.Delay(RETRY_DELAY_MS, _cts.Token).ContinueWith(_ =>
            {
                // The continuation has no options, so it also runs when the delay is cancelled by
                // Dispose. In that case the check fails and only the cancellation is logged.
                if (!_cts.IsCancellationRequested)
                {
                    // The guid is checked again after the delay, since RemoveGetScreenShotTask or
                    // RestartProcessingLoop may have run during that second.
                    if (_needRetryTasks.Any(x => x.Key == device.Sn && x.Value == guid))
                    {
                        AddRequest(repository, requestData, device, deviceModelScreenShotInfo, guid);
                        return;
                    }
                }
                LogInfo(device, "Screenshot retry cancelled");
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// 启动处理循环（非阻塞）
        /// </summary>
        private void StartProcessingLoop()
        {
            // The loop runs on the thread pool. Take blocks until a request arrives or the token
            // is cancelled.
            Task.Run(() =>
            {
                // While the loop runs the flag is false, so RestartProcessingLoop does not start a
                // second consumer. It is set back to true once the loop exits.
                _isNeedStartNewTask = false;
                while (!_cts.IsCancellationRequested)
                {
                    try
                    {
                        var task = _requestQueue.Take(_cts.Token);
                        // ProcessTaskAsync returns as soon as the request is started, so the loop
                        // does not wait for one device before taking the next, and requests for
                        // many devices overlap.
                        ProcessTaskAsync(task);
                    }
                    catch (OperationCanceledException oce)
                    {
                        // 正常退出
                        LogError("正常退出 ocex: ", oce);
                        // Take throws OperationCanceledException once the token is cancelled,
                        // which is the normal way the loop ends.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other error is logged and the loop keeps taking requests.
                        LogError("Processing error: ", ex);
                    }
                }
                _isNeedStartNewTask = true;
            }, _cts.Token);
        }

        /// <summary>
        /// Shared between StartProcessingLoop and RestartProcessingLoop to decide whether a
        /// consumer loop needs starting.
        /// </summary>
        private bool _isNeedStartNewTask = true;
        public void RestartProcessingLoop()
        {
            NLogHelper.LogInfo(LogModuleType.Device, "RestartProcessingLoop start");
            // Clearing ends every earlier chain, queued request and retry, including an in-flight
            // manual capture, which will then report itself as cancelled. Requests already in the
            // queue still run, but ProcessResult drops their results.
            _needRetryTasks.Clear();
            if (_isNeedStartNewTask)
            {
                StartProcessingLoop();
            }
            NLogHelper.LogInfo(LogModuleType.Device, "RestartProcessingLoop end");
        }

        /// <summary>
        /// 处理单个截图任务
        /// </summary>
        private void ProcessTaskAsync(GetScreenShotTask task)
        {
            try
            {
                // A faulted or cancelled request reaches the callback as null, which ProcessResult
                // treats as a failed capture and still retries.
                task.Repository.GetScreenShotV2(task.RequestData, _cts.Token)
                .ContinueWith(result => task.Callback(result.Status == TaskStatus.RanToCompletion ? result.Result : null));
            }
            catch (Exception ex)
            {
                LogError("Screenshot failed: ", ex);
                // A synchronous throw from starting the request is also reported as null, so the
                // retry cycle continues.
                task.Callback(null);
            }
        }

        // 实现IDisposable
        public void Dispose()
        {
            if (_disposed) return;

            // Cancelling first ends the loop's blocking Take and any pending retry delays before
            // the token source and queue are disposed.
            _cts.Cancel();
            _cts.Dispose();
            _requestQueue.Dispose();
            _disposed = true;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Writes at debug level, prefixed with the device serial number so log lines from many
        /// devices can be told apart.
        /// </summary>
        private static void LogInfo(DeviceModel device, string message)
        {
            NLogHelper.LogDebug(LogModuleType.Device, device.Sn + "：" + message);
        }
        /// <summary>
        /// Despite the name, writes at info level with the same serial-number prefix.
        /// </summary>
        private static void LogFailure(DeviceModel device, string message)
        {
            NLogHelper.LogInfo(LogModuleType.Device, device.Sn + "：" + message);
        }

        private static void LogError(string message, Exception exception)
        {
            NLogHelper.LogError(LogModuleType.Device, message, exception);
        }
    }
}
