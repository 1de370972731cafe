/*
 * Asks a cloud gateway for the upgrade package that matches a device, and defines the JSON request
 * and response shapes for that exchange. GetOnlineUpgradePackage builds the gateway URL from the
 * given node and derives a version from the device's system version. It then posts a
 * GetUpgradePackageRequest through HttpsProtocol and reports success only when the reply holds a
 * non-blank package Url. The method is virtual, so derived OTA repositories can replace it;
 * UpgradePackageInfo only wraps a returned result.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Base.Log;

namespace Brireria.Core.Device.Control.Upgrade.Online
{

	/// <summary>
	/// 基础的Ota升级仓储基类 主要提供云端获取升级包接口
	/// </summary>
	public class BaseOtaUpgradeRepository : BaseRepository
    {
		private const string ONLINE_UPGRADE_PACKAGE_URL = "https://{0}/gateway/apis?calrano=djEvd2ViLWJhY2tlbmQtc2VydmljZS91cGdyYWRlL2RldGVjdA==";
        private const string DEFAULT_OPERATINGSYSTEM = "Android";
        private const string DEFAULT_VERSION_PREFIX = "V";
        private const string DEFAULT_UPGRADE_PACKAGE_TYPE = "3";

        public BaseOtaUpgradeRepository(DeviceModel deviceModel) : base(deviceModel) { }

		/// <summary>
		/// 在线拉取升级包信息
		/// </summary>
		public virtual void GetOnlineUpgradePackage(string node , Action<ResultData<GetUpgradePackageResult>> getUpgradePackageResultAction)
		{
			string url = string.Format(ONLINE_UPGRADE_PACKAGE_URL, node);
			// Splitting on 'V' keeps only the text between the first and second 'V'. "V1.2.3"
			// gives ["", "1.2.3"] and the request version "V1.2.3", while "AV1.0V2" gives "1.0"
			// and the version "V1.0".
			var versionArray = DeviceModel.Version?.SystemVersion?.Split('V');
			
			// A null Version or SystemVersion, or a value with no 'V', gives fewer than two parts;
			// the serial and raw value are logged, error -1 is returned, and no request is sent.
			if (versionArray == null || versionArray.Length < 2)
			{
				NLogHelper.LogInfo( DeviceModel.Sn + " 获取设备版本失败:" + DeviceModel.Version?.SystemVersion);
                getUpgradePackageResultAction.Invoke( ResultData<GetUpgradePackageResult>.Error(-1));
				return;
			}

			// ProductName fills the request's deviceModel field, while the operating system
			// "Android" and the package type "3" are fixed.
			GetUpgradePackageRequest getUpgradePackageRequest = new GetUpgradePackageRequest(DeviceModel.ProductName, DeviceModel.Platform, DEFAULT_OPERATINGSYSTEM, DEFAULT_VERSION_PREFIX + versionArray[1], DEFAULT_UPGRADE_PACKAGE_TYPE, DeviceModel.Sn);
			HttpsProtocol.Instance.PostAsync<GetUpgradePackageResult>(result =>
			{
				// A successful reply with no data or a blank Url is still treated as a failure,
				// and that failure carries whatever code the reply held.
				if(result.IsSuccess && result.Data != null && !string.IsNullOrWhiteSpace(result.Data.Url))
				{
					getUpgradePackageResultAction.Invoke(ResultData<GetUpgradePackageResult>.Success(result.Data));
                    return;
                }
				 getUpgradePackageResultAction.Invoke(ResultData<GetUpgradePackageResult>.Error(result.Code));
            },url,null,null, getUpgradePackageRequest);
		}
	}

	public class UpgradePackageInfo
    {
		public UpgradePackageInfo(GetUpgradePackageResult getUpgradePackageResult)
        {
			GetUpgradePackageResult1 =  getUpgradePackageResult;
        }

		public GetUpgradePackageResult GetUpgradePackageResult1 { get; set; }
	}

	public class GetUpgradePackageRequest
    {
		public GetUpgradePackageRequest(string deviceModel, string platform, string operatingSystem, string version, string upgradePackageType, string sn)
        {
			DeviceModel = deviceModel ;
			Platform = platform ;
			OperatingSystem = operatingSystem ;
			Version = version ;
			UpgradePackageType = upgradePackageType ;
			Sn = sn ;
		}

		[JsonProperty("deviceModel")]
		public string DeviceModel { get; set; }

		[JsonProperty("platform")]
		public string Platform { get; set; }

		[JsonProperty("operatingSystem")]
		public string OperatingSystem { get; set; }

		[JsonProperty("version")]
		public string Version { get; set; }

		[JsonProperty("upgradePackageType")]
		public string UpgradePackageType { get; set; }

		[JsonProperty("sn")]
		public string Sn { get; set; }
	}


	/// <summary>
	/// Fields missing from the reply keep these defaults, so lists and strings start out empty
	/// rather than null.
	/// </summary>
	public class GetUpgradePackageResult
	{
		/// <summary>
		/// The same value that requests send as upgradePackageType.
		/// </summary>
		public const string SYSTEM_PACKAGE = "3";

		[JsonProperty("deviceModels")]
		public List<DeviceModels> DeviceModels { get; set; } = new List<DeviceModels>();

		[JsonProperty("platforms")]
		public List<string> Platforms { get; set; } = new List<string>();

		[JsonProperty("operatingSystems")]
		public List<string> OperatingSystems { get; set; } = new List<string>();

		[JsonProperty("version")]
		public string Version { get; set; } = string.Empty;

		[JsonProperty("packageType")]
		public string PackageType { get; set; } = string.Empty;

		/// <summary>
		/// A reply without upgradePackageType therefore counts as a system package.
		/// </summary>
		[JsonProperty("upgradePackageType")]
		public string UpgradePackageType { get; set; } = SYSTEM_PACKAGE;

		[JsonProperty("url")]
		public string Url { get; set; } = string.Empty;

		[JsonProperty("versionDescription")]
		public UGDescription VersionDescription { get; set; } = new UGDescription();

		[JsonProperty("upgradeType")]
		public string UpgradeType { get; set; } = string.Empty;

		[JsonProperty("checksum")]
		public Checksum Checksum { get; set; } = new Checksum();

		[JsonProperty("size")]
		public int Size { get; set; }

		/// <summary>
		/// Computed by exact string comparison with SYSTEM_PACKAGE and left out of JSON.
		/// </summary>
		[JsonIgnore]
		public bool IsSystemPackage => UpgradePackageType == SYSTEM_PACKAGE;
	}
}
