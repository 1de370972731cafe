/*
 * Exposes play-related device operations to the business layer through one shared instance that
 * forwards each request to the play-control repository of the currently selected device.
 * SetDeviceModel must run first with a non-null model: it stores the model, builds a
 * DeviceControlRepositories from it and keeps that object's PlayControlRepository. Until then the
 * repository is null, and every callback-based method returns without calling the repository or
 * its callback, so a caller waiting on onResult never hears back. Results arrive through the
 * onResult callbacks; only the firmware version query returns a Task instead.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.Play;
using brireria.Core.Device.Control.PlayControl;
using brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System.Collections.Generic;
using System.Threading.Tasks;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Auth;
using System;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 播放控制业务类
    /// </summary>
    public class PlayControlService
    {
        /// <summary>
        /// Created eagerly when the type initializes, and the constructor is private, so this is
        /// the only instance and the selected device and repository are shared by every caller.
        /// </summary>
        private static readonly PlayControlService _instance = new PlayControlService();
        /// <summary>
        /// Null until SetDeviceModel gets a non-null model, then replaced on each later call, so
        /// requests always go to whichever device was set last.
        /// </summary>
        private IPlayControlRepository _playControlRepository;

        /// <summary>
        /// 设备的播放控制参数
        /// </summary>
        public DeviceModel DeviceModel { get; private set; }

        private PlayControlService()
        {
            // Gives DeviceModel a non-null default so readers can touch it before any device is
            // selected; no repository is built here, so this default alone does not make any
            // request possible.
            DeviceModel = new DeviceModel();
        }

        /// <summary>
        /// 设备的播放控制参数
        /// </summary>
        /// <param name="deviceModel"></param>
        public void SetDeviceModel(DeviceModel deviceModel)
        {
            // A null model is ignored, which leaves the previous model and repository in place
            // rather than clearing them.
            if (deviceModel != null)
            {
                NLogHelper.LogInfo("设置设备的播放控制相关参数：" + deviceModel.AliasName);
                DeviceModel = deviceModel;
                // A new repositories object is built from the new model on every call, and only
                // its play-control repository is kept.
                DeviceControlRepositories DeviceControlRepositories = new DeviceControlRepositories(DeviceModel);
                _playControlRepository = DeviceControlRepositories.PlayControlRepository;
            }
        }

        /// <summary>
        /// Returns the same object on every access.
        /// </summary>
        public static PlayControlService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 获取音量
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVolume(Action<ResultData<Volume>> onResult)
        {
            // Like the other forwarding methods this is fire-and-forget: with no device set,
            // nothing is sent and onResult is not invoked.
            _playControlRepository?.GetVolume(onResult);
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="volumeNum">音量值(0-1)</param>
        /// <param name="onResult"></param>
        public void SetVolume(double volumeNum, Action<ResultData<Volume>> onResult)
        {
            // The ratio is copied into a new Volume unchanged; nothing here clamps it to the
            // documented 0 to 1 range, so a value such as 1.5 reaches the repository as is.
            Volume volume = new Volume();
            volume.Ratio = volumeNum;
            _playControlRepository?.SetVolume(volume, onResult);
        }

        /// <summary>
        /// 获取独播信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetStandAlonePlayInfo(Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            _playControlRepository?.GetStandAlonePlayInfo(onResult);
        }

        /// <summary>
        /// 设置独播信息
        /// </summary>
        /// <param name="config"></param>
        /// <param name="onResult"></param>
        public void SetStandAlonePlayInfo(StandAlonePlayManageInfo config, Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            _playControlRepository?.SetStandAlonePlayInfo(config, onResult);
        }

        /// <summary>
        /// 获取自动拼接信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetAutoSpliceInfo(Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            _playControlRepository?.GetAutoSpliceInfo(onResult);
        }

        /// <summary>
        /// 设置自动拼接信息
        /// </summary>
        /// <param name="config"></param>
        /// <param name="onResult"></param>
        public void SetAutoSpliceInfo(AutoSpliceManageInfo config, Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            _playControlRepository?.SetAutoSpliceInfo(config, onResult);
        }

        /// <summary>
        /// 获取同步播放信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSyncPlay(Action<ResultData<SyncPlay>> onResult)
        {
            _playControlRepository?.GetSyncPlay(onResult);
        }

        /// <summary>
        /// 设置同步播放信息
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="data"></param>
        public void SetSyncPlay(bool data, Action<ResultData<SyncPlay>> onResult)
        {
            // The flag is forwarded as given, while the reply carries a SyncPlay object rather
            // than a bool.
            _playControlRepository?.SetSyncPlay(data, onResult);
        }

        /// <summary>
        /// 读取旋转度数
        /// </summary>
        /// <param name="onResult"></param>
        public void ReadRotation(Action<ResultData<RotationData>> onResult)
        {
            _playControlRepository?.ReadRotation(onResult);
        }

        /// <summary>
        /// 设置旋转度数
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="Number"> 0 不旋转，1 旋转90度，2旋转180度，3旋转270</param>
        public void SetRotation(int Number, Action<ResultData<RotationData>> onResult)
        {
            // Number is passed on without range checking; per the documented mapping each step is
            // a quarter turn, so 2 means 180 degrees.
            _playControlRepository?.SetRotation(Number, onResult);
        }

        /// <summary>
        /// 获取备份时间
        /// </summary>
        /// <param name="onResult"></param>
        public void GetBackupTime(Action<ResultData<BackupTime>> onResult)
        {
            _playControlRepository?.GetBackupTime(onResult);
        }

        /// <summary>
        /// 查询启动画面
        /// </summary>
        /// <param name="onResult"></param>
        public void GetStartingUpLogoConfig(Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            _playControlRepository?.GetStartingUpLogoConfig(onResult);
        }

        /// <summary>
        /// 设置启动画面
        /// </summary>
        /// <param name="image"></param>
        /// <param name="onResult"></param>
        public void SetStartingUpLogo(StartingUpLogoManageInfo image, Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            _playControlRepository?.SetStartingUpLogo(image, onResult);
        }

        /// <summary>
        /// 获取预设图片
        /// </summary>
        /// <param name="onResult"></param>
        public void GetPresetImage(Action<ResultData<PresetImage>> onResult)
        {
            _playControlRepository?.GetPresetImage(onResult);
        }

        /// <summary>
        /// 设置预设图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="onResult"></param>
        public void SetPresetImage(PresetImage image, Action<ResultData<PresetImage>> onResult)
        {
            _playControlRepository?.SetPresetImage(image, onResult);
        }

        /// <summary>
        /// 测试预设图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="onResult"></param>
        public void TestPresetImage(bool image, Action<ResultData<PresetImage>> onResult)
        {
            // Takes a flag rather than an image, yet reports its result as a PresetImage like the
            // getter and setter.
            _playControlRepository?.TestPresetImage(image, onResult);
        }

        /// <summary>
        /// 获取离线图片配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetOffLineImageInfo(Action<ResultData<FileList>> onResult)
        {
            _playControlRepository?.GetOffLineImageInfo(onResult);
        }

        /// <summary>
        /// 获取离线文件保存路径
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        /// <param name="onResult"></param>
        public void GetOffLineImagePath(int fileSize, Action<ResultData<FileList>> onResult)
        {
            // fileSize is forwarded unchanged with the callback, and the reply has the same
            // FileList type as GetOffLineImageInfo.
            _playControlRepository?.GetOffLineImagePath(fileSize, onResult);
        }

        /// <summary>
        /// 删除离线图片
        /// </summary>
        /// <param name="filePath">视频图片路径</param>
        /// <param name="onResult"></param>
        public void DeleteOffLineImage(string filePath, Action<ResultData<bool>> onResult)
        {
            _playControlRepository?.DeleteOffLineImage(filePath, onResult);
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="onResult"></param>
        public void PausePlayAll(Action<ResultData<bool>> onResult)
        {
            // Acts on all playback at once, whereas PausePlay, ResumePlay and StartPlay below
            // target one identified picture or layer.
            _playControlRepository?.PausePlayAll(onResult);
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        /// <param name="onResult"></param>
        public void ResumePlayAll(Action<ResultData<bool>> onResult)
        {
            _playControlRepository?.ResumePlayAll(onResult);
        }

        /// <summary>
        /// 重启播放
        /// </summary>
        /// <param name="onResult"></param>
        public void RestartPlayAll(Action<ResultData<bool>> onResult)
        {
            _playControlRepository?.RestartPlayAll(onResult);
        }

        /// <summary>
        /// 恢复播放某个画面/图层
        /// </summary>
        /// <param name="onResult"></param>
        public void ResumePlay(Action<ResultData<bool>> onResult, string identifier)
        {
            // Wraps the target in a one-entry dictionary under the key identifier; a null
            // identifier becomes an empty string so the dictionary never holds a null value, for
            // example ResumePlay(cb, null) sends identifier mapped to "".
            Dictionary<string, string> value = new Dictionary<string, string>
            {
                { "identifier", identifier ?? "" }
            };
            // These per-layer methods take the callback first and the parameters second, the
            // reverse of most other forwarding methods in this class.
            _playControlRepository?.ResumePlay(onResult, value);
        }

        /// <summary>
        /// 暂停播放某个画面/图层
        /// </summary>
        /// <param name="onResult"></param>
        public void PausePlay(Action<ResultData<bool>> onResult, string identifier)
        {
            // Same one-entry dictionary shape and null handling as ResumePlay.
            Dictionary<string, string> value = new Dictionary<string, string>
            {
                { "identifier", identifier ?? "" }
            };
            _playControlRepository?.PausePlay(onResult, value);
        }

        /// <summary>
        /// 启动播放某个画面/图层
        /// </summary>
        /// <param name="onResult"></param>
        public void StartPlay(Action<ResultData<bool>> onResult, string identifier)
        {
            // Same one-entry dictionary shape and null handling as ResumePlay.
            Dictionary<string, string> value = new Dictionary<string, string>
            {
                { "identifier", identifier ?? "" }
            };
            _playControlRepository?.StartPlay(onResult, value);
        }

        /// <summary>
        /// 设置图片/视频到输出通道中
        /// 功率板与接收卡文件为同一个目录，本参数为相对路径，
        /// 如果是目录参数，其最后一个字符串一定为 '/'
        /// </summary>
        /// <param name="onResult"></param>
        public void SetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult)
        {
            // Both paths reach the repository unchanged; the summary requires a directory path to
            // end in '/', and this method neither checks nor appends it.
            _playControlRepository?.SetFile(localPath, romatePath, onResult);
        }

        /// <summary>
        /// 获取文件
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="romatePath"></param>
        /// <param name="onResult"></param>
        public void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult)
        {
            // Paths are forwarded unchanged, as in SetFile, and the result type is the same
            // GatewayFilePath.
            _playControlRepository?.GetFile(localPath, romatePath, onResult);
        }

        /// <summary>
        /// 获取磁盘信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetStorageInfo(Action<ResultData<StorageJson>> onResult)
        {
            _playControlRepository?.GetStorageInfo(onResult);
        }

        /// <summary>
        /// 异步获取固件版本信息
        /// </summary>
        /// <returns>固件版本信息异步任务</returns>
        public Task<ResultData<FirmwareVersionInfo>> GetFirmwareVersionInfoAsync()
        {
            // Unlike the other methods this needs the concrete PlayControlRepository type, because
            // the firmware query is reached through BaseRepository rather than the interface; the
            // match fails both when no device has been set and when the repository is some other
            // implementation.
            if (_playControlRepository is PlayControlRepository repository)
            {
                return ((BaseRepository)repository).GetFirmwareVersionInfoAsync();
            }
            else
            {
                NLogHelper.LogInfo("GetFirmwareVersionInfoAsync: PlayControlRepository is null");
                // Returns an already completed task built by ResultData.Error(-1) instead of null,
                // so awaiting callers always get a ResultData to inspect.
                return Task.FromResult(ResultData<FirmwareVersionInfo>.Error(-1));
            }
        }

        /// <summary>
        /// 获取资源监测信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetMemoryInfo(Action<ResultData<MemoryJson>> onResult)
        {
            _playControlRepository?.GetMemoryInfo(onResult);
        }

        /// <summary>
        /// 获取设备基本信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetDeviceInfo(Action<ResultData<DeviceJson>> onResult)
        {
            _playControlRepository?.GetDeviceInfo(onResult);
        }
        /// <summary>
        /// 获取接收卡信息
        /// </summary>
        /// <param name="info">获取接收卡信息</param>
        /// <param name="onResult"></param>
        public void GetReceiveCardInfo(ReceiveCardGetInfo info, Action<ResultData<ReceiveCardReturnInfo>> onResult)
        {
            // The request object is forwarded exactly as the caller built it, and the reply comes
            // back as a different type, ReceiveCardReturnInfo.
            _playControlRepository?.GetReceiveCardInfo(info, onResult);
        }

        /// <summary>
        /// 获取cpu使用率
        /// </summary>
        /// <param name="onResult"></param>
        public void GetCPUUsage(Action<ResultData<CPUUsage>> onResult)
        {
            _playControlRepository?.GetCPUUsage(onResult);
        }

        /// <summary>
        /// 获取环境亮度
        /// </summary>
        /// <param name="onResult"></param>
        public void GetEnvironmentBrightness(Action<ResultData<EnvironmentBrightness>> onResult)
        {
            _playControlRepository?.GetEnvironmentBrightness(onResult);
        }

        /// <summary>
        /// 获取截图数据
        /// </summary>
        /// <param name="path"></param>
        /// <param name="onResult"></param>
        public void GetScreenShotStreamAsync(string path, Action<byte[]> onResult)
        {
            // Despite the Async name this returns void; onResult receives raw bytes rather than a
            // ResultData wrapper, and is not called at all when no device is set.
            _playControlRepository?.GetScreenShotStreamAsync(path, onResult);
        }

        /// <summary>
        /// 获取渲染模式
        /// </summary>
        /// <param name="onResult"></param>
        public void GetRenderMode(Action<ResultData<RenderMode>> onResult)
        {
            _playControlRepository?.GetRenderMode(onResult);
        }

        /// <summary>
        /// 获取afbc
        /// </summary>
        /// <param name="onResult"></param>
        public void GetAfbc(Action<ResultData<OperateAfbcResult>> onResult)
        {
            _playControlRepository?.GetAfbc(onResult);
        }

        /// <summary>
        /// 设置渲染模式
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="renderType"></param>
        public void SetRenderMode(Action<ResultData<RenderMode>> onResult, RenderType renderType)
        {
            // The callback comes first here, as in the per-layer play methods, and renderType is
            // forwarded as given.
            _playControlRepository?.SetRenderMode(onResult, renderType);
        }

        /// <summary>
        /// 设置afbc
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="isOpen"></param>
        public void SetAfbc(Action<ResultData<OperateAfbcResult>> onResult, bool isOpen)
        {
            _playControlRepository?.SetAfbc(onResult, isOpen);
        }
    }
}
