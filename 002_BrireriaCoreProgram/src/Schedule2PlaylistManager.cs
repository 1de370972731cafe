/*
 * Singleton facade over a single Schedule2PlaylistDataAccess instance that stores links between
 * schedules and playlists. Models are converted with ConvertSchedule2PlaylistData.ToEntity before
 * writes and ToData after reads. Add and modify return false without touching storage when
 * conversion gives null. Records can be found or deleted by their own Uuid, by ScheduleUuid, by
 * PlaylistUuid, or by the schedule and playlist pair. UpdateScheduleNamesByPlaylistUuid combines a
 * query with repeated ModifyData calls inside RunInTransaction.
 */
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.Core.Program
{
    public class Schedule2PlaylistManager : NormalSingleton<Schedule2PlaylistManager>
    {
        readonly Schedule2PlaylistDataAccess dataAccess = new Schedule2PlaylistDataAccess();

        /// <summary>
        /// 新增日程到播放列表
        /// </summary>
        /// <param name="data">要新增的日程到播放列表，uuid为主键不得为空</param>
        /// <returns>是否新增成功</returns>
        public bool AddData(Schedule2Playlist data)
        {
            // ToEntity may return null, so its result is checked before any insert.
            var entry = ConvertSchedule2PlaylistData.ToEntity(data);

            if (entry == null)
            {
                return false;
            }

            // A non-null return from Insert counts as success.
            return dataAccess.Insert(entry) != null;
        }

        /// <summary>
        /// 删除日程到播放列表
        /// </summary>
        /// <param name="uuid">日程到播放列表的主键，不得为空</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteData(string uuid)
        {
            // Deletes by the relation's own Uuid through a predicate passed to Delete.
            return dataAccess.Delete(r => r.Uuid == uuid);
        }

        /// <summary>
        /// 删除指定cms的相关插播记录，当cms日程不可播放时，调用该方法
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleRelationsByScheduleUuid(string scheduleUuid)
        {
            // Returns false without attempting a delete when Entities is null.
            if (dataAccess.Entities == null)
                return false;
            // Matches on ScheduleUuid only, so every relation of that schedule is targeted, across
            // all playlists.
            return dataAccess.Delete(r => r.ScheduleUuid == scheduleUuid);
        }

        /// <summary>
        /// 删除指定cms的相关插播记录，当插播计划内容被删除时，调用该方法
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleRelationsByScheduleUuid(string scheduleUuid, string playlistUuid)
        {
            if (dataAccess.Entities == null)
                return false;
            // Narrows the delete to one schedule and playlist pair, leaving the schedule's links
            // to other playlists in place.
            return dataAccess.Delete(r => r.ScheduleUuid == scheduleUuid && r.PlaylistUuid == playlistUuid);
        }

        /// <summary>
        /// 修改指定日程到播放列表
        /// </summary>
        /// <param name="data">要修改的播放列表，uuid为主键不得为空</param>
        /// <returns>是否修改成功</returns>
        public bool ModifyData(Schedule2Playlist data)
        {
            // As in AddData, a null conversion result means failure, and Update is never called.
            var entry = ConvertSchedule2PlaylistData.ToEntity(data);

            if (entry == null)
            {
                return false;
            }

            return dataAccess.Update(entry); ;
        }

        /// <summary>
        /// 更新播放记录绑定的日程名称
        /// </summary>
        /// <param name="playlistUuid">日程UUID，不得为空</param>
        /// <param name="newName">新的日程名称，不得为空或纯空白</param>
        /// <returns>是否更新成功（若无对应记录，视为更新成功）</returns>
        public bool UpdateScheduleNamesByPlaylistUuid(string playlistUuid, string newName)
        {
            // Collects every relation bound to the playlist; the query returns a list in both of
            // its branches, so Count is safe here.
            var targetRelation = QueryScheduleRelationsByPlayListUuid(playlistUuid);

            if (targetRelation.Count == 0)
            {
                return true;
            }

            // The whole loop runs inside the delegate given to RunInTransaction, so a throw from
            // it leaves the loop early and propagates into RunInTransaction.
            return dataAccess.RunInTransaction(() =>
            {
                foreach (var schedule in targetRelation)
                {
                    // Only ConstraintName is changed on each loaded model before it is written
                    // back.
                    schedule.ConstraintName = newName;
                    // ModifyData converts and updates one record at a time; false means the
                    // conversion returned null or the update failed.
                    if (!ModifyData(schedule))
                    {
                        // A failed record is turned into an exception that names its Uuid, instead
                        // of a false return, so the remaining records are not processed.
                        throw new InvalidOperationException("更新失败：" + schedule.Uuid);
                    }
                }
                // Reached only after every relation was modified successfully.
                return true;
            });
        }

        /// <summary>
        /// 查询和指定cms关联的所有日程
        /// </summary>
        /// <returns>日程到播放列表集合</returns>
        public List<Schedule2Playlist> QueryScheduleRelationsByScheduleUuid(string scheduleUuid)
        {
            // Returns an empty list when Entities is null; otherwise it filters by ScheduleUuid
            // and converts each match.
            if (dataAccess.Entities == null)
                return new List<Schedule2Playlist>();
            return dataAccess.Select(r => r.ScheduleUuid == scheduleUuid).ToList().Select(r => ConvertSchedule2PlaylistData.ToData(r)).ToList();
        }

        /// <summary>
        /// 查询所有日程到播放列表
        /// </summary>
        /// <returns>日程到播放列表集合</returns>
        public List<Schedule2Playlist> QueryScheduleRelations()
        {
            if (dataAccess.Entities == null)
                return new List<Schedule2Playlist>();
            // Materialises all stored relations, then converts each one with ToData.
            return dataAccess.Entities.ToList().Select(r => ConvertSchedule2PlaylistData.ToData(r)).ToList();
        }

        /// <summary>
        /// 查询指定日程到播放列表
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>播放列表</returns>
        public Schedule2Playlist? QueryScheduleRelation(string guid)
        {
            // The guid parameter is the relation's own Uuid. The first match is converted and null
            // is returned when none exists.
            var entry = dataAccess.Select(r => r.Uuid == guid).FirstOrDefault();

            if (entry == null)
            {
                return null;
            }
            else
            {
                return ConvertSchedule2PlaylistData.ToData(entry);
            }
        }

        /// <summary>
        /// 查询指定日程到播放列表
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>播放列表</returns>
        public List<Schedule2Playlist>? QueryScheduleRelations(string playUuid, string ScheduleUuid)
        {
            // Filters on both PlaylistUuid and ScheduleUuid, so only links of that exact pair are
            // returned.
            var entry = dataAccess.Select(r => r.PlaylistUuid == playUuid && r.ScheduleUuid == ScheduleUuid);

            // A null result from Select is turned into an empty list, so callers get a list either
            // way.
            if (entry == null)
            {
                return new List<Schedule2Playlist>();
            }
            else
            {
                return entry.Select(r => ConvertSchedule2PlaylistData.ToData(r)).ToList();
            }
        }

        /// <summary>
        /// 查询指定日程到播放列表
        /// </summary>
        /// <param name="uuid">指定uuid</param>
        /// <returns>播放列表</returns>
        public List<Schedule2Playlist>? QueryScheduleRelationsByPlayListUuid(string playUuid)
        {
            // Matches on PlaylistUuid alone, returning the playlist's links to every schedule.
            var entry = dataAccess.Select(r => r.PlaylistUuid == playUuid);

            if (entry == null)
            {
                return new List<Schedule2Playlist>();
            }
            else
            {
                return entry.Select(r => ConvertSchedule2PlaylistData.ToData(r)).ToList();
            }
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="uuid">uuid</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public bool IsExist(Schedule2Playlist data)
        {
            // Only data.Uuid is read; data must not be null, and a count above zero means present.
            return dataAccess.Count(r => r.Uuid == data.Uuid) > 0;
        }
    }
}
