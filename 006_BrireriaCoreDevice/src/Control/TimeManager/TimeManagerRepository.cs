using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Config;

namespace brireria.Core.Device.Control.TimeManager
{
	/// <summary>
	/// Time, time-zone, DST and NTP settings of a terminal through the player's gateway; the cloud
	/// NTP list comes from the fixed address in CommonRequestUrl.
	/// </summary>
	public class TimeManagerRepository : BaseRepository, ITimeMageManagerRepository
	{
		public TimeManagerRepository(DeviceModel deviceModel) : base(deviceModel)
		{
		}

		/// <summary>
		/// Blocks until the list is downloaded; null when the download fails.
		/// </summary>
		public ServerAddressList GetCloudNTPServerList(string postData = "", string header = "")
		{
			return HttpsProtocol.Instance.Get<ServerAddressList>(CommonRequestUrl.NtpCalranoServerUrl)?.Data;
		}

		public void GetRFInfo(Action<ResultData<RFManageInfo>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<RFManageInfo>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetRFInfo);
		}

		public void GetDSTInfo(Dictionary<string, string> reqParam, Action<ResultData<DSTInfo>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<DSTInfo>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetIsUsedDST, reqParam);
		}

		public void GetZone(Action<ResultData<TimeAndZone>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<TimeAndZone>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetZone);
		}

		public void GetCorrectTimeInfo(Action<ResultData<CorrectTimeConfig>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<CorrectTimeConfig>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetCorrectTimeConfig);
		}

		public void SetGps_Mode(GPSLocationInfo gpsLocationInfo, Action<ResultData<object>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<object>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.SetGpsLocationConfig, null, gpsLocationInfo);
		}

		public void SetNTPInfo(Ntp config, Action<ResultData<int>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<int>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.SetNTPInfo, null, config);
		}

		public void SetNTPServiceInfo(NTPServiceInfo config, Action<ResultData<int>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<int>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.SetNTPServerState, null, config);
		}

		public void GetNTPServiceInfo(Action<ResultData<NTPServiceInfo>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<NTPServiceInfo>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetNTPServerState);
		}

		public void SetCorrectTimeConfig<SetResult>(CorrectTimeConfig config, Action<ResultData<SetResult>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<SetResult>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.SetCorrectTimeConfig, null, config);
		}

		public void CalibrateTime<SetResult>(TimeAndZone config, Action<ResultData<SetResult>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<SetResult>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.CalibrateTime, null, config);
		}

		public void SetZone<SetResult>(TimeAndZone config, Action<ResultData<SetResult>> callBack)
		{
			GatewayProtocol.Instance.PostAsync<SetResult>(result => callBack?.Invoke(result), DeviceModel, GatewayRequestUrl.SetZone, null, config);
		}
	}

	/// <summary>
	/// Returns null for anything that is not a DeviceModel or whose HTTPS entrance port is not 16674.
	/// </summary>
	internal class TimeManagerRepositoryFactory
	{
		public static ITimeMageManagerRepository? Create(BaseDeviceModel baseDeviceModel)
		{
			if (baseDeviceModel is DeviceModel deviceModel && deviceModel.TerminalEntrancePortHttps == 16674)
			{
				return new TimeManagerRepository(deviceModel);
			}
			return null;
		}
	}
}
