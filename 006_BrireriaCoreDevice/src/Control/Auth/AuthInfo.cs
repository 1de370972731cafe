using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Control.Auth
{
    /// <summary>
    /// Base type for connect outcomes; the caller tells them apart by their concrete type.
    /// </summary>
    public abstract class ConnectResult
    {
    }

    /// <summary>
    /// 防爆屏登录中
    /// </summary>
    public class ExplosionProofLogin : ConnectResult
    {
        /// <summary>
        /// 剩余时间
        /// </summary>
        public int WaitingTime { get; set; }
    }

    /// <summary>
    /// 权限校验失败
    /// </summary>
    public class PasswordFail : ConnectResult
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode { get; set; }
    }

    /// <summary>
    /// 认证失败
    /// </summary>
    public class AuthenticationFail : ConnectResult
    {

    }

    /// <summary>
    /// 已连接
    /// </summary>
    public class Connected : ConnectResult { }

    /// <summary>
    /// 获取固件版本失败
    /// </summary>
    public class GetVersionFail : ConnectResult
    {
    }

    /// <summary>
    /// 获取能力级失败
    /// </summary>
    public class GetSFConfigFail : ConnectResult
    {
    }

    /// <summary>
    /// 已登录
    /// </summary>
    public class Logined : ConnectResult { }

    /// <summary>
    /// 连接中
    /// </summary>
    public class Connecting : ConnectResult
    { }

    /// <summary>
    /// tcp连接失败
    /// </summary>
    public class ConnectTcpFail : ConnectResult
    {

    }
    /// <summary>
    /// 版本过低
    /// </summary>
    public class LowVersion : ConnectResult
    {

    }

    /// <summary>
    /// 不支持该地区
    /// </summary>
    public class UnSupportRegion : ConnectResult
    {

    }

    /// <summary>
    /// 其他失败
    /// </summary>
    public class OtherFail : ConnectResult
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int? ErrorCode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 连接成功
    /// </summary>
    public class ConnectSuccess(string sn, string user, string token, string password, bool autoLogin, FirmwareVersionInfo firmwareVersion, SupportedFunctionConfig sfConfig) : ConnectResult
    {
        /// <summary>
        /// Values are fixed at construction, so a successful login result cannot be changed later.
        /// </summary>
        public string Sn { get; } = sn;
        public string User { get; } = user;
        public string Token { get; } = token;
        /// <summary>
        /// Holds the plain password given by the caller, so handle and keep this object with care.
        /// </summary>
        public string Password { get; } = password;
        public bool AutoLogin { get; } = autoLogin;
        public FirmwareVersionInfo FirmwareVersion { get; } = firmwareVersion;
        public SupportedFunctionConfig SfConfig { get; } = sfConfig;
    }
}
