/*
 * Lazily created single instance for device group rows, with an add-or-update keyed on the group
 * Id.
 */
using Brireria.Base.DB.DAL.DapperData;
using brireria.Core.Device.DAL.DBModel;

namespace brireria.Core.Device.DAL.DbAccess;

/// <summary>
/// 设备组数据库访问类
/// </summary>
public class DeviceGroupModelDBAccess : DataAccessBase<DeviceGroupModelEntity>
{
    private static DeviceGroupModelDBAccess _deviceGroupModelDBAccess;

    public static DeviceGroupModelDBAccess Instance
    {
        get
        {
            // Same double-checked lock as the other access classes, guarded by _syncRoot.
            if (_deviceGroupModelDBAccess == null)
            {
                lock (_syncRoot)
                {
                    if (_deviceGroupModelDBAccess == null)
                    {
                        _deviceGroupModelDBAccess = new DeviceGroupModelDBAccess();
                    }
                }
            }
            return _deviceGroupModelDBAccess;
        }
    }

    private DeviceGroupModelDBAccess()
    {
    }

    /// <summary>
    /// 添加或更新设备组
    /// </summary>
    public bool AddOrUpdate(DeviceGroupModelEntity deviceGroupModelEntity)
    {
        // An existing row with this Id leads to Update; otherwise Insert runs, and a non-null
        // Insert result counts as success.
        if (Count(x => x.Id == deviceGroupModelEntity.Id) >= 1)
        {
            return Update(deviceGroupModelEntity);
        }
        
        return Insert(deviceGroupModelEntity) != null;
    }

    private static readonly object _syncRoot = new();
}
