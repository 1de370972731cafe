using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.Play;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.PlayControl
{
	/// <summary>
	/// Playback, display and file-transfer operations. Several members take the callback first, so
	/// argument order differs across the interface. Play, pause and resume take a string dictionary
	/// whose keys the interface does not define. File transfers report progress only when a
	/// progress callback is supplied, since the callback defaults to null.
	/// </summary>
	public interface IPlayControlRepository
	{
		/// <summary>
		/// 获取播放器音量与静音状态
		/// </summary>
		/// <param name="onResult"></param>
		void GetVolume(Action<ResultData<Volume>> onResult);

		/// <summary>
		/// 设置播放器音量与静音
		/// </summary>
		/// <param name="volume"></param>
		/// <param name="onResult"></param>
		void SetVolume(Volume volume, Action<ResultData<Volume>> onResult);

		/// <summary>
		/// 获取存储数据
		/// </summary>
		/// <param name="onResult"></param>
		void GetStorageInfo(Action<ResultData<StorageJson>> onResult);

		/// <summary>
		/// 获取内存数据
		/// </summary>
		/// <param name="onResult"></param>
		void GetMemoryInfo(Action<ResultData<MemoryJson>> onResult);

		/// <summary>
		/// 获取设备数据
		/// </summary>
		/// <param name="onResult"></param>
		void GetDeviceInfo(Action<ResultData<DeviceJson>> onResult);

		/// <summary>
		/// 获取CPU负载
		/// </summary>
		/// <param name="onResult"></param>
		void GetCPUUsage(Action<ResultData<CPUUsage>> onResult);

		/// <summary>
		/// 获取环境亮度
		/// </summary>
		/// <param name="onResult"></param>
		void GetEnvironmentBrightness(Action<ResultData<EnvironmentBrightness>> onResult);
		/// <summary>
		/// GetRenderMode and GetAfbc have no documenting comments. They read the current render
		/// type and the AFBC state.
		/// </summary>
		void GetRenderMode(Action<ResultData<RenderMode>> onResult);
		void GetAfbc(Action<ResultData<OperateAfbcResult>> onResult);

		/// <summary>
		/// The callback is the first parameter, and the chosen RenderType follows it.
		/// </summary>
		void SetRenderMode(Action<ResultData<RenderMode>> onResult,RenderType renderType);
		/// <summary>
		/// isOpen selects whether AFBC is turned on or off.
		/// </summary>
		void SetAfbc(Action<ResultData<OperateAfbcResult>> onResult,bool isOpen);

		/// <summary>
		/// 查询独立节目播放参数
		/// </summary>
		/// <param name="onResult"></param>
		void GetStandAlonePlayInfo(Action<ResultData<StandAlonePlayManageInfo>> onResult);

		/// <summary>
		/// 设置独立节目播放参数
		/// </summary>
		/// <param name="config"></param>
		/// <param name="onResult"></param>
		void SetStandAlonePlayInfo(StandAlonePlayManageInfo config, Action<ResultData<StandAlonePlayManageInfo>> onResult);

		/// <summary>
		/// 获取自动拼接配置
		/// </summary>
		/// <param name="onResult"></param>
		void GetAutoSpliceInfo(Action<ResultData<AutoSpliceManageInfo>> onResult);

		/// <summary>
		/// 设置自动拼接配置
		/// </summary>
		/// <param name="config"></param>
		/// <param name="onResult"></param>
		void SetAutoSpliceInfo(AutoSpliceManageInfo config, Action<ResultData<AutoSpliceManageInfo>> onResult);

		/// <summary>
		/// 获取多屏同播配置信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetSyncPlay(Action<ResultData<SyncPlay>> onResult);

		/// <summary>
		/// 设置多屏同播配置信息(开启与关闭)
		/// </summary>
		/// <param name="data"></param>
		/// <param name="onResult"></param>
		void SetSyncPlay(bool data, Action<ResultData<SyncPlay>> onResult);

		/// <summary>
		/// 旋转屏幕尺寸读取
		/// </summary>
		/// <param name="onResult"></param>
		void ReadRotation(Action<ResultData<RotationData>> onResult);

		/// <summary>
		/// 旋转屏幕尺寸设置（数字）
		/// </summary>
		/// <param name="Number"></param>
		/// <param name="onResult"></param>
		void SetRotation(int Number, Action<ResultData<RotationData>> onResult);

		/// <summary>
		/// 获取数据备份影响时间
		/// </summary>
		/// <param name="onResult"></param>
		void GetBackupTime(Action<ResultData<BackupTime>> onResult);

		/// <summary>
		/// 获取开机Logo配置信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetStartingUpLogoConfig(Action<ResultData<StartingUpLogoManageInfo>> onResult);

		/// <summary>
		/// 设置开机Logo
		/// </summary>
		/// <param name="image"></param>
		/// <param name="onResult"></param>
		void SetStartingUpLogo(StartingUpLogoManageInfo image, Action<ResultData<StartingUpLogoManageInfo>> onResult);

		/// <summary>
		/// 预设图片读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetPresetImage(Action<ResultData<PresetImage>> onResult);

		/// <summary>
		/// 预设图片设置
		/// </summary>
		/// <param name="image"></param>
		/// <param name="onResult"></param>
		void SetPresetImage(PresetImage image, Action<ResultData<PresetImage>> onResult);

		/// <summary>
		/// 预设图片测试
		/// </summary>
		/// <param name="image"></param>
		/// <param name="onResult"></param>
		void TestPresetImage(bool image, Action<ResultData<PresetImage>> onResult);

		/// <summary>
		/// 列举离线图片
		/// </summary>
		/// <param name="onResult"></param>
		void GetOffLineImageInfo(Action<ResultData<FileList>> onResult);

		/// <summary>
		/// 获离线图片
		/// </summary>
		/// <param name="onResult"></param>
		void GetOffLineImagePath(int fileSize,Action<ResultData<FileList>> onResult);

		/// <summary>
		/// 删除离线图片
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="onResult"></param>
		void DeleteOffLineImage(string filePath, Action<ResultData<bool>> onResult);

		/// <summary>
		/// 暂停所有节目播放
		/// </summary>
		/// <param name="onResult"></param>
		void PausePlayAll(Action<ResultData<bool>> onResult);

		/// <summary>
		/// 恢复所有节目播放
		/// </summary>
		/// <param name="onResult"></param>
		void ResumePlayAll(Action<ResultData<bool>> onResult);

		/// <summary>
		/// 重新播放所有节目
		/// </summary>
		/// <param name="onResult"></param>
		void RestartPlayAll(Action<ResultData<bool>> onResult);

		/// <summary>
		/// 暂停节目播放
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="parameter"></param>
		void PausePlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter);

		/// <summary>
		/// 恢复节目播放
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="parameter"></param>
		void ResumePlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter);

		/// <summary>
		/// 开始播放节目
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="parameter"></param>
		void StartPlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter);


		/// <summary>
		/// HSV单个PUT文件
		/// </summary>
		/// <param name="localPath"></param>
		/// <param name="romatePath"></param>
		/// <param name="onResult"></param>
		void SetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback? httpProgressCallback = null);


		/// <summary>
		/// HSV单个GET文件
		/// </summary>
		/// <param name="localPath"></param>
		/// <param name="romatePath"></param>
		/// <param name="onResult"></param>
		void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback? httpProgressCallback = null);

		/// <summary>
		/// 查询双通接收卡信息
		/// </summary>
		/// <param name="info"></param>
		/// <param name="onResult"></param>
		void GetReceiveCardInfo(ReceiveCardGetInfo info, Action<ResultData<ReceiveCardReturnInfo>> onResult);

		/// <summary>
		/// The only Task-returning member. The screenshot bytes are delivered to onResult rather
		/// than returned from the Task.
		/// </summary>
		Task GetScreenShotStreamAsync(string path, Action<byte[]> onResult);
	}


}
