/*
 * Collects this machine's MAC addresses, IPv4 addresses and operating system description once,
 * then serves them from static fields. Each public getter checks the initialized flag and, on its
 * first call, runs InitializeCache, which fills all four cached values together under a lock by
 * calling the Internal methods. ClearCache resets every field and the flag, so the next getter
 * call gathers the data again. When the cache could not be filled, the getters return empty values
 * rather than null.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Brireria.Base.Log;

namespace Brireria.Base.TrackingPoint.Helper
{
    /// <summary>
    /// 系统信息辅助类
    /// 用于获取系统网络和硬件信息
    /// </summary>
    public static class SystemInfoHelper
    {
        /// <summary>
        /// 缓存的MAC地址列表
        /// </summary>
        private static List<string>? _cachedMacAddresses = null;
        
        /// <summary>
        /// 缓存的第一个MAC地址
        /// </summary>
        private static string? _cachedFirstMacAddress = null;
        
        /// <summary>
        /// 缓存的IP地址列表
        /// </summary>
        private static List<string>? _cachedIpAddresses = null;
        
        /// <summary>
        /// 缓存的操作系统信息
        /// </summary>
        private static string? _cachedOsInfo = null;
        
        /// <summary>
        /// 缓存锁
        /// </summary>
        private static readonly object _cacheLock = new object();
        
        /// <summary>
        /// 是否已初始化缓存
        /// </summary>
        private static bool _cacheInitialized = false;

        /// <summary>
        /// 初始化缓存
        /// </summary>
        private static void InitializeCache()
        {
            // Fast path that skips the lock once the cache has been filled.
            if (_cacheInitialized)
                return;

            lock (_cacheLock)
            {
                // Checked again inside the lock because another thread may have filled the cache
                // while this one was waiting.
                if (_cacheInitialized)
                    return;

                try
                {
                    // 预加载MAC地址
                    _cachedMacAddresses = GetMacAddressesInternal();
                    // The first MAC is the first entry in interface enumeration order. With no
                    // qualifying adapter it is an empty string.
                    _cachedFirstMacAddress = _cachedMacAddresses.Count > 0 ? _cachedMacAddresses[0] : string.Empty;

                    // 预加载IP地址
                    _cachedIpAddresses = GetIpAddressesInternal();

                    // 预加载操作系统信息
                    _cachedOsInfo = GetOperatingSystemInternal();

                    // Set only after every value is assigned. If an exception escapes, the flag
                    // stays false and the next getter call retries the whole load.
                    _cacheInitialized = true;
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.TrackingPoint, "初始化系统信息缓存失败", ex);
                }
            }
        }

        /// <summary>
        /// 清除缓存（如果需要强制刷新）
        /// </summary>
        public static void ClearCache()
        {
            // Uses the same lock as InitializeCache, so a reset cannot interleave with a load that
            // is in progress.
            lock (_cacheLock)
            {
                _cachedMacAddresses = null;
                _cachedFirstMacAddress = null;
                _cachedIpAddresses = null;
                _cachedOsInfo = null;
                _cacheInitialized = false;
            }
        }

        /// <summary>
        /// 获取本机所有MAC地址列表（使用缓存）
        /// </summary>
        /// <returns>MAC地址列表</returns>
        public static List<string> GetMacAddresses()
        {
            // Loads all cached values on first use. The other getters follow the same pattern, so
            // whichever getter runs first pays for the full load.
            if (!_cacheInitialized)
                InitializeCache();

            // Returns the cached list instance itself, so every caller shares one list until
            // ClearCache. The fallback covers a load that failed.
            return _cachedMacAddresses ?? new List<string>();
        }

        /// <summary>
        /// 内部方法：获取本机所有MAC地址列表
        /// </summary>
        /// <returns>MAC地址列表</returns>
        private static List<string> GetMacAddressesInternal()
        {
            var macAddresses = new List<string>();
            
            try
            {
                // Keeps adapters that are up, whose description does not contain "Virtual" in any
                // letter case, and that report a physical address.
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up 
                        && !nic.Description.Contains("Virtual", StringComparison.OrdinalIgnoreCase)
                        && !string.IsNullOrEmpty(nic.GetPhysicalAddress().ToString()));

                foreach (var nic in networkInterfaces)
                {
                    var physicalAddress = nic.GetPhysicalAddress();
                    // Skips an adapter whose address text is twelve zeros.
                    if (physicalAddress != null && physicalAddress.ToString() != "000000000000")
                    {
                        // PhysicalAddress.ToString yields hex digits without separators, so a
                        // six-byte address passes FormatMacAddress unchanged.
                        var macAddress = FormatMacAddress(physicalAddress.ToString());
                        if (!string.IsNullOrEmpty(macAddress))
                        {
                            macAddresses.Add(macAddress);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here keeps whatever addresses were collected before it, and
                // InitializeCache caches that partial list.
                NLogHelper.LogError(LogModuleType.TrackingPoint, "获取MAC地址失败", ex);
            }

            return macAddresses;
        }

        /// <summary>
        /// 获取第一个MAC地址（用于数据库存储，使用缓存）
        /// </summary>
        /// <returns>第一个MAC地址</returns>
        public static string GetFirstMacAddress()
        {
            if (!_cacheInitialized)
                InitializeCache();

            // Empty when no adapter qualified or when no load has succeeded.
            return _cachedFirstMacAddress ?? string.Empty;
        }

        /// <summary>
        /// 获取本机IP地址列表（使用缓存）
        /// </summary>
        /// <returns>IP地址列表</returns>
        public static List<string> GetIpAddresses()
        {
            if (!_cacheInitialized)
                InitializeCache();

            return _cachedIpAddresses ?? new List<string>();
        }

        /// <summary>
        /// 内部方法：获取本机IP地址列表
        /// </summary>
        /// <returns>IP地址列表</returns>
        private static List<string> GetIpAddressesInternal()
        {
            var ipAddresses = new List<string>();
            
            try
            {
                // Loopback adapters are excluded here, and loopback addresses are filtered again
                // per address below.
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up
                        && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var nic in networkInterfaces)
                {
                    var ipProperties = nic.GetIPProperties();
                    if (ipProperties?.UnicastAddresses != null)
                    {
                        foreach (var address in ipProperties.UnicastAddresses)
                        {
                            // Only IPv4 addresses are kept. IPv6 unicast addresses on the same
                            // adapter are ignored.
                            if (address.Address.AddressFamily == AddressFamily.InterNetwork
                                && !IPAddress.IsLoopback(address.Address))
                            {
                                ipAddresses.Add(address.Address.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As with MAC addresses, the addresses gathered before the failure are still
                // returned and cached.
                NLogHelper.LogError(LogModuleType.TrackingPoint, "获取IP地址失败", ex);
            }

            return ipAddresses;
        }

        /// <summary>
        /// 获取操作系统信息（使用缓存）
        /// </summary>
        /// <returns>操作系统信息字符串</returns>
        public static string GetOperatingSystem()
        {
            if (!_cacheInitialized)
                InitializeCache();

            return _cachedOsInfo ?? string.Empty;
        }

        /// <summary>
        /// 内部方法：获取操作系统信息
        /// </summary>
        /// <returns>操作系统信息字符串</returns>
        private static string GetOperatingSystemInternal()
        {
            // OSDescription is tried first. If reading it throws, the Environment.OSVersion text
            // is returned instead.
            try
            {
                // 获取详细的操作系统描述
                var osDescription = System.Runtime.InteropServices.RuntimeInformation.OSDescription;

                // 返回完整的系统信息，例如：Microsoft Windows 10.0.26100
                return osDescription;
            }
            catch
            {
                // 如果无法获取详细信息，返回基本的操作系统版本
                return Environment.OSVersion.ToString();
            }
        }

        /// <summary>
        /// 格式化MAC地址（统一格式）
        /// </summary>
        /// <param name="macAddress">原始MAC地址</param>
        /// <returns>格式化后的MAC地址</returns>
        private static string FormatMacAddress(string macAddress)
        {
            // Accepts only text that is exactly twelve characters long after dashes and colons are
            // removed. For example, "AA-BB-CC-DD-EE-FF" has 17 characters and becomes
            // "AABBCCDDEEFF". An eight-byte address rendered as sixteen hex digits gives an empty
            // string, which GetMacAddressesInternal then skips.
            if (string.IsNullOrEmpty(macAddress) || macAddress.Length < 12)
                return string.Empty;

            // 移除分隔符
            var formatted = macAddress.Replace("-", "").Replace(":", "");
            
            // 确保只有12个字符
            if (formatted.Length != 12)
                return string.Empty;

            // 返回无分隔符格式
            return formatted;
        }
    }
}
