/*
 * Finds devices over UDP: one lazily created instance owns a NetUdpClient whose replies go to
 * SearchListener, which turns each JSON reply into a DeviceModel and hands it to the registered
 * listener. StartSearchTimer searches at once and then on every PeriodicTimer tick; each pass
 * sends a search request to port 16601 plus a direct query to every address in the shared _ips
 * set. Callers may add or remove addresses at any time; StopSearchTimer cancels the loop and drops
 * the listener.
 */
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Util;
using Brireria.Base.Log;
using Brireria.Base.Network;
using Brireria.Base.Network.Udp;
using Brireria.Base.Utils.Helper;
using System.Collections.Concurrent;
using Timer = System.Timers.Timer;

namespace brireria.Core.Device.Discovery;

public class DeviceDiscovery : IDisposable
{
    private static DeviceDiscovery _deviceDiscovery;
    private static readonly object _syncRoot = new(); // 单例模式线程安全锁
    /// <summary>
    /// Default gap between search passes, in milliseconds.
    /// </summary>
    private const int SEARCH_TIMERS_INTERVAL = 3000;

    /// <summary>
    /// Port that search requests are sent to on devices.
    /// </summary>
    private const int TERMINAL_LISTEN_PORT = 16601;
    /// <summary>
    /// Preferred local port for replies, used only if free at startup.
    /// </summary>
    private const int HAND_LISTEN_PORT = 16600;

    public static DeviceDiscovery Instance
    {
        get
        {
            if (_deviceDiscovery == null)
                lock (_syncRoot)
                {
                    if (_deviceDiscovery == null)
                        _deviceDiscovery = new DeviceDiscovery();
                }

            return _deviceDiscovery;
        }
    }

    public int UdpSearchListenerPort { get; set; }

    //当前在线内存中的IP组
    private readonly ConcurrentDictionary<string, byte> _ips = new();
    private readonly NetUdpClient _netUdpClient;
    /// <summary>
    /// Counts replies per sn_ip key between debug log flushes; only touched under _logPrintLock.
    /// </summary>
    private readonly Dictionary<string, int> _searchLogSnDic = new();
    private DeviceDiscoveryListener _deviceDiscoveryListener;
    private DateTime _searchLogPrintTime = DateTime.UtcNow;
    private readonly object _logPrintLock = new();
    private PeriodicTimer _searchTimer;
    private CancellationTokenSource _cts;

    private DeviceDiscovery()
    {
        int searchListenerPort = 0;
        // If 16600 is taken, 0 is passed instead, and the port actually listened on is whatever
        // Start returns, kept in UdpSearchListenerPort.
        if (!NetworkHelper.IsUdpPortInUse(HAND_LISTEN_PORT))
        {
            searchListenerPort = HAND_LISTEN_PORT;
        }
        _netUdpClient = new NetUdpClient(new UdpPackageConvert(), searchListenerPort, SearchListener);
        UdpSearchListenerPort = _netUdpClient.Start(searchListenerPort);
    }

    /// <summary>
    ///     获取哈希表底层的集合
    /// </summary>
    public HashSet<string> Ips => new(_ips.Keys);

    /// <summary>
    /// 判断当前IP组中是否存在指定IP
    /// </summary>
    /// <param name="ip">IP</param>
    /// <returns></returns>
    public bool ContainsIp(string ip)
    {
        // Blank input is rejected first, since ConcurrentDictionary throws on a null key.
        if (string.IsNullOrWhiteSpace(ip))
        {
            return false;
        }
        return _ips.ContainsKey(ip);
    }

    //搜索监听返回
    private void SearchListener(string res, string ipAddress)
    {
        // Replies that arrive with no listener registered, such as after StopSearchTimer, are only
        // logged.
        if (_deviceDiscoveryListener != null)
        {
            SearchResultDeviceModel result = iJsonConvert.DeserializeObject<SearchResultDeviceModel>(res);
            if (result != null)
            {
                DeviceModel deviceModel = DeviceModelConvert.DeviceModelBySearch(result, ipAddress);
                _deviceDiscoveryListener(deviceModel);
                SearchLogPrint(deviceModel.Sn, ipAddress);
                return;
            }
            NLogHelper.LogError("SearchListener 搜索返回数据不匹配 " + res);
        }
        else
        {
            NLogHelper.LogError("SearchListener _deviceDiscoveryListener is null " + res);
        }
    }

