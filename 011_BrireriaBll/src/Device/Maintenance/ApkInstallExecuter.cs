/*
 * Sends an app-package install command of type REPLACE to a device through the upgrade repository
 * and reports the outcome to the caller's UpgradeCallback. The command is built in
 * SendUpgradeCommand. It resolves the MD5, builds an UpgradeTask from the request and maps the
 * device's reply to a success or failure state. No progress is tracked.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Upgrade;
using Brireria.Core.Device.Control.Upgrade.Local;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using System;
using System.Threading.Tasks;

namespace Brireria.Bll.Device.Maintenance
{
    public class ApkInstallExecuter : AbsUpgradeExecuter
    {
        public ApkInstallExecuter(DeviceModel deviceModel, Task<string>? getMd5Task = null) : base(deviceModel, getMd5Task)
        {
        }

        /// <summary>
        /// Delegates to the inherited Upgrade routine with both trailing flags false, where
        /// DegradeExecuter passes true for the last one.
        /// </summary>
        public override void OnUpgrade(BaseUpgradeRequest baseUpgradeRequest, UpgradeCallback upgradeCallback)
        {
            Upgrade(baseUpgradeRequest, upgradeCallback, false, false);
        }

        /// <summary>
        /// Empty, so no progress is gathered here. The only outcome reported is the one from the
        /// SendUpgrade callback below.
        /// </summary>
        protected override void GetUpgradeProgress(UpgradeCallback upgradeCallback, bool isSystemPackage, string version, bool isOnlineTrigger = false, bool isLocalUpgrade = true)
        { }

        /// <summary>
        /// Fixes the command type to REPLACE and forwards to the overload that takes an explicit
        /// UpdateType.
        /// </summary>
        protected override async Task SendUpgradeCommand(IUpgradeRepository upgradeRepository, BaseUpgradeRequest localUpgradeRequest, UpgradeCallback upgradeCallback, bool isOnlineTrigger = false)
        {
            await SendUpgradeCommand(upgradeRepository, localUpgradeRequest, upgradeCallback, UpdateType.REPLACE, isOnlineTrigger);
        }
        protected async Task SendUpgradeCommand(IUpgradeRepository upgradeRepository, BaseUpgradeRequest localUpgradeRequest, UpgradeCallback upgradeCallback, UpdateType updateType, bool isOnlineTrigger = false)
        {
            // For an offline trigger the MD5 comes from the task given to the constructor and
            // overwrites the request's own value, while an online trigger keeps the MD5 already on
            // the request.
            if (!isOnlineTrigger)
            {//离线触发
                string md5 = string.Empty;
                if (_getMd5Task != null)
                {
                    md5 = await _getMd5Task;
                }
                // A null task and a blank result both end here: UpgradeFailed is reported and no
                // command is sent.
                if (string.IsNullOrWhiteSpace(md5))
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, _deviceModel.Sn + " 升级包MD5为空 " + localUpgradeRequest.LocalPath);
                    upgradeCallback.Invoke(UpgradeState.UpgradeFailed);
                    return;
                }
                localUpgradeRequest.MD5 = md5;
            }

            NLogHelper.LogInfo(LogModuleType.UpgradeScript, $"{_deviceModel.Sn} 发送【{updateType}】命令 升级包MD5【{localUpgradeRequest.MD5}】文件大小【{localUpgradeRequest.Size}】升级版本【{localUpgradeRequest.Version}】升级包路径【{localUpgradeRequest.UpgradeFileName}】");

            UpgradeParameter upgradeParameter = new UpgradeParameter();
            UpgradeTask upgradeTask = new UpgradeTask(localUpgradeRequest.Version, localUpgradeRequest.Size, localUpgradeRequest.MD5, localUpgradeRequest.UpgradeFileName ?? "") { UpdataType = updateType };

            // Only a LocalUpgradeRequest carries these optional flags, and each is copied only
            // when set, so otherwise UpgradeTask keeps its own defaults.
            if (localUpgradeRequest is LocalUpgradeRequest localUpgradeRequest1)
            {
                if (localUpgradeRequest1.PackageType.HasValue)
                {
                    upgradeTask.PackageType = localUpgradeRequest1.PackageType.Value;
                }
                if (localUpgradeRequest1.StartupAfterInstalled.HasValue)
                {
                    upgradeTask.StartupAfterInstalled = localUpgradeRequest1.StartupAfterInstalled.Value;
                }
                if (localUpgradeRequest1.StartupAfterBoot.HasValue)
                {
                    upgradeTask.StartupAfterBoot = localUpgradeRequest1.StartupAfterBoot.Value;
                }
            }

            //发送指令
            upgradeRepository.SendUpgrade(upgradeParameter, upgradeTask, (res) =>
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeScript, $"{_deviceModel.Sn} SendUpgradeAPKCommand result {res.Code} {res.OriginalMessage} {res.OriginalData}");
                // Besides IsSuccess, result codes 4 and -1004 are also reported as
                // UpgradeSuccessed. Any other code goes back as SendUpgradeCommandFailed with the
                // code and the raw data.
                if (res.IsSuccess || res.Code == 4 || res.Code == -1004)
                {
                    upgradeCallback.Invoke(UpgradeState.UpgradeSuccessed);
                }
                else
                {
                    upgradeCallback.Invoke(UpgradeState.SendUpgradeCommandFailed, new UpgradeFailedResult(res.Code == 10001 ? 10001 : res.Code, res.OriginalData));
                }
            });
        }
    }
}
