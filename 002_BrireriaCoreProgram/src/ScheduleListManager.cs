/*
 * Manages schedule records by converting between ScheduleData models and stored entities through
 * the ScheduleDataAccess instance each manager holds. Add and modify convert the model first and
 * report failure when conversion yields null. Delete, lookup and the existence check all match on
 * Uuid. GetPlaylistByScheduleModel loads the schedule's relation rows from
 * Schedule2PlaylistManager and writes them into the model's RelationList. It then resolves each
 * distinct playlist through PlayListManager, numbering the playlists and flagging
 * super-wide-screen support for the given device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program
{
    public class ScheduleListManager : NormalSingleton<ScheduleListManager>
    {
        /// <summary>
        /// The constructor is public, so extra instances can be created beside the singleton, each
        /// with its own dataAccess.
        /// </summary>
        public ScheduleListManager()
        {
        }

        /// <summary>
        /// 数据访问对象
        /// </summary>
        private readonly ScheduleDataAccess dataAccess = new ScheduleDataAccess();

        /// <summary>
        /// 添加停靠编排信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddScheduleData(ScheduleData data)
        {
            // A null conversion short-circuits the &&, so nothing is inserted and false is
            // returned; otherwise success means Insert returned a non-null value.
            var item = ConvertScheduleData.ToScheduleEntity(data);
            return item != null && dataAccess.Insert(item) != null;
        }

        /// <summary>
        /// 物理删除停靠编排信息
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool DeleteScheduleData(String uuid)
        {
            // Removes every entity whose Uuid equals the argument; the result is whatever Delete
            // reports.
            return dataAccess.Delete(r => r.Uuid == uuid);
        }

        /// <summary>
        /// 修改停靠编排信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool ModifyScheduleData(ScheduleData data)
        {

            // 进行数据转换
            var item = ConvertScheduleData.ToScheduleEntity(data);
            // As with add, a null conversion returns false without touching storage.
            return item != null && dataAccess.Update(item);
        }

        /// <summary>
        /// 查询所有停靠编排列表
        /// </summary>
        /// <returns></returns>
        public List<ScheduleData> QueryScheduleLists()
        {
            // With no entity set, an empty list is returned rather than null, so callers can
            // iterate without checks.
            if (dataAccess.Entities == null)
                return new List<ScheduleData>();
            // ToList materializes the entities first, then each one is converted to exactly one
            // ScheduleData.
            return dataAccess.Entities.ToList().Select(r =>
            {
                return ConvertScheduleData.ToScheduleData(r);
            }).ToList();
        }

        /// <summary>
        /// 查询停靠编排列表
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public ScheduleData? QueryScheduleLists(string guid)
        {
            // Takes the first match only; if several entities share the Uuid, the rest are
            // ignored.
            var item = dataAccess.Select(r => r.Uuid == guid).FirstOrDefault();
            if (item == null)
                return null;
            return ConvertScheduleData.ToScheduleData(item);
        }

        /// <summary>
        /// 判断数据是否已存在
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExist(ScheduleData data)
        {
            // Compares Uuid only; other fields of data play no part, and data itself must not be
            // null.
            return dataAccess.Count(r => r.Uuid == data.Uuid) > 0;
        }

        /// <summary>
        /// 通过停靠编排获取播放列表
        /// </summary>
        /// <param name="scheduleModel"></param>
        /// <returns></returns>
        public bool GetPlaylistByScheduleModel(ScheduleData scheduleModel, DeviceModel deviceModel, out List<PlayListData> playListDataList)
        {
            // The out list stays null on every false return.
            playListDataList = null;

            // 的到节目编排信息下的节目列表
            scheduleModel.RelationList = new ObservableCollection<Schedule2Playlist>(Schedule2PlaylistManager.Instance.QueryScheduleRelationsByScheduleUuid(scheduleModel.Uuid));
            // Logs and fails when the schedule has no playlist relations; the model still keeps
            // the new, empty RelationList.
            if (scheduleModel.RelationList == null || scheduleModel.RelationList.Count == 0)
            {
                NLogHelper.LogError(LogModuleType.ProgramExecution, "scheduleModel.RelationList empty");
                return false;
            }
            List<PlayListData> tempPlayList=new List<PlayListData>();
            // j counts accepted playlists, giving them Ids 0, 1, 2 in the order their relations
            // appear.
            int j = 0;
            foreach (Schedule2Playlist schedule in scheduleModel.RelationList)
            {
                // Relations without a playlist Uuid are skipped.
                if (schedule != null && !String.IsNullOrEmpty(schedule.PlaylistUuid))
                {
                    PlayListData playListData = NormalSingleton<PlayListManager>.Instance?.QueryPlayList(schedule.PlaylistUuid);
                    // A playlist already accepted with the same Uuid is skipped, so relations to
                    // A, B, A give A with Id 0 and B with Id 1.
                    if (playListData != null && !tempPlayList.Any(item => item.Uuid == playListData.Uuid))
                    {
                        playListData.Id = j++;

                        // Every accepted playlist gets the flag computed for the same device.
                        playListData.IsSuperWideScreen = NormalSingleton<PlayListManager>.Instance.IsSupportSuperWideScreen(deviceModel);
                        tempPlayList.Add(playListData);
                    }
                }
            }

            // If every relation was skipped or unresolved, false is returned and the out list
            // stays null.
            if (tempPlayList.Count == 0)
            {
                return false;
            }
            playListDataList = tempPlayList;
            return true;
        }
    }
}
