/*
 * Loads a time-zone list from UnifiedTimeZoneInfo.json in the Config startup folder. It keeps the
 * list in the shared TimeZones field, sorted by each zone's current UTC offset from the NodaTime
 * tz database. TimeZones stays empty until GetTimeZoneListAsync has run.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using NodaTime;
using System.IO;
using NodaTime.Extensions;
using NodaTime.TimeZones;

namespace Brireria.Base.Utils.Helper;

public static class UnifiedTimeZoneHelper
{
    public static List<CustomeTimeZone> TimeZones = new List<CustomeTimeZone>();

    public static async Task GetTimeZoneListAsync()
    {
        string jsonStr = await File.ReadAllTextAsync(CommonFolderHelper.GetStartupPath("UnifiedTimeZoneInfo.json", "Config"));
        List<CustomeTimeZone> unifiedTimeZoneInfos = JsonConvert.DeserializeObject<List<CustomeTimeZone>>(jsonStr);
        if (unifiedTimeZoneInfos is not null)
        {
            // Offsets are taken at the moment of sorting, so daylight saving counts and the order
            // can differ between runs. A null deserialization result leaves the previous list in
            // place.
            TimeZones = unifiedTimeZoneInfos.OrderBy(x => GetTimeZoneOffsetSeconds(x.TimeZoneID)).ToList();
        }
    }

    public static int GetTimeZoneOffsetSeconds(string timeZoneId)
    {
        // Unknown IDs are logged and count as offset 0, so they sort among the UTC zones.
        // WallOffset includes daylight saving; a zone at UTC+5:30 returns 19800.
        DateTimeZone timeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timeZoneId);
        if (timeZone == null)
        {
            NLogHelper.LogDebug("获取时区失败:" + timeZoneId);
            return 0;
        }

        Instant now = SystemClock.Instance.GetCurrentInstant();
        
        ZoneInterval interval = timeZone.GetZoneInterval(now);
        int offsetSeconds = interval.WallOffset.Seconds;
        
        return offsetSeconds;
    }
}
