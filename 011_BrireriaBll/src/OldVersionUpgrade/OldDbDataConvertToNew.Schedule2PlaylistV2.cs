/*
 * Maps a dynamically typed old schedule-to-playlist record onto a new Schedule2Playlist, returning
 * true on success or logging and returning false if any field read or GUID parse throws.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using System;


namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        /// <summary>
        /// 将旧的计划与节目单的转换关系转成新的计划与节目单的转换关系
        /// </summary>
        public static bool ConvertToSchedule2PlayListV2(dynamic oldSchedule2PlayList, out Schedule2Playlist schedule2Playlist)
        {
            // Created before the try so the out value is set even on failure, possibly only partly
            // filled.
            schedule2Playlist = new Schedule2Playlist();
            try
            {
                schedule2Playlist.ScheduleName = oldSchedule2PlayList.scheduleName.ToString();
                // Guid.Parse then ToString normalizes the id to lowercase hyphenated form; a
                // non-GUID string throws and is caught below.
                schedule2Playlist.Uuid = Guid.Parse(oldSchedule2PlayList.uuid.ToString()).ToString();
                schedule2Playlist.PlaylistUuid = Guid.Parse(oldSchedule2PlayList.playlistuuid.ToString()).ToString();
                // Unlike the other ids, this one is assigned without GUID parsing or
                // normalization.
                schedule2Playlist.ScheduleUuid = oldSchedule2PlayList.scheduleuuid;
                return true;
            }
            catch (Exception exc)
            {
                NLogHelper.LogError(LogModuleType.General, $"ConvertToSchedule2PlayList {schedule2Playlist.ScheduleName}", exc);
                return false;
            }
        }
    }
}
