/*
 * Converts one old-format schedule-to-playlist link into a new Schedule2Playlist, taking its
 * constraint fields from the old schedule payload, which is read as a dynamic object. The method
 * copies the link's own identity fields and checks that the link belongs to the given schedule by
 * name and old uuid. It then resolves the new schedule uuid through a name-to-uuid map that the
 * caller shares across calls and that this method fills. It returns true only when the match
 * succeeds and every field converts; otherwise it returns false.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        #region 老版本数据字段表 转换为 newer版本字段表

        /// <summary>
        /// 排期跟时间段映射表 老版本转为新版本
        /// </summary>
        /// <param name="oldSchedule2PlayList">老版本数据</param>
        /// <param name="scheduleData">排期数据</param>
        /// <param name="schedule2Playlist">新版本数据</param>
        /// <param name="scheduleUuidMap">排期名称与排期Uuid的映射</param>
        /// <returns></returns>
        public static bool ConvertToSchedule2PlayList(Schedule2Playlist oldSchedule2PlayList, ScheduleData scheduleData,
            out Schedule2Playlist schedule2Playlist, ref Dictionary<string, string> scheduleUuidMap)
        {
            // Created before the try so the out value always exists and the catch can log its
            // name.
            schedule2Playlist = new Schedule2Playlist();
            try
            {
                if (scheduleData.OldScheduleData != null)
                {
                    schedule2Playlist.ScheduleName = oldSchedule2PlayList.ScheduleName;
                    schedule2Playlist.Uuid = oldSchedule2PlayList.Uuid;
                    schedule2Playlist.PlaylistUuid = oldSchedule2PlayList.PlaylistUuid;

                    dynamic scheduleDataTemp = scheduleData.OldScheduleData;

                    // On a name or old-uuid mismatch the method returns false, leaving only the
                    // copied identity fields set.
                    if (schedule2Playlist.ScheduleName == scheduleDataTemp.name &&
                                           oldSchedule2PlayList.ScheduleUuid == scheduleData.OldScheduleUuid)
                    {
                        // The first link seen for a schedule name fixes its uuid, and later links
                        // with that name reuse it.
                        if (scheduleUuidMap.TryGetValue(schedule2Playlist.ScheduleName, out string scheduleDataUuid))
                        {
                            schedule2Playlist.ScheduleUuid = scheduleDataUuid;
                        }
                        else
                        {
                            schedule2Playlist.ScheduleUuid = scheduleData.Uuid;
                            scheduleUuidMap.Add(schedule2Playlist.ScheduleName, schedule2Playlist.ScheduleUuid);
                        }

                        // Values that cannot be converted throw here and end in the catch below.
                        schedule2Playlist.ConstraintId = Convert.ToInt32(scheduleDataTemp.constraintID);
                        schedule2Playlist.ConstraintName = scheduleDataTemp.constraintName;
                        schedule2Playlist.ConstraintDuration = Convert.ToInt64(scheduleDataTemp.constraintDuration);
                        schedule2Playlist.ConstraintRepeatCount = Convert.ToInt32(scheduleDataTemp.constraintRepeatCount);
                        schedule2Playlist.ConstraintPriority = Convert.ToInt32(scheduleDataTemp.constraintPriority);
                        schedule2Playlist.ConstraintStartTime = scheduleDataTemp.constraintStartTime;
                        schedule2Playlist.ConstraintCron = scheduleDataTemp.constrainCron;
                        // The old cron is stored as a bracketed, quoted list, so for example ["0 0
                        // 8"] becomes 0 0 8 *; a null cron throws here.
                        schedule2Playlist.ConstraintCron = schedule2Playlist.ConstraintCron.Replace("[", "").Replace("]", "").Replace("\"","") + " *";
                        schedule2Playlist.ConstraintEndTime = scheduleDataTemp.constraintEndTime;
                        schedule2Playlist.ConstraintRules = scheduleDataTemp.constraintRules;

                        return true;

                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the caller sees it as a false result.
                NLogHelper.LogError(LogModuleType.Default, "ConvertToSchedule2PlayList " + schedule2Playlist.ScheduleName, ex);
            }

            return false;
        }
        #endregion
    }
}
