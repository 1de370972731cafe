using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.Reboot
{
	/// <summary>
	/// Returns null for anything that is not a DeviceModel or whose HTTPS entrance port is not 16674.
	/// </summary>
	internal class RebootRepositoryFactory
	{
		public static IRebootRepository? Create(BaseDeviceModel baseDeviceModel)
		{
			if (baseDeviceModel is DeviceModel deviceModel && deviceModel.TerminalEntrancePortHttps == 16674)
			{
				return new RebootRepository(deviceModel);
			}
			return null;
		}
	}
}
