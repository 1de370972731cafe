using System.ComponentModel.DataAnnotations;
using Brireria.Base.DB.DAL.DBModels;

namespace brireria.Core.Device.DAL.DBModel;

/// <summary>
/// 设备能力数据库实体
/// </summary>
public class DeviceCapabilitiesEntity : DBBaseEntity
{
    /// <summary>
    /// 设备序列号（主键）
    /// </summary>
    [Key]
    public string Sn { get; set; } = string.Empty;

    /// <summary>
    /// 设备能力 JSON 数据
    /// </summary>
    public string CapabilitiesJson { get; set; } = string.Empty;

    /// <summary>
    /// 设备版本信息 JSON 数据
    /// </summary>
    public string VersionJson { get; set; } = string.Empty;
}
