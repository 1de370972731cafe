/*
 * Coordinates firmware upgrades, degrades and APK installs for a shared list of devices through
 * one lazily created instance. UpgradeSingle picks a path from UpgradeMethodType: local packages
 * go to an upgrade or degrade executer that is given a cached MD5 task, while online packages get
 * a file name parsed from the package URL. Every executer reports back through UpdateView, which
 * sets the device's state and progress, fills in failure text from error codes, and starts the
 * next Waiting, logged-in device. UpgradeSingle declines to start a device while MAX_UPGRADE_COUNT
 * devices are in Transferring. State changes are published on MessageCenter and are also exposed
 * as properties that callers poll.
 */
using global::Base.MessageCenter;
using Brireria.Base.Log;
using Helper = Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Upgrade;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.UI.Device.Models.Upgrade;
using System.IO;

namespace Brireria.Bll.Device.Maintenance
{
    /// <summary>
    /// All per-device progress lives on the UpgradeDeviceModel items in UpgradeDeviceList, which
    /// callers, UpgradeSingle and the executer callbacks routed through UpdateView all mutate.
    /// </summary>
    public class UpgradeService
    {
        #region Private Fields

        /// <summary>
        /// Created on first read of Instance and never replaced afterwards.
        /// </summary>
        private static UpgradeService _instance; // 静态实例
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Limit on how many devices may be Transferring (the only state counted by UpgradingCout)
        /// when UpgradeSingle is asked to start another one.
        /// </summary>
        private const int MAX_UPGRADE_COUNT = 5;
        /// <summary>
        /// Public so callers can compare against it; AnalysisUpgradeErrorCode also uses it as a
        /// case label for an error code.
        /// </summary>
        public const int SETTING_OTHER_LOGINED = 10001;
        private List<UpgradeDeviceModel> _upgradeDeviceList;
        private PkgVersionInfoModel _pkgVersionInfoModel;

        /// <summary>
        /// 记录关闭窗口时判断的升级状态（正确的判断：关闭时刻判断，而非事件发生时）
        /// </summary>
        private bool? _hasUpgradingDevicesWhenClosed = null;

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking _syncRoot on every read, and
        /// the inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static UpgradeService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new UpgradeService();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Read only by SingleUpgrade, which sends it as the file name for local upgrades and
        /// degrades, independently of PkgVersionInfoModel.Path.
        /// </summary>
        private string _upgradePackageFileName = string.Empty;
        private UpgradeMethodType _upgradeMethodType = UpgradeMethodType.OnLine;
        /// <summary>
        /// Builds a new one-element list on every access, so the Transferring state is the only one
        /// the concurrency cap sees.
        /// </summary>
        private static List<UpgradeState> Upgradings { get => [UpgradeState.Transferring]; }
        /// <summary>
        /// Hash of the most recently hashed file; valid only while the three _cached* fields below
        /// still match that file.
        /// </summary>
        private string _upgradeFileMd5 = string.Empty;
        
        // MD5缓存相关
        private string _cachedFilePath = string.Empty;
        private long _cachedFileSize = 0;
        private DateTime _cachedFileTime = DateTime.MinValue;
        /// <summary>
        /// Guards the MD5 cache fields; it is taken both by the PkgVersionInfoModel setter and
        /// inside the GetMd5Task worker.
        /// </summary>
        private readonly object _md5TaskLock = new object();
        /// <summary>
        /// Counts devices whose state is in Upgradings. Example: three devices Transferring and two
        /// DownLoading gives 3, so UpgradeSingle can still start two more.
        /// </summary>
        private int UpgradingCout => UpgradeDeviceList.Count(x => Upgradings.Contains(x.UpgradeState));

        #endregion

        #region Construction

        /// <summary>
        /// Private so Instance is the only way to obtain the service.
        /// </summary>
        private UpgradeService()
        {
        }

        #endregion

        #region Public

        #region 属性

        public List<UpgradeDeviceModel> UpgradeDeviceList
        {
            // Lazily creates an empty list; assigning null through the setter just makes the next
            // read start a fresh empty list.
            get => _upgradeDeviceList ?? (_upgradeDeviceList = []);
            set => _upgradeDeviceList = value;
        }


