/*
 * Lazily created single instance for device capability rows keyed by Sn, with an insert-or-update
 * that keeps the first creation time.
 */
using Brireria.Base.DB.DAL.DapperData;
using brireria.Core.Device.DAL.DBModel;

namespace brireria.Core.Device.DAL.DbAccess;

/// <summary>
/// 设备能力数据库访问类
/// </summary>
public class DeviceCapabilitiesDBAccess : DataAccessBase<DeviceCapabilitiesEntity>
{
    private static DeviceCapabilitiesDBAccess? _deviceModelDBAccess;

    public static DeviceCapabilitiesDBAccess Instance
    {
        get
        {
            // Double-checked locking: the outer test skips the lock once built, and the inner test
            // stops two threads that both saw null from each creating an instance.
            if (_deviceModelDBAccess == null)
            {
                lock (_syncRoot)
                {
                    if (_deviceModelDBAccess == null)
                    {
                        _deviceModelDBAccess = new DeviceCapabilitiesDBAccess();
                    }
                }
            }
            return _deviceModelDBAccess;
        }
    }

    private DeviceCapabilitiesDBAccess()
    {
    }

    /// <summary>
    /// 添加或更新设备能力
    /// </summary>
    public bool AddOrUpdate(DeviceCapabilitiesEntity deviceCapabilitiesEntity)
    {
        var existEntity = SelectByPrimaryKey(deviceCapabilitiesEntity.Sn);
        if (existEntity != null)
        {
            // Copies the stored CreatedTime so the update does not replace it with the incoming
            // entity's value.
            deviceCapabilitiesEntity.CreatedTime = existEntity.CreatedTime;
            return Update(deviceCapabilitiesEntity);
        }
        else
        {
            return Insert(deviceCapabilitiesEntity) != null;
        }
    }

    private static readonly object _syncRoot = new();
}
