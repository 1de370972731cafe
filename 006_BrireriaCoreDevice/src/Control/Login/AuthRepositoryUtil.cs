/*
 * Helpers used around device login. They pick the supported-function config for a firmware version
 * and turn a failed login response into a ConnectResult. Firmware at or above a threshold gets its
 * config from the caller's callback, while older firmware gets a built-in config. Every login
 * outcome is passed through the caller's onConnectResult, and its return value is handed back.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Login
{
    internal static class AuthRepositoryUtil
    {
        public const int DEFAULTVERSION = 10300;
        public const string DEFAULTVERSIONSTR = "V1.3.0";


        public const int JTDEFAULTVERSION = 10700;
        public const string JTDEFAULTVERSIONSTR = "V1.6.0";
        public const int GATEWAYLOGINTYPE = 9;
        public const int EXPLOSIONPROOFCODEV2 = 16;
        public const int EXPLOSIONPROOFCODE = 17;
        public const int PASSWORDFAILCODE = 24;
        public const int LOW_VERSION_CODE = 69;

        /// <summary>
        /// JT firmware is recognised by a JT100 product name or a JT- prefix in the main version;
        /// the prefix is stripped and the threshold rises to 10700. For example, JT-1.7.0 becomes
        /// 1.7.0, or 10700, so getSFConfig runs, while JT-1.6.5 gives 10605 and falls to the JT
        /// defaults. Non-JT firmware below 10300 gets a bare config named V1.3.0.
        /// </summary>
        public static SupportedFunctionConfig GetSupportFunConfig(FirmwareVersionInfo firmwareVersionInfo, Func<SupportedFunctionConfig> getSFConfig)
        {
            int defaultVersion = DEFAULTVERSION;
            string mainVersion = firmwareVersionInfo.TerminalMainVersion;
            bool containsJT = false;
            if (firmwareVersionInfo.ProductName.Contains("JT100") || mainVersion.Contains("JT-"))
            {
                defaultVersion = JTDEFAULTVERSION;
                mainVersion = mainVersion.Replace("JT-", "");
                containsJT = true;
            }
            if (GetIntVersion(mainVersion) >= defaultVersion)
            {
                return getSFConfig.Invoke();
            }
            if (containsJT)
            {
                return GetJTDefaultConfig();
            }
            return new SupportedFunctionConfig(DEFAULTVERSIONSTR);
        }

        /// <summary>
        /// Fixed feature set for older JT firmware: networking and custom resolution on, while
        /// care, calrano, playlog, APN and radio-frequency management are off.
        /// </summary>
        private static SupportedFunctionConfig GetJTDefaultConfig()
        {
            return new SupportedFunctionConfig(JTDEFAULTVERSIONSTR)
            {
                ConfigInfo = new SFConfigInfo
                {
                    Care = false,
                    Calrano = false,
                    Playlog = false,
                    CustomResolution = true,
                    Network = new Model.Device.Network()
                    {
                        IsSupport = true,
                        Wifi = true,
                        Wired = true,
                        AP = true,
                        Mobile = true,
                        Apn = false
                    },
                    RadioFrequencyManage = new Model.Device.RadioFrequencyManage()
                    {
                        IsSupport = false,
                        IsSupportLoraInfo = false,
                        IsSupportProduct = false
                    },
                    Resolution = new Model.Device.Resolution()
                    {
                        IsSupport = true,
                        CustomResolution = true
                    }
                }
            };
        }

        private static int GetIntVersion(string version)
        {
            // Encodes major.minor.patch as major*10000 + minor*100 + patch, so 1.3.0 gives 10300.
            // With fewer than three parts the result is DEFAULTVERSION, which passes the non-JT
            // check but fails the JT one. Parts that are not integers make Convert.ToInt32 throw.
            string[] values = version.Split(new char[1] { '.' });
            if (values.Length > 2)
            {
                return Convert.ToInt32(values[0]) * 10000 + Convert.ToInt32(values[1]) * 100 + Convert.ToInt32(values[2]);
            }
            return DEFAULTVERSION;
        }

        public static ConnectResult HandleLoginFailure(ResultData<LoginResponseData> loginResponse, Func<ConnectResult, ConnectResult> onConnectResult)
        {
            // The branches are checked in this order and the first match wins. A response whose
            // Data is neither validated nor logged in is therefore a password failure even when
            // its code is 16 or 17. If the password or explosion-proof payload deserializes to
            // null, the chain ends and OtherFail carries the response code and message.
            if (loginResponse.Code == PASSWORDFAILCODE)
            {
                var passwordData = iJsonConvert.DeserializeObject<PasswordFailData>(loginResponse.OriginalData);
                if (passwordData != null)
                {
                    return onConnectResult.Invoke(new PasswordFail() { ErrorCode = passwordData.encrypt });
                }
            }
            else if (loginResponse.Code == LOW_VERSION_CODE)
            {
                return onConnectResult.Invoke(new LowVersion());
            }
            else if (loginResponse.Data != null && !loginResponse.Data.validition && !loginResponse.Data.logined)
            {
                return onConnectResult.Invoke(new PasswordFail() { ErrorCode = loginResponse.Data.encrypt });
            }
            else if (loginResponse.Code == EXPLOSIONPROOFCODE || loginResponse.Code == EXPLOSIONPROOFCODEV2)
            {
                var jsonData = iJsonConvert.DeserializeObject<ExplosionProofLoginData>(loginResponse.OriginalData);
                if (jsonData != null)
                {
                    return onConnectResult.Invoke(new ExplosionProofLogin() { WaitingTime = jsonData.mRemainTime });
                }
            }
            else if (loginResponse.Data != null && !loginResponse.Data.logined && loginResponse.Data.validition)
            {
                return onConnectResult.Invoke(new Logined());
            }
            return onConnectResult.Invoke(new OtherFail() { ErrorCode = loginResponse.Code, ErrorMessage = loginResponse.OriginalMessage });
        }
    }
}
