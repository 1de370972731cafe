using Brireria.Core.Program.Models;
using System.Collections.Generic;

namespace Brireria.Bll.Schedule
{
    /// <summary>
    /// Insert-play operations for schedules. Every method here returns a fixed result without
    /// touching any data.
    /// </summary>
    public class InsertPlayService
    {
        #region 添加插播任务到播放任务
        /// <summary>
        /// 添加插播任务到播放任务
        /// </summary>
        /// <param name="insertPlay"></param>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool AddInsertPlayToSchedule(InsertPlay insertPlay, string scheduleUuid)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 删除插播任务
        /// <summary>
        /// 删除插播任务
        /// </summary>
        /// <param name="insertPlayUuid"></param>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteInsertPlayFromSchedule(string insertPlayUuid, string scheduleUuid)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 根据播放任务id删除所有插播任务列表
        /// <summary>
        /// 根据播放任务id删除所有插播任务列表
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteAllInsertPlayFromSchedule(string scheduleUuid)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 根据播放任务id删除所有未过期插播任务列表
        /// <summary>
        /// 根据播放任务id删除所有未过期插播任务列表
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool DeleteAllNotExpiredInsertPlayFromSchedule(string scheduleUuid)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 判断是否存在插播任务列表
        /// <summary>
        /// 判断是否存在插播任务列表
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public bool IsExistInsertPlayFromSchedule(string scheduleUuid)
        {
            // Always returns true, whatever the schedule.
            return true;
        }
        #endregion

        #region 根据播放任务id获取插播任务列表
        /// <summary>
        /// 根据播放任务id获取插播任务列表
        /// </summary>
        /// <param name="scheduleUuid"></param>
        /// <returns></returns>
        public List<InsertPlay> QueryInsertPlaysFromSchedule(string scheduleUuid)
        {
            // Always returns a new empty list.
            return new List<InsertPlay>();
        }
        #endregion

        #region 删除插播任务
        /// <summary>
        /// 删除插播任务
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool DeleteInsertPlay(string uuid)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 修改插播任务
        /// <summary>
        /// 修改插播任务
        /// </summary>
        /// <param name="insertPlay"></param>
        /// <returns></returns>
        public bool ModifyInsertPlay(InsertPlay insertPlay)
        {
            // Always reports success.
            return true;
        }
        #endregion

        #region 获取所有插播任务列表
        /// <summary>
        /// 获取所有插播任务列表
        /// </summary>
        /// <returns></returns>
        public List<InsertPlay> QueryAllInsertPlay()
        {
            // Always returns a new empty list.
            return new List<InsertPlay>();
        }
        #endregion
    }
}
