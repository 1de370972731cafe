using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using System.Text.Json.Serialization;

namespace brireria.Core.Device.Control.NetWork
{
	/// <summary>
	/// Wired, mobile, hotspot and WiFi settings for a device. Most members are asynchronous and
	/// report through onResult. GetWifiListSync is the exception: it returns its result directly
	/// and blocks the caller. The optional obj parameter on the WiFi members is passed with the
	/// request, and its meaning depends on the implementation. Several setters echo the new
	/// settings back in the callback, while others return only an untyped object, so readers of the
	/// updated state must query again. The per-member comments state that only one WiFi enabled
	/// state is active at a time.
	/// </summary>
	public interface INetWorkRepository
	{
		/// <summary>
		/// 获取网络配置信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetNetworkConfiguration(Action<ResultData<EthernetListData>> onResult);

		/// <summary>
		/// 设置网络配置信息
		/// </summary>
		/// <param name="networkList"></param>
		/// <param name="onResult"></param>
		void SetNetworkConfiguration(EthernetListData networkList, Action<ResultData<EthernetListData>> onResult);

		/// <summary>
		/// 获取物理网口
		/// </summary>
		/// <param name="onResult"></param>
		void GetNetworkType(Action<ResultData<NetworkType>> onResult);

		/// <summary>
		/// 获取通讯协议
		/// </summary>
		/// <param name="onResult"></param>
		void GetNetworkTcpType(Action<ResultData<NetworkType>> onResult);

		/// <summary>
		/// 获取热点账号密码
		/// </summary>
		/// <param name="onResult"></param>
		void GetWifiApAccount(Action<ResultData<WifiApDescription>> onResult);

