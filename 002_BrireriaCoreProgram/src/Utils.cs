/*
 * Computes scene and playlist durations from widget timing. In a playlist, a scene contributes its
 * own stored Duration when its Rules is DURATION in any letter case or the playlist's ProgramType
 * reports IsJtProgram. Otherwise it contributes a value derived from its widgets: the longest
 * widget total (duration times repeat count) across the page and its containers, multiplied by the
 * scene's RepeatCount. SetTotalDurationByPlayListData instead writes a scene's Duration in place,
 * using the background audio length or the longest raw widget duration. It hands off to
 * CalWidgetsDuration when containers exist.
 */
using System.Collections.Generic;
using System.Linq;
using Brireria.Core.Program.Model.Data;

namespace Brireria.Core.Program
{
    public static class Utils
    {
        // 获取当前播放列表的总时长
        public static long GetTotalDurationByPlayListData(PlayListData playListData)
        {
            // A null playlist gives 0, and scenes that are null or have no Page add nothing.
            long totalDuration = 0;
            // 获取当前播放列表下所有场景的总时长
            if (playListData != null && playListData.SceneItems != null)
            {
                foreach (var item in playListData.SceneItems)
                {
                    if (item != null && item.Page != null)
                    {
                        // 如果为了满足特殊场景，不需要计算视频时长，则使用编排文件中的数据
                        if ((item.Rules != null 
                            && item.Rules.ToUpper() == "DURATION") 
                            || playListData.ProgramType.IsJtProgram()) 
                        {
                            // A stored Duration of null adds nothing to the total.
                            if (item.Duration != null)
                            {
                                totalDuration += (long)item.Duration;
                            }
                        }
                        else
                        {
                            totalDuration += GetTotalDurationBySceneItem(item);
                        }
                    }
                }
            }
            return totalDuration;
        }

        /// <summary>
        /// 通过播放列表计算播放时长
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static long GetTotalDurationBySceneItem(SceneData item)
        {
            long totalDuration = 0;
            List<long> tempLongList = new List<long>();
            if (item.Page.Widgets != null)
            {
                foreach (var w in item.Page.Widgets)
                {
                    // A widget with no RepeatCount counts once; Duration 10 with RepeatCount 3
                    // gives 30.
                    tempLongList.Add((long)(w.Duration * (w.RepeatCount ?? 1)));
                }
            }
            if (item.Page.WidgetContainers != null)
            {
                foreach (var wc in item.Page.WidgetContainers)
                {
                    // Containers that are null or have no Contents are skipped.
                    if (wc != null && wc.Contents != null)
                        foreach (var w in wc.Contents.Widgets)
                        {
                            tempLongList.Add((long)(w.Duration * (w.RepeatCount ?? 1)));
                        }
                }
            }
            if (tempLongList.Count > 0)
            {

                // Only the longest widget total counts, not the sum: totals 30 and 20 with scene
                // RepeatCount 2 give 60. With no widgets the result is 0.
                totalDuration += tempLongList.Max() * item.RepeatCount;
            }
            return totalDuration;
        }

        public static void SetTotalDurationByPlayListData(SceneData item, bool isJtProgram = false)
        {
            // Duration is left untouched for a null scene, when isJtProgram is true, and when
            // Rules is DURATION in any case, which are the same cases where
            // GetTotalDurationByPlayListData reads the stored Duration.
            if (item == null || isJtProgram)
                return;
            if (item.Rules != null && item.Rules.ToUpper() == "DURATION")
            {
                return;
            }

            // A flag of 1 sets Duration to the background music length from
            // Page.Border.AudioListData, ignoring widgets.
            if (item.IsUserBkMusicDuration == 1 && item.Page != null)
            {
                item.Duration = item.Page.Border.AudioListData.DurationTime;
                return;
            }

            long totalDuration = 0;
            List<long> tempLongList = new List<long>();
            if (item.Page == null)
            {
                return;
            }
            if (item.Page.Widgets != null)
            {
                foreach (var w in item.Page.Widgets)
                {
                    // Unlike GetTotalDurationBySceneItem, repeat counts are ignored here and raw
                    // widget durations are used.
                    tempLongList.Add(w.Duration);
                }
            }
            
            // 遍历添加一个判断条件后遇到问题，所以在CalWidgetsDuration方法中再次判断
            if (item.Page.WidgetContainers == null)
            {
                // With no widgets at all, Duration keeps its previous value.
                if (tempLongList.Count > 0)
                {
                    totalDuration += tempLongList.Max();
                    item.Duration = totalDuration;
                }
            }
            else
            {
                // The list already holding page widget durations is passed on, so container
                // widgets are compared against them.
                CalWidgetsDuration(item, totalDuration, tempLongList);
            }
        }

        /// <summary>
        /// Appends container widget durations to the page ones and sets Duration to the largest.
        /// totalDuration arrives as 0 from SetTotalDurationByPlayListData, so page widgets 5 and 12
        /// plus a container widget 8 give 12.
        /// </summary>
        private static void CalWidgetsDuration(SceneData item, long totalDuration, List<long> tempLongList)
        {
            if (item.Page.WidgetContainers == null)
            {
                return;
            }
            foreach (var wc in item.Page.WidgetContainers)
            {
                if (wc != null && wc.Contents != null)
                    foreach (var w in wc.Contents.Widgets)
                    {
                        tempLongList.Add(w.Duration);
                    }
            }
            // Duration stays unchanged when neither the page nor any container has widgets.
            if (tempLongList.Count > 0)
            {
                totalDuration += tempLongList.Max();
                item.Duration = totalDuration;
            }
        }
    }
}
