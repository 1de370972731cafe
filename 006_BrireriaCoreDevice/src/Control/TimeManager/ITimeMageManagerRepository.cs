using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Control.NetWork.model;

namespace brireria.Core.Device.Control.TimeManager
{
	/// <summary>
	/// Time, time-zone, DST and NTP settings. GetCloudNTPServerList returns its result directly and
	/// blocks the caller, and its postData and header parameters default to empty strings. The
	/// generic setters let the caller choose the result type that the callback is parsed into.
	/// </summary>
	public interface ITimeMageManagerRepository
	{
		/// <summary>
		/// 获取云端NTP服务器列表
		/// </summary>
		/// <returns></returns>
		ServerAddressList GetCloudNTPServerList(string postData = "", string header = "");

		/// <summary>
		/// 获取射频管理信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetRFInfo(Action<ResultData<RFManageInfo>> onResult);

		/// <summary>
		/// 获取夏令时信息
		/// </summary>
		/// <param name="reqParam"></param>
		/// <param name="onResult"></param>
		void GetDSTInfo(Dictionary<string, string> reqParam, Action<ResultData<DSTInfo>> onResult);


		/// <summary>
		/// 获取时间和时区信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetZone(Action<ResultData<TimeAndZone>> onResult);


		/// <summary>
		/// 获取校准时间配置（除时区外）
		/// </summary>
		/// <param name="onResult"></param>
		void GetCorrectTimeInfo(Action<ResultData<CorrectTimeConfig>> onResult);


		/// <summary>
		/// 设置Gps校正时间信息
		/// </summary>
		/// <param name="gpsLocationInfo"></param>
		/// <param name="callBack"></param>
		void SetGps_Mode(GPSLocationInfo gpsLocationInfo, Action<ResultData<object>> callBack);

		/// <summary>
		/// 设置Ntp校正时间信息
		/// </summary>
		/// <param name="config"></param>
		/// <param name="callBack"></param>
		void SetNTPInfo(Ntp config, Action<ResultData<int>> callBack);

		/// <summary>
		/// 设置Ntp配置信息
		/// </summary>
		/// <param name="config"></param>
		/// <param name="callBack"></param>
		void SetNTPServiceInfo(NTPServiceInfo config, Action<ResultData<int>> callBack);

		/// <summary>
		/// 获取Ntp配置信息
		/// </summary>
		/// <param name="onResult"></param>
		void GetNTPServiceInfo(Action<ResultData<NTPServiceInfo>> onResult);

		/// <summary>
		/// 设置校准时间除时区外配置（是否使用GPS时间未开关/是否开启夏令时开关）
		/// </summary>
		/// <param name="config"></param>
		/// <param name="callBack"></param>
		void SetCorrectTimeConfig<SetResult>(CorrectTimeConfig config, Action<ResultData<SetResult>> callBack);

		/// <summary>
		/// 校准时间
		/// </summary>
		/// <param name="config"></param>
		/// <param name="callBack"></param>
		void CalibrateTime<SetResult>(TimeAndZone config, Action<ResultData<SetResult>> callBack);

		/// <summary>
		/// 设置时区
		/// </summary>
		/// <param name="config"></param>
		/// <param name="callBack"></param>
		void SetZone<SetResult>(TimeAndZone config, Action<ResultData<SetResult>> callBack);

	}
}