		/// <summary>
		/// 修改热点账号密码
		/// </summary>
		/// <param name="account"></param>
		/// <param name="onResult"></param>
		void ModifyWifiApAccount(WifiApDescription account, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取Ap电源信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetApPowerInfo(Action<ResultData<ApPowerInfo>> onResult);

		/// <summary>
		/// 设置Ap电源信息
		/// </summary>
		/// <param name="apPowerInfo"></param>
		/// <param name="onResult"></param>
		void SetApPowerInfo(ApPowerInfo apPowerInfo, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取Ap状态信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetApStatu(Action<ResultData<APStatu>> onResult);

		/// <summary>
		/// 设置Ap状态信息
		/// </summary>
		/// <param name="ApStatu"></param>
		/// <param name="onResult"></param>
		void SetApStatu(APStatu ApStatu, Action<ResultData<APStatu>> onResult);

		/// <summary>
		/// 获取Ap插墙状态
		/// </summary>
		/// <param name="onResult"></param>
		void GetApWallStatu(Action<ResultData<ApWallStatu>> onResult);

		/// <summary>
		/// 设置Ap插墙状态
		/// </summary>
		/// <param name="ApWallStatu"></param>
		/// <param name="onResult"></param>
		void SetApWallStatu(ApWallStatu ApWallStatu, Action<ResultData<ApWallStatu>> onResult);

		/// <summary>
		/// 获取物理通道
		/// </summary>
		/// <param name="onResult"></param>
		void GetChannelList(Action<ResultData<ChannelList>> onResult);

		/// <summary>
		/// 获取硬件配置(是否包含插墙、模组)
		/// </summary>
		/// <param name="onResult"></param>
		void GetHardwareExisted(Action<ResultData<HardwareExisted>> onResult);

		/// <summary>
		/// 获取移动网络信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetCongfiguation(Action<ResultData<MobileNetworkConfiguration>> onResult);

		/// <summary>
		/// 设置移动网络信息
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="onResult"></param>
		void SetCongfiguation(MobileNetworkConfiguration configuration, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取APN信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetAPNInfo(Action<ResultData<APNs>> onResult);

		/// <summary>
		/// 设置APN信息
		/// </summary>
		/// <param name="apns"></param>
		/// <param name="onResult"></param>
		void SetAPNInfo(APNs apns, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取飞行模式信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetFligthMode(Action<ResultData<FlightMode>> onResult);

		/// <summary>
		/// 设置飞行模式信息
		/// </summary>
		/// <param name="flightMode"></param>
		/// <param name="onResult"></param>
		void SetFligthMode(FlightMode flightMode, Action<ResultData<object>> onResult);

		/// <summary>
		/// 重启硬件
		/// </summary>
		/// <param name="onResult"></param>
		void RestartHardware(Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取日志
		/// </summary>
		/// <param name="onResult"></param>
		void GetLogPath(Action<ResultData<string>> onResult);

		/// <summary>
		/// 获取硬件状态
		/// </summary>
		/// <param name="onResult"></param>
		void GetHardwareState(Action<ResultData<HardwareState>> onResult);

		/// <summary>
		/// 获取移动网络状态
		/// </summary>
		/// <param name="onResult"></param>
		void GetMobileNetStatus(Action<ResultData<MobileNetStatus>> onResult);

		/// <summary>
		/// 获取GPS定位配置
		/// </summary>
		/// <param name="onResult"></param>
		void GetGpsLocationConfig(Action<ResultData<GPSLocationInfo>> onResult);

		/// <summary>
		/// 设置Gps定位配置
		/// </summary>
		/// <param name="requestData"></param>
		/// <param name="onResult"></param>
		void SetGpsLocationConfig(RequestData requestData, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取移动模组信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetMobileNetInfo(Action<ResultData<ModuleInfo>> onResult);

		/// <summary>
		/// 获取SoftSim Card开关
		/// </summary>
		/// <param name="onResult"></param>
		void GetSoftSimModeInfo(Action<ResultData<SimSwitch>> onResult);

		/// <summary>
		/// 设置SoftSim Card开关
		/// </summary>
		/// <param name="simSwitch"></param>
		/// <param name="onResult"></param>
		void SetSoftSimModeInfo(SimSwitch simSwitch, Action<ResultData<object>> onResult);

		/// <summary>
		/// 获取原厂软件秘钥信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetDeviceKeyInfo(Action<ResultData<DeviceKeyInfo>> onResult);

		/// <summary>
		/// 设置原厂软件秘钥信息
		/// </summary>
		/// <param name="deviceKeyInfo"></param>
		/// <param name="onResult"></param>
		void SetDeviceKeyInfo(DeviceKeyInfo deviceKeyInfo, Action<ResultData<object>> onResult);


		/// <summary>
		/// 获取GPS信息数据
		/// </summary>
		/// <param name="onResult"></param>
		void GetGPSInfo(Action<ResultData<WSGpsInfo>> onResult);

		/// <summary>
		/// 尝试连接WIFI
		/// </summary>
		/// <param name="ssid"></param>
		/// <param name="password"></param>
		/// <param name="hiddenSSID"></param>
		/// <param name="onResult"></param>
		void TryConnect(string ssid, string password, bool hiddenSSID, string security, Action<ResultData<object>> onResult, object obj = null);


		/// <summary>
		/// 断开WIFI连接
		/// </summary>
		/// <param name="ssid"></param>
		/// <param name="onResult"></param>
		void Disconnect(string ssid, Action<ResultData<object>> onResult, object obj = null);

		/// <summary>
		/// 忘记
		/// </summary>
		/// <param name="ssid"></param>
		/// <param name="onResult"></param>
		void Forget(string ssid, Action<ResultData<object>> onResult, object obj = null);

		/// <summary>
		/// 获取WIFI IP Config 信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetWifiIPConfig(Action<ResultData<WifiIPConfigInfo>> onResult);

		/// <summary>
		/// 设置WIFI IP Config 信息
		/// </summary>
		/// <param name="wifiIPConfigInfo"></param>
		/// <param name="onResult"></param>
		void SetWifiIPConfig(WifiIPConfigInfo wifiIPConfigInfo, Action<ResultData<WifiIPConfigInfo>> onResult);

		/// <summary>
		/// 获取WIFI是否已打开（开启状态唯一）
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="obj"></param>
		void GetWifiEnabled(Action<ResultData<WifiState>> onResult, object? obj = null);

		/// <summary>
		/// 设置WIFI打开或关闭（开启状态唯一）
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="obj"></param>
		void SetWifiEnabled(bool enable, Action<ResultData<object>> onResult, object? obj = null);

		/// <summary>
		/// 设置WIFI热点状态
		/// </summary>
		/// <param name="wiFiApStationState"></param>
		/// <param name="onResult"></param>
		/// <param name="obj"></param>
		void SetWifiApState(WiFiAPStationState wiFiApStationState, Action<ResultData<object>> onResult, object? obj = null);

		/// <summary>
		/// 获取WIFI列表
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="obj"></param>
		void GetWifiList(Action<ResultData<WifiDescriptionList>> onResult, object? obj = null);

		/// <summary>
		/// 获取WIFI列表方式同步
		/// </summary>
		/// <returns></returns>
		ResultData<WifiDescriptionList> GetWifiListSync();

		/// <summary>
		/// 获取固件名本号
		/// </summary>
		/// <param name="onResult"></param>
		/// <param name="obj"></param>
		void GetFirmwareVersion(Action<ResultData<FirmwareVersionInfo>> onResult, object? obj = null);

		/// <summary>
		/// 获取网络检测信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetNetDetectionInfo(Action<ResultData<NetworkDetection>> onResult);

		/// <summary>
		/// 设置网络检测信息（网络检测开启/关闭；密码修改）
		/// </summary>
		/// <param name="networkDetection"></param>
		/// <param name="onResult"></param>
		void SetNetDetectionInfo(NetworkDetection networkDetection, Action<ResultData<NetworkDetection>> onResult);
	}
}
