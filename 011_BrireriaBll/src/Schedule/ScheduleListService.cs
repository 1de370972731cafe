/*
 * Schedule service built on ScheduleListManager that also uses the relation and playlist managers.
 * Reads join a schedule row with its schedule-to-playlist relations and attach the playlist
 * models. Writes keep the relation rows in step: deleting removes the relations first, and copying
 * inserts the source relations again under a new schedule id. Creating and copying give the
 * schedule a fresh GUID as its id.
 */
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brireria.Base.Uitls;

namespace Brireria.Bll.Schedule
{
    /// <summary>
    /// 节目单管理
    /// </summary>
    public class ScheduleListService : NormalSingleton<ScheduleListService>
    {
        #region 获取节目单
        /// <summary>
        /// 获取节目单
        /// </summary>
        /// <returns></returns>
        public List<ScheduleData> GetScheduleDatas()
        {
            return ScheduleListManager.Instance?.QueryScheduleLists();
        }

        /// <summary>
        /// 获取节目单
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public ScheduleData GetScheduleDataByUuid(string uuid)
        {
            // Null when the manager is missing or no schedule has this id; relations are loaded
            // only for a schedule that exists.
            ScheduleData scheduleData = ScheduleListManager.Instance?.QueryScheduleLists(uuid);
            if (scheduleData != null)
            {
                var quyScheduleRelationList = new ObservableCollection<Schedule2Playlist>(Schedule2PlaylistManager.Instance.QueryScheduleRelationsByScheduleUuid(uuid));
                if (quyScheduleRelationList.Any())
                {
                    // Takes distinct, non-empty playlist ids so that each playlist is queried
                    // once. With relations pointing to A, A, B and an empty id, only A and B are
                    // looked up.
                    var playListUuids = quyScheduleRelationList
                        .Select(r => r.PlaylistUuid)
                        .Where(uuid => !string.IsNullOrEmpty(uuid))
                        .Distinct()
                        .ToList();
                    // Playlists the manager cannot find are dropped here, so their relations keep
                    // whatever PlayListModel they already had.
                    var playLists = playListUuids.Select(guid => new {Guid = guid, Model = PlayListManager.Instance.QueryPlayList(guid),}).Where(x => x.Model != null)
                        .ToDictionary(x => x.Guid, x => x.Model);
                    foreach (var relation in quyScheduleRelationList)
                    {
                        if (!string.IsNullOrEmpty(relation.PlaylistUuid) && playLists.TryGetValue(relation.PlaylistUuid, out var playList))
                        {
                            relation.PlayListModel = playList;
                        }
                    }
                }
                // Set even when there are no relations, so an existing schedule always ends up
                // with a fresh collection, possibly empty.
                scheduleData.RelationList = new ObservableCollection<Schedule2Playlist>(quyScheduleRelationList);
            }
            return scheduleData;
        }
        
        public int GetPlayListCountByUuid(string uuid)
        {
            // Counts the distinct non-empty playlist ids linked to the schedule; for example, A,
            // A, B and an empty id give 2. Unlike GetScheduleDataByUuid, it does not check that
            // the playlists exist. It returns 0 for an unknown schedule or one without relations.
            var scheduleData = ScheduleListManager.Instance?.QueryScheduleLists(uuid);
            if (scheduleData != null)
            {
                var quyScheduleRelationList = new ObservableCollection<Schedule2Playlist>(Schedule2PlaylistManager.Instance.QueryScheduleRelationsByScheduleUuid(uuid));
                if (quyScheduleRelationList.Any())
                {
                    var playListUuids = quyScheduleRelationList
                        .Select(r => r.PlaylistUuid)
                        .Where(uuid => !string.IsNullOrEmpty(uuid))
                        .Distinct()
                        .ToList();
                    return playListUuids.Count;
                }
            }
            return  0;
        }
        #endregion

        #region 添加节目单
        /// <summary>
        /// 添加节目单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddScheduleData(ScheduleData data)
        {
            return  ScheduleListManager.Instance.AddScheduleData(data);
        }
        #endregion

