using Brireria.Base.DB.DAL.DBModels;
using brireria.Core.Device.Model.Device;
using System.ComponentModel.DataAnnotations;

namespace brireria.Core.Device.DAL.DBModel;

/// <summary>
/// 设备组数据库实体
/// </summary>
public class DeviceGroupModelEntity : DBBaseEntity
{
    /// <summary>
    /// The Id is set at construction, so every new group has a unique key before it is inserted. A
    /// loader that assigns Id afterwards overwrites the generated GUID.
    /// </summary>
    public DeviceGroupModelEntity()
    {
        if (string.IsNullOrEmpty(Id))
        {
            Id = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// 自定义分组Id
    /// </summary>
    [Key]
    public string Id { get; set; }

    /// <summary>
    /// 父节点Id
    /// </summary>
    public string Pid { get; set; }

    /// <summary>
    /// 分组名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 分组级别
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// 展开状态
    /// </summary>
    public bool Expand { get; set; }

    /// <summary>
    /// 顺序索引
    /// </summary>
    public int OrderIndex { get; set; }

    /// <summary>
    /// 分组类型(沉浸式-经典)(保留)
    /// </summary>
    public GroupType GroupType { get; set; }
}
