/*
 * Provides a single shared instance for the records that link a device serial to its last
 * delivered program. Writes upsert by Sn, and reads return the first record for a serial, or null.
 */
using Brireria.Core.Device.DAL.DBModel;
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Base.Log;

namespace Brireria.Core.Device.DAL.DbAccess
{
    /// <summary>
    /// 设备关联的节目数据访问
    /// </summary>
    public class DeviceRelatedProgramsDataAccess : DataAccessBase<DeviceRelatedProgramsEntity>
    {
        private static readonly object _syncRoot = new object();

        private static DeviceRelatedProgramsDataAccess _deviceRelatedProgramsDataAccess;

        /// <summary>
        /// Created lazily; the lock and the second null check keep concurrent first calls down to
        /// one instance.
        /// </summary>
        public static DeviceRelatedProgramsDataAccess Instance
        {
            get
            {
                if (_deviceRelatedProgramsDataAccess == null)
                {
                    lock (_syncRoot)
                    {
                        if (_deviceRelatedProgramsDataAccess == null)
                            _deviceRelatedProgramsDataAccess = new DeviceRelatedProgramsDataAccess();
                    }
                }

                return _deviceRelatedProgramsDataAccess;
            }
        }

        /// <summary>
        /// 新增设备关联的节目信息/更新设备关联的节目信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddOrUpdateDeviceRelatedProgram(DeviceRelatedProgramsEntity data )
        {
            // Any existing row with this Sn sends the entity to Update, so repeated saves for one
            // device do not insert a second row.
            if (Count(x => x.Sn == data.Sn) >= 1)
            {
                NLogHelper.LogDebug("设备关联Count>1,执行更新");
                return Update(data);
            }
            else
            {
                NLogHelper.LogDebug("设备关联Count == 0,执行插入");
                // An insert that returns non-null is taken as success.
                return Insert(data) != null;
            }
        }

        /// <summary>
        /// 查询设备关联的节目信息
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public DeviceRelatedProgramsEntity QueryDeviceRelatedProgram(string sn)
        {
            var resultQuery = Select(x => x.Sn == sn);
            // A null query result and an empty one both end as null, so callers only need to check
            // for null.
            if (resultQuery == null)
            {
                return null;
            }

            return resultQuery.FirstOrDefault();
        }
    }
}
