/*
 * Runs three OTA operations against a device's own HTTPS API service on port 16673: detecting the
 * latest version, reading the upgrade state, and starting an upgrade from a package URL. Each
 * method first requires a non-blank DeviceModel.Token; without one it reports error -1 and sends
 * no request. With a token, each sends a GET that carries the token as the Authorization header.
 * The response then becomes a ResultData that passes Data through on success or the response Code
 * on failure. Results come only through the callback, and the cloud package lookup is inherited
 * from the base class.
 */
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.Base.Utils.Helper;
using System.Net;
using System.Net.Http;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Control.Upgrade.Online
{
	
	internal class ApiServiceOtaUpgradeRepository : BaseOtaUpgradeRepository, IOtaUpgradeRespository
	{
		/// <summary>
		/// Shared by all three endpoints; each URL is built from the device IP address and this
		/// port.
		/// </summary>
		private const int PORT = 16673;
		private const string OTA_CHECK_VERSION_URL = "/terminal/extend/v1/api/system/ota/detectVersion";
		private const string OTA_GET_UPGRAGE_STATE = "/terminal/extend/v1/api/system/ota/checkUpgradeStatus";
		private const string OTA_SEND_UPGRADE = "/terminal/extend/v1/api/system/ota/upgradeForOta";

		public ApiServiceOtaUpgradeRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }


		/// <summary>
		/// 检查最新版本,定向拉取的过时接口,请使用获取升级包
		/// </summary>
		public void DetectVersion(Action<ResultData<OtaCheckVersionResult>> onResult)
		{
			// A null, empty or whitespace-only token ends the call here, so no request goes out
			// without authorization.
			if (string.IsNullOrWhiteSpace(DeviceModel.Token))
			{
				onResult?.Invoke(ResultData<OtaCheckVersionResult>.Error(-1));
				return;
			}
			string url = $"https://{DeviceModel.IpAddress}:{PORT}/{OTA_CHECK_VERSION_URL}";

			NetHttpClient netHttpClient = new NetHttpClient(new HttpClient());
			// Each call builds its own NetHttpClient over a fresh HttpClient, and the token is
			// sent unchanged as the Authorization value.
			netHttpClient.GetAsync<OtaCheckVersionResult>(url, new Dictionary<string, string> { { "Authorization", DeviceModel.Token } }, IOtaUpgradeRespository.DEFAULT_PARAMETER, null, (HttpResponseData<OtaCheckVersionResult> res) =>
			{
				if (res.IsSuccess)
				{
					onResult?.Invoke(ResultData<OtaCheckVersionResult>.Success(res.Data));
				}
				else
				{
					onResult?.Invoke(ResultData<OtaCheckVersionResult>.Error(res.Code));
				}
			});
		}


		/// <summary>
		/// 获取升级状态
		/// </summary>
		public void GetUpgradeState(Action<ResultData<OtaUpgradeState>> action)
		{
			if (string.IsNullOrWhiteSpace(DeviceModel.Token))
			{
				// The callback is invoked here without a null check, so callers of this method
				// must pass one.
				action.Invoke(ResultData<OtaUpgradeState>.Error(-1));
				return;
			}
			string url = $"https://{DeviceModel.IpAddress}:{PORT}/{OTA_GET_UPGRAGE_STATE}";
			// Goes through the shared HttpsProtocol instance, which takes the callback first and
			// then the URL, headers and query values.
			HttpsProtocol.Instance.GetAsync<OtaUpgradeState>((HttpResponseData<OtaUpgradeState> res) =>
			{
				if (res.IsSuccess)
				{
					action.Invoke(ResultData<OtaUpgradeState>.Success(res.Data));
				}
				else
				{
					action.Invoke(ResultData<OtaUpgradeState>.Error(res.Code));
				}
			}, url, new Dictionary<string, string> { { "Authorization", DeviceModel.Token } }, IOtaUpgradeRespository.DEFAULT_PARAMETER);
		}

		/// <summary>
		/// 发送OTA升级
		/// </summary>
		public void SendOtaUpgrade(string pageUrl, Action<ResultData<SendOtaUpgradeResult>> onResult)
		{
			if (string.IsNullOrWhiteSpace(DeviceModel.Token))
			{
				onResult?.Invoke(ResultData<SendOtaUpgradeResult>.Error(-1));
				return;
			}

			// The package URL is wrapped in the request object, which is then serialized to JSON.
			SendOtaUpgradeRequest sendOtaUpgradeRequest = new SendOtaUpgradeRequest(pageUrl);
			string param = iJsonConvert.SerializeObject(sendOtaUpgradeRequest);
			// The request JSON goes in the "param" query value.
			string url = $"https://{DeviceModel.IpAddress}:{PORT}/{OTA_SEND_UPGRADE}";

			NetHttpClient netHttpClient = new NetHttpClient(new HttpClient());

			// The only query value is the serialized request, not DEFAULT_PARAMETER as in the
			// other two calls.
			netHttpClient.GetAsync<SendOtaUpgradeResult>(url, new Dictionary<string, string> { { "Authorization", DeviceModel.Token } }, new Dictionary<string, string> { { "param", param } }, null, (HttpResponseData<SendOtaUpgradeResult> res) =>
			{
				if (res.IsSuccess)
				{
					onResult?.Invoke(ResultData<SendOtaUpgradeResult>.Success(res.Data));
				}
				else
				{
					onResult?.Invoke(ResultData<SendOtaUpgradeResult>.Error(res.Code));
				}
			});

		}
	}


}
