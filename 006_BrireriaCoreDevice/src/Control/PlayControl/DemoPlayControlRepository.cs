/*
 * Implements IPlayControlRepository with canned answers instead of device requests. Each method
 * builds a ResultData and hands it to onResult through ToUiThread from BaseRepository. Getters
 * return fixed or newly constructed objects, setters echo their input back, and two reads report
 * error code -1. The only state shared across calls is DemoProgramDicHelper, which the per-program
 * start, pause and resume methods update by this device's Sn and a program identifier.
 * PlayControlRepositoryFactory creates this class for devices of type VirtualDevice.
 */
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.Play;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Core.Device.Program;

namespace brireria.Core.Device.Control.PlayControl
{
    public class DemoPlayControlRepository : BaseRepository, IPlayControlRepository
    {
        public DemoPlayControlRepository(DeviceModel deviceModel)
            : base(deviceModel)
        {
        }

        /// <summary>
        /// Reports a fixed Ratio of 50 on every call, and SetVolume stores nothing, so a get after
        /// SetVolume with Ratio 80 still returns 50.
        /// </summary>
        public void GetVolume(Action<ResultData<Volume>> onResult)
        {
            ToUiThread(onResult, ResultData<Volume>.Success(new Volume { Ratio = 50 }));
        }

        /// <summary>
        /// Echoes the caller's Volume object back as a success without keeping it.
        /// </summary>
        public void SetVolume(Volume volume, Action<ResultData<Volume>> onResult)
        {
            ToUiThread(onResult, ResultData<Volume>.Success(volume));
        }

        /// <summary>
        /// The getters for stand-alone play, auto splice, sync play and rotation each return a
        /// newly constructed object, so their values are whatever those constructors set.
        /// </summary>
        public void GetStandAlonePlayInfo(Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<StandAlonePlayManageInfo>.Success(new StandAlonePlayManageInfo()));
        }

