using System.ComponentModel.DataAnnotations;
using Brireria.Base.DB.DAL.DBModels;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.DAL.DBModel;

/// <summary>
/// 设备数据库实体
/// </summary>
[Serializable]
public class DeviceModelEntity : DBBaseEntity
{
    public DeviceModelEntity()
    {
    }

    public string ProductName { get; set; }

    public string Platform { get; set; }

    /// <summary>
    /// The serial number is the key; AddOrUpdate and UpdateIfExist both match on Sn.
    /// </summary>
    [Key]
    public string Sn { get; set; }

    public int Width { get; set; }
    public int Height { get; set; }
    public string AliasName { get; set; }

    public string Key { get; set; }

    public int FtpPort { get; set; }

    public int TcpPort { get; set; }

    public int SyssetFtpPort { get; set; }

    public int SyssetTcpPort { get; set; }

    /// <summary>
    /// 设备录制功能 https入口端口
    /// </summary>
    public int TerminalEntrancePortHttps { get; set; }

    /// <summary>
    /// 设备录制功能 websocket入口端口
    /// </summary>
    public int TerminalEntrancePortWebSocket { get; set; }

    public int ModelId { get; set; }

    public bool Privacy { get; set; }

    public string IpAddress { get; set; }

    /// <summary>
    /// token用于替换设备密码登录验证
    /// </summary>
    public string Token { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// 顺序索引
    /// </summary>
    public int OrderIndex { get; set; }

    /// <summary>
    /// 是否属于多广[手动加入的ip,点对点连接状态不检测UDP搜索的状态]
    /// </summary>
    public bool IsAppointIp { get; set; }

    /// <summary>
    /// 自动登录(保留)
    /// </summary>
    public bool AutoLogin { get; set; } = false;

    /// <summary>
    /// 显示比例宽度
    /// </summary>
    public int DisplayWidth { get; set; }
    
    /// <summary>
    /// 显示比例高度
    /// </summary>
    public int DisplayHeight { get; set; }
    
    public int MaxWidth { get; set; }

    /// <summary>
    /// 设备推流类型
    /// </summary>
    public DeviceType DeviceType { get; set; }
    
    /// <summary>
    /// 设备所在分组
    /// </summary>
    public string DeviceGroupId { get; set; } = "Root";
}