        #region 修改节目单
        /// <summary>
        /// 修改节目单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool UpdateScheduleData(ScheduleData data)
        {
            return ScheduleListManager.Instance.ModifyScheduleData(data);
        }
        #endregion

        #region 检查节目单名称是否已存在
        /// <summary>
        /// 检查节目单名称是否已存在
        /// </summary>
        /// <param name="name">节目名称</param>
        /// <returns>是否存在（true：存在；false：不存在）</returns>
        public bool CheckScheduleNameIsExists(string name)
        {
            // Loads every schedule and compares names with ==, which is an exact ordinal match, so
            // a name that differs only in letter case counts as a different name.
            var scheduleDataList = GetScheduleDatas();
            if(scheduleDataList == null)
            {
                return false;
            }
            return scheduleDataList.Any(x => x.Name == name);
        }
        #endregion

        #region 删除节目单
        /// <summary>
        /// 删除节目单
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleData(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
            {
                return false;
            }
            // Relations are removed before the schedule itself; if that step fails, the schedule
            // row is left in place and false is returned.
            if (!Schedule2PlayListService.Instance.DeleteScheduleAllRelation(uuid))
            {
                NLogHelper.LogError(LogModuleType.Database, "DeleteScheduleAllRelation Failed");
                return false;
            }
            return ScheduleListManager.Instance.DeleteScheduleData(uuid);
        }
        #endregion

        #region 创建默认节目计划模板
        /// <summary>
        /// 创建默认节目计划模板
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="scheduleData"></param>
        /// <returns></returns>
        public bool CreateDefaultScheduleData(int Width, int Height, out ScheduleData scheduleData)
        {
            //默认任务名称： 节目计划+时间日期
            string scheduleName = $"{ResourceDictionaryManager.GetResource("Schedule_New")}{DateTime.Now.ToString("yyyyMMddHHmmss")}";
            // The out value is assigned before the insert, so the caller gets the object even when
            // AddScheduleData returns false.
            scheduleData = new ScheduleData
            {
                Name = scheduleName,
                Width = Width,
                Height = Height,
                Uuid = Guid.NewGuid().ToString()
            };
            return AddScheduleData(scheduleData);
        }
        #endregion

        public bool CheckScheduleIsNull(string uuid)
        {
            if(string.IsNullOrEmpty(uuid))
            {
                return true;
            }
            // Treats a null or empty id as empty; otherwise it judges emptiness only by the
            // relation count, not by whether the schedule row exists.
            var scheduleRelations = Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(uuid);
            return scheduleRelations.Count == 0;
        }

        /// <summary>
        /// 复制计划
        /// </summary>
        /// <param name="scheduleData"></param>
        /// <returns></returns>
        public bool CopyScheduleData(ref ScheduleData scheduleData)
        {
             // Changes the passed object itself, so after the call the caller's instance carries
             // the new Uuid and creation time. The source id must be read before Uuid is
             // overwritten, because it is needed to fetch the relations to copy.
             var srcScheduleUuid = scheduleData.Uuid;
             scheduleData.Uuid = Guid.NewGuid().ToString();
             scheduleData.DesktopCreateTime = DateTime.Now;
             var relationList = Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(srcScheduleUuid);
             // Each fetched relation gets a new id and the new schedule id before it is inserted.
             // The method's return value comes only from the schedule insert.
             foreach (var relation in relationList)
             {
                 relation.Uuid = Guid.NewGuid().ToString();
                 relation.ScheduleUuid = scheduleData.Uuid;
                 Schedule2PlayListService.Instance.AddScheduleRelation(relation);
             }
             return AddScheduleData(scheduleData);
        }

        public bool GetPlaylistByScheduleModel(ScheduleData scheduleModel, DeviceModel deviceModel,
            out List<PlayListData> playListDataList)
        {
            // Passes the call to the manager, which assigns playListDataList for the given
            // schedule and device.
            return ScheduleListManager.Instance.GetPlaylistByScheduleModel(scheduleModel,deviceModel, out playListDataList);
        }
    }
}
