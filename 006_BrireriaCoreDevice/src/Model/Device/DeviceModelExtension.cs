/*
 * Answers capability questions about a DeviceModel: whether its firmware version passes a
 * per-family threshold, which optional functions its SFConfig reports, whether its model ID allows
 * screen-config retrieval, and whether its version lists the app's current region. It also makes a
 * member-wise copy and derives an HTTPS URL and an FTP password from the device's address, port,
 * Sn and Key. The product-family tests build on each other. IsJtDevice is
 * GetIsSupportProtocolDebugging, and IsTbDevice excludes both TU and JT. IsSupport tries TU, JT
 * and TB in that order, so changing one predicate moves devices between version thresholds.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Auth;
using Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;

namespace brireria.Core.Device.Model.Device
{
    public static class DeviceModelExtension
    {
        /// <summary>
        /// Model IDs reported as not supporting screen-config retrieval;
        /// IsSupportScreenConfigFromModelId tests membership in this list.
        /// </summary>
        private static readonly List<int> IsNotSupportScreenConfigModelIds = [38410, 38411, 38444, 38451, 38453];
        /// <summary>
        /// Each listed member is assigned from the source, so reference-typed members end up shared
        /// with it rather than duplicated. Any DeviceModel member not listed in the initializer
        /// keeps its default in the copy, so a member added to DeviceModel must also be added here.
        /// </summary>
        public static DeviceModel Copy(this DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                throw new ArgumentNullException("deviceModel");
            }
            return new DeviceModel
            {
                ProductName = deviceModel.ProductName,
                Platform = deviceModel.Platform,
                Sn = deviceModel.Sn,
                ScreenWidth = deviceModel.ScreenWidth,
                ScreenHeight = deviceModel.ScreenHeight,
                AliasName = deviceModel.AliasName,
                Key = deviceModel.Key,
                FtpPort = deviceModel.FtpPort,
                TcpPort = deviceModel.TcpPort,
                SyssetFtpPort = deviceModel.SyssetFtpPort,
                SyssetTcpPort = deviceModel.SyssetTcpPort,
                TerminalEntrancePortHttps = deviceModel.TerminalEntrancePortHttps,
                TerminalEntrancePortWebSocket = deviceModel.TerminalEntrancePortWebSocket,
                ModelId = deviceModel.ModelId,
                Privacy = deviceModel.Privacy,
                IpAddress = deviceModel.IpAddress,
                Token = deviceModel.Token,
                Password = deviceModel.Password,
                TimeOfDiscovery = deviceModel.TimeOfDiscovery,
                DeviceGroupId = deviceModel.DeviceGroupId,
                OrderIndex = deviceModel.OrderIndex,
                IsAppointIp = deviceModel.IsAppointIp,
                CreatedTime = deviceModel.CreatedTime,
                UpdateTime = deviceModel.UpdateTime,
                AutoLogin = deviceModel.AutoLogin,
                Status = deviceModel.Status,
                Version = deviceModel.Version,
                SFConfig = deviceModel.SFConfig,
                user = deviceModel.user,
                TrafficPort = deviceModel.TrafficPort,
                IsBizLogicConnected = deviceModel.IsBizLogicConnected,
                IsSyssetConnected = deviceModel.IsSyssetConnected,
                IpBeans = deviceModel.IpBeans,
                DisplayWidth = deviceModel.DisplayWidth,
                DisplayHeight = deviceModel.DisplayHeight,
                MaxWidth = deviceModel.MaxWidth,
                DeviceType = deviceModel.DeviceType
            };
        }
        /// <summary>
        /// 是否支持获取屏幕配置
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool IsSupportScreenConfigFromModelId(this DeviceModel deviceModel)
        {
            // ModelId 38410 gives false, and any ID not in the list, such as 38412, gives true.
            // deviceModel must not be null.
            return !IsNotSupportScreenConfigModelIds.Contains(deviceModel.ModelId);
        }
        /// <summary>
        /// 检查设备是否支持
        /// - 阈值1: 提货机 大于等于 1.6.0
        /// - 阈值2: 停车场 大于等于 1.15.0
        /// - 阈值3: 考立得 大于等于 4.7.4
        /// </summary>
        /// <param name="deviceModel"></param>
        public static bool IsSupport(this DeviceModel deviceModel)
        {
            // Without a device or its Version there is no SystemVersionName to compare, so the
            // device counts as unsupported.
            if (deviceModel == null || deviceModel.Version == null)
            {
                return false;
            }
            // Only a TerminalEntrancePortHttps of exactly 16674 passes. Any other value, including
            // 0, is logged and rejected before the version is examined.
            if (deviceModel.TerminalEntrancePortHttps != 16674)
            {
                NLogHelper.LogInfo($"unsupport deviceModel.TerminalEntrancePortHttps = {deviceModel.TerminalEntrancePortHttps}");
                return false;
            }
            var systemVersion = deviceModel.Version.SystemVersionName;
            // Order matters: a TU device is never tested as JT, so a TU device that also reports
            // Protocol_Debugging is held to 1.6.0, not 1.15.0.
            if (IsTuDevice(deviceModel))
            {
                return StringHelper.IsVersionGreater(systemVersion, "1.6.0");
            }
            if (IsJtDevice(deviceModel))
            {
                return StringHelper.IsVersionGreater(systemVersion, "1.15.0");
            }
            if (IsTbDevice(deviceModel))
            {
                return StringHelper.IsVersionGreater(systemVersion, "4.7.4");
            }
            // Devices outside the three families are accepted after logging. The log shows
            // SystemVersion, while the comparisons above use SystemVersionName.
            NLogHelper.LogInfo($"unsupport 其他情况 {deviceModel.Sn} {deviceModel.ProductName} {deviceModel.Version.SystemVersion}");
            return true;
        }
        /// <summary>
        /// 是否支持调试功能变量配置
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool GetIsSupportProtocolDebugging(this DeviceModel deviceModel)
        {
            // When SFConfig is present, only the reported Protocol_Debugging flag counts; the name
            // prefix is a fallback used only when SFConfig is null. For example, ProductName
            // "jt100" with no SFConfig gives true, because the prefix test ignores case. The same
            // name with an SFConfig whose flag is false gives false.
            return (deviceModel.SFConfig != null && deviceModel.SFConfig.ConfigInfo.Traffic.Protocol_Debugging) 
                || (deviceModel.SFConfig == null && deviceModel.ProductName.StartsWith("JT", StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// 是否支持监播功能变量配置
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool GetIsSupportMonitoringControl(this DeviceModel deviceModel)
        {
            // There is no name fallback here, so a null SFConfig always gives false.
            return deviceModel.SFConfig != null && deviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control;
        }
        public static string GetImageUrl(this DeviceModel deviceModel, string remotePath)
        {
            // remotePath is appended after a single slash without escaping, so a remotePath that
            // starts with '/' produces a double slash.
            return $"https://{deviceModel.IpAddress}:{deviceModel.TerminalEntrancePortHttps}/{remotePath}";
        }
        public static string? GetFtpPassword(this DeviceModel deviceModel)
        {
            // The password is the last eight characters of Sn, or Sn left-padded with '0' to eight
            // characters, then "@" and Key. For example, Sn "AB1234567890" gives "34567890@" plus
            // Key, and Sn "12345" gives "00012345@" plus Key. Any exception, such as one from a
            // null Sn, is logged and null is returned.
            string? password = null;
            try
            {
                var sn = deviceModel.Sn;
                if (sn.Length >= 8)
                {
                    sn = sn.Substring(sn.Length - 8, 8);
                }
                else
                {
                    sn = sn.PadLeft(8, '0');
                }
                password = sn + "@" + deviceModel.Key;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.BizNetwork, deviceModel.Sn + " GetFtpPassword Ex", ex);
            }
            return password;
        }
        public static bool IsTuDevice(this DeviceModel deviceModel)
        {
            // Prefixes are tested case-sensitively. A null SFConfig makes the flag test false
            // through ?? false, but ProductName itself must be non-null.
            return deviceModel.ProductName.StartsWith("TU") || deviceModel.ProductName.StartsWith("TV") || (deviceModel.SFConfig?.ConfigInfo.TU_PRODUCT ?? false);
        }
        public static bool IsJtDevice(this DeviceModel deviceModel)
        {
            // JT membership is defined by the protocol-debugging capability, so a device whose
            // SFConfig reports Protocol_Debugging is treated as JT whatever its name.
            return deviceModel.GetIsSupportProtocolDebugging();
        }

        public static bool IsTbDevice(this DeviceModel deviceModel)
        {
            // Only names starting with an uppercase "T" qualify, minus TU and JT devices. "TB60"
            // without the debugging flag is TB; "TU15" is not.
            return deviceModel.ProductName.StartsWith("T") && IsTuDevice(deviceModel) == false && IsJtDevice(deviceModel) == false;
        }
        /// <summary>
        /// 是否支持HDMI IN
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool IsHDMIInSupport(this DeviceModel deviceModel)
        {
            // A null SFConfig gives false, and every call logs the result.
            var b = deviceModel.SFConfig?.ConfigInfo.PlayManager.MediaHdmi ?? false;
            NLogHelper.LogInfo($"IsHDMIInSupport {deviceModel.Sn} {b}");
            return b;
        }
        /// <summary>
        /// 是否支持真实分辨率显示
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool IsRealScreenResolutionSupport(this DeviceModel deviceModel)
        {
            // Uses the same null handling and per-call logging as IsHDMIInSupport.
            var b = deviceModel.SFConfig?.ConfigInfo.ScreenConfig.RealScreenResolution ?? false;
            NLogHelper.LogInfo($"IsRealScreenResolutionSupport {deviceModel.Sn} {b}");
            return b;
        }
        public static bool IsSupportCurrentRegion(this DeviceModel device)
        {
            // No Version or no SupportRegion list means no restriction, so the result is true. A
            // "GLOBAL" entry allows every language; otherwise the region derived from
            // CommonAppConfig.AppCurrentLanguage must appear in the list. An empty list matches
            // neither test and gives false.
            var regions = device.Version?.SupportRegion;
            if (regions != null)
            {
                if (regions.Any(x => x.Region == "GLOBAL"))
                {
                    return true;
                }
                else
                {
                    return regions.Any(x => x.Region == CommonAppConfig.AppCurrentLanguage.GetRegion());
                }
            }
            return true;
        }
    }
}
