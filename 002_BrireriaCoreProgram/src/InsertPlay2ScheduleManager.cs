/*
 * Singleton facade over a single InsertPlay2ScheduleAccess instance that translates between
 * InsertPlay2Schedule models and their database entities. Writes convert the model with
 * ToInsertPlay2ScheduleEntity and hand it to the access object. Reads convert entities back with
 * ToInsertPlay2Schedule. Lookups, deletes and existence checks match on InsertPlayUuid alone.
 */
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.Core.Program
{
    public class InsertPlay2ScheduleManager : NormalSingleton<InsertPlay2ScheduleManager>
    {
        readonly InsertPlay2ScheduleAccess _InsertPlay2ScheduleAccess = new InsertPlay2ScheduleAccess();


        /// <summary>
        /// 新增插播到日程表
        /// </summary>
        /// <param name="data">要新增的插播到日程表，cmsId和InsertPlayUuid都为主键，两者都不得为空</param>
        /// <returns>是否新增成功</returns>
        public bool AddInsertPlay2Schedule(InsertPlay2Schedule data)
        {
            var entry = data.ToInsertPlay2ScheduleEntity();
            // Success is judged only by Insert returning a non-null value.
            return _InsertPlay2ScheduleAccess.Insert(entry) != null;
        }

        /// <summary>
        /// 删除插播到日程表
        /// </summary>
        /// <param name="uuid">插播到日程表的主键，不得为空</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteInsertPlay2Schedule(string uuid)
        {
            // Passes a predicate on InsertPlayUuid to Delete and returns its result unchanged.
            return _InsertPlay2ScheduleAccess.Delete(r => r.InsertPlayUuid == uuid);
        }

        /// <summary>
        /// 修改指定插播到日程表
        /// </summary>
        /// <param name="data">要修改的插播到日程表，cmsId和InsertPlayUuid都为主键，两者都不得为空</param>
        /// <returns>是否修改成功</returns>
        public bool ModifyInsertPlay2Schedule(InsertPlay2Schedule data)
        {
            InsertPlay2ScheduleEntity? entry = data.ToInsertPlay2ScheduleEntity();

            // The converted entity goes to Update as is; the result is whatever the access layer
            // reports.
            return _InsertPlay2ScheduleAccess.Update(entry);
        }

        /// <summary>
        /// 查询所有插播到日程表
        /// </summary>
        /// <returns>插播到日程表集合</returns>
        public List<InsertPlay2Schedule> QueryInsertPlay2Schedules()
        {
            // A null Entities source yields an empty list rather than null, so callers can
            // enumerate the result directly.
            if (_InsertPlay2ScheduleAccess.Entities == null)
                return new List<InsertPlay2Schedule>();
            // ToList materialises the entities before mapping, so every conversion runs over an
            // in-memory list.
            return _InsertPlay2ScheduleAccess.Entities.ToList().Select(r => r.ToInsertPlay2Schedule()).ToList();
        }

        /// <summary>
        /// 查询指定插播到日程表
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>插播到日程表</returns>
        public InsertPlay2Schedule? QueryInsertPlay2Schedule(string uuid)
        {
            // Takes the first entity whose InsertPlayUuid matches and converts it; returns null
            // when none matches.
            var entry = _InsertPlay2ScheduleAccess.Select(r => r.InsertPlayUuid == uuid).FirstOrDefault();

            if (entry == null)
            {
                return null;
            }
            else
            {
                return entry.ToInsertPlay2Schedule();
            }
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="uuid">uuid</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public bool IsExist(string uuid)
        {
            // Counts matches instead of loading an entity; any count above zero means present.
            return _InsertPlay2ScheduleAccess.Count(r => r.InsertPlayUuid == uuid) > 0;
        }
    }
}
