using Brireria.Core.Device.Control.Tools.Model;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Tools
{
	/// <summary>
	/// On-device maintenance tools covering ADB, the 485 serial port, playback services and
	/// installed software. Run, stop and uninstall all share RunSoftwareRequest.
	/// </summary>
	public interface IToolsRepository
	{
		/// <summary>
		/// ADB读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetADBStateInfo(Action<ResultData<ADBModel>> onResult);

		/// <summary>
		/// ADB设置
		/// </summary>
		/// <param name="reqData"></param>
		/// <param name="onResult"></param>
		void SetADBStateInfo(ADBModel reqData, Action<ResultData<ADBModel>> onResult);

		/// <summary>
		/// 485串口读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetSerial485StateInfo(Action<ResultData<Serial485Model>> onResult);

		/// <summary>
		/// 485串口设置
		/// </summary>
		/// <param name="reqData"></param>
		/// <param name="onResult"></param>
		void SetSerial485StateInfo(Serial485Model reqData, Action<ResultData<Serial485Model>> onResult);

		/// <summary>
		/// 播放相关服务状态读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetPlayServiceListInfo(Action<ResultData<PlayServiceListModel>> onResult);

		/// <summary>
		/// 开始播放相关服务
		/// </summary>
		/// <param name="onResult"></param>
		void StartPlayServiceInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult);

		/// <summary>
		/// 停止播放相关服务
		/// </summary>
		/// <param name="onResult"></param>
		void StopPlayServiceInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult);

		/// <summary>
		/// 获取原厂安装软件信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetInstalledSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult);

		/// <summary>
		/// 获取原厂运行软件信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetRunningSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult);

		/// <summary>
		/// 运行软件
		/// </summary>
		/// <param name="reqData"></param>
		/// <param name="onResult"></param>
		void RunSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult);

		/// <summary>
		/// 停止软件
		/// </summary>
		/// <param name="reqData"></param>
		/// <param name="onResult"></param>
		void StopSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult);

		/// <summary>
		/// 卸载软件
		/// </summary>
		/// <param name="reqData"></param>
		/// <param name="onResult"></param>
		void UninstallSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult);
	}
}
