/*
 * Drives a demotion for one device. CheckIsCanDegrade gates on the device's Demote capability and
 * verifies a description marked as a demote, and the command is sent with UpdateType.DEMOTE.
 * Progress then comes from upgrade_status WebSocket messages, which are mapped to UpgradeState
 * values and passed to the callback. A 20-minute inactivity timer and a device-status watcher run
 * alongside and share this instance's cancellation sources and flags. The ending paths
 * (completion, Restarting, timeout, lasting offline) tear these listeners down.
 */
using Base.MessageCenter;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Upgrade;
using Brireria.Core.Device.Control.Upgrade.Local;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.Core.Device.WebSocketChannel.Model;
using System.Diagnostics;
using Brireria.Core.Device.WebSocketChannel;

namespace Brireria.Bll.Device.Maintenance
{
    public class DegradeExecuter : AbsUpgradeExecuter
    {
        /// <summary>
        /// This key/value pair is written into the description JSON before verification, so
        /// verification sees a demote request.
        /// </summary>
        private const string DEGRADE_VERIFICATION_KEY = "excutionType";
        private const string DEGRADE_VERIFICATION_VALUE = "DEMOTE";
        /// <summary>
        /// Set once an upgrade_status message maps to Restarting. On its next event the
        /// device-status handler then cancels its offline wait and unsubscribes itself.
        /// </summary>
        private bool _isRestarting=false;
        public DegradeExecuter(DeviceModel deviceModel, Task<string>? getMd5Task = null) : base(deviceModel, getMd5Task)
        {
        }
        /// <summary>
        /// 检测是否可以降级，验证条件：1.能力集 2.可用分区（系统key：excutionType 系统value：DEMOTE）
        /// </summary>
        /// <param name="supportProducts"></param>
        /// <returns></returns>
        public async Task<CheckIsCanUpgradeResult> CheckIsCanDegrade(string descriptionInfo, List<string> supportProducts)
        {
            // Demotion needs a capability config whose Demote entry exists and has both IsReportWs
            // and IsSupport set. Otherwise None is returned without any verification.
            if (_deviceModel.SFConfig == null || _deviceModel.SFConfig.ConfigInfo.Demote == null || !_deviceModel.SFConfig.ConfigInfo.Demote.IsReportWs || !_deviceModel.SFConfig.ConfigInfo.Demote.IsSupport)
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeScript, $"{_deviceModel.Sn} 能力集不正确{_deviceModel.SFConfig == null} Demote:{_deviceModel.SFConfig?.ConfigInfo.Demote}");
                return CheckIsCanUpgradeResult.None;
            }
            descriptionInfo = iJsonConvert.SetJsonValue(descriptionInfo, DEGRADE_VERIFICATION_KEY, DEGRADE_VERIFICATION_VALUE);
            return await Verification(descriptionInfo);
        }

        public override void OnUpgrade(BaseUpgradeRequest baseUpgradeRequest, UpgradeCallback upgradeCallback)
        {
            Upgrade(baseUpgradeRequest, upgradeCallback, false, true);
        }

        /// <summary>
        /// Last status seen by the status watcher, used to detect the move into Offline and the
        /// return to OnlineLogged.
        /// </summary>
        private DeviceStatus _deviceStatus = DeviceStatus.OnlineLogged;
        /// <summary>
        /// Cancels the 60-second offline wait in OnDeviceModelChangedAsync and is replaced with a
        /// new source after each cancellation.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Order matters: the status watcher starts first, then the device is registered with the
        /// WebSocket service, and only after that completes are upgrade_status and its timeout
        /// subscribed.
        /// </summary>
        protected override async void GetUpgradeProgress(UpgradeCallback upgradeCallback, bool isSystemPackage, string version, bool isOnlineTrigger = false, bool isLocalUpgrade = true)
        {
            OnDeviceModelChanged(upgradeCallback);

            NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + " 注册websocket监听");
            await BatchDeviceWebSocketService.Instance.AddDeviceModel(_deviceModel);
            SubscribeUpgradeStatusChanged(upgradeCallback, isOnlineTrigger, isLocalUpgrade);
        }

        private CancellationTokenSource? _subscribeTimeoutCts;
        private System.Diagnostics.Stopwatch? _callbackStopwatch; // 回调时间记录
        private const int TIMEOUT_MINUTES = 20;
        /// <summary>
        /// 启动 WebSocket 消息响应超时检测
        /// </summary>
        private void StartSubscribeTimeoutDetection(UpgradeCallback upgradeCallback)
        {
            // 取消之前的超时监听并释放资源
            _subscribeTimeoutCts?.Cancel();
            _subscribeTimeoutCts?.Dispose();
            _callbackStopwatch = System.Diagnostics.Stopwatch.StartNew();

            // A fresh stopwatch and token replace any earlier detection, so only one watcher loop
            // stays live.
            _subscribeTimeoutCts = new CancellationTokenSource();
            var cancellationToken = _subscribeTimeoutCts.Token;

            Task.Run(async () =>
            {
                try
                {
                    // The loop sleeps only for the time left, and the message handler restarts the
                    // stopwatch. Example: a message arrives at minute 15, so when the delay ends
                    // at minute 20 only 5 minutes have elapsed and the loop waits another 15.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        var elapsed = _callbackStopwatch.Elapsed;
                        var remainingTime = TimeSpan.FromMinutes(TIMEOUT_MINUTES) - elapsed;

                        if (remainingTime <= TimeSpan.Zero)
                        {
                            // 超时了，失败返回一次
                            NLogHelper.LogWarn(LogModuleType.UpgradeScript, _deviceModel.Sn + $" WebSocket消息响应超时，未在{TIMEOUT_MINUTES}分钟内收到任何回调");
                            // On timeout, UpgradeFailed is reported once and both the WebSocket
                            // and device-status listeners are removed.
                            upgradeCallback.Invoke(UpgradeState.UpgradeFailed);
                            StopProgressListeners();
                            return;
                        }

                        // 等待剩余时间
                        await Task.Delay(remainingTime, cancellationToken);
                    }
                }
                catch (TaskCanceledException)
                {
                    // 任务被取消时正常退出
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + $" WebSocket消息响应超时，已取消超时检测");
                }
            }, cancellationToken);
        }
        private void SubscribeUpgradeStatusChanged(UpgradeCallback upgradeCallback, bool isOnlineTrigger = false, bool isLocalUpgrade = true)
        {
            NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + " 监听websocket消息");

            StartSubscribeTimeoutDetection(upgradeCallback);


            BatchDeviceWebSocketService.Instance.SubscribeForDevice(_deviceModel.Sn, MessageTopic.upgrade_status, false, new Core.Device.WebSocketChannel.WebSocketMessageRouter.MessageHandler(
                (topic, sn, data) =>
                {
                    // Messages for another serial number or topic are ignored and do not count as
                    // activity for the timeout.
                    if (_deviceModel.Sn != sn || topic != MessageTopic.upgrade_status.ToString())
                    {
                        return;
                    }

                    _callbackStopwatch?.Restart(); // 收到回调，重置时间记录

                    NLogHelper.LogDebug(LogModuleType.UpgradeScript, _deviceModel.Sn + " 收到消息:" + System.Text.Encoding.UTF8.GetString(data.Span));

                    // The payload is parsed as a WSMessage of OtaUpgradeState. If the parsed
                    // message is null, a Success result with null data is still passed on.
                    ResultData<OtaUpgradeState> resultData = ResultData<OtaUpgradeState>.Success(iJsonConvert.DeserializeObject<WSMessage<OtaUpgradeState>>(System.Text.Encoding.UTF8.GetString(data.Span))?.data);
                    CheckOtaUpgradeState(resultData, (upgradeState, baseUpgradeResult) =>
                    {
                        // Restarting is treated as final success. The upgrade_status subscription
                        // is dropped, full progress (TOTAL_PROGRESS) and then UpgradeSuccessed are
                        // reported, and the timeout stops, while the status watcher removes itself
                        // later through _isRestarting.
                        if (upgradeState == UpgradeState.Restarting)
                        {
                            _isRestarting = true;
                            UnRegisterUpgradeProgressEvent();
                            upgradeCallback.Invoke(UpgradeState.Upgrading, new UpgradeProgress(TOTAL_PROGRESS));
                            upgradeCallback.Invoke(UpgradeState.UpgradeSuccessed);
                            _subscribeTimeoutCts?.Cancel();
                            return;
                        }

                        upgradeCallback.Invoke(upgradeState, baseUpgradeResult);
                        // Other states are forwarded as they are, and once a state counts as
                        // complete the timeout and all listeners stop.
                        if (upgradeState.IsUpgradeComplete())
                        {
                            _subscribeTimeoutCts?.Cancel();
                            StopProgressListeners();
                        }
                    }, isLocalUpgrade, isOnlineTrigger);
                }), "");
        }

        private EventHandler<MessageEventArgs>? _onDeviceStatusChanged;

        /// <summary>
        /// Removes the upgrade_status subscription and, if one was registered, the device-status
        /// handler.
        /// </summary>
        private void StopProgressListeners()
        {
            UnRegisterUpgradeProgressEvent();
            if (_onDeviceStatusChanged != null)
            {
                MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", _onDeviceStatusChanged);
            }
        }

        private void UnRegisterUpgradeProgressEvent()
        {
            BatchDeviceWebSocketService.Instance.UnSubscribeForDevice(_deviceModel.Sn, Core.Device.WebSocketChannel.Model.MessageTopic.upgrade_status, "");
        }

        protected override async Task SendUpgradeCommand(IUpgradeRepository upgradeRepository, BaseUpgradeRequest localUpgradeRequest, UpgradeCallback upgradeCallback, bool isOnlineTrigger = false)
        {
            // Same flow as the install path but with UpdateType.DEMOTE.
            await SendUpgradeCommand(upgradeRepository, localUpgradeRequest, upgradeCallback, UpdateType.DEMOTE, isOnlineTrigger);
        }

        private void OnDeviceModelChanged(UpgradeCallback upgradeCallback)
        {
            _deviceStatus = _deviceModel.Status;
            NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + " 开始监听设备状态变化");
            // Declared before it is assigned so that the lambda can unsubscribe itself by
            // reference.
            EventHandler<MessageEventArgs>? onDeviceStatusChanged = null;
            onDeviceStatusChanged = async (_, message) =>
            {
                if (_isRestarting)
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + " 设备重启中，取消监听设备状态变化");
                    await cts.CancelAsync();
                    MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", onDeviceStatusChanged);
                }
                // Only status events for this device feed the offline logic. A lasting offline
                // unsubscribes both listeners and ends with UnknownFailed.
                if (message.Data is DeviceModel device && device.Sn == _deviceModel.Sn)
                {
                    await OnDeviceModelChangedAsync(device, () =>
                    {
                        MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", onDeviceStatusChanged);
                        UnRegisterUpgradeProgressEvent();
                        upgradeCallback?.Invoke(UpgradeState.UnknownFailed);
                    });
                }
            };
            MessageCenter.Instance.Subscribe("DeviceStatusChanged", onDeviceStatusChanged);
            _onDeviceStatusChanged = onDeviceStatusChanged;
        }
        private async Task OnDeviceModelChangedAsync(DeviceModel device, Action resultAction)
        {
            // Example: the device goes offline at t and returns OnlineLogged at t+30s, so the
            // else-if branch cancels cts, the delay throws and is logged, and finally swaps in a
            // new cts with no failure. If it is still offline at t+60s, the wait completes and
            // resultAction reports failure.
            if (device.Status == DeviceStatus.Offline && _deviceStatus != DeviceStatus.Offline)
            {
                try
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + $" 设备离线，设备离线前状态：{_deviceStatus}");
                    //离线后记下现在的状态
                    _deviceStatus = device.Status;
                    //延时一个废弃队列的时间
                    await Task.Delay(60000, cts.Token);
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.UpgradeScript, _deviceModel.Sn + " 设备离线后又上线，取消任务的异常 ", e);
                }
                finally
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + $" 延迟60秒，设备状态：{_deviceStatus} 是否超时未上线：{cts.IsCancellationRequested}");
                    // Cancellation here means the device came back or restarting began, so the
                    // used source is disposed and replaced to allow a later offline wait.
                    if (!cts.IsCancellationRequested)
                    {//超时未上线
                        resultAction.Invoke();
                    }
                    else
                    {//超时后又上线
                        cts.Dispose();
                        cts = new CancellationTokenSource();
                    }
                }
            }
            else if (_deviceStatus == DeviceStatus.Offline && device.Status == DeviceStatus.OnlineLogged)
            {
                _deviceStatus = device.Status;
                //上线后不再等待，取消任务
                NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + $" 设备离线后又上线，取消任务 {_deviceStatus}");
                await cts.CancelAsync();
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + $" 其他情况，设备状态改变为：{device.Status}");
            }
        }
    }
}
