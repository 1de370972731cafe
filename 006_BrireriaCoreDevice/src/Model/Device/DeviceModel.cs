using brireria.Core.Device.Model.Auth;
using Brireria.Base.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Device;

/// <summary>
/// A device found on the network, with its ports, credentials and group placement.
/// </summary>
public class DeviceModel : BaseDeviceModel
{
    /// <summary>
    /// Group id for devices that are not in any subgroup; it is also the default for DeviceGroupId.
    /// </summary>
    public const string GROUPROOTNODE = "Root";

    /// <summary>
    /// TOURING端口
    /// </summary>
    public const int TERMINALENTRANCEPORTHTTPS = 16674;
    /// <summary>
    /// Default ports. The per-device TerminalEntrancePort properties are separate, start at 0, and
    /// are not filled from these constants.
    /// </summary>
    public const int TERMINALENTRANCEPORTWEBSOCKET = 16675;

    public string? ProductName { get; set; }

    /// <summary>
    /// 平台型号
    /// </summary>
    public string? Platform { get; set; }

    public string? Sn { get; set; }

    public int ScreenWidth { get; set; }

    public int ScreenHeight { get; set; }

    /// <summary>
    /// 显示驱动的长度 根据上层需求重置  
    /// </summary>
    public int Width => ScreenWidth > 0 ? ScreenWidth : DisplayWidth;

    /// <summary>
    /// 显示驱动的宽度 根据上层需求重置
    /// </summary>
    public int Height => ScreenHeight > 0 ? ScreenHeight : DisplayHeight;

    public string? AliasName { get; set; }

    public string? Key { get; set; }

    /// <summary>
    /// FTP端口
    /// </summary>
    public int FtpPort { get; set; }

    /// <summary>
    /// Tcp端口
    /// </summary>
    public int TcpPort { get; set; }

    /// <summary>
    /// 系统设置Ftp端口
    /// </summary>
    public int SyssetFtpPort { get; set; }

    /// <summary>
    /// 系统设置Tcp端口
    /// </summary>
    public int SyssetTcpPort { get; set; }

    /// <summary>
    /// TOURING的Https端口
    /// </summary>
    public int TerminalEntrancePortHttps { get; set; }

    /// <summary>
    /// TOURING的WebSocket端口
    /// </summary>
    public int TerminalEntrancePortWebSocket { get; set; }

    /// <summary>
    /// 首次设备发现的时间
    /// 基带终端未绑定账号情况下，发现使用
    /// </summary>
    public DateTime TimeOfDiscovery { get; set; } = DateTime.MinValue;

    public int ModelId { get; set; }

    public bool Privacy { get; set; }

    public string? IpAddress { get; set; }

    public string? Token { get; set; }

    public string? Password { get; set; }

    /// <summary>
    /// 所属分组ID
    /// </summary>
    public string? DeviceGroupId { get; set; } = GROUPROOTNODE;

    public int OrderIndex { get; set; }

    public bool IsAppointIp { get; set; }

    public DateTime CreatedTime { get; set; }

    public DateTime UpdateTime { get; set; }

    /// <summary>
    /// 自动登录配置
    /// </summary>
    public bool AutoLogin { get; set; }

    /// <summary>
    /// Defaults to 5000 until set.
    /// </summary>
    public int TrafficPort { get; set; } = 5000;


    /// <summary>
    /// 设备类型
    /// </summary>
    public DeviceType DeviceType { get; set; }

    /// <summary>
    /// Logs only the transition to OFF. Repeated OFF assignments each log again.
    /// </summary>
    public DeviceStatus Status
    {
        get => _status;
        set
        {
            if (value == DeviceStatus.Offline)
            {
                NLogHelper.LogDebug($"设备离线:{Sn} {AliasName}");
            }
            _status = value;
        }
    }

    /// <summary>
    /// 固件信息
    /// </summary>
    public FirmwareVersionInfo? Version { get; set; }

    /// <summary>
    /// 设备支持功能
    /// </summary>
    public SupportedFunctionConfig? SFConfig { get; set; }

    /// <summary>
    /// Gateway账号ID
    /// </summary>
    public string? user { get; set; }

    /// <summary>
    /// 是否已连接基带
    /// </summary>
    public bool IsBizLogicConnected { get; set; }

    /// <summary>
    /// 是否已连接系统设置
    /// </summary>
    public bool IsSyssetConnected { get; set; }

    /// <summary>
    /// 设备连接地址
    /// </summary>
    public List<DeviceConnectInfo>? IpBeans { get; set; }

    /// <summary>
    /// 显示驱动的长度
    /// </summary>
    public int DisplayWidth { get; set; }

    /// <summary>
    /// 显示驱动的宽度
    /// </summary>
    public int DisplayHeight { get; set; }

    /// <summary>
    /// 设备UI展示的最大宽度
    /// 基带终端用到，不直接绑定到界面方便调整
    /// </summary>
    public int MaxWidth { get; set; }

    private DeviceStatus _status;
}

/// <summary>
/// One way to reach a device; priority orders the entries in IpBeans.
/// </summary>
public class DeviceConnectInfo
{
    public DeviceConnectType type { get; set; }

    public string? ip { get; set; }

    public int priority { get; set; }
}