    private void SearchTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            // Each pass sends the general search request first, then queries each stored address
            // singly from a snapshot of _ips, so concurrent edits do not disturb the list.
            _netUdpClient.RequestSearch(TERMINAL_LISTEN_PORT);
            //IP组
            List<string> ips = _ips.Keys.ToList();
            _netUdpClient.SearchSingleIPs(ips, TERMINAL_LISTEN_PORT);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("SearchTimerElapsed search exception ", ex);
        }
    }

    /// <summary>
    /// 判断监听端口是否为默认端口
    /// </summary>
    public bool GetUseDefaultUdpSearchListenerPort()
    {
        return UdpSearchListenerPort == HAND_LISTEN_PORT;
    }

    /// <summary>
    /// 重启UDP监听 端口更变
    /// </summary>
    public void RestartUdpListener(int port)
    {
        // Restart returns the port actually bound, which replaces the stored value.
        UdpSearchListenerPort = _netUdpClient.Restart(port);
    }

    /// <summary>
    ///     开启搜索定时器
    /// </summary>
    /// <param name="deviceDiscoveryListener">搜索结果返回回调</param>
    /// <param name="interval">定时器触发间隔</param>
    public async Task StartSearchTimer(DeviceDiscoveryListener deviceDiscoveryListener,
        double interval = SEARCH_TIMERS_INTERVAL)
    {
        _deviceDiscoveryListener = deviceDiscoveryListener;

        // A previous loop is cancelled and its timer and token source disposed before new ones are
        // made, so a restart does not leave two loops sending.
        if (_cts != null)
        {
            try
            {
                await _cts.CancelAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                NLogHelper.LogError("StartSearchTimer cancel old timer error", e);
            }
            finally
            {
                _searchTimer?.Dispose();
                _cts.Dispose();
            }
        }

        _cts = new CancellationTokenSource();
        _searchTimer = new PeriodicTimer(TimeSpan.FromMilliseconds(interval));

        // 首次立即执行一次搜索
        try
        {
            // PeriodicTimer's first tick comes one interval after creation, so this call searches
            // immediately rather than after 3 seconds by default.
            SearchTimerElapsed(null, null);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("StartSearchTimer initial search error", ex);
        }

        // 启动异步搜索任务
        _ = RunSearchLoopAsync(_searchTimer, _cts.Token).ConfigureAwait(false);
    }

    /// <summary>
    ///     异步搜索循环
    /// </summary>
    private async Task RunSearchLoopAsync(PeriodicTimer timer, CancellationToken cancellationToken)
    {
        try
        {
            // WaitForNextTickAsync returns false once the timer is disposed and throws
            // OperationCanceledException once the token is cancelled; either ends the loop.
            while (await timer.WaitForNextTickAsync(cancellationToken).ConfigureAwait(false))
            {
                try
                {
                    // 直接在当前异步线程执行搜索 无需切换线程池
                    SearchTimerElapsed(null, null);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError("RunSearchLoopAsync search error", ex);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // 取消异常 静默退出
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("RunSearchLoopAsync unexpected error", ex);
        }
        finally
        {
            // Disposes the timer this loop was given, which covers StopSearchTimer too, since that
            // method only cancels the token.
            timer?.Dispose();
        }
    }

    /// <summary>
    ///     关闭搜索定时器
    /// </summary>
    public void StopSearchTimer()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
        _deviceDiscoveryListener = null;
    }

    /// <summary>
    /// 添加搜索IP组信息
    /// </summary>
    /// <param name="ips"></param>
    public void AddSearchIps(List<string> ips)
    {
        if (ips == null || ips.Count == 0)
            return;

        foreach (string ip in ips)
        {
            // Duplicates are ignored; the byte value is unused, so the dictionary acts as a
            // thread-safe set.
            _ips.TryAdd(ip, default);
        }
    }

    /// <summary>
    /// 添加搜索IP段信息
    /// </summary>
    /// <param name="startIp"></param>
    /// <param name="endIp"></param>
    public void AddSearchIpRange(string startIp, string endIp)
    {
        List<string> ips = GetIpsByRange(startIp, endIp);
        if (ips.Count == 0)
            return;

        foreach (string ip in ips)
        {
            _ips.TryAdd(ip, default);
        }
    }

    /// <summary>
    /// 移除IP组信息
    /// </summary>
    /// <param name="ips"></param>
    public void RemoveSearchIps(List<string> ips)
    {
        if (ips == null || ips.Count == 0)
            return;

        foreach (string ip in ips)
        {
            _ips.TryRemove(ip, out _);
        }
    }

    /// <summary>
    ///     根据IP搜索 范围搜索或者单个搜索
    /// </summary>
    public void StartSearchByIps(DeviceDiscoveryListener deviceDiscoveryListener, string startIp, string endIp)
    {
        // One-shot search: queries the given addresses once, replacing the listener but not adding
        // the addresses to _ips.
        _deviceDiscoveryListener = deviceDiscoveryListener;

        List<string> ips = GetIpsByRange(startIp, endIp);
        _netUdpClient.SearchSingleIPs(ips, TERMINAL_LISTEN_PORT);
    }

    private static List<string> GetIpsByRange(string startIp, string endIp)
    {
        if (string.IsNullOrWhiteSpace(startIp))
            return [];
        string[] startIpStrs = startIp.Split('.');
        if (startIpStrs.Length != 4)
            return [];

        if (string.IsNullOrWhiteSpace(endIp))
            return [startIp];
        string[] endIpStrs = endIp.Split('.');
        if (endIpStrs.Length != 4)
            return [startIp];

        List<string> ips = [];

        // The first three octets come from the start address only; those of the end address are
        // ignored.
        string ipPrefix = $"{startIpStrs[0]}.{startIpStrs[1]}.{startIpStrs[2]}.";

        if (int.TryParse(startIpStrs[3], out int startIpInt) && int.TryParse(endIpStrs[3], out int endIpInt))
        {
            for (int i = startIpInt; i <= endIpInt; i++)
            {
                ips.Add($"{ipPrefix}{i}");
            }
        }
       
        return ips;
    }

    public void Dispose()
    {
        StopSearchTimer();
    }

    private void SearchLogPrint(string sn, string ip)
    {
        string log = sn + "_" + ip;
        lock (_logPrintLock)
        {
            // Within the window replies are only counted; the first reply after the window ends
            // starts a new window and writes out and clears the counts.
            if (DateTime.UtcNow.Subtract(_searchLogPrintTime).TotalSeconds < 15)
            {
                if (_searchLogSnDic.TryGetValue(log, out int count))
                {
                    _searchLogSnDic[log] = count + 1;
                }
                else
                {
                    _searchLogSnDic.TryAdd(log, 1);
                }
                return;
            }

            _searchLogPrintTime = DateTime.UtcNow;
            List<string> result = _searchLogSnDic.Select(x => $"{x.Key}#{x.Value}").ToList();
            _searchLogSnDic.Clear();
            NLogHelper.LogDebug(LogModuleType.Discovery, $"UDP 搜索设备 SN：{string.Join(",", result)}");
        }
    }
}
