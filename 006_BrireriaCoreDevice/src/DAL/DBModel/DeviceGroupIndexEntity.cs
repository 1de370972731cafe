/*
 * Database row pairing a group Id, which is its key, with an order index, so each group has one
 * stored position.
 */
using System.ComponentModel.DataAnnotations;
using Brireria.Base.DB.DAL.DBModels;

namespace brireria.Core.Device.DAL.DBModel;

/// <summary>
/// 设备组索引数据层实体
/// </summary>
public class DeviceGroupIndexEntity : DBBaseEntity
{
    public DeviceGroupIndexEntity()
    {
    }

    public DeviceGroupIndexEntity(string id, int orderIndex)
    {
        Id = id;
        OrderIndex = orderIndex;
    }

    /// <summary>
    /// 分组Id
    /// </summary>
    [Key]
    public string Id { get; set; }

    /// <summary>
    /// 顺序索引
    /// </summary>
    public int OrderIndex { get; set; }
}
