/*
 * Checks whether a device's IPv4 address falls within the subnet of any local non-loopback
 * adapter, and raises OnSubnetChanged when the set of local subnets changes.
 * GetNetworkInterfaceInfo collects (address, mask) pairs from adapters that are up, and both the
 * device check and HasSubnetChanged turn each pair into a network address by ANDing each byte with
 * its mask. StartMonitoring caches the current pairs and subscribes to
 * NetworkChange.NetworkAddressChanged. Each event goes through a 500 ms ActionDebouncer to
 * CheckSubnetChangeDebounced, which reads the adapters again, compares the subnet sets with the
 * cache, and replaces the cache and raises the event only when they differ. _networkChangeLock
 * guards the monitoring flag, the debouncer and the cache.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;

namespace Brireria.Base.Network
{
    /// <summary>
    /// 子网检测助手类 - 负责检测设备IP是否在本机网卡所在网段中
    /// </summary>
    public class SubnetHelper : IDisposable
    {
        #region 属性

        /// <summary>
        /// 当前缓存的网络接口信息
        /// </summary>
        private List<(IPAddress ipAddress, IPAddress subnetMask)> _cachedNetworkInterfaces = new();

        /// <summary>
        /// 网络变化处理锁
        /// </summary>
        private readonly object _networkChangeLock = new object();

        /// <summary>
        /// 网络变化防抖动处理器
        /// </summary>
        private ActionDebouncer<object> _actionDebouncer = new ActionDebouncer<object>(TimeSpan.FromMilliseconds(500));

        /// <summary>
        /// 是否正在监听网络变化
        /// </summary>
        private bool _isMonitoring = false;

        #endregion

        #region 网络变化事件

        /// <summary>
        /// 子网变化事件
        /// </summary>
        public event EventHandler? OnSubnetChanged;

        #endregion

        #region 网络接口获取

        /// <summary>
        /// 获取本机所有有效网卡的IP地址和子网掩码
        /// </summary>
        /// <returns>网络接口信息列表</returns>
        public static List<(IPAddress ipAddress, IPAddress subnetMask)> GetNetworkInterfaceInfo()
        {
            // Enumeration failures are logged, and whatever was collected before the exception is
            // returned, so callers get a list that may be partial or empty but is never null.
            var networkInterfaces = new List<(IPAddress ipAddress, IPAddress subnetMask)>();

            try
            {
                // Adapters that are down or loopback are dropped, so a disconnected adapter
                // contributes nothing.
                var networkAdapters = from nic in NetworkInterface.GetAllNetworkInterfaces()
                                      where nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                      select nic;

                foreach (NetworkInterface adapter in networkAdapters)
                {
                    IPInterfaceProperties iPInterfaceProperties = adapter.GetIPProperties();

                    if (iPInterfaceProperties?.UnicastAddresses != null)
                    {
                        foreach (UnicastIPAddressInformation ipInformation in iPInterfaceProperties.UnicastAddresses)
                        {
                            // Only IPv4 entries are kept, and the subnet math later relies on this
                            // because it reads exactly four bytes from each address.
                            if (ipInformation.Address.AddressFamily == AddressFamily.InterNetwork &&
                                !IPAddress.IsLoopback(ipInformation.Address))
                            {
                                // The mask is stored as reported, and every reader in this class
                                // skips pairs whose mask is null.
                                networkInterfaces.Add((ipInformation.Address, ipInformation.IPv4Mask));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("获取网卡信息失败", ex);
            }

            return networkInterfaces;
        }

        #endregion

        #region 子网检测

        /// <summary>
        /// 判断设备IP是否在指定网卡的子网中
        /// </summary>
        /// <param name="deviceIp">设备IP地址</param>
        /// <param name="nicIp">网卡IP地址</param>
        /// <param name="nicSubnetMask">网卡子网掩码</param>
        /// <returns>是否在同一子网中</returns>
        private static bool IsInSameSubnet(IPAddress deviceIp, IPAddress nicIp, IPAddress nicSubnetMask)
        {
            try
            {
                // 将IP地址转换为字节数组进行计算
                byte[] deviceBytes = deviceIp.GetAddressBytes();
                byte[] nicBytes = nicIp.GetAddressBytes();
                byte[] maskBytes = nicSubnetMask.GetAddressBytes();

                // 计算设备IP的网络地址
                byte[] deviceNetwork = new byte[4];
                // 计算网卡IP的网络地址
                byte[] nicNetwork = new byte[4];

                // Four bytes of each address are combined, matching the IPv4 pairs from
                // GetNetworkInterfaceInfo. Any exception during this is logged and turns into
                // false.
                for (int i = 0; i < 4; i++)
                {
                    deviceNetwork[i] = (byte)(deviceBytes[i] & maskBytes[i]);
                    nicNetwork[i] = (byte)(nicBytes[i] & maskBytes[i]);
                }

                // 比较网络地址是否相同
                return deviceNetwork.SequenceEqual(nicNetwork);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"判断网段失败: {deviceIp} vs {nicIp}", ex);
                return false;
            }
        }

        /// <summary>
        /// 判断指定设备IP是否在本机任意网卡的子网中
        /// </summary>
        /// <param name="deviceIp">设备IP地址字符串</param>
        /// <param name="networkInterfaces">网络接口列表</param>
        /// <returns>是否在同一子网中</returns>
        public static bool IsDeviceInAnySubnet(string deviceIp, List<(IPAddress ipAddress, IPAddress subnetMask)> networkInterfaces)
        {
            // Null, blank or unparsable input returns false without looking at the list.
            if (string.IsNullOrWhiteSpace(deviceIp))
            {
                return false;
            }

            // 尝试解析设备IP地址
            if (!IPAddress.TryParse(deviceIp, out IPAddress? deviceIPAddress))
            {
                return false;
            }

            // 检查是否在任意网卡的子网中
            foreach (var (nicIp, nicSubnetMask) in networkInterfaces)
            {
                // Pairs with a null mask are skipped, the first matching adapter ends the search,
                // and an empty list yields false.
                if (nicSubnetMask != null && IsInSameSubnet(deviceIPAddress, nicIp, nicSubnetMask))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 计算指定IP地址和子网掩码对应的网段地址
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <returns>网段地址字符串，失败时返回空字符串</returns>
        public static string GetSubnetAddress(IPAddress ip, IPAddress subnetMask)
        {
            try
            {
                // 将IP地址和子网掩码转换为字节数组
                byte[] ipBytes = ip.GetAddressBytes();
                byte[] maskBytes = subnetMask.GetAddressBytes();

                // 计算网段地址
                byte[] subnetBytes = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    subnetBytes[i] = (byte)(ipBytes[i] & maskBytes[i]);
                }

                // 转换为IPAddress对象
                IPAddress subnetAddress = new IPAddress(subnetBytes);

                return subnetAddress.ToString();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"计算网段地址失败: {ip}", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 比较两个网络接口列表中的网段是否发生变化
        /// </summary>
        /// <param name="current">当前网络接口列表</param>
        /// <param name="cached">缓存的网络接口列表</param>
        /// <returns>网段是否发生变化</returns>
        private static bool HasSubnetChanged(List<(IPAddress ipAddress, IPAddress subnetMask)> current, List<(IPAddress ipAddress, IPAddress subnetMask)> cached)
        {
            try
            {
                // 计算当前网络接口的所有网段
                var currentSubnets = new HashSet<string>();
                foreach (var (ip, subnetMask) in current)
                {
                    if (subnetMask != null)
                    {
                        string subnet = GetSubnetAddress(ip, subnetMask);
                        if (!string.IsNullOrEmpty(subnet))
                        {
                            currentSubnets.Add(subnet);
                        }
                    }
                }

                // 计算缓存网络接口的所有网段
                var cachedSubnets = new HashSet<string>();
                foreach (var (ip, subnetMask) in cached)
                {
                    if (subnetMask != null)
                    {
                        string subnet = GetSubnetAddress(ip, subnetMask);
                        if (!string.IsNullOrEmpty(subnet))
                        {
                            cachedSubnets.Add(subnet);
                        }
                    }
                }

                // 比较两个网段集合是否相同
                return !currentSubnets.SetEquals(cachedSubnets);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("比较网段变化失败", ex);
                return true; // 比较失败时默认为有变化
            }
        }

        #endregion

        #region 网络监听

        /// <summary>
        /// 开始监听网络变化
        /// </summary>
        public void StartMonitoring()
        {
            // The unlocked check is a fast exit, and the repeat inside the lock stops two
            // concurrent callers from both subscribing the handler.
            if (_isMonitoring)
            {
                return;
            }

            lock (_networkChangeLock)
            {
                if (_isMonitoring)
                {
                    return;
                }

                // 初始化缓存
                _cachedNetworkInterfaces = GetNetworkInterfaceInfo();
                NLogHelper.LogInfo($"SubnetHelper开始监听网络变化，当前网卡数量: {_cachedNetworkInterfaces.Count}");

                // Without this, events after a stop and restart would meet a null debouncer, and
                // the ?. in OnNetworkAddressChanged would drop them.
                _actionDebouncer ??= new ActionDebouncer<object>(TimeSpan.FromMilliseconds(500));

                // 注册网络变化事件
                NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                // The flag is set last and inside the lock, so StopMonitoring cannot unsubscribe
                // halfway through a start.
                _isMonitoring = true;
            }
        }

        /// <summary>
        /// 停止监听网络变化
        /// </summary>
        public void StopMonitoring()
        {
            if (!_isMonitoring)
            {
                return;
            }

            lock (_networkChangeLock)
            {
                if (!_isMonitoring)
                {
                    return;
                }

                // 注销网络变化事件
                NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;

                // 释放防抖动处理器
                _actionDebouncer?.Dispose();
                // After stopping, the debouncer is gone; StartMonitoring creates a new one.
                _actionDebouncer = null;

                _isMonitoring = false;
                NLogHelper.LogInfo("SubnetHelper停止监听网络变化");
            }
        }

        /// <summary>
        /// 处理网络变化事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // This takes the same lock as StopMonitoring, so an event cannot reach the debouncer
            // while it is being disposed and set to null.
            lock (_networkChangeLock)
            {
                _actionDebouncer?.Debounce(CheckSubnetChangeDebounced, null);
            }
        }

        /// <summary>
        /// 防抖动处理后的网段变化检查方法
        /// </summary>
        /// <param name="state">防抖动器传递的状态对象</param>
        /// <param name="completeAction">完成回调</param>
        private void CheckSubnetChangeDebounced(object state, Action completeAction)
        {
            // Adapters are read outside the lock, so the enumeration does not hold up
            // OnNetworkAddressChanged. Only the compare and the cache swap are locked.
            try
            {
                // 获取当前网络接口信息
                var currentNetworkInterfaces = GetNetworkInterfaceInfo();
                NLogHelper.LogDebug($"SubnetHelper检测到网络变化，当前网卡数量: {currentNetworkInterfaces.Count}");

                // 检查网段是否变化
                bool hasSubnetChanged;
                lock (_networkChangeLock)
                {
                    hasSubnetChanged = HasSubnetChanged(currentNetworkInterfaces, _cachedNetworkInterfaces);

                    // 网段变化时更新缓存
                    if (hasSubnetChanged)
                    {
                        // The cache is replaced only when the sets differ. When only host
                        // addresses changed, it keeps the older pairs, which still map to the same
                        // subnet set.
                        _cachedNetworkInterfaces = currentNetworkInterfaces;
                    }
                }

                // 触发子网变化事件
                if (hasSubnetChanged)
                {
                    NLogHelper.LogInfo("SubnetHelper检测到网段变化，触发OnSubnetChanged事件");
                    // The event is raised after the lock is released, so handlers run without
                    // holding _networkChangeLock.
                    OnSubnetChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    NLogHelper.LogDebug("SubnetHelper检测到网络变化，但网段未变化");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, and the finally block still signals
                // completion to the debouncer.
                NLogHelper.LogError("SubnetHelper检查网段变化失败", ex);
            }
            finally
            {
                // 确保必须调用完成回调
                completeAction?.Invoke();
            }
        }

        #endregion

        #region IDisposable实现

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // When monitoring was on, StopMonitoring already disposes the debouncer and sets it to
            // null. The next line disposes it only when monitoring never started or was stopped
            // and never restarted.
            StopMonitoring();
            _actionDebouncer?.Dispose();
        }

        #endregion
    }
}
