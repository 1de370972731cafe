/*
 * Chooses which OTA repository serves a device, or returns null when it cannot. The checks run in
 * order. A model that is not a DeviceModel yields null, and a virtual device gets the demo
 * repository. A device without SFConfig yields null. A device with neither UpgradeForOta nor
 * UpgProgressForOffline gets the base class, which offers only the cloud package lookup. Otherwise
 * GetOtaUpgradeRespository picks the gateway, HTTP server or API service repository. Callers must
 * handle a null result.
 */
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Core.Device.Control.Upgrade.Online;

namespace Brireria.Core.Device.Control.Upgrade
{
	
	/// <summary>
	/// 设备升级器工厂
	/// </summary>
  	internal static class OtaUpgradeRespositoryFactory
	{
		/// <summary>
		/// 创建OTA升级器
		/// 优先使用Http升级,备选使用ApiService升级
		/// </summary>
		public static BaseOtaUpgradeRepository Create(BaseDeviceModel baseDeviceModel)
		{
			if(baseDeviceModel is not DeviceModel deviceModel) 
			{
                NLogHelper.LogInfo(LogModuleType.Upgrade, "OtaUpgradeRespositoryFactory 设备型号不一致");
				return null;
            }

			if(deviceModel.DeviceType == DeviceType.VirtualDevice)
			{
				return new DemoOtaUpgradeRepository(deviceModel);
			}

            SupportedFunctionConfig sfConfig = deviceModel.SFConfig;

			if(sfConfig == null)
			{
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " OtaUpgradeRespositoryFactory 能力集为空");
                return null;
			}

			// Either capability flag on its own is enough to move on to a device-side repository.
			if(!sfConfig.ConfigInfo.UpgradeForOta
				&& !sfConfig.ConfigInfo.UpgProgressForOffline)
				{
                    NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " OtaUpgradeRespositoryFactory 不支持OTA升级 使用网关");
                    return new BaseOtaUpgradeRepository(deviceModel);
				}

			return GetOtaUpgradeRespository(sfConfig.ConfigInfo, deviceModel);
        }

		private static BaseOtaUpgradeRepository GetOtaUpgradeRespository(SFConfigInfo sFConfigInfo, DeviceModel deviceModel)
		{
            // The port test runs before the HttpServer flag, so a device on 16674 gets the gateway
            // repository even when HttpServer is set; the API service repository is the fallback.
            if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " OtaUpgradeRespositoryFactory 网关");
                return new GatewayOtaUpgradeRepository(deviceModel);
            }
            else if (sFConfigInfo.HttpServer)
            {
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " OtaUpgradeRespositoryFactory HttpServer");
                return new HttpServiceOtaUpgradeRepository(deviceModel);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Upgrade, deviceModel.Sn + " OtaUpgradeRespositoryFactory ApiService");
                return new ApiServiceOtaUpgradeRepository(deviceModel);
            }
        }

    }
}