        /// <summary>
        /// The matching setters return the argument itself as success and keep nothing, so a later
        /// get does not reflect it.
        /// </summary>
        public void SetStandAlonePlayInfo(StandAlonePlayManageInfo config, Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<StandAlonePlayManageInfo>.Success(config));
        }

        public void GetAutoSpliceInfo(Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<AutoSpliceManageInfo>.Success(new AutoSpliceManageInfo()));
        }

        public void SetAutoSpliceInfo(AutoSpliceManageInfo config, Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<AutoSpliceManageInfo>.Success(config));
        }

        public void GetSyncPlay(Action<ResultData<SyncPlay>> onResult)
        {
            ToUiThread(onResult, ResultData<SyncPlay>.Success(new SyncPlay()));
        }

        /// <summary>
        /// Wraps the flag in a new SyncPlay, so SetSyncPlay(true) reports enable = true, while a
        /// later GetSyncPlay still returns a newly constructed SyncPlay.
        /// </summary>
        public void SetSyncPlay(bool data, Action<ResultData<SyncPlay>> onResult)
        {
            ToUiThread(onResult, ResultData<SyncPlay>.Success(new SyncPlay { enable = data })); ;
        }

        public void ReadRotation(Action<ResultData<RotationData>> onResult)
        {
            ToUiThread(onResult, ResultData<RotationData>.Success(new RotationData()));
        }

        /// <summary>
        /// Number is copied into RotationValue as given, with no range check.
        /// </summary>
        public void SetRotation(int Number, Action<ResultData<RotationData>> onResult)
        {
            ToUiThread(onResult, ResultData<RotationData>.Success(new RotationData { RotationValue = Number }));
        }

        /// <summary>
        /// Reports an error with code -1 on every call, so callers take their failure path for
        /// preset image reads, even though SetPresetImage reports success.
        /// </summary>
        public void GetPresetImage(Action<ResultData<PresetImage>> onResult)
        {
            ToUiThread(onResult, ResultData<PresetImage>.Error(-1));
        }

        public void SetPresetImage(PresetImage image, Action<ResultData<PresetImage>> onResult)
        {
            ToUiThread(onResult, ResultData<PresetImage>.Success(image));
        }

        /// <summary>
        /// The returned PresetImage has only ImageEnable set from the flag.
        /// </summary>
        public void TestPresetImage(bool image, Action<ResultData<PresetImage>> onResult)
        {
            ToUiThread(onResult, ResultData<PresetImage>.Success(new PresetImage
            {
                ImageEnable = image
            }));
        }

        /// <summary>
        /// Also reports error code -1, while GetOffLineImagePath succeeds with a newly constructed
        /// FileList for any index.
        /// </summary>
        public void GetOffLineImageInfo(Action<ResultData<FileList>> onResult)
        {
            ToUiThread(onResult, ResultData<FileList>.Error(-1));
        }

        public void GetOffLineImagePath(int image, Action<ResultData<FileList>> onResult)
        {
            ToUiThread(onResult, ResultData<FileList>.Success(new FileList()));
        }

        /// <summary>
        /// Reports success for any path, including null or empty, and no file is touched.
        /// </summary>
        public void DeleteOffLineImage(string path, Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// Formats the current UTC time as Unix seconds in a decimal string, so the value changes
        /// from one call to the next.
        /// </summary>
        public void GetBackupTime(Action<ResultData<BackupTime>> onResult)
        {
            ToUiThread(onResult, ResultData<BackupTime>.Success(new BackupTime
            {
                lastLauncherSystemBackUpTime = $"{new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds()}"
            }));
        }

        public void GetStartingUpLogoConfig(Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<StartingUpLogoManageInfo>.Success(new StartingUpLogoManageInfo()));
        }

        public void SetStartingUpLogo(StartingUpLogoManageInfo image, Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<StartingUpLogoManageInfo>.Success(image));
        }

        /// <summary>
        /// Pausing, resuming and restarting everything only report true; unlike the per-program
        /// methods below, they leave DemoProgramDicHelper unchanged.
        /// </summary>
        public void PausePlayAll(Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        public void ResumePlayAll(Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        public void RestartPlayAll(Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// When parameter has the key "identifier", that program's status for this device's Sn is
        /// set to 2 in DemoProgramDicHelper. A null dictionary or a missing key skips the update,
        /// and success is reported either way.
        /// </summary>
        public void PausePlay(Action<ResultData<bool>> onResult, Dictionary<string, string>? parameter)
        {
            if (parameter?.TryGetValue("identifier", out var value) == true)
            {
                DemoProgramDicHelper.UpdateProgramStatus(this.DeviceModel.Sn, value, 2);
            }
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// Uses the same lookup as PausePlay but writes status 1.
        /// </summary>
        public void StartPlay(Action<ResultData<bool>> onResult, Dictionary<string, string>? parameter)
        {
            if (parameter?.TryGetValue("identifier", out var value) == true)
            {
                DemoProgramDicHelper.UpdateProgramStatus(this.DeviceModel.Sn, value, 1);
            }
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// Writes the same status 1 as StartPlay, so after a start or a resume the demo state is
        /// identical.
        /// </summary>
        public void ResumePlay(Action<ResultData<bool>> onResult, Dictionary<string, string>? parameter)
        {
            if (parameter?.TryGetValue("identifier", out var value) == true)
            {
                DemoProgramDicHelper.UpdateProgramStatus(this.DeviceModel.Sn, value, 1);
            }
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// 默认的HttpProgress回调
        /// </summary>
        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        { }

        /// <summary>
        /// No transfer takes place: the callback gets a GatewayFilePath whose Path is romatePath,
        /// and localPath and httpProgressCallback are not read.
        /// </summary>
        public void SetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, Brireria.Base.Network.Http.Interface.HttpProgressCallback? httpProgressCallback = null)
        {
            ToUiThread(onResult, ResultData<GatewayFilePath>.Success(new GatewayFilePath { Path = romatePath }));
        }

        /// <summary>
        /// Mirrors SetFile; it reports success with Path set to romatePath and writes nothing to
        /// localPath.
        /// </summary>
        public void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, Brireria.Base.Network.Http.Interface.HttpProgressCallback? httpProgressCallback = null)
        {
            ToUiThread(onResult, ResultData<GatewayFilePath>.Success(new GatewayFilePath { Path = romatePath }));
        }

        /// <summary>
        /// Returns one of two canned storage reports. A Tu device whose ProductName, with spaces
        /// removed, starts with "TU40Pro" gets the larger disk, so "TU40 Pro" matches as well.
        /// Because &amp;&amp; short-circuits, ProductName is read only for Tu devices, and every
        /// other device gets the smaller disk.
        /// </summary>
        public void GetStorageInfo(Action<ResultData<StorageJson>> onResult)
        {
            if (DeviceModelExtension.IsTuDevice(DeviceModel) && DeviceModel.ProductName.Replace(" ", "").StartsWith("TU40Pro"))
            {
                ToUiThread(onResult, ResultData<StorageJson>.Success(new StorageJson
                {
                    StorageInfos = new List<StorageInfo>
                    {
                       new StorageInfo
                       {
                            // 107374182400 bytes available out of 137438953472 total is 100 GiB
                            // free of 128 GiB.
                            DiskAvailableSize = 107374182400,
                            DiskTotalSize = 137438953472,
                            DiskTotalSizeFormat = 1,
                            Path = "/sdcard",
                            Name = "Sdcard",
                            Type = "LOCAL"
                       }
                    }
                }));
            }
            else
            {
                ToUiThread(onResult, ResultData<StorageJson>.Success(new StorageJson
                {
                    StorageInfos = new List<StorageInfo>
                    {
                       new StorageInfo
                       {
                            // 18253611008 bytes available out of 34359738368 total is 17 GiB free
                            // of 32 GiB.
                            DiskAvailableSize = 18253611008,
                            DiskTotalSize = 34359738368,
                            DiskTotalSizeFormat = 1,
                            Path = "/sdcard",
                            Name = "Sdcard",
                            Type = "LOCAL"
                       }
                    }
                }));
            }

        }

        /// <summary>
        /// Memory, CPU, device, receive-card and brightness reads each report success with a newly
        /// constructed object, and the ReceiveCardGetInfo argument is not read.
        /// </summary>
        public void GetMemoryInfo(Action<ResultData<MemoryJson>> onResult)
        {
            ToUiThread(onResult, ResultData<MemoryJson>.Success(new MemoryJson()));
        }

        public void GetCPUUsage(Action<ResultData<CPUUsage>> onResult)
        {
            ToUiThread(onResult, ResultData<CPUUsage>.Success(new CPUUsage()));
        }

        public void GetDeviceInfo(Action<ResultData<DeviceJson>> onResult)
        {
            ToUiThread(onResult, ResultData<DeviceJson>.Success(new DeviceJson()));
        }

        public void GetReceiveCardInfo(ReceiveCardGetInfo info, Action<ResultData<ReceiveCardReturnInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<ReceiveCardReturnInfo>.Success(new ReceiveCardReturnInfo()));
        }

        public void GetEnvironmentBrightness(Action<ResultData<EnvironmentBrightness>> onResult)
        {
            ToUiThread(onResult, ResultData<EnvironmentBrightness>.Success(new EnvironmentBrightness()));
        }

        public void GetRenderMode(Action<ResultData<RenderMode>> onResult)
        {
            // Reports AFBC support with SurfaceView rendering, and GetAfbc likewise reports Value
            // true.
            ToUiThread(onResult, ResultData<RenderMode>.Success(new RenderMode()
            {
                IsSupportAFBC = true,
                RenderType = RenderType.SurfaceView
            }));
        }

        public void GetAfbc(Action<ResultData<OperateAfbcResult>> onResult)
        {
            ToUiThread(onResult, ResultData<OperateAfbcResult>.Success(new OperateAfbcResult { Value = true }));
        }

        /// <summary>
        /// Both setters report success with a newly constructed result object rather than one built
        /// from renderType or isOpen, so the reply does not echo the requested setting.
        /// </summary>
        public void SetRenderMode(Action<ResultData<RenderMode>> onResult, RenderType renderType)
        {
            ToUiThread(onResult, ResultData<RenderMode>.Success(new RenderMode()));
        }

        public void SetAfbc(Action<ResultData<OperateAfbcResult>> onResult, bool isOpen)
        {
            ToUiThread(onResult, ResultData<OperateAfbcResult>.Success(new OperateAfbcResult()));
        }

        public async Task GetScreenShotStreamAsync(string path, Action<byte[]> onResult)
        {
            // The success result wraps default(byte[]), so onResult is handed that default value
            // on either branch, and path is not read.
            ToUiThread((resultData) => { onResult(resultData.IsSuccess ? resultData.Data : default); }, ResultData<byte[]>.Success(default));
            // Awaiting an already completed task does not yield, so the returned task finishes
            // once ToUiThread returns.
            await Task.CompletedTask;
        }
    }
}
