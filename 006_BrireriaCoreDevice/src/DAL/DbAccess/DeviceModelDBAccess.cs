/*
 * Lazily created single instance for stored device rows keyed by serial number, offering
 * add-or-update and update-only writes.
 */
using Brireria.Base.DB.DAL.DapperData;
using brireria.Core.Device.DAL.DBModel;

namespace brireria.Core.Device.DAL.DbAccess;

/// <summary>
/// 设备数据库访问类
/// </summary>
public class DeviceModelDBAccess : DataAccessBase<DeviceModelEntity>
{
    private static DeviceModelDBAccess _deviceModelDBAccess;

    public static DeviceModelDBAccess Instance
    {
        get
        {
            if (_deviceModelDBAccess == null)
            {
                lock (_syncRoot)
                {
                    if (_deviceModelDBAccess == null)
                    {
                        _deviceModelDBAccess = new DeviceModelDBAccess();
                    }
                }
            }
            return _deviceModelDBAccess;
        }
    }

    private DeviceModelDBAccess()
    {
    }

    /// <summary>
    /// 添加或更新设备
    /// </summary>
    public bool AddOrUpdate(DeviceModelEntity deviceModelEntity)
    {
        // Matches on Sn: an existing row is updated, otherwise the entity is inserted and success
        // means Insert returned non-null.
        if (Count(x => x.Sn == deviceModelEntity.Sn) >= 1)
        {
            return Update(deviceModelEntity);
        }
        
        return Insert(deviceModelEntity) != null;
    }

    /// <summary>
    /// 如果已存在则更新设备信息
    /// </summary>
    public bool UpdateIfExist(DeviceModelEntity deviceModelEntity)
    {
        // The && short-circuits, so for an Sn not yet stored nothing is written and false is
        // returned; this method never inserts.
        return Count(x=>x.Sn == deviceModelEntity.Sn) >= 1 && Update(deviceModelEntity);
    }

    private static readonly object _syncRoot = new();
}
