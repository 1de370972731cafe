/*
 * Drives a device firmware upgrade: it checks whether an upgrade may start, follows progress after
 * the command is sent, and decides the result by watching the device go offline and come back.
 * GetUpgradeProgress picks one of two progress paths: polling the device's OTA state, or showing
 * simulated progress. Both paths lead to CheckUpgradeIsSuccess, which subscribes to this device's
 * status messages, and to CheckIsTimeOut, which runs a one-second loop. Background tasks share the
 * two bool fields: a status event clears _isUpProgress when the device drops, and Unsubscribe
 * clears _isUploading to end the loop. Results reach the caller only through the UpgradeCallback.
 */
using Base.MessageCenter;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Upgrade;
using brireria.Core.Device;
using Brireria.Core.Device.Control.Upgrade.Local;
using Brireria.Core.Device.Control.Upgrade.Online;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using Polly;
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Brireria.Bll.Device.Maintenance
{
    public class UpgradeExecuter : AbsUpgradeExecuter
    {
        public UpgradeExecuter(brireria.Core.Device.Model.Device.DeviceModel deviceModel, Task<string> getMd5Task = null) : base(deviceModel, getMd5Task)
        {
        }

        /// <summary>
        /// The checks run in order and stop at the first failure: product support, then version,
        /// and only then the asynchronous Verification of descriptionInfo, whose result is returned
        /// unchanged.
        /// </summary>
        public async Task<CheckIsCanUpgradeResult> CheckIsCanUpgrade(string version, string descriptionInfo, bool isSystem,
            List<string> supportProducts)
        {
            // 产品不支持
            if (!CheckProduct(supportProducts))
            {
                return CheckIsCanUpgradeResult.ProductNotSupported;
            }

            // 版本过低
            if (!CheckVersion(version, isSystem))
            {
                return CheckIsCanUpgradeResult.VersionLower;
            }

            // 验证
            return await Verification(descriptionInfo);
        }

        /// <summary>
        /// All of the work is handed to the base Upgrade, with both of its trailing bool arguments
        /// fixed to false.
        /// </summary>
        public override void OnUpgrade(BaseUpgradeRequest baseUpgradeRequest, UpgradeCallback upgradeCallback)
        {
            Upgrade(baseUpgradeRequest, upgradeCallback, false, false);
        }

        #region 升级进度

        /// <summary>
        /// When true, each tick of the timeout loop advances and reports simulated progress.
        /// CheckIsTimeOut sets it per run, and it is cleared once the device is seen offline.
        /// </summary>
        private bool _isUpProgress;

        /// <summary>
        /// Keeps the CheckIsTimeOut loop running. Unsubscribe clears it after a final result, so
        /// the loop ends without a timeout failure.
        /// </summary>
        private bool _isUploading;

        /// <summary>
        /// Each pass waits for one OTA state result. While CheckOtaUpgradeState reports success,
        /// the pass calls itself to schedule the next one, so polling goes on until that check
        /// stops succeeding or an exception escapes.
        /// </summary>
        private void GetOTAUpgradeState(IOtaUpgradeRespository otaUpgradeRespository,
            UpgradeCallback upgradeCallback, bool isSystemPackage, string version, bool isLocalUpgrade = false,
            bool isOnlineTrigger = false)
        {
            // Fire-and-forget; any exception after the retries are used up is logged and
            // reported to upgradeCallback as a failed upgrade.
            _ = Task.Run(async () =>
           {
               try
               {
                   // A thrown exception or a result with IsSuccess false counts as a failed
                   // attempt. Up to 3 retries follow, 15 seconds apart, so a poll that keeps
                   // failing stops after 4 attempts; then the last result is returned, or the last
                   // exception goes to the catch.
                   var retryPolicy = Policy
                       .Handle<Exception>() // 异常重试
                       .OrResult<ResultData<OtaUpgradeState>>(r => !r.IsSuccess) // 响应结果不满足预期也需要重试
                       .WaitAndRetryAsync(3, _ => TimeSpan.FromSeconds(15),
                           onRetry: (outcome, delay, retryCount, context) =>
                           {
                               // Each retry outcome carries either a result or an exception, so
                               // the log line names whichever caused the retry.
                               if (outcome.Result != null)
                               {
                                   NLogHelper.LogInfo(LogModuleType.RemoteControl, $"RetryGetUpgradeState Retry {retryCount} after {delay.TotalSeconds}s. Result: {outcome.Result.Message}");
                               }
                               else if (outcome.Exception != null)
                               {
                                   NLogHelper.LogInfo(LogModuleType.RemoteControl, $"RetryGetUpgradeState Retry {retryCount} after {delay.TotalSeconds}s. Exception: {outcome.Exception.Message}");
                               }
                           });

                   var result = await retryPolicy.ExecuteAsync(async () =>
                   {
                       // Turns the callback-based progress check into something awaitable: each
                       // attempt creates its own source and registers a new check task, and the
                       // attempt completes when that task reports.
                       var tcs = new TaskCompletionSource<ResultData<OtaUpgradeState>>();
                       UpgradeProgressCheck.Instance.AddUpgradeProgressCheckTask(otaUpgradeRespository, result =>
                       {
                           tcs.SetResult(result);
                       });
                       return await tcs.Task;
                   });

                   // Restarting is not passed on. Instead it starts watching device status for the
                   // reboot, plus a timeout loop with simulated progress off, because the final
                   // result now comes from the device reconnecting. Every other state goes to the
                   // caller unchanged.
                   var (success, _) = CheckOtaUpgradeState(result, (upgradeState, upgradeResult) =>
                   {
                       if (upgradeState == UpgradeState.Restarting)
                       {
                           // 关闭假进度
                           CheckUpgradeIsSuccess(upgradeCallback, isSystemPackage, version);
                           CheckIsTimeOut(upgradeCallback, isSystemPackage, false, isOnlineTrigger);
                       }
                       else
                       {
                           upgradeCallback(upgradeState, upgradeResult);
                       }
                   }, isLocalUpgrade, isOnlineTrigger);

                   if (success)
                   {
                       // 防止当机器完成升级获取到完成后立刻下线，导致升级检测无反应，增加一个线程延迟
                       await Task.Delay(500);
                       // Calling itself starts a new fire-and-forget task with its own retry
                       // policy, and the current task ends here.
                       GetOTAUpgradeState(otaUpgradeRespository, upgradeCallback, isSystemPackage, version,
                           isLocalUpgrade, isOnlineTrigger);
                   }

               }
               catch (Exception exception)
               {
                   NLogHelper.LogError(LogModuleType.RemoteControl, $"GetOTAUpgradeState 异常: {exception.Message}",exception);
                   // Any exception that gets past the retries or the state handling ends tracking
                   // and reports a failed upgrade with no details.
                   upgradeCallback(UpgradeState.UpgradeFailed, null);
               }
           });
        }
        protected override async Task SendUpgradeCommand(IUpgradeRepository upgradeRepository,
            BaseUpgradeRequest localUpgradeRequest,
            UpgradeCallback upgradeCallback, bool isOnlineTrigger = false)
        {
            // Fixes the update type to UpdateType.UPDATE for the base overload.
            await SendUpgradeCommand(upgradeRepository, localUpgradeRequest, upgradeCallback, UpdateType.UPDATE,
                isOnlineTrigger);
        }

        protected override void GetUpgradeProgress(UpgradeCallback upgradeCallback, bool isSystemPackage,
            string version, bool isOnlineTrigger = false, bool isLocalUpgrade = true)
        {
            // Real OTA progress is polled only when the device config exists,
            // UpgProgressForOffline is on, and the package is a system package. Every other case
            // falls back to simulated progress.
            if (_deviceModel.SFConfig != null && _deviceModel.SFConfig.ConfigInfo.UpgProgressForOffline &&
                isSystemPackage)
            {
                var otaUpgradeRespository =
                    new DeviceControlRepositories(_deviceModel).OtaUpgradeRespository as IOtaUpgradeRespository;
                // If the repository is not an IOtaUpgradeRespository, the cast gives null and
                // UnknownFailed is reported without starting any tracking.
                if (otaUpgradeRespository == null)
                {
                    NLogHelper.LogInfo(LogModuleType.RemoteControl,_deviceModel.Sn + " GetLocalUpgradeProgress OtaUpgradeRespository 为空");
                    upgradeCallback(UpgradeState.UnknownFailed, null);
                    return;
                }

                GetOTAUpgradeState(otaUpgradeRespository, upgradeCallback, isSystemPackage, version, true,
                    isOnlineTrigger);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.RemoteControl,_deviceModel.Sn + " 不支持获取进度，人造进度");
                // The device reports no progress here, so success is judged from status changes,
                // and the timeout loop reports simulated progress in the meantime.
                CheckUpgradeIsSuccess(upgradeCallback, isSystemPackage, version);
                CheckIsTimeOut(upgradeCallback, isSystemPackage, true, isOnlineTrigger);
            }
        }

        // 检测升级进度是否超时，如果超时直接返回升级失败
        private void CheckIsTimeOut(UpgradeCallback upgradeCallback, bool isSystemPackage, bool isUpProgress, bool isOnlineTrigger = false)
        {
            // Both flags are instance fields, so a second call overwrites the values read by any
            // loop already running on this executer.
            _isUpProgress = isUpProgress;
            _isUploading = true;

            // 总进度：系统包：SYSTEM_TIME 业务包：60s
            var totalProgress = isSystemPackage ? SYSTEM_TIME : 60;
            // The loop ticks once a second and timeOutProgress counts the ticks, so
            // UPGRADE_TIMEOUT is roughly the limit in seconds. The loop stops early when
            // _isUploading is cleared.
            Task.Run(() =>
            {
                long currentProgress = 0;

                // 升级是否超时
                long timeOutProgress = 0;
                while (_isUploading && timeOutProgress < UPGRADE_TIMEOUT)
                {
                    ReportUpProgress(upgradeCallback, ref currentProgress, totalProgress, isOnlineTrigger);
                    timeOutProgress++;
                    Thread.Sleep(1000);
                }

                NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{_deviceModel.Sn} 升级超时检测结果 timeOutProgress {timeOutProgress} _isUploading {_isUploading}");

                // 超时1200s 还没有结果，还认为失败
                if (timeOutProgress == UPGRADE_TIMEOUT)
                {
                    // Reached only when the loop ran out by count. A loop ended by Unsubscribe
                    // leaves timeOutProgress below the limit and reports nothing here.
                    upgradeCallback(UpgradeState.UpgradeFailed, null);
                }

            });
        }

        // 上报升级进度
        private void ReportUpProgress(UpgradeCallback upgradeCallback, ref long currentProgress, long totalProgress, bool isOnlineTrigger = false)
        {
            if (_isUpProgress)
            {
                // The double cast avoids integer division. Progress grows by one per tick until it
                // reaches 95% of the total. With a total of 60, 56/60 is below 0.95 so it moves to
                // 57; 57/60 equals 0.95, so it stays there until the device goes offline.
                if ((double)currentProgress / totalProgress < 0.95)
                {
                    currentProgress++;
                }
                var transferringResult = new TransferringResult(totalProgress, currentProgress);
                // Online-triggered and other upgrades send the same progress through different
                // base helpers.
                if (isOnlineTrigger)
                {
                    AnalysisOnlineOtaUpgrading(upgradeCallback, transferringResult, UpgradeState.Upgrading);
                }
                else
                {
                    AnalysisUpgrading(upgradeCallback, transferringResult, UpgradeState.Upgrading);
                }
            }
        }

        #endregion

        #region 根据状态改变来订阅事件 判断升级成功

        /// <summary>
        /// Holds the latest status handler so Unsubscribe can remove the same delegate instance
        /// that was subscribed.
        /// </summary>
        private EventHandler<MessageEventArgs> _eventHandler;

        /// <summary>
        /// The key includes the serial number, so the subscription receives only messages posted
        /// under this device's key.
        /// </summary>
        private string DeviceStatusChangedMessageType => "DeviceStatusChanged" + _deviceModel.Sn;

        /// <summary>
        /// 升级过程设备状态改变，不再继续进度检测
        /// </summary>
        private void Unsubscribe()
        {
            // Cleared first, so the timeout loop exits on its next tick even if no handler was
            // stored.
            _isUploading = false;
            NLogHelper.LogInfo(LogModuleType.RemoteControl,_deviceModel.Sn + " 升级中状态变更，不再继续检测是否升级超时");

            if (_eventHandler != null)
            {
                global::Base.MessageCenter.MessageCenter.Instance.Unsubscribe(DeviceStatusChangedMessageType, _eventHandler);
            }
        }

        private void CheckUpgradeIsSuccess(UpgradeCallback upgradeCallback, bool isSystemPackage, string version)
        {
            //以事件的方式返回设备注册的消息
            NLogHelper.LogInfo(LogModuleType.RemoteControl, _deviceModel.Sn + " CheckUpgradeIsSuccess start");

            // The handler captures isOffline, so it lasts across status events and all of them
            // share it. It records whether the device has gone offline since the subscription
            // began.
            bool isOffline = false;
            _eventHandler = (sender, message) =>
            {
                var data = message.Data;
                var device = data as DeviceModel;
                // Messages whose data is not a DeviceModel are ignored. Each valid one is
                // processed off the publishing thread.
                if (device != null)
                {
                    TaskAsyncHelper.RunAsync(() =>
                    {
                        CheckUpgradeIsSuccessByLogin(device, upgradeCallback, isSystemPackage, ref isOffline, version);
                    });
                }
            };

            // 订阅
            global::Base.MessageCenter.MessageCenter.Instance.Subscribe(DeviceStatusChangedMessageType, _eventHandler);
        }

        // 通过登录来判断升级是否成功
        private void CheckUpgradeIsSuccessByLogin(DeviceModel device, UpgradeCallback upgradeCallback, bool isSystemPackage, ref bool isOffline, string version)
        {
            // Status events are read as a sequence: the first Offline marks the reboot, and only
            // an online status after that decides the result. Online events before any Offline are
            // just logged.
            if (!isOffline && device.Status == DeviceStatus.Offline)
            {
                isOffline = true;

                // 开启模拟退出
                _isUpProgress = false;
                NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{device.Sn} 设备离线 状态改变为：{device.Status} 自动登录：{device.AutoLogin}");
                // Going offline stops the simulated progress. The caller gets full progress, then
                // Restarting one second later, and the device is marked as rebooting for the
                // upgrade.
                upgradeCallback(UpgradeState.Upgrading, new UpgradeProgress(TOTAL_PROGRESS));

                Thread.Sleep(1000);
                upgradeCallback(UpgradeState.Restarting, null);
                DeviceManager.Instance.UpdateDeviceAction(_deviceModel.Sn, DeviceAction.UpgradeReboot);
            }
            else if (isOffline && device.Status == DeviceStatus.OnlineNotLogged && !device.AutoLogin)
            {
                NLogHelper.LogInfo(LogModuleType.RemoteControl,device.Sn + " 设备离线在上线 CheckAndAutoLogin start");
                // The device came back without logging in and without auto-login, so it is logged
                // in here. The result waits for the login callback, and success needs both a
                // successful login and a matching version.
                AutoLoginHelper.Instance.CheckAndAutoLogin(device, false, loginSuccess =>
                {
                    NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{device.Sn} 设备离线在上线 CheckAndAutoLogin end TcpPort:{device.TcpPort} AutoLogin:{device.AutoLogin} loginSuccess:{loginSuccess}");

                    if (loginSuccess && CheckVersoin(device.Version, isSystemPackage, version))
                    {
                        upgradeCallback(UpgradeState.UpgradeSuccessed, null);
                    }
                    else
                    {
                        upgradeCallback(UpgradeState.UpgradeFailed, null);
                    }

                    // Unsubscribing after the result ends the timeout loop and stops later status
                    // events from reporting again.
                    Unsubscribe();
                }, "upgrade");
            }
            else if (isOffline && device.Status == DeviceStatus.OnlineLogged)
            {
                NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{device.Sn} 设备离线在上线（自动登录） OnlineLogged 自动登录：{device.AutoLogin}");

                // The device is already logged in, so only the version decides the result.
                if (CheckVersoin(device.Version, isSystemPackage, version))
                {
                    upgradeCallback(UpgradeState.UpgradeSuccessed, null);
                }
                else
                {
                    upgradeCallback(UpgradeState.UpgradeFailed, null);
                }

                Unsubscribe();
            }
            else
            {
                // Any other case, such as a repeated Offline or an OnlineNotLogged device with
                // auto-login on, is only logged and waits for the next event.
                NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{device.Sn} 其他情况,状态改变为：{device.Status} 自动登录：{device.AutoLogin} 是否离线过：{isOffline}");
            }
        }

        #endregion

        /// <summary>
        /// Compares the version the device reports after reconnecting with the target. A null
        /// version counts as failure.
        /// </summary>
        private bool CheckVersoin(FirmwareVersionInfo version, bool isSystemPackage, string versionStr)
        {
            if (version == null)
            {
                NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{_deviceModel.Sn} 版本为空，无法判断升级是否成功");
                return false;
            }
            NLogHelper.LogInfo(LogModuleType.RemoteControl, $"{_deviceModel.Sn} 新上线设备版本：" +
    $"{version.SystemVersion} {version.TerminalMainVersion} 升级时设备版本：" +
    $"{_systemVersion} {_mainVersion} 升级目标版本：{versionStr}");
            if (isSystemPackage)
            {
                // For system packages only the text after the single "V" is compared. Both strings
                // must split into exactly two parts, so a value with no "V" or with more than one
                // fails. "AV2.1" and "BV2.1" both give "2.1" and match.
                var split1 = version.SystemVersion.Split("V");
                var split2 = versionStr.Split("V");
                return split1.Length == 2 && split2.Length == 2 && split1[1] == split2[1];
            }
            else
            {
                // For business packages, a match with the target succeeds, and so does any main
                // version that differs from the one recorded at upgrade time. With 1.0 before and
                // 1.1 as target, a reported 1.2 gives true, and a reported 1.0 gives false.
                return version.TerminalMainVersion == versionStr || version.TerminalMainVersion != _mainVersion;
            }
        }
    }
}