        public PkgVersionInfoModel PkgVersionInfoModel
        {
            get => _pkgVersionInfoModel;
            set
            {
                // The new package is stored first, then the hash cache is wiped under the same
                // lock GetMd5Task uses, so a hash computed for a previous package is never handed
                // to an executer for this one.
                _pkgVersionInfoModel = value;
                // 清除MD5缓存，强制重新计算
                lock (_md5TaskLock)
                {
                    _upgradeFileMd5 = string.Empty;
                    _cachedFilePath = string.Empty;
                    _cachedFileSize = 0;
                    _cachedFileTime = DateTime.MinValue;
                }
            }
        }


        public string UpgradePackageFileName
        {
            get => _upgradePackageFileName;
            set => _upgradePackageFileName = value;
        }

        /// <summary>
        /// Invoked from UpdateView after a device finishes with success or failure, so callers can
        /// recount; null is allowed because the call uses ?.
        /// </summary>
        public Action RefreshUpgradeCount { get; set; }


        /// <summary>
        /// Chooses the branch UpgradeSingle takes; only OnLine, LocalUpgrade and LocalDegrade lead
        /// to an upgrade, and any other value marks the device as failed.
        /// </summary>
        public UpgradeMethodType UpgradeMethodType
        {
            get => _upgradeMethodType;
            set => _upgradeMethodType = value;
        }

        /// <summary>
        /// 是否有正在升级的设备（通过外部调用进行触发检查）
        /// </summary>
        public bool HasUpgradingDevices => UpgradeDeviceList.Any(x => x.UpgradeState.IsUpgrading());

        /// <summary>
        /// 窗口关闭时的升级状态（只读，用于外部查询）
        /// </summary>
        public bool HasUpgradingDevicesWhenClosed => _hasUpgradingDevicesWhenClosed ?? false;

        /// <summary>
        /// 记录窗口关闭时的升级状态（由窗口关闭时调用，实时判断）
        /// </summary>
        public void RecordClosingState()
        {
            // Captures the answer at the moment of the call and logs it; until ClearClosingState
            // runs, HasUpgradingDevicesWhenClosed keeps returning this snapshot even if devices
            // finish later.
            _hasUpgradingDevicesWhenClosed = UpgradeDeviceList.Any(x => x.UpgradeState.IsUpgrading());
            NLogHelper.LogInfo(LogModuleType.UpgradeService, $"记录关闭窗口时的升级状态：HasUpgradingDevicesWhenClosed = {_hasUpgradingDevicesWhenClosed.Value}");
        }

        /// <summary>
        /// 清除窗口关闭时的升级状态记录
        /// </summary>
        public void ClearClosingState()
        {
            // Resetting to null makes HasUpgradingDevicesWhenClosed report false until
            // RecordClosingState is called again.
            _hasUpgradingDevicesWhenClosed = null;
        }

        /// <summary>
        /// 是否已经升级的设备（通过外部调用进行触发检查）
        /// </summary>
        public bool HasCompletedUpgradeDevices => UpgradeDeviceList.Any(x => x.UpgradeState.IsUpgradeComplete());

        /// <summary>
        /// 检查是否还有升级记录（包括失败的）
        /// </summary>
        public bool HasUpgradeRecords => UpgradeDeviceList.Any();

        #endregion

