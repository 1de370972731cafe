/*
 * Service layer for the links between schedules and playlists; each call is passed on to the
 * Schedule2PlaylistManager singleton. The first three getters use a null-conditional on Instance
 * and return null when it is absent; every other method uses Instance directly. The delete methods
 * return false for a null or empty id before reaching the manager.
 * ScheduleListService.DeleteScheduleData needs DeleteScheduleAllRelation to succeed before it
 * removes a schedule.
 */
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Base.Utils.Models;
using System.Collections.Generic;

namespace Brireria.Bll.Schedule
{
    /// <summary>
    /// 节目计划与节目单的关系Service
    /// </summary>
    public class Schedule2PlayListService : NormalSingleton<Schedule2PlayListService>
    {
        #region 获取节目计划与节目单的关系
        /// <summary>
        /// 获取节目计划与节目单的关系
        /// </summary>
        /// <returns></returns>
        public List<Schedule2Playlist> GetScheduleRelations()
        {
            return Schedule2PlaylistManager.Instance?.QueryScheduleRelations();
        }
        
        /// <summary>
        /// 获取节目计划与节目单的关系
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public Schedule2Playlist GetScheduleRelationByUuid(string uuid)
        {
            return Schedule2PlaylistManager.Instance?.QueryScheduleRelation(uuid);
        }

        /// <summary>
        /// 获取节目计划与节目单的关系
        /// </summary>
        /// <param name="playUuid"></param>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public List<Schedule2Playlist> GetScheduleRelationByForenKey(string playUuid, string scheduleUuid)
        {
            // Calls the manager's two-argument QueryScheduleRelations overload, passing the
            // playlist id first and then the schedule id.
            return Schedule2PlaylistManager.Instance?.QueryScheduleRelations(playUuid, scheduleUuid);
        }

        /// <summary>
        /// 获取节目计划与节目单的关系
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public List<Schedule2Playlist> GetScheduleRelationsByScheduleUuid(string scheduleUuid)
        {
            // Unlike the getters above, this has no null check on Instance.
            // DeleteScheduleAllRelation and ScheduleListService.CheckScheduleIsNull read its
            // result with .Count, so a null list would throw there.
            return Schedule2PlaylistManager.Instance.QueryScheduleRelationsByScheduleUuid(scheduleUuid);
        }
        #endregion

        #region 添加节目计划与节目单的关系
        /// <summary>
        /// 添加节目计划与节目单的关系
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddScheduleRelation(Schedule2Playlist data)
        {
            return Schedule2PlaylistManager.Instance.AddData(data);
        }
        #endregion

        #region 修改节目计划与节目单的关系
        /// <summary>
        /// 修改节目计划与节目单的关系
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool UpdateScheduleRelation(Schedule2Playlist data)
        {
            return Schedule2PlaylistManager.Instance.ModifyData(data);
        }
        #endregion

        #region 根据播放列表名称更新节目播放任务
        /// <summary>
        /// 根据播放列表名称更新节目播放任务
        /// </summary>
        /// <param name="playlistUuid"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public bool UpdateScheduleNamesByPlaylistUuid(string playlistUuid, string newName)
        {
            // Passes the rename to the manager, keyed by playlist id, and adds no checks of its
            // own.
            return Schedule2PlaylistManager.Instance.UpdateScheduleNamesByPlaylistUuid(playlistUuid, newName);
        }
        #endregion

        #region 删除节目计划与节目单的关系
        /// <summary>
        /// 删除节目计划与节目单的关系
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleRelation(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
            {
                return false;
            }
            return Schedule2PlaylistManager.Instance.DeleteData(uuid);
        }
        #endregion

        #region 删除节目任务下所有关系
        /// <summary>
        /// 删除节目任务下所有关系
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleAllRelation(string scheduleUuid)
        {
            if (string.IsNullOrEmpty(scheduleUuid))
            {
                return false;
            }
            // Relations are looked up first so that a schedule with none counts as success without
            // any delete call. For example, an empty list returns true, while a list of two rows
            // goes to the manager and the manager's result is returned.
            var list = GetScheduleRelationsByScheduleUuid(scheduleUuid);
            if(list.Count == 0)
            {
                return true;
            }
            return Schedule2PlaylistManager.Instance.DeleteScheduleRelationsByScheduleUuid(scheduleUuid);
        }
        #endregion

        #region 删除节目单中指定的关系
        /// <summary>
        /// 删除节目单中指定的关系
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <param name="playListUuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleRelationByPlayListUuid(string scheduleUuid, string playListUuid)
        {
            if (string.IsNullOrEmpty(scheduleUuid) || string.IsNullOrEmpty(playListUuid))
            {
                return false;
            }
            // Calls the manager's two-argument delete overload with both the schedule id and the
            // playlist id.
            return Schedule2PlaylistManager.Instance.DeleteScheduleRelationsByScheduleUuid(scheduleUuid, playListUuid);
        }

        #endregion
    }
}
