using Brireria.Core.Device.Control.Tools.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.Tools
{
	/// <summary>
	/// Utility settings of a terminal (USB debugging, 485 serial port, player service, installed
	/// applications) read and written through the player's gateway.
	/// </summary>
	public class ToolsRepository : BaseRepository, IToolsRepository
	{
		public ToolsRepository(DeviceModel deviceModel) : base(deviceModel)
		{
		}

		public void GetADBStateInfo(Action<ResultData<ADBModel>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<ADBModel>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvGetOTGUSBState);
		}

		public void SetADBStateInfo(ADBModel reqData, Action<ResultData<ADBModel>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<ADBModel>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvSetOTGUSBState, null, reqData);
		}

		public void GetSerial485StateInfo(Action<ResultData<Serial485Model>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<Serial485Model>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvGet485State);
		}

		public void SetSerial485StateInfo(Serial485Model reqData, Action<ResultData<Serial485Model>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<Serial485Model>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvSet485State, null, reqData);
		}

		public void GetPlayServiceListInfo(Action<ResultData<PlayServiceListModel>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<PlayServiceListModel>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetPlayServiceState);
		}

		public void StartPlayServiceInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<PlayServiceSetModel>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetPlayServiceStateStart, null, reqData);
		}

		public void StopPlayServiceInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<PlayServiceSetModel>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetPlayServiceStateStop, null, reqData);
		}

		public void GetInstalledSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<InstalledAppInfoList>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetInstalledSoftwareInfo);
		}

		public void GetRunningSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<InstalledAppInfoList>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetRunningSoftwareInfo);
		}

		public void RunSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.RunSoftware, null, reqData);
		}

		public void StopSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.StopSoftware, null, reqData);
		}

		public void UninstallSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.UnInstallSoftware, null, reqData);
		}
	}

	/// <summary>
	/// Returns null for anything that is not a DeviceModel or whose HTTPS entrance port is not 16674.
	/// </summary>
	internal class IToolsRepositoryFactory
	{
		public static IToolsRepository? Create(BaseDeviceModel baseDeviceModel)
		{
			if (baseDeviceModel is DeviceModel deviceModel && deviceModel.TerminalEntrancePortHttps == 16674)
			{
				return new ToolsRepository(deviceModel);
			}
			return null;
		}
	}
}
