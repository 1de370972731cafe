/*
 * Holds two fixed HTTPS addresses of JSON host files, one for the login server and one for NTP.
 */
namespace Config
{
    public static class CommonRequestUrl
    {
        /// <summary>
        /// 新版的登录的服务器
        /// </summary>
        public const string BindCalranoServerUrl = "https://download.example/api_host/host.json";
        public const string NtpCalranoServerUrl = "https://download.example/api_host/ntp.json";
    }
}
