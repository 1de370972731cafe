/*
 * Declares connecting to and disconnecting from a device, plus reading and changing screen user
 * info and passwords through GatewayProtocolCallBack callbacks.
 */
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.Login
{
	public interface IAuthRepository
	{
		/// <summary>
		/// Connect blocks until it has a ConnectResult, while ConnectAsync returns a Task of one;
		/// both default the username to DEFAULTUSERNAME.
		/// </summary>
		ConnectResult Connect(bool autoLogin,string password, string username = DEFAULTUSERNAME, bool isRetry = false, int retryCount = 0);

		Task<ConnectResult> ConnectAsync(bool autoLogin, string password, string username = DEFAULTUSERNAME, bool isRetry = false, int retryCount = 0);

		void GetScreenUserInfo(GatewayProtocolCallBack<ScreenUserInfo> callback);

		void ModifyScreenUserInfo(GatewayProtocolCallBack<object> callback, ScreenInfo screenInfo);

		void ChangePwd(GatewayProtocolCallBack<object> callBack, ChangePwdReqData reqData);

		void DisConnect();

		/// <summary>
		/// Can serve as the optional parameter default above because it is a compile-time constant.
		/// </summary>
		const string DEFAULTUSERNAME = "admin";
	}
}
