/*
 * Chooses the local upgrade repository for a device. A model that is not a DeviceModel yields
 * null, virtual devices get the demo repository, a TerminalEntrancePortHttps of 16674 gets the
 * gateway repository, and every other case gets the command repository.
 */
using Brireria.Core.Device.Control.Upgrade.Local;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;

namespace Brireria.Core.Device.Control.Upgrade
{
	/// <summary>
	/// 设备升级器工厂
	/// </summary>
	internal static  class UpgradeRepositoryFactory
	{
		/// <summary>
		/// 创建本地升级器,默认使用command升级
		/// </summary>
		public static IUpgradeRepository Create(BaseDeviceModel baseDeviceModel) 
		{
			if(baseDeviceModel is not DeviceModel deviceModel)
			{
                NLogHelper.LogInfo(LogModuleType.Upgrade, "UpgradeRepositoryFactory 设备类型不一致");
                return null;
            }

			if (deviceModel.DeviceType == DeviceType.VirtualDevice)
			{
				return new DemoUpgradeRepository(deviceModel);
			}

            // This is the same port test the OTA factory uses, so a device sent to the gateway
            // there is also sent to the gateway here.
            if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " UpgradeRepositoryFactory 网关");
                return new GatewayUpgradeRepository(deviceModel);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " UpgradeRepositoryFactory Command");
                return new CommandUpgradeRepository(deviceModel);
            }
        }
	}
}
