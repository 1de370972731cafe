using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.ScreenStatus
{
	/// <summary>
	/// Reads and writes the screen work mode, on/off state and timed on/off schedule through the
	/// player's gateway; every call reports only through its callback.
	/// </summary>
	public class ScreenStatusRepository : BaseRepository, IScreenStatusRepository
	{
		public ScreenStatusRepository(DeviceModel deviceModel) : base(deviceModel)
		{
		}

		public void GetModel(Action<ResultData<ScreenStatusMode>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<ScreenStatusMode>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvGetScreenPowerMode);
		}

		public void SetModel(ScreenStatusMode model, Action<ResultData<ScreenStatusMode>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<ScreenStatusMode>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvSetScreenPowerMode, null, model);
		}

		public void GetScreenState(Action<ResultData<ScreenStatusData>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<ScreenStatusData>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvGetScreenPowerState);
		}

		public void SetScreenState(ScreenStatusData state, Action<ResultData<ScreenStatusData>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<ScreenStatusData>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvSetScreenPowerState, null, state);
		}

		public void GetTimingScreenState(Action<ResultData<ScreenStatusSolution>> onResult)
		{
			GatewayProtocol.Instance.GetAsync<ScreenStatusSolution>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvGetScreenPowerPolicy);
		}

		public void SetTimingScreenState(ScreenStatusSolution solution, Action<ResultData<object>> onResult)
		{
			GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.nvSetScreenPowerPolicy, null, solution);
		}
	}

	/// <summary>
	/// Returns null for anything that is not a DeviceModel or whose HTTPS entrance port is not 16674.
	/// </summary>
	internal class ScreenStatusRepositoryFactory
	{
		public static IScreenStatusRepository? Create(BaseDeviceModel baseDeviceModel)
		{
			if (baseDeviceModel is DeviceModel deviceModel && deviceModel.TerminalEntrancePortHttps == 16674)
			{
				return new ScreenStatusRepository(deviceModel);
			}
			return null;
		}
	}
}
