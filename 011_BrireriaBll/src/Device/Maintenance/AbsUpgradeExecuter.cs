/*
 * Drives a device firmware or app upgrade through chained repository callbacks, and turns each
 * stage's progress into one 0–1000 scale reported through an UpgradeCallback. A local package is
 * looked up on the device, uploaded if it is missing and then started with an upgrade command. An
 * online request either has the device fetch the package from an OTA URL, or downloads it here and
 * re-enters the local route with isOnlineTrigger set. Both routes end in the subclass's
 * GetUpgradeProgress, and failures are reported through the callback rather than thrown. The
 * shared _progress field holds the highest value reported so far, and product, version and
 * feasibility checks sit alongside.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using Brireria.Core.Device.Control.Upgrade.Local;
using Brireria.Core.Device.Control.Upgrade.Online;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.Bll.Model.Upgrade;

namespace Brireria.Bll.Device.Maintenance;

/// <summary>
/// Subclasses supply OnUpgrade, the four-argument SendUpgradeCommand and GetUpgradeProgress. The
/// shared steps here call into those members.
/// </summary>
public abstract class AbsUpgradeExecuter
{
    /// <summary>
    /// CheckVersion applies the transitional-version rule only to products in this list. The match
    /// is exact and case-sensitive against ProductName as stored, with no trimming.
    /// </summary>
    protected static readonly List<string> _needToVerifyPlatforms = new List<string>(11)
    {
        "T1-4G",
        "T2-4G",
        "TC300",
        "DS-D43T01",
        "DS-D43T01-N",
        "T1",
        "T2",
        "T3",
        "T4",
        "T6",
        "T8",
    };

    /// <summary>
    /// Compared with the six digits that CheckOsIsPkgOverN reads after the version prefix.
    /// </summary>
    protected const int OS_TRANSITIONAL_VERSION = 20300;
    /// <summary>
    /// Only the first two dot-separated parts of this string are compared by CheckAppIsPkgOverN.
    /// </summary>
    protected const string APP_TRANSITIONAL_VERSION = "2.3.0.0601";
    /// <summary>
    /// Prefix stripped from a system version before its six-digit number is parsed. When it is
    /// absent, productName plus VERSION_SUFFIX is tried instead.
    /// </summary>
    protected const string VERSION_PREFIX = "TAURUSV";
    protected const string VERSION_SUFFIX = "V";
    protected const string APP_VERSION_SEPARATION = ".";
    protected const int SYSTEM_TIME = 300;
    protected const int SCREEN_TIME = 60;
    protected const int UPGRADE_TIMEOUT = 1200;
    /// <summary>
    /// Non-gateway repositories always receive the package under this name, whatever name the
    /// request carried.
    /// </summary>
    protected const string UPGRADE_DEFAULT_FILENAME = "UPDATE.nuzip";
    /// <summary>
    /// OTA state progress is reported as a percentage, so device-side stages use 100 as their
    /// total.
    /// </summary>
    private const long DEVICE_TOTAL_PROGRESS = 100;
    /// <summary>
    /// Every Analysis* method maps its stage onto 0..TOTAL_PROGRESS. Local route: transfer 0–500,
    /// then upgrade 500–1000. Online without OTA: download 0–500, transfer 500–700, then upgrade
    /// 700–1000. OTA: device download 0–700, then upgrade 700–1000.
    /// </summary>
    protected const long TOTAL_PROGRESS = 1000;
    /// <summary>
    /// Minimum rise in the scaled value before UploadProgress reports again, which throttles the
    /// callback.
    /// </summary>
    private const long PROGRESS_CHANAGE = 1;
    private const double LOCAL_UPGRADING_PROGRESS = 0.5;
    private const double LOCAL_TRANSFER_PROGRESS = 0.5;
    private const double OTA_UPGRADING_PROGRESS = 0.3;
    private const double OTA_DOWNLOADING_PROGRESS = 0.7;
    private const double ONLINE_DOWNLOADING_PROGRESS = 0.5;
    private const double ONLINE_TRANSFER_PROGRESS = 0.2;
    protected const int RETRY_COUNT = 3;
    protected readonly DeviceModel _deviceModel;
    /// <summary>
    /// Left empty when the device model has no Version.
    /// </summary>
    protected readonly string _mainVersion = string.Empty;
    protected readonly string _systemVersion = string.Empty;
    /// <summary>
    /// Awaited on every local send to supply the package MD5. Awaiting a finished task again yields
    /// the same value without recomputing.
    /// </summary>
    protected readonly Task<string>? _getMd5Task;
    /// <summary>
    /// Kept in a field so the same delegate instance can be removed from the shared download event.
    /// </summary>
    private DownloadUpgradeFileHelper.DownloadCallback? _downloadCallback;
    /// <summary>
    /// High-water mark of reported progress, shared by every Analysis* method of this instance.
    /// </summary>
    protected double _progress;

    protected AbsUpgradeExecuter(DeviceModel deviceModel, Task<string>? getMd5Task = null)
    {
        _deviceModel = deviceModel;
        _getMd5Task = getMd5Task;
        if (deviceModel.Version != null)
        {
            _mainVersion = deviceModel.Version.TerminalMainVersion;
            _systemVersion = deviceModel.Version.SystemVersion;
        }
    }

    /// <summary>
    /// Entry point for a request chosen by the subclass. Implementations are expected to end in
    /// Upgrade or OnlineUpgrade.
    /// </summary>
    public abstract void OnUpgrade(BaseUpgradeRequest baseUpgradeRequest, UpgradeCallback upgradeCallback);

    /// <summary>
    /// Reports Error(-1) synchronously when the device has no OTA repository. Otherwise it forwards
    /// the callback to the online package query.
    /// </summary>
    public void GetUpgradePackafeInfo(string node,
        Action<ResultData<GetUpgradePackageResult?>> getUpgradePackageResultAction)
    {
        var deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
        if (deviceControlRepositories.OtaUpgradeRespository == null)
        {
            getUpgradePackageResultAction(ResultData<GetUpgradePackageResult?>.Error(-1));
            return;
        }

        deviceControlRepositories.OtaUpgradeRespository.GetOnlineUpgradePackage(node,
            getUpgradePackageResultAction);
    }

    /// <summary>
    /// Local route. It validates the request and repository, forces the default file name for
    /// non-gateway devices, and can resume an upgrade already running on the device before falling
    /// back to the upload path.
    /// </summary>
    protected void Upgrade(BaseUpgradeRequest? baseUpgradeRequest, UpgradeCallback upgradeCallback,
        bool isOnlineTrigger = false, bool isDegrade = false)
    {
        var localUpgradeRequest = default(BaseUpgradeRequest);
        if (baseUpgradeRequest == null)
        {
            NLogHelper.LogInfo(LogModuleType.Device, _deviceModel.Sn + " LocalUpgradeRequest is not");
            upgradeCallback(UpgradeState.UnknownFailed, null);
            return;
        }

        localUpgradeRequest = baseUpgradeRequest;
        var deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
        if (deviceControlRepositories.UpgradeRepository == null)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                _deviceModel.Sn + " deviceControlRepositories.UpgradeRepository == null");
            upgradeCallback(UpgradeState.UnknownFailed, null);
            return;
        }

        // Gateway repositories keep the caller's file name. Every other repository has it
        // overwritten.
        if (deviceControlRepositories.UpgradeRepository is not GatewayUpgradeRepository)
        {
            localUpgradeRequest.UpgradeFileName = UPGRADE_DEFAULT_FILENAME;
        }

        // When the device reports offline progress support, its current OTA state is checked
        // first. An upgrade already underway is then followed by polling instead of sending the
        // package again.
        if (_deviceModel.SFConfig is { ConfigInfo.UpgProgressForOffline: true })
        {
            if (deviceControlRepositories.OtaUpgradeRespository is IOtaUpgradeRespository otaUpgradeRespository)
            {
                // Captured before the asynchronous call, so the lambda uses these values as they
                // were at this moment.
                var isSystemPackage = localUpgradeRequest.IsSystemPackage;
                var version = localUpgradeRequest.Version;
                otaUpgradeRespository.GetUpgradeState((res) =>
                {
                    // A no-op callback is passed here, so failure states and progress found during
                    // this probe reach no caller. Only the returned flag and update type decide
                    // the next step.
                    var (isSuccess, otaUpdateType) = CheckOtaUpgradeState(res, (_, _) => { }, true, isOnlineTrigger);
                    if (isSuccess)
                    {
                        // A true result means status 0 with stage 1, 2 or 5, so the device is
                        // mid-upgrade and polling takes over.
                        CheckIsGetOTAUpgradeState(upgradeCallback, isSystemPackage, version, otaUpdateType,
                            isOnlineTrigger, isDegrade);
                    }
                    else
                    {
                        // Any other result, including restart or failure states, continues with
                        // the normal file check and upload.
                        CheckUploadFileIsExist(deviceControlRepositories.UpgradeRepository, localUpgradeRequest,
                            upgradeCallback, isOnlineTrigger);
                    }
                });
                // Return here because the lambda above continues the flow, and falling through
                // would start the upload path a second time.
                return;
            }
        }

        CheckUploadFileIsExist(deviceControlRepositories.UpgradeRepository, localUpgradeRequest,
            upgradeCallback, isOnlineTrigger);
    }

    /// <summary>
    /// Resumes polling only when the running device operation matches the requested direction. A
    /// null type is accepted for both directions.
    /// </summary>
    private void CheckIsGetOTAUpgradeState(UpgradeCallback upgradeCallback, bool isSystemPackage,
        string? version, UpdateType? updateType, bool isOnlineTrigger, bool isDegrade)
    {
        // The pattern `is null or X` binds tighter than && and ||. For example, isDegrade=false
        // with DEMOTE fails both halves and is reported as FailUpgrading.
        if (!isDegrade && updateType is null or UpdateType.UPDATE ||
            isDegrade && updateType is null or UpdateType.DEMOTE)
        {
            GetUpgradeProgress(upgradeCallback, isSystemPackage,
                version, isOnlineTrigger);
        }
        else
        {
            upgradeCallback(UpgradeState.FailUpgrading, null);
        }
    }

    /// <summary>
    /// Checks whether the device already holds a file with this name and MD5. A match skips the
    /// upload and goes straight to the upgrade command.
    /// </summary>
    private void CheckUploadFileIsExist(IUpgradeRepository? upgradeRepository,
        BaseUpgradeRequest? localUpgradeRequest, UpgradeCallback upgradeCallback, bool isOnlineTrigger)
    {
        upgradeRepository.FileIsExist(localUpgradeRequest.UpgradeFileName, localUpgradeRequest.MD5, async res =>
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} FileIsExist {res.Code} {res.Data}");
            if (res.IsSuccess)
            {
                if (res.Data)
                {
                    // Calls the four-argument overload implemented by the subclass, not the
                    // overload below that takes an UpdateType.
                    await SendUpgradeCommand(upgradeRepository, localUpgradeRequest, upgradeCallback, isOnlineTrigger);
                }
                else
                {
                    // A different file under the same name is deleted first. The upload runs
                    // whether or not the delete succeeds, and a failed delete is only logged.
                    upgradeRepository.DeleteFile(localUpgradeRequest.UpgradeFileName, res =>
                    {
                        if (!res.IsSuccess)
                        {
                            NLogHelper.LogInfo(LogModuleType.Device,
                                $"{_deviceModel.Sn} 删除文件失败: {res.Code};{res.OriginalData}");
                        }

                        UploadFile(upgradeRepository, localUpgradeRequest, upgradeCallback,
                            isOnlineTrigger);
                    });
                }
            }
            else
            {
                // If the existence query itself fails, the file is uploaded anyway.
                UploadFile(upgradeRepository, localUpgradeRequest, upgradeCallback,
                    isOnlineTrigger);
            }
        });
    }

    /// <summary>
    /// Online route. The capability set decides whether the device downloads the package itself
    /// (OTA) or this side downloads it and uploads it like a local package.
    /// </summary>
    public void OnlineUpgrade(BaseUpgradeRequest baseUpgradeRequest, UpgradeCallback upgradeCallback)
    {
        if (baseUpgradeRequest is not OnlineUpgradeRequest onlineUpgradeRequest)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                _deviceModel.Sn + " OnlineUpgradeRequest is not");
            upgradeCallback.Invoke(UpgradeState.UnknownFailed, null);
            return;
        }

        // Without a capability set the choice cannot be made, so the request fails as
        // UnknownFailed.
        if (_deviceModel.SFConfig == null)
        {
            NLogHelper.LogInfo(LogModuleType.Device, _deviceModel.Sn + " 能力集为空");
            upgradeCallback.Invoke(UpgradeState.UnknownFailed, null);
            return;
        }

        if (_deviceModel.SFConfig.ConfigInfo.UpgradeForOta)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                _deviceModel.Sn + " 支持OTA升级;走OTA升级流程");
            OtaUpgrade(onlineUpgradeRequest, upgradeCallback);
        }
        else
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                _deviceModel.Sn + " 不支持OTA升级;走离线升级流程");
            DownloadFile(onlineUpgradeRequest, upgradeCallback);
        }
    }

    /// <summary>
    /// Uploads the package from LocalPath and reports transfer progress. On success it reports
    /// TransferCompleted and then sends the upgrade command.
    /// </summary>
    protected void UploadFile(IUpgradeRepository upgradeRepository,
        BaseUpgradeRequest? localUpgradeRequest, UpgradeCallback upgradeCallback, bool isOnlineTrigger = false)
    {
        // The null-forgiving operator assumes callers have already rejected a null request, as
        // Upgrade does.
        upgradeRepository.UploadFile(localUpgradeRequest!.UpgradeFileName, localUpgradeRequest.LocalPath,
            async res =>
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    $"{_deviceModel.Sn} 升级文件【{localUpgradeRequest.LocalPath}】传输至【{localUpgradeRequest.UpgradeFileName}】完成 {res.Code} {res.OriginalData}");
                if (res.IsSuccess)
                {
                    upgradeCallback(UpgradeState.TransferCompleted, null);
                    await SendUpgradeCommand(upgradeRepository, localUpgradeRequest, upgradeCallback,
                        isOnlineTrigger);
                }
                else
                {
                    upgradeCallback(UpgradeState.TransferFailed, null);
                }
            }, (nowSize, totalSize) =>
            {
                // The total is the request's Size rather than the totalSize passed by the upload.
                // If Size is 0, the division yields infinity or NaN and UploadProgress drops the
                // value.
                var config =
                    new TransferringResult(localUpgradeRequest.Size, nowSize);
                // Online-triggered uploads map onto 500–700 because download used 0–500. Local
                // uploads map onto 0–500.
                if (isOnlineTrigger)
                {
                    AnalysisOnlineTransferring(upgradeCallback, config, UpgradeState.Transferring);
                }
                else
                {
                    AnalysisLocalTransferring(upgradeCallback, config, UpgradeState.Transferring);
                }
            });
    }

    /// <summary>
    /// Builds an UpgradeTask with the given UpdateType and sends it. An accepted command starts
    /// progress polling, and any other result ends in SendUpgradeCommandFailed.
    /// </summary>
    protected async Task SendUpgradeCommand(IUpgradeRepository upgradeRepository,
        BaseUpgradeRequest? localUpgradeRequest,
        UpgradeCallback upgradeCallback, UpdateType updateType,
        bool isOnlineTrigger = false)
    {
        // Local packages take their MD5 from _getMd5Task. Online-triggered ones keep the MD5
        // already set on the request by the download.
        if (!isOnlineTrigger)
        {
            var finalMD5 = string.Empty;
            if (_getMd5Task != null)
            {
                finalMD5 = await _getMd5Task;
            }

            // A missing task or a blank result stops here with UpgradeFailed, before anything is
            // sent to the device.
            if (string.IsNullOrWhiteSpace(finalMD5))
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 升级包MD5为空 " + localUpgradeRequest.LocalPath);
                upgradeCallback(UpgradeState.UpgradeFailed, null);
                return;
            }
            // Overwrites the request's MD5, so the command and later steps use the computed value.
            localUpgradeRequest.MD5 = finalMD5;
        }

        NLogHelper.LogInfo(LogModuleType.Device,
            $"{_deviceModel.Sn} 发送【{updateType}】命令 升级包MD5【{localUpgradeRequest.MD5}】文件大小【{localUpgradeRequest.Size}】升级版本【{localUpgradeRequest.Version}】升级包路径【{localUpgradeRequest.UpgradeFileName}】");
        var upgradeParameter = new UpgradeParameter();
        var upgradeTask =
            new UpgradeTask(localUpgradeRequest.Version, localUpgradeRequest.Size, localUpgradeRequest.MD5,
                localUpgradeRequest.UpgradeFileName ?? "")
            {
                UpdataType = updateType
            };
        // UpgradeParameter is sent with its defaults; only the task carries request-specific data.
        upgradeRepository.SendUpgrade(upgradeParameter, upgradeTask, res =>
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} SendUpgradeCommand result {res.Code} {res.OriginalMessage} {res.OriginalData}");
            // Codes 4 and -1004 continue to progress polling in the same way as success.
            if (res.IsSuccess || res.Code == 4 || res.Code == -1004)
            {
                GetUpgradeProgress(upgradeCallback, localUpgradeRequest.IsSystemPackage,
                    localUpgradeRequest.Version, isOnlineTrigger);
            }
            else
            {
                upgradeCallback(UpgradeState.SendUpgradeCommandFailed,
                    new UpgradeFailedResult(res.Code == 10001 ? 10001 : res.Code, res.OriginalData));
            }
        });
    }

    /// <summary>
    /// Asks the device for a downloadable version. A non-blank URL lets the device fetch and
    /// install the package; otherwise the package is downloaded on this side.
    /// </summary>
    private void OtaUpgrade(OnlineUpgradeRequest? onlineUpgradeRequest, UpgradeCallback upgradeCallback)
    {
        var deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
        if (deviceControlRepositories.OtaUpgradeRespository is not IOtaUpgradeRespository otaUpgradeRespository)
        {
            NLogHelper.LogInfo(LogModuleType.Device, _deviceModel.Sn + " OtaUpgradeRespository 为空");
            upgradeCallback(UpgradeState.UnknownFailed, null);
            return;
        }

        otaUpgradeRespository.DetectVersion(res =>
        {
            // Each nested level is null-checked, and the URL must be non-blank; any other outcome
            // falls back to the download-here path.
            if (res.IsSuccess && res.Data != null && res.Data.Data != null &&
                !string.IsNullOrWhiteSpace(res.Data.Data.Url))
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 获取版本成功，走设备下载升级流程,发送OTA升级命令");
                SendOtaUpgradeCommand(res.Data.Data.Url,
                    onlineUpgradeRequest.IsSystemPackage, upgradeCallback, otaUpgradeRespository,
                    onlineUpgradeRequest.Version);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 获取版本失败，走上位机下载升级流程");
                DownloadFile(onlineUpgradeRequest, upgradeCallback);
            }
        });
    }

    /// <summary>
    /// Sends the URL to the device and starts polling with isLocalUpgrade false. OTA progress is
    /// then mapped through the online OTA ranges.
    /// </summary>
    private void SendOtaUpgradeCommand(string pageUrl,
        bool isSystemPackage, UpgradeCallback upgradeCallback, IOtaUpgradeRespository otaUpgradeRespository,
        string? version)
    {
        otaUpgradeRespository.SendOtaUpgrade(pageUrl, res =>
        {
            if (res.IsSuccess && res.Data != null)
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 发送OTA升级命令成功返回");
                GetUpgradeProgress(upgradeCallback, isSystemPackage, version, isLocalUpgrade: false);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 发送OTA升级命令失败返回");
                upgradeCallback(UpgradeState.SendOtaUpgradeCommandFailed,
                    new UpgradeFailedResult(res.Code, res.OriginalData));
            }
        });
    }

    /// <summary>
    /// Implemented by subclasses and called once a file is on the device, either after an upload or
    /// when a matching file already exists.
    /// </summary>
    protected abstract Task SendUpgradeCommand(IUpgradeRepository upgradeRepository,
        BaseUpgradeRequest localUpgradeRequest,
        UpgradeCallback upgradeCallback, bool isOnlineTrigger = false);

    /// <summary>
    /// Implemented by subclasses and called once a command is accepted or a running upgrade is
    /// found. isLocalUpgrade selects the progress mapping used by CheckOtaUpgradeState.
    /// </summary>
    protected abstract void GetUpgradeProgress(UpgradeCallback upgradeCallback,
        bool isSystemPackage, string? version, bool isOnlineTrigger = false, bool isLocalUpgrade = true);

    /// <summary>
    /// Reads a device OTA state reply. It returns whether the device is actively downloading or
    /// upgrading, together with the parsed update direction.
    /// </summary>
    protected (bool isSuccess, UpdateType? updateType) CheckOtaUpgradeState(ResultData<OtaUpgradeState?> res,
        UpgradeCallback upgradeCallback, bool isLocalUpgrade = false, bool isOnlineTrigger = false)
    {
        if (res.IsSuccess && res.Data != null)
        {
            var otaUpgradeState = res.Data;
            // Only status 0 and 1021 go on to the stage check, and the inner check accepts status
            // 0 only. For example, 1021 gets past this gate but the inner method reports
            // GetOTAUpgradeStateFailed and returns false.
            if (otaUpgradeState.Status is not (0 or 1021))
            {
                upgradeCallback(UpgradeState.GetOTAUpgradeStateFailed,
                    new UpgradeFailedResult(otaUpgradeState.Status, null));
                NLogHelper.LogInfo(LogModuleType.Device,
                    $"{_deviceModel.Sn} 获取OTA升级状态接口返回升级失败 Status:{otaUpgradeState.Status}");
                return (false, default);
            }

            var result = CheckOtaUpgradeState(otaUpgradeState, upgradeCallback, isLocalUpgrade, isOnlineTrigger);
            // UpdateType is parsed from the device string by enum name. If it is absent or does
            // not parse, the result is null.
            return (result,
                otaUpgradeState.UpdateType is not null &&
                Enum.TryParse<UpdateType>(otaUpgradeState.UpdateType, out var updateType)
                    ? (UpdateType?)updateType
                    : null);
        }

        NLogHelper.LogInfo(LogModuleType.Device,
            $"{_deviceModel.Sn} 获取OTA升级状态失败 code:{res.Code};{res.OriginalData}");
        upgradeCallback(UpgradeState.GetOTAUpgradeStateFailed, null);
        return (false, default);
    }

    /// <summary>
    /// Maps the device stage to a progress report. It returns true only for status 0 with stage 1,
    /// 2 or 5; every other combination reports a state and returns false.
    /// </summary>
    private bool CheckOtaUpgradeState(OtaUpgradeState otaUpgradeState, UpgradeCallback upgradeCallback, 
        bool isLocalUpgrade = false, bool isOnlineTrigger = false)
    {
        bool result = true;
        if (otaUpgradeState.Status == 0)
        {
            var stage = otaUpgradeState.Stage;
            // Stage 1 from an online-triggered flow is the device's own download, mapped to 0–700.
            // Otherwise it is treated as upgrading.
            if (stage == 1)
            {
                if (isOnlineTrigger)
                {
                    AnalysisDeviceDownloading(upgradeCallback,
                        new TransferringResult(DEVICE_TOTAL_PROGRESS, otaUpgradeState.Progress),
                        UpgradeState.DeviceDownloading);
                }
                else
                {
                    CheckOtaUpgradingProcess(upgradeCallback,
                        new TransferringResult(DEVICE_TOTAL_PROGRESS, otaUpgradeState.Progress), isLocalUpgrade, isOnlineTrigger);
                }
            }
            else if (stage is 2 or 5)
            {
                CheckOtaUpgradingProcess(upgradeCallback,
                    new TransferringResult(DEVICE_TOTAL_PROGRESS, otaUpgradeState.Progress), isLocalUpgrade, isOnlineTrigger);
            }
            else if (stage is 3 or 4)
            {
                NLogHelper.LogInfo(LogModuleType.Device,
                    _deviceModel.Sn + " 获取OTA升级状态接口返回状态[设备重启]");
                CheckOtaUpgradingProcess(upgradeCallback,
                    new TransferringResult(DEVICE_TOTAL_PROGRESS, DEVICE_TOTAL_PROGRESS), isLocalUpgrade, isOnlineTrigger);
                upgradeCallback(UpgradeState.Restarting, null);
                result = false;
            }
            else
            {
                // Any other stage, such as 0, is reported as GetOTAUpgradeStateFailed with no
                // result, so callers see no active upgrade.
                NLogHelper.LogInfo(LogModuleType.Device,
                    $"{_deviceModel.Sn} 获取OTA升级状态接口返回初始状态，继续获取升级状态 stage:{stage}");
                upgradeCallback(UpgradeState.GetOTAUpgradeStateFailed, null);
                result = false;
            }
        }
        else
        {
            upgradeCallback(UpgradeState.GetOTAUpgradeStateFailed, null);
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} 获取OTA升级状态接口返回初始状态，继续获取升级状态 Status:{otaUpgradeState.Status}");
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Picks the upgrading range. A local, non-online flow uses 500–1000. Online or OTA flows use
    /// 700–1000, because download and transfer took the lower part.
    /// </summary>
    private void CheckOtaUpgradingProcess(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, bool isLocalUpgrade = false, bool isOnlineTrigger = false)
    {
        if (isLocalUpgrade && !isOnlineTrigger)
        {
            AnalysisUpgrading(upgradeCallback, transferringResult, UpgradeState.Upgrading);
        }
        else
        {
            AnalysisOnlineOtaUpgrading(upgradeCallback,
                transferringResult, UpgradeState.OtaUpgrading);
        }
    }

    /// <summary>
    /// Downloads the online package to LocalPath through the shared download helper. When it
    /// completes, the local upload route runs with isOnlineTrigger set.
    /// </summary>
    private void DownloadFile(OnlineUpgradeRequest? onlineUpgradeRequest, UpgradeCallback upgradeCallback)
    {
        // This first report goes straight to the callback, not through UploadProgress, so
        // _progress is not raised by it.
        upgradeCallback(UpgradeState.DownLoading, new UpgradeProgress(1));
        _downloadCallback = (loaclPath, downloadType, transferringResult) =>
        {
            // The download event is shared by every download, so only events for this request's
            // LocalPath are handled.
            if (loaclPath == onlineUpgradeRequest.LocalPath)
            {
                if (downloadType == DownloadType.Success)
                {
                    // Upgrade runs on a background task rather than inside the download event's
                    // callback.
                    TaskAsyncHelper.RunAsync(() =>
                    {
                        Upgrade(onlineUpgradeRequest, upgradeCallback, isOnlineTrigger: true);
                    });
                    // The handler unsubscribes after success, failure or an unrecognised event.
                    // Progress events leave it subscribed.
                    DownloadUpgradeFileHelper.Instance.OnDownloadComplete -= _downloadCallback;
                }
                else if (downloadType == DownloadType.Failed)
                {
                    NLogHelper.LogInfo(LogModuleType.Device,
                        _deviceModel.Sn + " 下载失败 url:" + onlineUpgradeRequest.Url);
                    upgradeCallback.Invoke(UpgradeState.DownLoadFailed, null);
                    DownloadUpgradeFileHelper.Instance.OnDownloadComplete -= _downloadCallback;
                }
                else if (transferringResult != null)
                {
                    // Download progress fills 0–500. For example, 30 MB of 60 MB gives 0.5 × 0.5 ×
                    // 1000 = 250.
                    AnalysisDownLoading(upgradeCallback,
                        new TransferringResult(transferringResult.TotalSize, transferringResult.TransferSize),
                        UpgradeState.DownLoading);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Device,
                        _deviceModel.Sn + " 其他情况 url:" + onlineUpgradeRequest.Url);
                    DownloadUpgradeFileHelper.Instance.OnDownloadComplete -= _downloadCallback;
                }
            }
        };
        // Subscribing before StartDownload ensures that no completion event is missed.
        DownloadUpgradeFileHelper.Instance.OnDownloadComplete += _downloadCallback;
        DownloadUpgradeFileHelper.Instance.StartDownload(onlineUpgradeRequest.LocalPath,
            new DownloadRequest()
                { Url = onlineUpgradeRequest.Url, MD5 = onlineUpgradeRequest.MD5, LocalPath = onlineUpgradeRequest.LocalPath });

    }

    /// <summary>
    /// Returns false only for a listed product whose package is above the transitional version
    /// while the device is below it. For example, system package TAURUSV020400 on a device at
    /// TAURUSV020200 is blocked, while a device at TAURUSV020300 passes because of isEqual.
    /// </summary>
    protected bool CheckVersion(string version, bool isSystem)
    {
        if (!_needToVerifyPlatforms.Contains(_deviceModel.ProductName))
        {
            return true;
        }

        // A package at or below the transitional version is allowed on any device, so the device
        // version is not checked.
        if (isSystem && !CheckOsIsPkgOverN(version, OS_TRANSITIONAL_VERSION, _deviceModel.ProductName,
                out var isEqual))
        {
            return true;
        }

        if (!isSystem && !CheckAppIsPkgOverN(version, APP_TRANSITIONAL_VERSION, out isEqual))
        {
            return true;
        }

        // With no device version, a package above the transitional version on a listed product
        // falls through to false.
        if (_deviceModel.Version != null)
        {
            // The call runs first and sets isEqual, then `|` combines the two. A device above or
            // exactly at the transitional version is therefore allowed.
            if (isSystem && CheckOsIsPkgOverN(_deviceModel.Version.SystemVersion, OS_TRANSITIONAL_VERSION,
                    _deviceModel.ProductName, out isEqual) | isEqual)
            {
                return true;
            }

            if (!isSystem && CheckAppIsPkgOverN(_deviceModel.Version.TerminalMainVersion,
                    APP_TRANSITIONAL_VERSION, out isEqual) | isEqual)
            {
                return true;
            }
        }

        NLogHelper.LogInfo(LogModuleType.Device,
            $"{_deviceModel.Sn} UpgradeViewModel CheckIsPkgOverN 设备版本 {_deviceModel.Version?.SystemVersion} 升级包版本{version}");
        return false;
    }

    /// <summary>
    /// Decides product compatibility from the supported list and the upgrade capability in
    /// SFConfig. A custom-update device that also supports validity checks passes even when its
    /// name is not listed.
    /// </summary>
    protected bool CheckProduct(List<string> supportProducts)
    {
        var sfConfig = _deviceModel.SFConfig;
        // The name is trimmed before comparison, unlike the exact match used in CheckVersion.
        var isSuit = supportProducts.Any(x => x == _deviceModel.ProductName.Trim());
        // Without upgrade capability data, the result is the plain name match.
        if (sfConfig == null || sfConfig.ConfigInfo.UGConfig == null)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} 能力集为空，或者能力集里没有配置升级能力，匹配型号结果：{isSuit}");
            return isSuit;
        }

        if (!sfConfig.ConfigInfo.UGConfig.IsSupportCustomUpdate && !isSuit)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} 不支持定制型号升级且匹配型号失败，匹配型号结果：{isSuit}");
            return false;
        }

        // A device that allows custom update but cannot run validity checks still needs a name
        // match.
        if (!sfConfig.ConfigInfo.UGConfig.IsSupportCheckValid)
        {
            NLogHelper.LogInfo(LogModuleType.Device,
                $"{_deviceModel.Sn} 不支持升级可行性校验通过匹配型号校验，匹配型号结果：{isSuit}");
            return isSuit;
        }

        return true;
    }

    /// <summary>
    /// Returns FeasibilityVerificationError when there is no upgrade repository. Otherwise it asks
    /// the device and maps the reply through CheckFeasibilityVerificationResult.
    /// </summary>
    protected async Task<CheckIsCanUpgradeResult> Verification(string descriptionInfo)
    {
        var deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
        if (deviceControlRepositories.UpgradeRepository == null)
        {
            return CheckIsCanUpgradeResult.FeasibilityVerificationError;
        }

        var feasibilityResultData =
            await deviceControlRepositories.UpgradeRepository.FeasibilityVerification(descriptionInfo);
        NLogHelper.LogInfo(LogModuleType.Device, _deviceModel?.Sn + " 设备可行性校验结果：" + feasibilityResultData.Message);
        return CheckFeasibilityVerificationResult(feasibilityResultData);
    }

    /// <summary>
    /// Success with true means Can. A failure whose original message is exactly "1013" maps to
    /// InsufficientStorageSpace, and everything else maps to FeasibilityVerificationError.
    /// </summary>
    protected static CheckIsCanUpgradeResult CheckFeasibilityVerificationResult(ResultData<bool> resultData)
    {
        if (resultData.IsSuccess && resultData.Data)
        {
            return CheckIsCanUpgradeResult.Can;
        }

        if (resultData.OriginalMessage == "1013")
        {
            return CheckIsCanUpgradeResult.InsufficientStorageSpace;
        }

        return CheckIsCanUpgradeResult.FeasibilityVerificationError;
    }

    /// <summary>
    /// Reports only a rise of at least 1 within (0, 1000]. Because _progress only grows here, a
    /// later stage that computes a lower value is silently dropped. NaN fails every comparison, and
    /// infinity exceeds the limit.
    /// </summary>
    protected void UploadProgress(UpgradeCallback upgradeCallback, double progress, UpgradeState upgradeState)
    {
        if (progress - _progress >= PROGRESS_CHANAGE && progress > 0 && progress <= TOTAL_PROGRESS)
        {
            _progress = progress;
            upgradeCallback(upgradeState, new UpgradeProgress((long)progress));
        }
    }

    protected void AnalysisUpgrading(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, UpgradeState upgradeState)
    {
        // 500 + fraction × 500. For example, device progress 40 of 100 gives 500 + 0.4 × 0.5 ×
        // 1000 = 700.
        var progress = TOTAL_PROGRESS * LOCAL_TRANSFER_PROGRESS + (double)transferringResult.TransferSize /
            transferringResult.TotalSize * LOCAL_UPGRADING_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    protected void AnalysisLocalTransferring(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, UpgradeState upgradeState)
    {
        // fraction × 500. For example, half the file sent gives 250.
        var progress = (double)transferringResult.TransferSize /
                       transferringResult.TotalSize * LOCAL_TRANSFER_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    protected void AnalysisOnlineOtaUpgrading(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, UpgradeState upgradeState)
    {
        // 700 + fraction × 300. For example, 50 of 100 gives 200 + 500 + 0.5 × 0.3 × 1000 = 850.
        var progress = (TOTAL_PROGRESS * ONLINE_TRANSFER_PROGRESS + TOTAL_PROGRESS * ONLINE_DOWNLOADING_PROGRESS)
                       + (double)transferringResult.TransferSize /
                       transferringResult.TotalSize * OTA_UPGRADING_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    protected void AnalysisOnlineTransferring(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, UpgradeState upgradeState)
    {
        // 500 + fraction × 200, which follows a download that filled 0–500. For example, a quarter
        // transferred gives 550.
        var progress = TOTAL_PROGRESS * ONLINE_DOWNLOADING_PROGRESS + (double)transferringResult.TransferSize /
            transferringResult.TotalSize * ONLINE_TRANSFER_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    protected void AnalysisDeviceDownloading(UpgradeCallback upgradeCallback,
        TransferringResult transferringResult, UpgradeState upgradeState)
    {
        // fraction × 700. For example, device download at 50 of 100 gives 350.
        var progress = (double)transferringResult.TransferSize /
                       transferringResult.TotalSize * OTA_DOWNLOADING_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    protected void AnalysisDownLoading(UpgradeCallback upgradeCallback, TransferringResult transferringResult,
        UpgradeState upgradeState)
    {
        // Uses the 0.5 upgrading share, so a download here-side fills 0–500, the same range a
        // local transfer would use.
        var progress = (double)transferringResult.TransferSize / transferringResult.TotalSize
                       * LOCAL_UPGRADING_PROGRESS * TOTAL_PROGRESS;
        UploadProgress(upgradeCallback, progress, upgradeState);
    }

    /// <summary>
    /// Parses the six digits after the version prefix and compares them with pkgN. It returns true
    /// when greater, sets isEqual when equal, and treats a blank version as greater.
    /// </summary>
    protected static bool CheckOsIsPkgOverN(string versionCode, int pkgN, string productName, out bool isEqual)
    {
        isEqual = false;
        try
        {
            if (string.IsNullOrWhiteSpace(versionCode))
            {
                return true;
            }
            var version = VERSION_PREFIX;
            // When the default prefix is absent but the version contains the product name,
            // productName + "V" becomes the prefix to strip.
            if (!versionCode.Contains(version) && !string.IsNullOrWhiteSpace(productName) &&
                versionCode.Contains(productName))
            {
                version = productName + VERSION_SUFFIX;
            }

            // A version with neither prefix returns false with isEqual false.
            if (versionCode.Contains(version))
            {
                // Replace removes every occurrence of the prefix, and the first six characters
                // must be digits. Shorter or non-numeric text throws, which is caught below and
                // gives false.
                var ver = Convert.ToInt32(versionCode.Replace(version, "").Substring(0, 6));
                if (ver > pkgN)
                {
                    return true;
                }

                if (ver == pkgN)
                {
                    isEqual = true;
                }
            }

            return false;
        }
        catch (Exception)
        {
            NLogHelper.LogInfo(LogModuleType.Device, "版本号有问题:" + versionCode + " " + productName);
        }

        return false;
    }

    /// <summary>
    /// Compares only the first two dot-separated parts as integers. For example, "2.4.1" against
    /// "2.3.0.0601" returns true, while "2.3.5" returns false with isEqual set.
    /// </summary>
    protected static bool CheckAppIsPkgOverN(string versionCode, string pkgN, out bool isEqual)
    {
        isEqual = false;
        var targeVer = versionCode.Split(APP_VERSION_SEPARATION);
        if (targeVer.Length < 2)
        {
            return false;
        }

        var pkgVer = pkgN.Split(APP_VERSION_SEPARATION);
        if (pkgVer.Length < 2)
        {
            return false;
        }

        // Declared before the condition so it still holds 0 if the first TryParse fails and
        // short-circuits. Both majors are then 0, and the comparison moves on to the minor parts.
        var pkgMain = 0;
        if (int.TryParse(targeVer[0], out var targeMain) && int.TryParse(pkgVer[0], out pkgMain) &&
            targeMain > pkgMain)
        {
            return true;
        }

        // A minor part that does not parse returns false without setting isEqual.
        if (targeMain == pkgMain && int.TryParse(targeVer[1], out var targeSub) &&
            int.TryParse(pkgVer[1], out var pkgSub))
        {
            if (targeSub > pkgSub)
            {
                return true;
            }

            if (targeSub == pkgSub)
            {
                isEqual = true;
            }
        }

        return false;
    }
}