        #region 升级方法
        /// <summary>
        /// 获取该设备是否在升级中
        /// </summary>
        /// <param name="deviceSn"></param>
        /// <returns></returns>
        public bool IsDeviceUpgrading(string deviceSn)
        {
            // Null, empty or whitespace serial numbers never match a device, so they short-circuit
            // to false.
            if (string.IsNullOrWhiteSpace(deviceSn))
            {
                return false;
            }
            // Matches by serial number and takes the first entry, so if the same Sn appears twice
            // only the earlier entry's state is checked.
            var upgradeDeviceModel = UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == deviceSn);
            return upgradeDeviceModel != null && upgradeDeviceModel.UpgradeState.IsUpgrading();
        }
        /// <summary>
        /// 升级一个节点
        /// </summary>
        private void GetWaitingStartUpgradeDevice()
        {
            // Starts at most one device per call, the first in list order that is Waiting and
            // OnlineLogged; devices that are Waiting but not logged in are skipped, not removed.
            var upgradeDeviceModel = UpgradeDeviceList.FirstOrDefault(x => x.UpgradeState == UpgradeState.Waiting && x.Status == DeviceStatus.OnlineLogged);
            if (upgradeDeviceModel != null)
            {
                // UpgradeSingle re-checks the cap, so this call may leave the device Waiting if
                // the Transferring slots are all taken.
                UpgradeSingle(upgradeDeviceModel);
            }
        }
        /// <summary>
        /// 单个升级 在线升级
        /// </summary>
        /// <param name="upgradeDevice">设备信息</param>
        private void SingleOnlineUpgrade(UpgradeDeviceModel upgradeDevice)
        {
            // Only the local file name is derived here; nothing is downloaded in this method, the
            // executer is given the URL and the target LocalPath.
            bool ret = GetUpgradePackage(out string upgradeFileName, upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Url);
            if (ret && !string.IsNullOrWhiteSpace(upgradeFileName))
            {
                // Moves the device from Transferring (set by UpgradeSingle) to DownLoading before
                // the executer starts; from here it no longer counts toward UpgradingCout.
                upgradeDevice.UpgradeState = UpgradeState.DownLoading;
                NotifyUpgradeStateChanged();
                // No MD5 task is supplied on this path; the expected hash comes from the package
                // checksum in the request instead.
                AbsUpgradeExecuter upgradeExecuter = new UpgradeExecuter(upgradeDevice.DeviceModel, null);

                // Every field except LocalPath and UpgradeFileName is copied from
                // GetUpgradePackageResult1, and LocalPath joins the shared upgrade package folder
                // with the parsed name.
                var upgradeRequest = new OnlineUpgradeRequest
                {
                    LocalPath = Path.Combine(Config.CommonFolderHelper.UpgradePackageFolder, upgradeFileName),
                    UpgradeFileName = upgradeFileName,
                    MD5 = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Checksum.Md5,
                    Version = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Version,
                    Size = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Size,
                    Url = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Url,
                    IsSystemPackage = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.IsSystemPackage
                };
                NLogHelper.LogInfo(LogModuleType.UpgradeService, upgradeDevice.DeviceModel.Sn + " SingleOnlineUpgrade url: " + upgradeRequest.Url);
                // Every state the executer reports, progress or final, goes through UpdateView for
                // this device.
                upgradeExecuter.OnlineUpgrade(upgradeRequest, (state, result) =>
                {
                    UpdateView(upgradeDevice, state, result);
                });
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeService, $"{upgradeDevice.DeviceModel.Sn} SingleOnlineUpgrade error: {upgradeDevice}");
                // Reached when URL parsing throws or yields an empty name, for example a URL
                // ending in '/'.
                UpdateView(upgradeDevice, UpgradeState.UpgradeFailed);
            }
        }

        /// <summary>
        /// 获取升级文件
        /// </summary>
        /// <param name="upgradeFileName"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool GetUpgradePackage(out string upgradeFileName, string url)
        {
            upgradeFileName = string.Empty;
            try
            {
                // Drops any query string first. Example: "a/b/pkg.bin?x=1" becomes "a/b/pkg.bin".
                var newUrl1 = url.Contains('?') ? url.Split('?')[0] : url;
                var tempurl = newUrl1;

                // LastIndexOf returns -1 when there is no '/', giving index 0, so a bare "pkg.bin"
                // is returned whole; for "a/b/pkg.bin" the index is 4 and the name is "pkg.bin".
                var index = newUrl1.LastIndexOf('/') + 1;
                upgradeFileName = tempurl[index..];
                return true;
            }
            catch (Exception e)
            {
                // A null URL makes Contains throw; the exception is logged, upgradeFileName stays
                // empty and the method returns false.
                NLogHelper.LogInfo(LogModuleType.UpgradeService, "GetUpgradePackage ex:" + e.Message);
            }
            return false;
        }


        /// <summary>
        /// 单个升级 本地升级 
        /// </summary>
        /// <param name="upgradeDevice">设备信息</param>
        public void UpgradeSingle(UpgradeDeviceModel upgradeDevice)
        {
            // Returns silently without changing the device's state, so a device that was Waiting
            // stays Waiting and is picked up later by GetWaitingStartUpgradeDevice when another
            // device reaches TransferCompleted, success or failure.
            if (UpgradingCout >= MAX_UPGRADE_COUNT)
            {
                return;
            }

            // Set before any parameter check, so this device immediately counts toward the cap and
            // subscribers see it as started even if it fails a moment later.
            upgradeDevice.UpgradeState = UpgradeState.Transferring;
            NotifyUpgradeStateChanged(); // 发布升级状态变化事件

            #region 参数检查
            // Only the two local methods need package info; for OnLine a null PkgVersionInfoModel
            // is allowed and the method continues.
            if (PkgVersionInfoModel == null)
            {
                if (UpgradeMethodType == UpgradeMethodType.LocalUpgrade
                        || UpgradeMethodType == UpgradeMethodType.LocalDegrade)
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeService, upgradeDevice.DeviceModel.Sn + " 升级包信息为空");
                    UpdateView(upgradeDevice, UpgradeState.UpgradeFailed);
                    return;
                }
            }

            #endregion

            if (UpgradeMethodType == UpgradeMethodType.LocalUpgrade
                        || UpgradeMethodType == UpgradeMethodType.LocalDegrade)
            {
                if (PkgVersionInfoModel != null)
                {
                    AbsUpgradeExecuter upgradeExecuter;
                    if (UpgradeMethodType == UpgradeMethodType.LocalDegrade)
                    {
                        // Both executers get the same MD5 task, started at once on a worker
                        // thread; it may be served from the cache if the package file is
                        // unchanged.
                        upgradeExecuter = new DegradeExecuter(upgradeDevice.DeviceModel, GetMd5Task(PkgVersionInfoModel.Path));
                    }
                    else
                    {
                        upgradeExecuter = new UpgradeExecuter(upgradeDevice.DeviceModel, GetMd5Task(PkgVersionInfoModel.Path));
                    }

                    // Guarded by the null check above, so a local method with no package never
                    // reaches the executer.
                    SingleUpgrade(upgradeDevice, PkgVersionInfoModel, upgradeExecuter);
                }
            }
            else if (UpgradeMethodType == UpgradeMethodType.OnLine)
            {
                // Online upgrades ignore PkgVersionInfoModel and use the package info carried by
                // the device itself.
                SingleOnlineUpgrade(upgradeDevice);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeService,
                    $"{upgradeDevice.DeviceModel.Sn} UpgradeCommand error _upgradeMethodType:{UpgradeMethodType}");
                // Any other method value is treated as a failure and goes through the normal
                // failure path in UpdateView.
                UpdateView(upgradeDevice, UpgradeState.UpgradeFailed);
            }
        }

        /// <summary>
        /// 单个升级 单包升级
        /// </summary>
        /// <param name="upgradeDevice">设备信息</param>
        /// <param name="pkgVersionInfoModel">升级包信息</param>
        /// <param name="upgradeExecuter">升级对象</param>
        private void SingleUpgrade(UpgradeDeviceModel upgradeDevice,
            PkgVersionInfoModel pkgVersionInfoModel,
            AbsUpgradeExecuter upgradeExecuter)
        {
            // Path, version, size and system flag come from the package model, but the file name
            // comes from UpgradePackageFileName, so that property must be set before local
            // upgrades start.
            LocalUpgradeRequest parameter = new LocalUpgradeRequest()
            {
                LocalPath = pkgVersionInfoModel.Path,
                UpgradeFileName = UpgradePackageFileName,
                Version = pkgVersionInfoModel.PkgVersion,
                Size = pkgVersionInfoModel.Size,
                IsSystemPackage = pkgVersionInfoModel.IsSystemPackage
            };
            // The executer drives all further state for this device through UpdateView.
            upgradeExecuter.OnUpgrade(parameter, (state, result) => { UpdateView(upgradeDevice, state, result); });
        }

        private Task<string> GetMd5Task(string filePath)
        {
            // The hash runs on the thread pool, and the lock serialises concurrent requests so two
            // devices asking for the same file share one computation.
            return Task.Run(() =>
            {
                lock (_md5TaskLock)
                {
                    try
                    {
                        // FileInfo.Length throws for a missing file, which lands in the catch and
                        // makes the task return null.
                        var fileInfo = new FileInfo(filePath);
                        
                        // 检查缓存是否有效（文件路径、大小、修改时间都相同）
                        if (string.IsNullOrWhiteSpace(_upgradeFileMd5) ||
                            _cachedFilePath != filePath ||
                            _cachedFileSize != fileInfo.Length ||
                            _cachedFileTime != fileInfo.LastWriteTime)
                        {
                            // 缓存无效，重新计算MD5
                            _upgradeFileMd5 = Helper.FileManager.GetMD5WithFilePath(filePath, false);
                            // The cache key is path plus size plus last write time, updated only
                            // after hashing succeeds. Example: the same path replaced with a file
                            // of a different length triggers a recompute; an identical path,
                            // length and time reuses the stored hash.
                            _cachedFilePath = filePath;
                            _cachedFileSize = fileInfo.Length;
                            _cachedFileTime = fileInfo.LastWriteTime;
                            
                            NLogHelper.LogInfo(LogModuleType.UpgradeService,
                                $"重新计算MD5，文件：{filePath}，大小：{fileInfo.Length}，修改时间：{fileInfo.LastWriteTime}");
                        }
                        else
                        {
                            NLogHelper.LogDebug(LogModuleType.UpgradeService,
                                $"使用缓存的MD5，文件：{filePath}");
                        }
                        // The cache holds a single file, so hashing an APK in UpgradeApk replaces
                        // the package hash and the next package request recomputes it.
                        return _upgradeFileMd5;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError(LogModuleType.UpgradeService, $"GetMd5Task 计算MD5失败：{filePath}", ex);
                        // Failure yields null rather than an exception; the executer receives a
                        // task whose result is null.
                        return null;
                    }
                }
            });
        }

        /// <summary>
        /// 更新UI显示状态
        /// </summary>
        /// <param name="upgradeDeviceModel">设备模型</param>
        /// <param name="upgradeState">升级状态</param>
        /// <param name="baseUpgradeResult">升级结果（可选）</param>
        private void UpdateView(UpgradeDeviceModel upgradeDeviceModel, UpgradeState upgradeState, BaseUpgradeResult baseUpgradeResult = null)
        {
            // The whole update runs inside the delegate handed to
            // Helper.TaskAsyncHelper.ToUiDispatcher, and its own try/catch logs any exception
            // instead of letting it escape that delegate.
            Helper.TaskAsyncHelper.ToUiDispatcher(() =>
            {
                try
                {
                    // The raw reported state is stored first; every failure case below then
                    // replaces it with UpgradeFailed.
                    upgradeDeviceModel.UpgradeState = upgradeState;

                    switch (upgradeState)
                    {
                        // 升级失败
                        case UpgradeState.DownLoadFailed:
                        case UpgradeState.DeviceDownloadFailed:
                        case UpgradeState.TransferFailed:
                        case UpgradeState.SendUpgradeCommandFailed:
                        case UpgradeState.SendOtaUpgradeCommandFailed:
                        case UpgradeState.GetOTAUpgradeStateFailed:
                        case UpgradeState.UpgradeFailed:
                        case UpgradeState.UnknownFailed:
                        case UpgradeState.FailUpgrading:
                        {
                            NLogHelper.LogInfo(LogModuleType.UpgradeService,
                                $"{upgradeDeviceModel.DeviceModel.Sn} 升级失败 {upgradeState}");

                            // Must run before the state is normalised, since it picks the failure
                            // text from the specific state that was reported.
                            AnalysisUpgradeFailed(upgradeDeviceModel, upgradeState, baseUpgradeResult);
                            upgradeDeviceModel.UpgradeState = UpgradeState.UpgradeFailed;
                            upgradeDeviceModel.Progress = 0;
                            RefreshUpgradeCount?.Invoke();
                            // By now the failed device has left Transferring, so it no longer
                            // counts toward UpgradingCout and the next waiting device can start.
                            GetWaitingStartUpgradeDevice();

                            // 状态变为失败时，检查是否是最后一个正在升级的设备
                            NotifyUpgradeStateChanged();
                            break;
                        }

                        // 正在升级
                        case UpgradeState.DownLoading:
                        case UpgradeState.DeviceDownloading:
                        case UpgradeState.Transferring:
                        case UpgradeState.Upgrading:
                        case UpgradeState.OtaUpgrading:
                        {
                            // Progress is only updated when the executer sends an UpgradeProgress;
                            // any other result keeps the previous value and is just logged.
                            if (baseUpgradeResult is UpgradeProgress upgradeProgress)
                            {
                                upgradeDeviceModel.Progress = upgradeProgress.Progress;
                            }
                            else
                            {
                                NLogHelper.LogInfo(LogModuleType.UpgradeService,
                                    $"{upgradeDeviceModel.DeviceModel.Sn} {upgradeDeviceModel.UpgradeState} not upgradeProgress");
                            }

                            break;
                        }
                        case UpgradeState.TransferCompleted:
                            // A finished transfer frees a Transferring slot, so the next waiting
                            // device is started even though this one is still restarting or
                            // upgrading.
                            GetWaitingStartUpgradeDevice();
                            break;

                        case UpgradeState.Restarting:
                            // Progress is reset so the bar starts again for the phase after the
                            // restart.
                            upgradeDeviceModel.Progress = 0;
                            break;

                        case UpgradeState.UpgradeSuccessed:
                            // Success frees capacity the same way failure does: callers recount,
                            // the next waiting device starts, and subscribers are told whether
                            // anything is still upgrading.
                            RefreshUpgradeCount?.Invoke();
                            GetWaitingStartUpgradeDevice();

                            // 状态变为成功时，检查是否是最后一个正在升级的设备
                            NotifyUpgradeStateChanged();
                            break;

                        case UpgradeState.Waiting: break;

                        default: break;
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.UpgradeService,
                        $"{upgradeDeviceModel.DeviceModel.Sn} 升级异常 {upgradeState} ", ex);
                }
            });
        }

        /// <summary>
        /// 通知升级状态变化（统一的事件发布方法）
        /// </summary>
        private void NotifyUpgradeStateChanged()
        {
            // 根据实际状态发送对应的信号，由订阅方决定是否弹窗
            bool hasUpgrading = HasUpgradingDevices;
            // Publishes "UpgradeStateChanged" with the current HasUpgradingDevices value at
            // DataBind priority; subscribers decide what to do with it.
            MessageCenter.Instance.Publish(this, new MessageEventArgs("UpgradeStateChanged", hasUpgrading, null), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// 解析升级失败的原因
        /// </summary>
        /// <param name="upgradeDeviceModel"></param>
        /// <param name="upgradeState"></param>
        /// <param name="baseUpgradeResult"></param>
        private static void AnalysisUpgradeFailed(UpgradeDeviceModel upgradeDeviceModel, UpgradeState upgradeState, BaseUpgradeResult baseUpgradeResult)
        {
            // Sets UpgradeFailedText on the device; every branch assigns some resource text, so
            // the text is never left from a previous run.
            switch (upgradeState)
            {
                case UpgradeState.GetOTAUpgradeStateFailed:
                case UpgradeState.UpgradeFailed:
                case UpgradeState.UnknownFailed:
                    {
                        // The numeric ErrorCode is tried first, then the Description if it parses
                        // as an integer. Example: ErrorCode 0 is not listed, Description "1003"
                        // parses to 1003, and the text becomes the Upgrade_Error1003 resource.
                        if (baseUpgradeResult is UpgradeFailedResult upgradeFailedResult)
                        {
                            if (AnalysisUpgradeErrorCode(upgradeFailedResult.ErrorCode, out var errorMsg))
                            {
                                upgradeDeviceModel.UpgradeFailedText = errorMsg;
                            }
                            else if (!string.IsNullOrWhiteSpace(upgradeFailedResult.Description) && int.TryParse(upgradeFailedResult.Description, out int errcode)
                                        && AnalysisUpgradeErrorCode(errcode, out errorMsg))
                            {
                                upgradeDeviceModel.UpgradeFailedText = errorMsg;
                            }
                            else
                            {
                                // The code matched nothing and the description was empty,
                                // non-numeric or an unlisted number.
                                upgradeDeviceModel.UpgradeFailedText = Helper.ResourceDictionaryManager.GetResource("Common_NetWorkTimeOut");
                            }
                        }
                        else
                        {
                            // Without an UpgradeFailedResult there is no code to look up, so the
                            // generic resource is used.
                            upgradeDeviceModel.UpgradeFailedText = Helper.ResourceDictionaryManager.GetResource("Common_NetWorkTimeOut");
                        }
                    }
                    break;
                case UpgradeState.FailUpgrading:
                    {
                        // FailUpgrading has its own fixed message and ignores any result object.
                        upgradeDeviceModel.UpgradeFailedText = Helper.ResourceDictionaryManager.GetResource("Upgrade_FailUpgradingMsg");
                    }
                    break;
                // Covers the remaining failure states such as TransferFailed and DownLoadFailed,
                // which never consult an error code.
                default:
                    {
                        upgradeDeviceModel.UpgradeFailedText = Helper.ResourceDictionaryManager.GetResource("Common_NetWorkTimeOut");
                    }
                    break;
            }
        }

        private static bool AnalysisUpgradeErrorCode(int errorCode, out string errorMsg)
        {
            // Starts out as true with an empty message; only the default branch turns the result
            // to false.
            errorMsg = string.Empty;
            bool ret = true;
            switch (errorCode)
            {
                case 1001:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1001");
                    break;
                case 1002:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1002");
                    break;
                case 1003:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1003");
                    break;
                case 1004:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1004");
                    break;
                case 1005:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1005");
                    break;
                case 1006:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1006");
                    break;
                case 1007:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1007");
                    break;
                case 1008:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1008");
                    break;
                case 1009:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1009");
                    break;
                case 1010:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1010");
                    break;
                case 1012:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1012");
                    break;
                case 1013:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1013");
                    break;
                case 1015:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1015");
                    break;
                case 1016:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1016");
                    break;
                case 1017:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1017");
                    break;
                case 1018:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1018");
                    break;
                case 1019:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1019");
                    break;
                case 1020:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1020");
                    break;
                case 1023:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error1023");
                    break;

                // All of these codes share one resource key, so the user sees the same text for
                // any of them.
                case 1:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 51:
                case 52:
                case 60:
                case 61:
                case 2001:
                case 2004:
                case 2005:
                case 2006:
                case 2007:
                case 2008:
                case 2009:
                case 2010:
                case 2011:
                case 2012:
                case 2051:
                case 2052:
                case 2060:
                case 2061:
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Upgrade_Error20XX");
                    break;
                case SETTING_OTHER_LOGINED: // 10001 端口号被占用
                    errorMsg = Helper.ResourceDictionaryManager.GetResource("Sys_port_occupied");
                    break;
                // Unlisted codes (for example 1011 or 1014) return false with an empty message,
                // which lets AnalysisUpgradeFailed fall through to its next lookup.
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 自动安装 APK 文件
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        /// <param name="file">APK文件路径</param>
        /// <param name="isAutoRun">是否安装后自动运行</param>
        /// <param name="isAutoStart">是否开机自动运行</param>
        /// <param name="callback">回调函数，参数：true-安装成功，false-安装失败</param>
        public void UpgradeApk(DeviceModel deviceModel, string file, bool isAutoRun, bool isAutoStart, Action<bool> callback)
        {
            // A missing file is only logged; the callback is not invoked in that case.
            if (!File.Exists(file))
            {
                NLogHelper.LogWarn(LogModuleType.UpgradeService, "APK文件不存在: " + file);
                return;
            }

            var fileInfo = new FileInfo(file);
            // The install bypasses UpgradeDeviceList, UpdateView and the MAX_UPGRADE_COUNT check,
            // and it shares the single-entry MD5 cache with package upgrades.
            AbsUpgradeExecuter upgradeExecuter = new ApkInstallExecuter(deviceModel, GetMd5Task(file));
            
            // APK installs go through the same local-request type with PackageType.APP and the two
            // startup flags; Version is left empty.
            LocalUpgradeRequest parameter = new LocalUpgradeRequest()
            {
                LocalPath = file,
                UpgradeFileName = Path.GetFileName(file),
                Version = "", // APK安装不需要版本号
                Size = fileInfo.Length,
                IsSystemPackage = false,
                PackageType = PackageType.APP,
                StartupAfterInstalled = isAutoRun,
                StartupAfterBoot = isAutoStart
            };

            upgradeExecuter.OnUpgrade(parameter, (state, result) =>
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeService, $"{deviceModel.Sn} APK安装状态: {state}");
                
                // Only two states reach the callback: UpgradeSuccessed reports true,
                // SendUpgradeCommandFailed reports false, and every other state, including other
                // failures, is only logged.
                if (state == UpgradeState.UpgradeSuccessed)
                {
                    callback.Invoke(true);
                }
                else if (state == UpgradeState.SendUpgradeCommandFailed)
                {
                    callback.Invoke(false);
                }
            });
        }
        #endregion

        #endregion
    }
}
