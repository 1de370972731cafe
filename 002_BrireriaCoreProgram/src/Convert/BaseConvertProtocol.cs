/*
 * Builds a Planlist, a set of JSON protocol documents plus a list of media files, from either one
 * editor playlist or a schedule that has several playlists. Both ToJson overloads first run
 * Convert_SceneItems over the source scenes to collect DesUnit resources, audio groups and page
 * thumbnails. They then build schedule constraints, converted playlists, a play solution and a
 * play-solution relation, and ConvertPlanlist serializes each of them with its MD5. The relation
 * points at the other documents by file names such as "playlist{Id}.json" and
 * "schedule_constraint0.json", so the Ids and Names set during conversion must match the names
 * ConvertPlanlist gives. PointToPointConverter is a separate pass that replaces static rich text
 * and colorful text widgets with picture groups built from cached images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;
using Brireria.UI.Program.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.Table;
using TextAttribute = Brireria.Core.Program.Models.JsonModel.RichText.TextAttribute;
using Paragraph = System.Windows.Documents.Paragraph;
using brireria.Core.Device.Model.Device;
using FileInfo = brireria.Core.Device.Model.Publish.FileInfo;
using Brireria.Base.Uitls;
using Config;

namespace Brireria.Core.Program.Convert
{
    /// <summary>
    /// 转换 协议
    /// </summary>
    public abstract class BaseConvertProtocol
    {
        private const int DefaultFoldCount = 1;

        #region convertRealcast

        /// <summary>
        /// 节目模型 json
        /// </summary>
        /// <param name="PlayListModel"></param>
        /// <param name="deviceModel"></param>
        /// <param name="mediaList"></param>
        /// <param name="insetData"></param>
        /// <param name="pageThumbnailList"></param>
        /// <param name="isExport">是否是导出</param>
        /// <param name="isLower">是否是Lower平台</param>
        /// <param name="isUDiskPlay">是否是U盘播放</param>
        /// <returns></returns>
        public virtual Brireria.Core.Program.Models.JsonModel.Planlist ToJson(
            Brireria.Core.Program.Model.Data.PlayListData PlayListModel, DeviceModel deviceModel,
            ref List<Brireria.Core.Program.Models.JsonModel.DesUnit> mediaList, Brireria.Core.Program.Model.Data.InterruptData insetData = null,
            List<FileInfo> pageThumbnailList = null, bool isExport = false, bool isLower = false, bool isUDiskPlay = false)
        {
            // Every exception raised during conversion is caught below and logged, and the method
            // then returns null, as it also does when deviceModel is null.
            try
            {
                // This returns before any scene is read, so nothing is appended to the caller's
                // mediaList.
                if (deviceModel == null)
                {
                    return null;
                }
                
                // Convert_SceneItems adds one thumbnail entry for each distinct file name to this
                // list, and ConvertPlanlist copies the entries into planlist.Thumbnails.
                if (pageThumbnailList == null) pageThumbnailList = new List<FileInfo>(); //非透传要压缩场景缩略图

                //档期节目单音频list
                List<AudioListData> audioDataList = new List<AudioListData>();
                // This must run before ConvertPlaylist. It writes AudioGroup and the MD5 thumbnail
                // name onto the scenes of PlayListModel, and ConvertPlaylist serializes
                // PlayListModel to make its clone, so the clone carries those values. mediaList is
                // the caller's list and grows in place. With isLower the audio group is attached
                // to the first widget container instead of the scene.
                Convert_SceneItems(PlayListModel.SceneItems.ToList(), ref mediaList, ref audioDataList, PlayListModel.Uuid, pageThumbnailList, isLower, isExport);

                // ConvertPlaylist copies this Id into the result, so the playlist file is named
                // "playlist0.json". That matches the fixed PlaylistSource that
                // ConvertPlaySolutionRelation writes when there is no schedule. With Id 0,
                // container Ids start at 100000 and widget Ids start at 200000.
                PlayListModel.Id = 0;

                // When there is no schedule, the constraint document is named
                // "schedule_constraint", which is the ConstraintSource used by the fixed relation
                // below. insetData can replace the single always-on constraint with one that
                // depends on SpotsType.
                Brireria.Core.Program.Models.JsonModel.ScheduleConstraints ScheduleConstraints = ConvertConstraints(null, insetData);

                // Long-screen fold handling is decided inside ConvertPlaylist, and only when
                // isExport is false or isUDiskPlay is true.
                Brireria.Core.Program.Model.Data.PlayListData Playlists = ConvertPlaylist(PlayListModel, deviceModel, isExport, isUDiskPlay);

                Brireria.Core.Program.Model.Data.PlaysolutionData PlaySolutionsData = ConvertPlaySolution(null, insetData);

                // Passing a null schedule selects the single fixed relation to playlist0.json.
                // When insetData is set, its TaskId equals the Id given to the play solution item
                // above.
                Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation PlayRelation = ConvertPlaySolutionRelation(null, null, insetData);

                // ConvertPlanlist takes lists, so each single document is wrapped in a one-element
                // list.
                List<Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation>
                    PlayRelationList = new List<Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation> { PlayRelation };
                List<Brireria.Core.Program.Model.Data.PlaysolutionData> PlaySolutionsList = new List<Brireria.Core.Program.Model.Data.PlaysolutionData> { PlaySolutionsData };
                List<Brireria.Core.Program.Model.Data.PlayListData> PlaylistDataList = new List<Brireria.Core.Program.Model.Data.PlayListData> { Playlists };
                List<ScheduleConstraints> ScheduleConstraintsList = new List<ScheduleConstraints> { ScheduleConstraints };
                // mediaList becomes planlist.Resources as the same list object, so later changes
                // to either are seen through both.
                var planlist = ConvertPlanlist(PlayRelationList, PlaySolutionsList, PlaylistDataList, ScheduleConstraintsList, audioDataList, mediaList, PlayListModel.Name, pageThumbnailList);
                return planlist;
            }
            catch (Exception ex)
            {
                // Each return statement is inside the try block, so the error log that follows
                // runs only after this catch.
                NLogHelper.LogError("BaseConvertProtocol.ToJson catch", ex);
            }
            NLogHelper.LogError("BaseConvertProtocol.ToJson error");
            return null;
        }
        #endregion

        
        /// <summary>
        /// Converts a schedule and its playlists. The scenes of all playlists feed one shared media
        /// list and one audio list. Each playlist is converted and given an Id equal to its index
        /// in playListDataLists. isPlay decides whether constraint priorities are renumbered. A
        /// null or empty input returns null before anything is added to mediaList.
        /// </summary>
        public virtual Brireria.Core.Program.Models.JsonModel.Planlist ToJson(ScheduleData scheduleModel, DeviceModel deviceModel,
            List<Brireria.Core.Program.Model.Data.PlayListData> playListDataLists,
            ref List<Brireria.Core.Program.Models.JsonModel.DesUnit> mediaList, Brireria.Core.Program.Model.Data.InterruptData insetData = null,
            List<FileInfo> pageThumbnailList = null,bool isPlay = true)
        {
            try
            {
                if (scheduleModel == null || playListDataLists == null || playListDataLists.Count == 0)
                {
                    return null;
                }

                List<AudioListData> audioDataList = new List<AudioListData>();
                if (pageThumbnailList == null) pageThumbnailList = new List<FileInfo>(); //非透传要压缩场景缩略图
                // isLower and isExport keep their defaults here. Audio groups therefore always go
                // on the scene itself, and office documents are never added as export resources.
                foreach (var item in playListDataLists)
                {
                    // Each playlist's scenes add to the same media and audio lists. Audio group
                    // numbering continues across playlists.
                    Convert_SceneItems(item.SceneItems.ToList(), ref mediaList, ref audioDataList, item.Uuid, pageThumbnailList);
                }

                // This must run before ConvertPlaySolutionRelation. ConvertConstraints sorts the
                // schedule's relations and writes a new ConstraintId onto each one, and the
                // relation builder then reads those ConstraintId values back from
                // scheduleModel.RelationList.
                Brireria.Core.Program.Models.JsonModel.ScheduleConstraints ScheduleConstraints =
                    ConvertConstraints(scheduleModel, insetData, isPlay);

                // 任务节目单
                List<Brireria.Core.Program.Model.Data.PlayListData> Playlists =
                    ConvertPlaylist(playListDataLists, deviceModel);

                // The play solution does not depend on the schedule. There is always one
                // full-screen item, which is replaced by the insert item when insetData is set.
                Brireria.Core.Program.Model.Data.PlaysolutionData PlaySolutionsData = ConvertPlaySolution(null, insetData);

                // 播放方案中继
                Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation PlayRelation =
                    ConvertPlaySolutionRelation(scheduleModel, Playlists, insetData);

                List<Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation>
                    PlayRelationList = new List<Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation> { PlayRelation };
                List<Brireria.Core.Program.Model.Data.PlaysolutionData> PlaySolutionsList = new List<Brireria.Core.Program.Model.Data.PlaysolutionData> { PlaySolutionsData };
                // Playlist files are named "playlist" + Id. These names are the PlaylistSource
                // values the relation built from the same Playlists list refers to.
                var planlist = ConvertPlanlist(PlayRelationList, PlaySolutionsList, Playlists, new List<ScheduleConstraints> { ScheduleConstraints }, audioDataList, mediaList, scheduleModel.Name, pageThumbnailList);
                return planlist;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and null is returned. Anything already appended to
                // mediaList stays there.
                NLogHelper.LogError("BaseConvertProtocol.ToJson ScheduleData catch", ex);
            }

            return null;
        }

        /// <summary>
        /// Only logs the call. The Json argument is not read here.
        /// </summary>
        public virtual void ToObj(string Json)
        {
            NLogHelper.LogInfo("BaseConvertProtocol ToObj");
        }


        #region convert


        /// <summary>
        /// Builds the single play_solution document. Its file name "play_solution.json", produced
        /// by ConvertPlanlist from Name, is the PlaySolutionSource written by
        /// ConvertPlaySolutionRelation.
        /// </summary>
        public PlaysolutionData ConvertPlaySolution(PlaysolutionData? model = null, Brireria.Core.Program.Model.Data.InterruptData insetData = null) {
            // One layout is shared by the default item and the insert item. It covers the whole
            // screen in percentages.
            var layout = new Brireria.Core.Program.Models.JsonModel.Layout(); //全局节目单layout
            layout.Setxyzwh("0%", "0%", "100%", "100%");
            Brireria.Core.Program.Model.Data.PlaysolutionData p = new Brireria.Core.Program.Model.Data.PlaysolutionData()
            {
                Version = "1.0.0",
                Source = new Brireria.Core.Program.Models.JsonModel.Source { platform = 2, type = 1 },
                Name = "play_solution",
                Uuid = System.Guid.NewGuid(),
                Target = new int[] { -1 },
                PickType = "DEFAULT",
                ItemCount = 1,
                Items = new List<Brireria.Core.Program.Models.JsonModel.DesPlaySolution> {
                                new Brireria.Core.Program.Models.JsonModel.DesPlaySolution{
                                    Id = 1,
                                    Name = "local_net_program_task",
                                    ZOrder = 1,
                                    Layout = layout
                                }
                            }
            };
            model = p;
            // An insert replaces the default item with one that uses the same Id as the insert
            // TaskId in ConvertPlaySolutionRelation, a higher ZOrder and the insert's scene
            // background colour.
            if (insetData != null) { //插播
                model.Items.Clear();
                model.Items = new List<DesPlaySolution> {
                                    new Brireria.Core.Program.Models.JsonModel.DesPlaySolution{
                                        Id = 88888888,
                                        Name = "new1",
                                        ZOrder = 888,
                                        Layout = layout,
                                        BackgroundColor=insetData.SenceBackgroundColor
                                    }
                                };
            }
            return model;
        }

        /// <summary>
        /// Builds the relation document that ties the task, the constraint document and the
        /// playlist files together by Id and file name. With no schedule, it points at fixed names
        /// for a single playlist. With a schedule, it makes one Relation for each schedule relation
        /// entry.
        /// </summary>
        public Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation ConvertPlaySolutionRelation(Brireria.Core.Program.Model.Data.ScheduleData scheduleData = null,
            List<Brireria.Core.Program.Model.Data.PlayListData> playListDataList = null,
            Brireria.Core.Program.Model.Data.InterruptData insetData = null)
        {
            Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation PlaySolutionRelation = null;
            // The task Id defaults to 1 and is changed only when there is an insert. The schedule
            // branch below ignores this value and always writes 1.
            int TaskId = 1;
            if (insetData != null)
            {
                TaskId = 88888888;
            }
            // The names written here, "schedule_constraint.json" and "playlist0.json", match what
            // ConvertPlanlist produces for the constraint document built with a null schedule and
            // for a playlist whose Id is 0.
            if (scheduleData == null) //插播
            {
                PlaySolutionRelation = new Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation
                {
                    Id = 0,
                    Name = "playSolutionRelation",
                    PlaySolutionSource = "play_solution.json",
                    Relations = new Brireria.Core.Program.Models.JsonModel.Relation[] {
                        new Brireria.Core.Program.Models.JsonModel.Relation
                        {
                            TaskId = TaskId,
                            ScheduleConstraints = new Brireria.Core.Program.Models.JsonModel.ConstraintsRelation[] {
                                new Brireria.Core.Program.Models.JsonModel.ConstraintsRelation
                                {
                                    ConstraintId = 0,
                                    ConstraintSource = "schedule_constraint.json",
                                    PlaylistRelations =  new List<Brireria.Core.Program.Models.JsonModel.PlaylistRelation>()
                                    {
                                        new Brireria.Core.Program.Models.JsonModel.PlaylistRelation
                                        {
                                             PlaylistId = 0,
                                             PlaylistSource = "playlist0.json"
                                        }
                                    }
                                }
                            }
                       }
                    }
                };
            }
            else
            {
                // If RelationList is null, the null-conditional call leaves Relations null. When
                // it is not null, the entries keep their order in RelationList, each with the
                // ConstraintId that ConvertConstraints assigned.
                PlaySolutionRelation = new Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation
                {
                    Id = 1,
                    Name = "playSolutionRelation",
                    PlaySolutionSource = "play_solution.json",
                    Relations = scheduleData.RelationList?.Select(s => new Relation
                    {
                        TaskId = 1,
                        PlaySolutionSource = "play_solution.json",
                        ScheduleConstraints = new ConstraintsRelation[]
                        {
                            new ConstraintsRelation()
                            {
                                // Each relation lists every converted playlist whose Uuid equals
                                // its PlaylistUuid, or an empty list if none matches. For example,
                                // a relation that points at the second playlist, converted with Id
                                // 1, gets PlaylistSource "playlist1.json".
                                ConstraintId = s.ConstraintId,
                                ConstraintSource = "schedule_constraint0.json",
                                PlaylistRelations = playListDataList.Where(playlist => playlist.Uuid== s.PlaylistUuid )
                                                                    .Select(playlist => new PlaylistRelation()
                                    {
                                        PlaylistId = playlist.Id,
                                        PlaylistSource = string.Format("playlist{0}.json", playlist.Id),
                                    }).ToList(),
                            }
                        }
                    }).ToArray()
                };
            }
            return PlaySolutionRelation;
        }
        /// <summary>
        /// Builds the schedule_constraint document. Without a schedule, it holds one always-on
        /// constraint, which an insert can replace according to its SpotsType. With a schedule, it
        /// holds one constraint per relation, ordered by descending priority.
        /// </summary>
        public ScheduleConstraints ConvertConstraints(
            Brireria.Core.Program.Model.Data.ScheduleData model = null, 
            Brireria.Core.Program.Model.Data.InterruptData insetData = null, 
            bool isPlay = true)
        {
            Brireria.Core.Program.Models.JsonModel.ScheduleConstraints ScheduleConstraints = null;
            // Constraint Ids from a schedule start at 1. Id 0 is used only by the built-in
            // constraint when there is no schedule.
            int index = 1;
            // The default constraint spans a fixed far-past to far-future window and uses a cron
            // that lists all seven weekdays, so it never stops playing.
            if (model == null)
            {
                ScheduleConstraints = new Brireria.Core.Program.Models.JsonModel.ScheduleConstraints
                {
                    Id = 0,
                    Name = "schedule_constraint",
                    Constraints = new List<Brireria.Core.Program.Models.JsonModel.Constraints> {
                        new Brireria.Core.Program.Models.JsonModel.Constraints //任务约束
                        {
                            Id = 0,
                            Priority = 1000,
                            Name = "schedule_item",
                            StartTime = "1970-01-01T00:00:00Z+08:00",
                            EndTime = "4012-01-01T23:59:59Z+08:00",
                            Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                        }
                    }
                };
                // Constraints are cleared first. A SpotsType that none of the cases below match
                // leaves the document with an empty Constraints list.
                if (insetData != null)
                {
                    ScheduleConstraints.Constraints.Clear();
                    DateTime startTime = DateTime.MinValue;
                    DateTime endTime = DateTime.MinValue;
                    // PlayTime is read as whole seconds after it is cast to int.
                    TimeSpan playTime = new TimeSpan(0, 0, (int)insetData.PlayTime);
                    switch (insetData.SpotsType)
                    {
                        // An immediate insert uses the same unlimited window as the default
                        // constraint.
                        case SpotsType.IMMEDIATELY:
                            ScheduleConstraints.Constraints = new List<Constraints> {
                            new Brireria.Core.Program.Models.JsonModel.Constraints //任务约束
                            {
                                Id = 0,
                                Priority = 1000,
                                Name = "schedule_item",
                                StartTime = "1970-01-01T00:00:00Z+08:00",
                                EndTime = "4012-01-01T23:59:59Z+08:00",
                                Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                            }
                            };
                            break;
                        // StarTime is read as seconds since midnight. Only Hours, Minutes and
                        // Seconds of the TimeSpan are used, so values of a full day or more wrap.
                        // For example, StarTime 3600 with PlayTime 300 gives today from 01:00:00
                        // to 01:05:00, and DateTime addition carries the end time into the next
                        // day when needed.
                        case SpotsType.TIMING:
                            var time = new TimeSpan(0, 0, (int)insetData.StarTime);
                            startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, time.Hours, time.Minutes, time.Seconds);
                            endTime = startTime + playTime;

                            ScheduleConstraints.Constraints = new List<Brireria.Core.Program.Models.JsonModel.Constraints> { 
                                new Brireria.Core.Program.Models.JsonModel.Constraints //任务约束
                                {
                                    Id = 0,
                                     Priority = 1000,
                                    Name = "schedule_item",
                                    StartTime = ConvertDateTimeToTPlayer(startTime),
                                    EndTime = ConvertDateTimeToTPlayer(endTime),
                                    Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7" }
                                }
                            };
                            break;
                        // A delayed insert also gets the unlimited window. Its timing is not
                        // written into this document.
                        case SpotsType.DELAYED:
                            ScheduleConstraints.Constraints = new List<Constraints> {
                            new Brireria.Core.Program.Models.JsonModel.Constraints //任务约束
                            {
                                Id = 0,
                                Priority = 1000,
                                Name = "schedule_item",
                                StartTime = "1970-01-01T00:00:00Z+08:00",
                                EndTime = "4012-01-01T23:59:59Z+08:00",
                                Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                            }
                            };
                            break;
                    }
                }
            }
            else
            {
                // The copy is sorted in descending ConstraintPriority, because the comparer
                // compares y with x.
                var list = model.RelationList.ToList();
                list.Sort((x, y) => y.ConstraintPriority.CompareTo(x.ConstraintPriority));
                List<Brireria.Core.Program.Models.JsonModel.Constraints> constraints = list
                        .Select(x =>
                        {
                            // Ids follow the sorted order and are written back onto each relation
                            // object for ConvertPlaySolutionRelation to read. For example,
                            // priorities 5, 9 and 7 sort to 9, 7, 5 and get Ids 1, 2 and 3. ToList
                            // runs this immediately, so the Ids exist as soon as the call returns.
                            x.ConstraintId = index++;

                            var Constrait = new Brireria.Core.Program.Models.JsonModel.Constraints
                            {
                                Id = x.ConstraintId,
                                Priority = isPlay ? x.ConstraintId : x.ConstraintPriority,
                                Name = x.ConstraintName,
                                StartTime = x.ConstraintStartTime,
                                EndTime = x.ConstraintEndTime,
                                Cron = new List<string> { x.ConstraintCron }
                            };
                            return Constrait;
                        }).ToList();


                // This Name produces the file "schedule_constraint0.json", which is the
                // ConstraintSource the schedule relation branch refers to.
                ScheduleConstraints = new Brireria.Core.Program.Models.JsonModel.ScheduleConstraints
                {
                    Id = model.Id,
                    Name = "schedule_constraint0",
                    Constraints = constraints
                };
            }

            return ScheduleConstraints;
        }

        /// <summary>
        /// Converts each playlist in order and assigns Ids 0, 1, 2 and so on. These Ids set the
        /// playlist file names and the Id ranges used inside each playlist.
        /// </summary>
        public List<PlayListData> ConvertPlaylist(List<PlayListData> playListDataList, DeviceModel deviceModel)
        {
            var psList = new List<PlayListData>();
            var newIndex = 0;
            foreach (var item in playListDataList)
            {
                // The Id is written onto the source playlist before conversion, because the
                // single-playlist ConvertPlaylist copies it from there and uses it to derive the
                // container and widget Id bases.
                item.Id = newIndex++;
                var playListData = ConvertPlaylist(item, deviceModel);
                // A null result stops the loop, so the playlists after it are left out of the
                // returned list and only an error is logged.
                if (playListData == null)
                {
                    NLogHelper.LogError(Brireria.Base.Log.LogModuleType.MessageCenter, "ScheduleData ConvertPlaylist playListData == null");
                    break;
                }

                psList.Add(playListData);
            }

            return psList;
        }

        /// <summary>
        /// 节目转播放节目单和场景
        /// </summary>
        /// <param name="playListData"></param>
        /// <returns></returns>
        public PlayListData ConvertPlaylist(PlayListData playListData, DeviceModel deviceModel, bool isExport = false, bool isUDiskPlay = false)
        {
            // Clones the playlist, then rebuilds each scene for the player: containers get
            // percentage layouts, loose widgets become one-widget containers, fixed-row Excel
            // widgets are split, and long-screen programs get fold models. The source playlistData
            // is read again later for its original widget metadata, its size and its Id.
            if (playListData == null) return null;
            PlayListData model = null;
            // isSuperScreen decides below whether U-disk playback forces full-size container
            // layouts.
            bool isSuperScreen = playListData.ProgramModel == (int)Brireria.Core.Program.Model.Data.ProgramType.SUPER_SCREEN;
            //克隆播放节目单
            string json = iJsonConvert.SerializeObject(playListData, 1);
            bool isLongScreen = false;
            model = iJsonConvert.DeserializeObject<PlayListData>(json);
            if (model == null) return null;
            // These properties are set again from the source after the round trip, so the clone's
            // size and wide-screen flag are exactly those of the source.
            model.IsSuperWideScreen = playListData.IsSuperWideScreen;
            //机器长或者超宽了也要点对点合成
            model.Height = playListData.Height;
            model.Width = playListData.Width;
            //判断是否是超宽屏
            FoldModel tempFM = null;
            // Export without U-disk playback never takes the long-screen path, so tempFM stays
            // null and every later long-screen branch is skipped.
            if (!isExport || isUDiskPlay)
            {
                isLongScreen = IsLongScreenProgram(model, deviceModel);
                if (isLongScreen)
                {
                    tempFM = GetLongScreenFoldModel(model, deviceModel);
                }
            }
            model.Id = playListData.Id;
            // Id bases are built as strings, so Id 0 gives container Ids from 100000 and widget
            // Ids from 200000, and Id 1 gives 200000 and 300000. An Id + 1 or Id + 2 that makes
            // the seven-digit string exceed the int range causes Convert.ToInt32 to throw.
            var ContainerIndex = System.Convert.ToInt32($"{playListData.Id + 1}00000");
            var WidgetIndex = System.Convert.ToInt32($"{playListData.Id + 2}00000");
            var sceneIndex = 0;
            // The first pass rebuilds the container list of each scene. A container that holds a
            // fixed-row Excel office widget is replaced by the containers ConvertOffice returns,
            // and every other container is kept.
            for (var i = 0; i < model.SceneItems.Count; i++)
            {
                var tempWCList = new List<WidgetContainerData>();
                foreach (var WCitem in model.SceneItems[i].Page.WidgetContainers)
                {
                    var rawLayout = WCitem.Layout;
                    // The screen size is stored on the layout so the layout can later be related
                    // to the program dimensions.
                    rawLayout.screenWidth = model.Width;
                    rawLayout.screenHeight = model.Height;
                    var extendDataList = new List<WidgetContainerData>();
                    foreach (var item in WCitem.Contents.Widgets)
                    {
                        if (item.Type == MediaTypeEnum.OfficeControl.ToString())
                        {
                            var officeData = item.GetMetadata<OfficeData>();
                            if (officeData == null)
                                continue;
                            // Only Excel office data with at least one fixed row is split. Other
                            // office widgets stay in their container and are turned into picture
                            // groups later by ConvertMetadata.
                            var isFixedRowsExcel = officeData.FixedRows > 0 && officeData.OfficeType == OfficeDataType.Excel;
                            if (isFixedRowsExcel)
                            {
                                // The widget takes its container's z-order and pixel layout,
                                // because ConvertOffice cuts that layout into a header part and a
                                // body part.
                                item.ZOrder = WCitem.ZOrder;
                                item.Layout = WCitem.Layout;
                                extendDataList.Clear();
                                // 转换为2种类型
                                var officeConverwigetContainerList = ConvertOffice(item,
                                    (model.Width, model.Height), isLongScreen,
                                    tempFM, isExport, ref WidgetIndex, ref ContainerIndex);
                                foreach (var layoutData in officeConverwigetContainerList)
                                {
                                    layoutData.PCType = (int)Brireria.Core.Program.Model.Data.PCType.MOBLIE; // 移动
                                    extendDataList.Add(layoutData);
                                }
                                // After the first fixed-row Excel widget, the rest of the
                                // container's widgets are not examined. Only the containers
                                // returned from the split replace this container.
                                break;
                            }
                        }
                        // UpdateRemainDuration turns string metadata into typed TableInfo or
                        // RichTextInfo objects and normalizes page-switch durations on the clone.
                        UpdateRemainDuration(item);
                    }

                    // When the split produced containers they take the place of the original one,
                    // and otherwise the original container is kept and marked mobile.
                    if (extendDataList != null && extendDataList.Count > 0)
                    {
                        tempWCList.AddRange(extendDataList);
                    }
                    else
                    {
                        WCitem.PCType = (int)Brireria.Core.Program.Model.Data.PCType.MOBLIE; // 移动
                        tempWCList.Add(WCitem);
                    }
                }
                model.SceneItems[i].Page.WidgetContainers.Clear();
                foreach (var item in tempWCList)
                {
                    var rawLayout = item.Layout;
                    // Layouts that already contain '%' are left as they are. Pixel values become
                    // percentages of the program size, so x "960" in a program 1920 wide becomes
                    // "50%".
                    if (rawLayout != null && rawLayout.x != null && !rawLayout.x.Contains('%'))
                    {
                        rawLayout.Setxyzwh(
                            $"{rawLayout.x.ToDouble() / model.Width * 100}%",
                            $"{rawLayout.y.ToDouble() / model.Height * 100}%",
                            $"{rawLayout.width.ToDouble() / model.Width * 100}%",
                            $"{rawLayout.height.ToDouble() / model.Height * 100}%");
                    }
                    model.SceneItems[i].Page.WidgetContainers.Add(item);
                }

            }

            var newSceneItems = new List<SceneData>();

            // The second pass renumbers scenes from 0 in order and resets each scene's background,
            // music and playback rule to fixed values.
            foreach (var item in model.SceneItems)
            {
                item.Id = sceneIndex++;
                item.Page.Id = item.Id;
                item.Enable = true;
                item.BackgroundColor = "#00000000";
                item.BackgroundDrawable = "";
                item.BackgroundMusic = "";
                item.Rules = "TIMES";
                item.Type = "PAGE";
                var tempWidgetContainerList = new List<WidgetContainerData>();

                // Before loose widgets are wrapped, each one that straddles a fold boundary gets a
                // Fold model with one layout item per band it touches.
                if (isLongScreen)
                {
                    foreach (var widget in item.Page.Widgets)
                    {
                        if (IsCrossLine(tempFM, widget))
                        {
                            ConvertToFoldWidget(tempFM, widget);
                        }
                    }
                }


                foreach (var wcm in item.Page.WidgetContainers)
                {
                    // The style is kept before it may be changed to IMAGE, so the original choice
                    // is still present in the output.
                    wcm.Border.StyleForExpress = wcm.Border.Style;

                    //边框处理
                    if (wcm.Border.Style > 5 && File.Exists(wcm.Border.BorderSource))
                    {
                        var path = wcm.Border.BorderSource;
                        var md5 = FileManager.GetMD5WithFilePath(wcm.Border.BorderSource);
                        wcm.Border.Style = (int)BorderCornerStyle.IMAGE;
                        wcm.Border.OriginalBorderSource = path;
                        wcm.Border.BorderSource = md5 + Path.GetExtension(wcm.Border.BorderSource);
                    }

                    // Each container gets a new Id from the running ContainerIndex. Its widgets
                    // are added by ConvertContainerDataToNewContainer, which also returns the next
                    // free widget Id.
                    var widgetContainer = new WidgetContainerData
                    {
                        Id = ContainerIndex++,
                        PickPolicy = "ORDER",
                        Name = wcm.Name,
                        Layout = wcm.Layout,
                        Enable = true,
                        ZOrder = wcm.ZOrder,
                        AudioGroup = wcm.AudioGroup,
                        Border = wcm.Border,
                        WCtype = wcm.WCtype,
                        PCType = wcm.PCType
                    };
                    WidgetIndex = ConvertContainerDataToNewContainer(playListData, wcm, WidgetIndex, item, widgetContainer, isExport);
                    tempWidgetContainerList.Add(widgetContainer);
                }
                item.Page.WidgetContainers.Clear();
                foreach (var newContainer in tempWidgetContainerList)
                {
                    item.Page.WidgetContainers.Add(newContainer);
                }

                // Every loose widget becomes its own container, added after the scene's existing
                // containers.
                for (var j = 0; j < item.Page.Widgets.Count; j++)
                {
                    var widget = item.Page.Widgets[j];

                    // The widget's pixel layout is captured here because
                    // ConvertWidgetContainerData replaces widget.Layout with a full-size one. On
                    // long screens this original layout is given to the new container.
                    var rawLayout = widget.Layout;
                    int cross = 0;

                    UpdateRemainDuration(widget);

                    if (cross == 0)
                    {
                        // The container layout becomes a percentage of the program size, or a
                        // band-adjusted percentage on long screens, and the two running Id
                        // counters advance.
                        var widgetContainer = ConvertWidgetContainerData(widget, model.Width, model.Height, isLongScreen, tempFM, isExport, ref ContainerIndex, ref WidgetIndex);

                        //根据规则将widget中的metadata转换成container中的metadata
                        if (widget.Metadata != null)
                        {
                            // Office, table and video widgets keep OriginalDataSource. Every other
                            // type has it cleared before its metadata is replaced.
                            switch (widget.Type)
                            {
                                case "OfficeControl":
                                case "TABLE":
                                case "VIDEO":
                                    break;
                                default:
                                    widget.OriginalDataSource = null;
                                    break;
                            }

                            // The cloned metadata is replaced with a copy of the metadata from the original
                            // playlist that has the same Uuid, before ConvertMetadata rewrites it.
                            foreach (var wm in playListData.SceneItems)
                            {
                                foreach (var wiet in wm.Page.Widgets)
                                {
                                    if (wiet.Uuid == widget.Uuid)
                                    {
                                        // When more than one source widget has the same Uuid, the
                                        // last one found decides the metadata.
                                        widget.Metadata = CloneMetadata(wiet.Metadata);
                                    }
                                }
                            }

                            // ConvertMetadata turns office data into a picture list unless
                            // exporting, and renames DATABASE widgets to TABLE while keeping the
                            // old type in OriginalType.
                            widget.Metadata = ConvertMetadata(widget,isExport);
                            item.Thumbpath = null;

                        }

                        var newWidgetContainerData = widgetContainer;
                        if (isLongScreen)
                            newWidgetContainerData.Layout = rawLayout;
                        item.Page.WidgetContainers.Add(newWidgetContainerData);
                    }
                }
                // A scene without constraints gets one unlimited constraint, so CorrectConstraints
                // always has at least one entry to read.
                item.Constraints ??= new List<Constraints> {
                                new Constraints //场景约束
                                {
                                    StartTime = "1970-01-01T00:00:00Z+08:00",
                                    EndTime = "4012-01-01T23:59:59Z+08:00",
                                    Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                                }
                            };

                // CorrectConstraints rewrites the date parts of all scene constraints from the
                // first one and removes the isNotForever flag before serialization.
                CorrectConstraints(item.Constraints);
                // All loose widgets now live in containers, so the page widget list is emptied.
                item.Page.Widgets.Clear();

                // widget转widgetContainer
                if (!isLongScreen)
                    continue;
                // Every container on a long screen gets a SourceRect in program pixels. For
                // example, xNum 25 on a program 3840 wide gives StartX 960. Its widgets then get
                // fold data, and the container layout is recomputed according to how the program
                // is shown.
                foreach (var widgetContainer in item.Page.WidgetContainers)
                {
                    bool isExtendCSize = false;
                    var clipWidget = new FoldModel();
                    clipWidget.FoldWidth = (int)playListData.Width;
                    clipWidget.FoldHeight = (int)playListData.Height;
                    var srect = new SourceRect();
                    srect.StartX = System.Convert.ToInt32(widgetContainer.Layout.xNum * clipWidget.FoldWidth / 100);
                    srect.StartY = System.Convert.ToInt32(widgetContainer.Layout.yNum * clipWidget.FoldHeight / 100);
                    srect.Width = System.Convert.ToInt32(widgetContainer.Layout.widthNum * clipWidget.FoldWidth / 100);
                    srect.Height = System.Convert.ToInt32(widgetContainer.Layout.heightNum * clipWidget.FoldHeight / 100);
                    clipWidget.SourceRect = srect;
                    clipWidget.Enable = true;
                    foreach (var widget in widgetContainer.Contents.Widgets)
                    {
                        // A fold made earlier, by ConvertToFoldWidget or taken from the source
                        // container, is kept, but its SourceRect and fold size are always
                        // overwritten.
                        widget.Fold ??= clipWidget;
                        widget.Fold.SourceRect = srect;
                        widget.Fold.FoldWidth = (int)tempFM?.FoldWidth;
                        widget.Fold.FoldHeight = (int)tempFM?.FoldHeight;
                        // Layout items exist only for widgets that ConvertToFoldWidget split
                        // across bands. Any such widget makes the whole container full-size.
                        if (widget.Fold.LayoutItems.Count != 0) isExtendCSize = true;

                        // A normal-width program that is not played from a U-disk does not need
                        // the fold of an unsplit widget, so the fold is removed.
                        if (playListData.IsSuperWideScreen == false && widget.Fold.LayoutItems.Count == 0 && isUDiskPlay == false)
                        {
                            widget.Fold = null;
                        }
                    }
                    // Because && binds tighter than ||, this reads as: super wide, or split
                    // widgets, or (U-disk play and not super screen). Any of these makes the
                    // container fill the screen.
                    if (playListData.IsSuperWideScreen || (isExtendCSize == true) || isUDiskPlay == true && isSuperScreen == false)
                    //isUDiskPlay true and SuperScreen is also need Convering to normal points
                    {
                        widgetContainer.Layout.Setxyzwh("0%", "0%", "100%", "100%");
                    }
                    else if (tempFM.Count == 1)
                    {
                        // x is measured in device display widths. Its whole part selects the band,
                        // which is moved down by one program height per band, and its fraction is
                        // the position within the band. For example, RealWidth 1920 and x 2880
                        // give 1.5, so x becomes 50% and the band adds one program height to y.
                        // Text with no '.', such as a whole number, is split with Math.Floor
                        // instead.
                        double x = widgetContainer.Layout.x.ToDouble() / tempFM.RealWidth;
                        double addY = 0.0;
                        var xArray = x.ToString().Split('.');
                        if (xArray.Length > 1)
                        {
                            addY = xArray[0].ToDouble();
                            x = $"0.{xArray[1]}".ToDouble();
                        }
                        else
                        {
                            addY = Math.Floor(x);
                            x = x - addY;
                        }
                        widgetContainer.Layout.Setxyzwh(
                            $"{x * 100}%", $"{(widgetContainer.Layout.y.ToDouble() + addY * playListData.Height) / tempFM.RealHeight * 100}%",
                           $"{widgetContainer.Layout.width.ToDouble() / tempFM.RealWidth * 100}%", $"{widgetContainer.Layout.height.ToDouble() / tempFM.RealHeight * 100}%");
                    }
                    else
                    {
                        int tempWidthScale;
                        double tempX, tempY;
                        int widthScale = (int)model.Width;
                        int heightScale = (int)model.Height;
                        if (!isSuperScreen)
                        {
                            if (tempFM.Orientation == "HORIZONTAL")
                            {
                                widthScale = widthScale / tempFM.Count;
                                heightScale = heightScale * tempFM.Count;
                            }
                            else
                            {
                                widthScale = widthScale * tempFM.Count;
                                heightScale = heightScale / tempFM.Count;
                            }
                        }
                        if (tempFM.Orientation == "HORIZONTAL")
                        {
                            tempWidthScale = int.Parse(widgetContainer.Layout.x) / widthScale;
                            tempX = widgetContainer.Layout.x.ToDouble() - tempWidthScale * widthScale;
                            tempY = tempWidthScale * (heightScale / tempFM.Count) + widgetContainer.Layout.y.ToDouble();
                        }
                        else
                        {
                            tempWidthScale = int.Parse(widgetContainer.Layout.y) / heightScale;
                            tempX = tempWidthScale * (widthScale / tempFM.Count) + widgetContainer.Layout.x.ToDouble();
                            tempY = widgetContainer.Layout.y.ToDouble() - tempWidthScale * heightScale;
                        }

                        widgetContainer.Layout.Setxyzwh(
                            $"{tempX / widthScale * 100}%", $"{tempY / heightScale * 100}%",
                            $"{widgetContainer.Layout.width.ToDouble() / widthScale * 100}%", $"{widgetContainer.Layout.height.ToDouble() / heightScale * 100}%");

                    }


                    // Borders are dropped from every container on the long-screen path.
                    widgetContainer.Border = null;
                }

            }

            // The last pass gives a RepeatCount of at least 1 and scales durations of the
            // converted container widgets.
            foreach (SceneData item in model.SceneItems)
            {
                if (item.RepeatCount == 0)
                {
                    item.RepeatCount = 1;
                }
                foreach (var widgetMeadata in item.Page.Widgets)
                {
                    if (widgetMeadata.Type == MediaTypeEnum.ARCH_TEXT.ToString())
                    {
                        var arch = widgetMeadata.Metadata as RichTextInfo;
                        if (arch != null && arch.Content != null && arch.Content.BackgroundMusic != null)
                        {
                            arch.Content.BackgroundMusic.Duration = arch.Content.BackgroundMusic.Duration * 1000;
                        }
                    }
                }
                foreach (var wc in item.Page.WidgetContainers)
                {
                    foreach (var widgetMeadata in wc.Contents.Widgets)
                    {
                        if (widgetMeadata.Type == MediaTypeEnum.ARCH_TEXT.ToString())
                        {
                            var arch = widgetMeadata.Metadata as RichTextInfo;
                            if (arch != null && arch.Content != null && arch.Content.BackgroundMusic != null)
                            {
                                // The rich-text background music duration is multiplied by 1000
                                // once for each conversion of the clone.
                                arch.Content.BackgroundMusic.Duration = arch.Content.BackgroundMusic.Duration * 1000;
                            }
                        }
                        else if (widgetMeadata.Type == MediaTypeEnum.TABLE.ToString())
                        {
                            // DATABASE widgets were renamed to TABLE by ConvertMetadata, so
                            // OriginalType decides which metadata type to read.
                            if (widgetMeadata.OriginalType == MediaTypeEnum.DATABASE.ToString())
                            {
                                var metadata = widgetMeadata.GetMetadata<DataBaseInfos>();

                                if (metadata != null)
                                {
                                    var pageSwitch = metadata?.Content?.DisplayStyle?.PageSwitchAttributes;
                                    // Values above 900 are divided by 1000 and rounded.
                                    // UpdateRemainDuration already handled values of 1000 and
                                    // more, so this mainly catches 901 to 999. For example, 950
                                    // becomes 1, and a value of 2500 that reaches this point
                                    // becomes 2, because Math.Round rounds half to even.
                                    if (pageSwitch != null && pageSwitch.RemainDuration > 900)
                                    {
                                        metadata.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = (int)Math.Round((double)metadata.Content.DisplayStyle.PageSwitchAttributes.RemainDuration / 1000);
                                    }
                                }
                            }
                            else
                            {
                                var metadata = widgetMeadata.GetMetadata<TableInfo>();
                                if (metadata != null)
                                {
                                    var pageSwitch = metadata?.Content?.DisplayStyle?.PageSwitchAttributes;
                                    if (pageSwitch != null && pageSwitch.RemainDuration > 900)
                                    {
                                        metadata.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = (int)Math.Round((double)metadata.Content.DisplayStyle.PageSwitchAttributes.RemainDuration / 1000);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return model;
        }

        /// <summary>
        /// For each scene, collects the files a player needs into duList: audio from the scene
        /// border, loose widgets and containers, plus one page thumbnail per scene. It also stamps
        /// audio group names and thumbnail file names onto the source scenes. ProgramUuid selects
        /// the folder where thumbnails are looked up.
        /// </summary>
        public static void Convert_SceneItems(List<SceneData> SceneItems, ref List<DesUnit> duList, ref List<AudioListData> audioDataList, string ProgramUuid, List<FileInfo> pageThumbnailList, bool isLower = false, bool isExport = false) {
            // The placeholder image and its MD5 are computed once for each call, and scenes
            // without a thumbnail file fall back to them.
            var defaultImagePath = CommonFolderHelper.GetStartupPath("PlaceholderPicture.png", "Images");
            var defaultImageMD5 = FileManager.GetMD5WithFilePath(defaultImagePath);
            var defaultImageMD5Name = defaultImageMD5 + ".png";
            // Audio group numbering continues from the groups already in the list, so one
            // audioDataList can be shared across playlists.
            var nIndex = audioDataList.Count;
            foreach (var sceneData in SceneItems)
            {
                Convert_AudioListData(sceneData, ref audioDataList, ref duList, ref nIndex
                    , isLower);
                Convert_Widgets(sceneData.Page.Widgets.ToList(), ref duList);
                Convert_WidgetContainers(sceneData.Page.WidgetContainers.ToList(), ref duList, isExport);
                FileInfo defaultPageThumbnailInfo = new FileInfo(defaultImagePath, defaultImageMD5, FileManager.GetFileSizeByFilePath(defaultImagePath), defaultImageMD5Name);
                // The thumbnail named after the scene Uuid is preferred, then the file in
                // scene.Thumbnail, and the placeholder is used otherwise. For example, a scene
                // that has only its own Thumbnail file gets that file's MD5 plus its extension.
                var pageThumbnailPath = CommonFolderHelper.GetThumbnailPath($"{sceneData.Uuid}.jpg", ProgramUuid);
                var thumbnail = CommonFolderHelper.GetThumbnailPath(sceneData.Thumbnail ?? "", ProgramUuid);
                if (File.Exists(pageThumbnailPath))
                {
                    string md5 = FileManager.GetMD5WithFilePath(pageThumbnailPath);
                    defaultPageThumbnailInfo = new FileInfo(pageThumbnailPath, md5, FileManager.GetFileSizeByFilePath(pageThumbnailPath), md5 + Path.GetExtension(pageThumbnailPath));
                }
                else if(File.Exists(thumbnail))
                {
                    string md5 = FileManager.GetMD5WithFilePath(thumbnail);
                    defaultPageThumbnailInfo = new FileInfo(thumbnail, md5, FileManager.GetFileSizeByFilePath(thumbnail), md5 + Path.GetExtension(thumbnail));
                }
                // The scene keeps only the MD5-based name, and the same name goes into
                // planlist.Thumbnails.
                sceneData.Thumbnail = defaultPageThumbnailInfo.Name;
                // Entries are deduplicated by name, so the placeholder and shared thumbnails are
                // listed only once across all scenes that use this list.
                if (pageThumbnailList.Any(x => x.Name == defaultPageThumbnailInfo.Name) == false)
                {
                    pageThumbnailList.Add(defaultPageThumbnailInfo);
                }
            }
        }
        /// <summary>
        /// Splits a fixed-row Excel office widget into two containers: a header picture as tall as
        /// the head image, and a picture group below it for the remaining height. Both Id counters
        /// advance by reference. A non-office widget or one without office data yields an empty
        /// list, and the caller then keeps the original container.
        /// </summary>
        private List<WidgetContainerData> ConvertOffice(WidgetData item, (double Width, double Height) dimensions, bool isLongScreen, FoldModel tempFM, bool isExport, ref int WidgetContainerIndex, ref int WidgetIndex)
        {
            if (item.Type != MediaTypeEnum.OfficeControl.ToString())
            {
                return new List<WidgetContainerData>();
            }
            var officeData = item.GetMetadata<OfficeData>();
            if (officeData == null)
            {
                return new List<WidgetContainerData>();
            }
            var list = new List<WidgetContainerData>();
            // The header is built from a copy made by iJsonConvert.CopyObject, so the edits to its
            // type, source and layout below apply to that copy.
            var newItem = iJsonConvert.CopyObject(item);
            if (newItem == null) return new List<WidgetContainerData>();
            // Only the head image's pixel height is used, and the header keeps the widget's full
            // width.
            var imgSize = ImageHelper.GetIntResolution(officeData.HeadImagePath);
            var tempHeight = imgSize.Item2;
            var width = item.Layout.width;
            newItem.Type = MediaTypeEnum.PICTURE.ToString();
            newItem.OriginalDataSource = officeData.HeadImagePath;
            newItem.ShowPic = officeData.HeadImagePath;
            // The header points at the MD5 name that Convert_WidgetContainers used when it listed
            // the head image.
            newItem.DataSource = FileManager.GetMD5WithFilePath(officeData.HeadImagePath) + Path.GetExtension(officeData.HeadImagePath);
            newItem.Layout.screenWidth = dimensions.Width;
            newItem.Layout.screenHeight = dimensions.Height;
            newItem.Layout.width = width.ToString();
            newItem.Layout.height = tempHeight.ToString();
            newItem.Metadata = null;
            var wcDataFirst = ConvertWidgetContainerData(newItem, dimensions.Width, dimensions.Height, isLongScreen, tempFM, isExport, ref WidgetContainerIndex, ref WidgetIndex);
            list.Add(wcDataFirst);

            // The body uses the original widget object, so its layout, metadata and type are
            // changed in place.
            var newItem2 = item;
            newItem2.Layout.screenWidth = dimensions.Width;
            newItem2.Layout.screenHeight = dimensions.Height;
            // The body starts right below the header. For example, y 100 and height 600 with an
            // 80-pixel head image give a header at y 100 with height 80 and a body at y 180 with
            // height 520.
            newItem2.Layout.height = (System.Convert.ToDouble(newItem2.Layout.height) - tempHeight).ToString();
            newItem2.Layout.y = (System.Convert.ToDouble(newItem2.Layout.y) + tempHeight).ToString();
            // The container is built before the metadata changes below. It holds this same widget
            // object, so it still receives the picture-group metadata and type.
            var wcDataSecond = ConvertWidgetContainerData(newItem2, dimensions.Width, dimensions.Height, isLongScreen, tempFM, isExport, ref WidgetContainerIndex, ref WidgetIndex);
            // isExport is not passed here, so office data is always turned into a picture list for
            // the body.
            var obj = ConvertMetadata(newItem2);
            newItem2.Metadata = obj;
            newItem2.Type = MediaTypeEnum.PICTURE_GROUP.ToString();
            list.Add(wcDataSecond);
            return list;
        }


        /// <summary>
        /// Registers a scene border audio list as one numbered group and lists its existing audio
        /// files as AUDIO resources. The group name becomes the audio list's file name in
        /// ConvertPlanlist. A null or empty list changes nothing.
        /// </summary>
        public static void Convert_AudioListData(SceneData sceneData, ref List<AudioListData> audioDataList, ref List<DesUnit> duList, ref int nIndex
            , bool isLower = false)
        {
            AudioListData audiolist = sceneData.Page.Border.AudioListData;
            if (audiolist != null)
            {
                var tempList = audiolist.audioList;
                if (tempList.Count == 0)
                    return;
                
                // Groups are numbered on from those already in the list. Scenes with an empty audio list leave
                // the counter unchanged.
                nIndex++;
                // In Lower mode the list and group name go on the first widget container, which
                // must exist. Otherwise the scene itself carries the group name.
                if (isLower)
                {
                    sceneData.Page.WidgetContainers[0].Border.AudioListData = sceneData.Page.Border.AudioListData;
                    sceneData.Page.WidgetContainers[0].AudioGroup = "audioList" + nIndex + ".json";
                }
                else
                {
                    sceneData.AudioGroup = "audioList" + nIndex + ".json";
                }
                // For example, with two groups from earlier scenes nIndex goes from 2 to 3, and
                // the group is "audioList3.json".
                audiolist.AudioGroup = "audioList" + nIndex + ".json";
                foreach (var detail in tempList)
                {
                    var newName =
                        CommonFolderHelper.GetAudioPath(detail.dataSource);
                    // Only audio files that exist in the audio folder are listed. Their file name
                    // without extension is used as Md5.
                    if (File.Exists(newName))
                    {
                        var dataStrArray = Path.GetFileNameWithoutExtension(newName);
                        var size = FileManager.GetFileSizeByFilePath(newName);
                        duList.Add(new DesUnit
                        {
                            FileName = detail.dataSource,
                            Url = newName,
                            Md5 = dataStrArray,
                            Size = size,
                            Type = MediaTypeEnum.AUDIO.ToString()
                        });
                    }
                }

                // The group is added even when none of its files existed on disk.
                audioDataList.Add(audiolist);
            }
        }

        /// <summary>
        /// Lists the files of loose page widgets. Office and colorful text widgets are skipped
        /// completely. Rich text and pictures also list border audio files. Any widget with an
        /// OriginalDataSource and a DataSource adds one entry for its main file.
        /// </summary>
        public static void Convert_Widgets(List<WidgetData> Widgets, ref List<DesUnit> duList)
        {
            foreach (var wm in Widgets)
            {
                // Office widgets are resourced when they appear inside containers, where their
                // head and page images are listed.
                if (wm.Type == MediaTypeEnum.OfficeControl.ToString()) continue;
                if (wm.Type == MediaTypeEnum.COLORFUL_TEXT.ToString())
                {
                    continue;
                }
                else if (wm.Type == MediaTypeEnum.ARCH_TEXT.ToString() || wm.Type == MediaTypeEnum.PICTURE.ToString())
                {
                    //音频列表
                    foreach (var detail in wm.Border.AudioListData.audioList)
                    {
                        var newName =
                            CommonFolderHelper.GetAudioPath(detail.dataSource);
                        if (File.Exists(newName))
                        {
                            var dataStrArray = Path.GetFileNameWithoutExtension(newName);
                            var size = FileManager.GetFileSizeByFilePath(newName);
                            duList.Add(new DesUnit
                            {
                                FileName = detail.dataSource,
                                Url = newName,
                                Md5 = dataStrArray,
                                Size = size,
                                Type = MediaTypeEnum.AUDIO.ToString()
                            });
                        }
                    }

                }

                if (!string.IsNullOrWhiteSpace(wm.OriginalDataSource))
                {
                    DesUnit versionUnit = new DesUnit();
                    if (string.IsNullOrWhiteSpace(wm.DataSource))
                    {
                        // A widget with a source path but no DataSource is not listed. The
                        // widgets after it still are.
                        continue;
                    }

                    versionUnit.FileName = wm.DataSource;
                    // The MD5 is the text before the first '.', and a trailing "For1080" is
                    // removed. For example, "abcdFor1080.jpg" becomes "abcdFor1080" and then
                    // "abcd".
                    if (wm.DataSource.Contains("."))
                    {
                        versionUnit.Md5 = (wm.DataSource.Split('.')[0]);
                    }
                    else
                    {
                        versionUnit.Md5 = (wm.DataSource);
                    }

                    if (versionUnit.Md5 != null && versionUnit.Md5.EndsWith("For1080"))
                    {
                        versionUnit.Md5 = versionUnit.Md5.Replace("For1080", String.Empty);
                    }
                    versionUnit.FileName = wm.DataSource;
                    versionUnit.Url = wm.OriginalDataSource;

                    //有些媒体类型直接用这个唯一标识, 有些使用   versionUnit.Md5,然后保存文件使用的是这个东西
                    versionUnit.Type = wm.Type;
                    versionUnit.Name = wm.Name;

                    // Size is set only when the widget knows its file size.
                    if (wm.FileSize != null)
                    {
                        versionUnit.Size = wm.FileSize.Value;
                    }
                    duList.Add(versionUnit);
                }

                //音频列表
                if (wm.Border != null)
                {
                    foreach (var audio in wm.Border.AudioListData.audioList)
                    {

                        if (File.Exists(audio.originalDataSource))
                        {
                            FileManager.CopyFile(audio.originalDataSource,
                                CommonFolderHelper.GetAudioPath(audio.dataSource));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Lists the files of each widget container: border audio, border image, office header and
        /// page images, picture-list images, colorful-text textures, widget main files and fonts.
        /// It also renumbers the containers from 1000 on each call, and it changes rich-text
        /// picture animations and clock time zones on the widgets.
        /// </summary>
        public static void Convert_WidgetContainers(List<WidgetContainerData> WidgetContainers, ref List<DesUnit> duList, bool isExport = false)
        {
            var index = 1000;
            foreach (var wm in WidgetContainers)
            {
                wm.Id = index++;

                //音频列表
                foreach (var detail in wm?.Border?.AudioListData.audioList)
                {
                    var newName =
                        CommonFolderHelper.GetAudioPath(detail.dataSource);
                    if (File.Exists(newName))
                    {
                        FileManager.CopyFile(newName,
                            CommonFolderHelper.GetAudioPath(detail.dataSource));
                        var dataStrArray = Path.GetFileNameWithoutExtension(newName);
                        var size = FileManager.GetFileSizeByFilePath(newName);
                        duList.Add(new DesUnit
                        {
                            FileName = detail.dataSource,
                            Url = newName,
                            Md5 = dataStrArray,
                            Size = size,
                            Type = MediaTypeEnum.AUDIO.ToString()
                        });
                    }
                }

                //边框key
                if (wm.Border != null)
                {
                    // The border image is copied into the audio folder under its MD5 name and
                    // listed as PICTURE. This is the name ConvertPlaylist later gives to image
                    // borders.
                    var borderFile = wm.Border.BorderSource;
                    if (File.Exists(borderFile))
                    {
                        var fileInfo = new System.IO.FileInfo(borderFile);
                        var md5 = FileManager.GetMD5WithFilePath(borderFile);
                        FileManager.CopyFile(borderFile, CommonFolderHelper.GetAudioPath(md5 + Path.GetExtension(borderFile)));
                        duList.Add(new DesUnit
                        {
                            FileName = md5 + Path.GetExtension(borderFile),
                            Url = borderFile,
                            Md5 = md5,
                            Size = fileInfo.Length,
                            Type = MediaTypeEnum.PICTURE.ToString(),
                        });
                    }
                }

                var fontList = new List<string>();
                foreach (var item in wm.Contents.Widgets)
                {
                    // When exporting, the office document itself is listed, with DataSource used
                    // as Md5. The head image is always listed when its file exists.
                    if (item.Type == MediaTypeEnum.OfficeControl.ToString())
                    {
                        var officeData = item.GetMetadata<OfficeData>();
                        if (officeData == null)
                        {
                            NLogHelper.LogError(Brireria.Base.Log.LogModuleType.MessageCenter, "GetMetadata == null");
                        }
                        else
                        {
                            if (isExport)
                            {
                                duList.Add(new DesUnit
                                {
                                    FileName = item.Name,
                                    Url = item.OriginalDataSource,
                                    Md5 = item.DataSource,
                                    Size = item.FileSize,
                                    Type = MediaTypeEnum.OfficeControl.ToString()
                                });
                            }

                            if (File.Exists(officeData.HeadImagePath))
                            {
                                var dataHead = FileManager.GetMD5WithFilePath(officeData.HeadImagePath);
                                var newHead = dataHead + Path.GetExtension(officeData.HeadImagePath);
                                var headSize = FileManager.GetFileSizeByFilePath(officeData.HeadImagePath);
                                duList.Add(new DesUnit
                                {
                                    FileName = newHead,
                                    Url = officeData.HeadImagePath,
                                    Md5 = dataHead,
                                    Size = headSize,
                                    Type = MediaTypeEnum.PICTURE.ToString()
                                });
                            }

                            foreach (var imgP in officeData.ImagePaths)
                            {
                                if (File.Exists(imgP))
                                {
                                    var data = FileManager.GetMD5WithFilePath(imgP);
                                    // When exporting, pages keep their own file names. Otherwise
                                    // they use the MD5 name that ConvertMetadata gives each
                                    // PictureItem.
                                    var pagePath = isExport ? Path.GetFileName(imgP) : data + Path.GetExtension(imgP);
                                    var size = FileManager.GetFileSizeByFilePath(imgP);
                                    duList.Add(new DesUnit
                                    {
                                        FileName = pagePath,
                                        Url = imgP,
                                        Md5 = data,
                                        Size = size,
                                        Type = MediaTypeEnum.PICTURE.ToString()
                                    });
                                }
                            }
                        }
                        // Office widgets skip the font, clock and generic file steps below.
                        continue;
                    }
                    else if (item.Type == MediaTypeEnum.COLORFUL_TEXT.ToString()
                            || (item.Type == MediaTypeEnum.PICTURE_GROUP.ToString()
                            && item.OriginalType == MediaTypeEnum.COLORFUL_TEXT.ToString()))
                    {
                        var colorfulTextMediaInfo = item.GetMetadata<ColorfulTextMediaInfo>();
                        if (colorfulTextMediaInfo == null)
                        {

                            Brireria.Base.Log.NLogHelper.LogInfo(LogModuleType.MessageCenter, $"Convert container GetMetadata == null");
                            continue;
                        }
                        GetPictureListSource(colorfulTextMediaInfo.PictureListSource, ref duList);

                        if (colorfulTextMediaInfo.ContentInfo.TextProperty.EffectTypeInfo.EffectType == ColorfulTextEffectType.TEXTURE)
                        {
                            var tempTexturePath = colorfulTextMediaInfo.ContentInfo.TextProperty.EffectTypeInfo.TempTexturePath;

                            // When the texture file is missing, the rest of this widget, including
                            // font gathering, is skipped.
                            if (File.Exists(tempTexturePath) == false)
                                continue;

                            var data = FileManager.GetMD5WithFilePath(tempTexturePath);
                            string name = data + Path.GetExtension(tempTexturePath);
                            var size = FileManager.GetFileSizeByFilePath(tempTexturePath);
                            duList.Add(new DesUnit
                            {
                                FileName = name,
                                Url = tempTexturePath,
                                Md5 = data,
                                Size = size,
                                Type = MediaTypeEnum.COLORFUL_TEXT.ToString(),
                            });

                        }

                    }
                    else if (item.Type == MediaTypeEnum.ARCH_TEXT.ToString()
                             || (item.Type == MediaTypeEnum.PICTURE_GROUP.ToString() && item.OriginalType == MediaTypeEnum.ARCH_TEXT.ToString()))
                    {
                        var richTextInfo = item.GetMetadata<RichTextInfo>();
                        if (richTextInfo == null)
                        {
                            Brireria.Base.Log.NLogHelper.LogInfo(LogModuleType.MessageCenter, $"Convert container GetMetadata == null");
                            continue;
                        }
                        GetPictureListSource(richTextInfo.PictureListSource, ref duList);
                        // A display style with no type is treated as SCROLL. A static display with
                        // exactly one picture has that picture's entrance animation switched off.
                        richTextInfo.Type = richTextInfo.Content?.DisplayStyle?.Type ?? SwitchingType.SCROLL;
                        if (richTextInfo.Type == SwitchingType.STATIC && richTextInfo.PictureListSource != null && richTextInfo.PictureListSource.Count == 1)
                        {
                            richTextInfo.PictureListSource[0].InAnimation.Type = 0; //修改静态轮播动画为无动画
                        }

                    }

                    // Font names are gathered for every widget that reaches this point.
                    WidgetHelper.GetFontsByWidget(fontList, item);

                    //时间的时区矫正
                    if (item.Type == MediaTypeEnum.ANALOG_CLOCK.ToString()
                        || item.Type == MediaTypeEnum.DIGITAL_CLOCK.ToString()
                    )
                    {
                        WidgetHelper.SummerTimeConversion(item);
                    }

                    //处理文件
                    if (!(item.Type == MediaTypeEnum.HDMI.ToString()
                        || item.Type == MediaTypeEnum.STREAM_MEDIA.ToString()
                        || item.Type == MediaTypeEnum.HTML.ToString()
                        || item.Type == MediaTypeEnum.SIMPLE_RSS.ToString()
                        || item.Type == MediaTypeEnum.TABLE.ToString()
                        || item.Type == MediaTypeEnum.DATABASE.ToString()
                        ))
                    {
                        if (string.IsNullOrWhiteSpace(item.OriginalDataSource))
                        {
                            continue;
                        }

                        DesUnit versionUnit = new DesUnit();
                        // When DataSource is null the entry still goes in, but without FileName,
                        // Url or Md5.
                        if (item.DataSource != null)
                        {
                            versionUnit.FileName = item.DataSource;
                            versionUnit.Url = item.OriginalDataSource;
                            if (item.DataSource.Contains("."))
                            {
                                versionUnit.Md5 = (item.DataSource.Split('.')[0]);
                            }
                            else
                            {
                                versionUnit.Md5 = (item.DataSource);
                            }

                            if (versionUnit.Md5 != null && versionUnit.Md5.EndsWith("For1080"))
                            {
                                versionUnit.Md5 = versionUnit.Md5.Replace("For1080", String.Empty);
                            }
                            versionUnit.FileName = item.DataSource;
                        }

                        //有些媒体类型直接用这个唯一标识, 有些使用   versionUnit.Md5,然后保存文件使用的是这个东西
                        versionUnit.Type = item.Type;

                        if (item.FileSize != null)
                        {
                            versionUnit.Size = item.FileSize.Value;
                        }
                        duList.Add(versionUnit);
                    }
                }

                // Fonts are deduplicated within one container only, so a font used in two
                // containers is listed twice.
                fontList = fontList.ToHashSet().ToList();
                foreach (var fontFamily in fontList)
                {
                    // The built-in font list is searched first, and CustomFontManager.GetFontPath
                    // is the fallback. A font that has no existing file is not listed.
                    var fontPath = CustomFontManager.Instance.DefaultFontInfoList.FirstOrDefault(x => x.FontFamilyName == fontFamily)?.FontPath;
                    if (string.IsNullOrEmpty(fontPath))
                    {
                        fontPath = CustomFontManager.Instance.GetFontPath(fontFamily);
                    }

                    if (!string.IsNullOrEmpty(fontPath) && !string.IsNullOrEmpty(fontPath) && File.Exists(fontPath))
                    {
                        var size = FileManager.GetFileSizeByFilePath(fontPath);
                        duList.Add(new DesUnit()
                        {
                            FileName = Path.GetFileName(fontPath),
                            Name = fontFamily,
                            Url = fontPath,
                            Md5 = "",
                            Size = size,
                            Type = MediaTypeEnum.FONT.ToString()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Lists every existing picture of a picture list as a PICTURE entry named by its MD5 plus
        /// extension. A null list or missing files add nothing.
        /// </summary>
        private static void GetPictureListSource(ObservableCollection<PictureItem> pictureListSource, ref List<DesUnit> duList)
        {
            if (pictureListSource != null)
            {
                foreach (var pictureItem in pictureListSource)
                {
                    if (System.IO.File.Exists(pictureItem.OriginalDataSource))
                    {
                        var data = Base.Utils.Helper.FileManager.GetMD5WithFilePath(pictureItem.OriginalDataSource);
                        string newpath = data + System.IO.Path.GetExtension(pictureItem.OriginalDataSource);
                        var size = Base.Utils.Helper.FileManager.GetFileSizeByFilePath(pictureItem.OriginalDataSource);
                        duList.Add(new DesUnit()
                        {
                            FileName = newpath,
                            Url = pictureItem.OriginalDataSource,
                            Md5 = data,
                            Size = size,
                            Type = MediaTypeEnum.PICTURE.ToString()
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Formats the date as year, then month, day, hour, minute and second each padded to two
        /// digits, and appends the literal "Z+08:00". The DateTime's Kind is not looked at.
        /// </summary>
        private string ConvertDateTimeToTPlayer(DateTime someTime)
        {
            return $"{someTime.Year}-" +
                $"{someTime.Month.ToString().PadLeft(2, '0')}-" +
                $"{someTime.Day.ToString().PadLeft(2, '0')}T" +
                $"{someTime.Hour.ToString().PadLeft(2, '0')}:" +
                $"{someTime.Minute.ToString().PadLeft(2, '0')}:" +
                $"{someTime.Second.ToString().PadLeft(2, '0')}Z+08:00";
        }

        /// <summary>
        /// 矫正widget的元数据
        /// </summary>
        /// <param name="item"></param>
        static void UpdateRemainDuration(WidgetData item)
        {
            // Table metadata stored as text is parsed into TableInfo and stored back, so later
            // code can cast it. A duration of 1000 or more is divided by 1000 with integer
            // division, so 2500 becomes 2.
            if (item.Type == MediaTypeEnum.TABLE.ToString())
            {
                TableInfo colorText = new TableInfo();
                if (item.Metadata is not TableInfo)
                {
                    colorText = iJsonConvert.DeserializeObject<TableInfo>(item.Metadata.ToString());
                    item.Metadata = colorText;
                }
                else
                {
                    colorText = (TableInfo)item.Metadata;
                }
                if (colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration >= 1000)
                {
                    colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration / 1000;
                }
            }
            else if (item.Type == MediaTypeEnum.ARCH_TEXT.ToString())
            {
                RichTextInfo colorText = new RichTextInfo();
                if (item.Metadata is not RichTextInfo)
                {
                    colorText = iJsonConvert.DeserializeObject<RichTextInfo>(item.Metadata.ToString());
                    item.Metadata = colorText;
                }
                else
                {
                    colorText = (RichTextInfo)item.Metadata;
                }
                if (colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration <= 100)
                {
                    colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = colorText.Content.DisplayStyle.PageSwitchAttributes.RemainDuration * 1000;
                }
            }

        }

        /// <summary>
        /// Rebuilds the metadata by serializing it with iJsonConvert and deserializing it into its
        /// own runtime type. A null value stays null.
        /// </summary>
        private static object CloneMetadata(object metadata)
        {
            if (metadata == null) return null;
            return iJsonConvert.DeserializeObject(iJsonConvert.SerializeObject(metadata), metadata.GetType());
        }

        /// <summary>
        /// Moves the widgets of a source container into a new container built by the caller. Here
        /// WCitem is the source and wcm the new container. Each widget gets the next widget Id, a
        /// z-order one above the container, a full-size layout and default border, animation and
        /// constraints. The next free Id is returned.
        /// </summary>
        private int ConvertContainerDataToNewContainer(PlayListData playListData, WidgetContainerData WCitem, int WidgetIndex, SceneData sceneItem,WidgetContainerData wcm,bool isExport = false)
        {
            foreach (var wiet in WCitem.Contents.Widgets)
            {
                wiet.Id = WidgetIndex++;
                if (wiet.BackgroundColor == null)
                {
                    wiet.BackgroundColor = "#00000000";
                }
                wiet.ZOrder = WCitem.ZOrder + 1;
                wiet.Enable = true;
                wiet.BackgroundDrawable = "";
                wiet.BackgroundMusic = "";
                wiet.DisplayRatio = "FULL";
                wiet.Layout = new Brireria.Core.Program.Models.JsonModel.Layout();
                wiet.Layout.Setxyzwh("0%", "0%", "100%", "100%");
                wiet.Border = new Border //背景颜色和播放节目单不一致(td118268)
                {
                    Name = "border",
                    BorderThickness = "0px,0px,0px,0px",
                    CornerRadius = "2%",
                    BackgroundColor = "#FF000000",
                    Effects = new ScrollEffect
                    {
                        MoveType = MoveType.CLOCK_WISE,
                        Speed = 3,
                    },
                    Style = (int)BorderCornerStyle.FILL_SQUARE
                };
                wiet.OutAnimation = new Brireria.Core.Program.Models.JsonModel.OutAnimation
                {
                    type = 0,
                    duration = 1000
                };
                wiet.Constraints = new List<Brireria.Core.Program.Models.JsonModel.Constraints> //场景约束
                                              {
                                                    new Brireria.Core.Program.Models.JsonModel.Constraints
                                                    {
                                                        StartTime = "1970-01-01T00:00:00Z+8:00",
                                                        EndTime = "4012-01-01T23:59:59Z+8:00",
                                                        Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                                                    }
                                              };
                // Only the source scenes' loose Page.Widgets are searched. When no loose widget
                // shares the Uuid, the clone's own metadata is kept. A match is assigned directly,
                // without CloneMetadata.
                if (wiet.Metadata != null)
                {
                    foreach (var wm in playListData.SceneItems)
                    {
                        foreach (var witt in wm.Page.Widgets)
                        {
                            if (witt.Uuid == wiet.Uuid)
                            {
                                wiet.Metadata = witt.Metadata;
                            }
                        }
                    }

                    wiet.Metadata = ConvertMetadata(wiet, isExport);
                    sceneItem.Thumbpath = null;
                }
                // A fold on the source container is passed to every widget, and the new container
                // loses its border.
                if(WCitem.Fold != null)
                {
                    wiet.Fold  = WCitem.Fold;
                    wcm.Border = null;
                }
                wcm.Contents.Widgets.Add(wiet);
            }

            return WidgetIndex;
        }

        /// <summary>
        /// Wraps one widget in a new container whose layout is the widget's pixel layout as a
        /// percentage of the program size. On long screens the layout is adjusted per band, and
        /// crossing widgets fill their container. The widget itself is reset to a full-size,
        /// default-styled child.
        /// </summary>
        private Brireria.Core.Program.Model.Data.WidgetContainerData ConvertWidgetContainerData(
            Brireria.Core.Program.Model.Data.WidgetData item, double width, double height, bool isLongScreen,
            Brireria.Core.Program.Models.JsonModel.FoldModel tempFM, bool isExport, ref int WidgetContainerIndex, ref int WidgetIndex)
        {
            item.Id = WidgetIndex++;
            Brireria.Core.Program.Models.JsonModel.Layout LayoutData = new Brireria.Core.Program.Models.JsonModel.Layout();
            LayoutData.screenWidth = width;
            LayoutData.screenHeight = height;
            if (isLongScreen)
            {
                // A widget that crosses a fold boundary fills its container, and its Fold layout
                // items describe the parts.
                if (IsCrossLine(tempFM, item))
                {
                    LayoutData.Setxyzwh(
                        $"{0}%",
                        $"{0}%",
                        $"{100}%",
                        $"{100}%");
                }
                else if (tempFM.Orientation == "HORIZONTAL")
                {
                    // The band is found by dividing x by width. For example, x 2300 with width
                    // 1000 gives x 300 and count 2, and y moves down by height / Count for each
                    // band.
                    var x = item.Layout.x.ToDouble() % width;
                    var count = (int)(item.Layout.x.ToDouble() / width);
                    LayoutData.Setxyzwh(
                        $"{x / width * 100}%",
                        $"{(item.Layout.y.ToDouble() + (height / tempFM.Count) * count) / height * 100}%",
                        $"{item.Layout.width.ToDouble() / width * 100}%",
                        $"{item.Layout.height.ToDouble() / height * 100}%");
                }
                else
                {
                    var y = item.Layout.y.ToDouble() % height;
                    var count = (int)(item.Layout.y.ToDouble() / height);
                    LayoutData.Setxyzwh(
                        $"{(item.Layout.x.ToDouble() + (width / tempFM.Count) * count) / width * 100}% ",
                        $"{y / height * 100}%",
                        $"{item.Layout.width.ToDouble() / width * 100}%",
                        $"{item.Layout.height.ToDouble() / height * 100}%");
                }
            }
            else
            {
                // For example, x 480 in a program 1920 wide gives "25%".
                LayoutData.Setxyzwh(
                    $"{item.Layout.x.ToDouble() / width * 100}%",
                    $"{item.Layout.y.ToDouble() / height * 100}%",
                    $"{item.Layout.width.ToDouble() / width * 100}%",
                    $"{item.Layout.height.ToDouble() / height * 100}%");
            }

            var widgetContainerData = new Brireria.Core.Program.Model.Data.WidgetContainerData();
            widgetContainerData.Id = WidgetContainerIndex++;

            widgetContainerData.PCType = 0;

            widgetContainerData.PickPolicy = "ORDER";
            widgetContainerData.Name = item.Name;
            widgetContainerData.Layout = LayoutData;
            widgetContainerData.Enable = true;
            widgetContainerData.ZOrder = item.ZOrder;
            // The container holds the widget object itself, so edits made to the widget after this
            // call are seen in the container.
            widgetContainerData.Contents = new Contents()
            {
                Widgets = new ObservableCollection<WidgetData>() { item }
            };
            widgetContainerData.AudioGroup = item.AudioGroup;
            widgetContainerData.Border = new Brireria.Core.Program.Models.JsonModel.Border //背景颜色和播放节目单不一致(td118268)
            {
                Name = "border",
                BorderThickness = "0px,0px,0px,0px",
                CornerRadius = "2%",
                BackgroundColor = "#FF000000",
                Effects = new ScrollEffect
                {
                    MoveType = MoveType.CLOCK_WISE,
                    Speed = 3,
                },
                Style = (int)BorderCornerStyle.FILL_SQUARE
            };
            // The aspect ratio is read from the widget's old border before that border is replaced
            // below. Doing this later would copy the defaults instead.
            widgetContainerData.Border.AspectRatio.IsLocked = item.Border.AspectRatio.IsLocked;
            widgetContainerData.Border.AspectRatio.Type = item.Border.AspectRatio.Type;

            #region widget

            if (item.BackgroundColor == null)
            {
                item.BackgroundColor = "#00000000";
            }
            item.Enable = true;
            item.BackgroundDrawable = "";
            item.BackgroundMusic = "";
            item.DisplayRatio = "FULL";
            item.Layout = new Brireria.Core.Program.Models.JsonModel.Layout();
            item.Layout.Setxyzwh("0%", "0%", "100%", "100%");
            item.Border = new Border //背景颜色和播放节目单不一致(td118268)
            {
                Name = "border",
                BorderThickness = "0px,0px,0px,0px",
                CornerRadius = "2%",
                BackgroundColor = "#FF000000",
                Effects = new ScrollEffect
                {
                    MoveType = MoveType.CLOCK_WISE,
                    Speed = 3,
                },
                Style = (int)BorderCornerStyle.FILL_SQUARE
            };
            item.OutAnimation = new Brireria.Core.Program.Models.JsonModel.OutAnimation
            {
                type = 0,
                duration = 1000
            };
            item.Constraints = new List<Brireria.Core.Program.Models.JsonModel.Constraints> //场景约束
                                              {
                                                    new Brireria.Core.Program.Models.JsonModel.Constraints
                                                    {
                                                        StartTime = "1970-01-01T00:00:00Z+8:00",
                                                        EndTime = "4012-01-01T23:59:59Z+8:00",
                                                        Cron = new List<string> { "0 0 0 ? * 1,2,3,4,5,6,7"}
                                                    }
                                              };

            #endregion

            return widgetContainerData;
        }

        /// <summary>
        /// Describes a long-screen program as one horizontal fold the size of the program, drawn
        /// onto the device's display size.
        /// </summary>
        private FoldModel GetLongScreenFoldModel(PlayListData data, DeviceModel deviceModel)
        {
            FoldModel tempFM = new FoldModel
            {
                Count = 1,
                Orientation = "HORIZONTAL",
                FoldWidth = (int)data.Width,
                FoldHeight = (int)data.Height,
                RealWidth = deviceModel.DisplayWidth,
                RealHeight = deviceModel.DisplayHeight,
            };
            return tempFM;
        }

        /// <summary>
        /// Places one boundary at i × RealWidth, or at i × RealHeight for vertical folds, for each
        /// of Count folds. It reports true when the widget starts before a boundary and ends after
        /// it. For example, with Count 3 and RealWidth 1920 the boundaries are 0, 1920 and 3840,
        /// and x 1800 with width 300 crosses 1920. Layout values must parse as whole numbers.
        /// </summary>
        private bool IsCrossLine(FoldModel foldModel, WidgetData data)
        {
            var tempLayout = new List<Brireria.Core.Program.Models.JsonModel.Layout>();
            for (var i = 0; i < foldModel.Count; i++)
            {
                var layout = new Brireria.Core.Program.Models.JsonModel.Layout();
                if (foldModel.Orientation == "HORIZONTAL")
                {
                    layout.x = (i * foldModel.RealWidth).ToString();
                    layout.y = "0";
                }
                else
                {
                    layout.y = (i * foldModel.RealHeight).ToString();
                    layout.x = "0";
                }

                tempLayout.Add(layout);
            }

            foreach (var item in tempLayout)
            {
                if ((int.Parse(data.Layout.x) < int.Parse(item.x) && int.Parse(data.Layout.x) + int.Parse(data.Layout.width) > int.Parse(item.x)) || (int.Parse(data.Layout.y) < int.Parse(item.y) && int.Parse(data.Layout.y) + int.Parse(data.Layout.height) > int.Parse(item.y)))
                {
                    return true;
                }
            }

            return false;
        }

        private void ConvertToFoldWidget(FoldModel model, WidgetData rawData)
        {
            int count = 0;
            int start = 0;
            //应当使用foldmodel中的RealWidth和RealHeight。
            if (model.Orientation == "HORIZONTAL")
            {
                // start is the first band touched, and count is the number of bands up to the
                // widget's end. An end that lands exactly on a boundary does not count the next
                // band.
                start = int.Parse(rawData.Layout.x) / model.RealWidth;
                count = (int.Parse(rawData.Layout.width) + int.Parse(rawData.Layout.x)) / model.RealWidth - int.Parse(rawData.Layout.x) / model.RealWidth + 1;

                if ((int.Parse(rawData.Layout.width) + int.Parse(rawData.Layout.x)) % model.RealWidth == 0)
                {
                    count--;
                }
            }
            else
            {
                start = int.Parse(rawData.Layout.y) / model.RealHeight;
                count = (int.Parse(rawData.Layout.height) + int.Parse(rawData.Layout.y)) / model.RealHeight - int.Parse(rawData.Layout.y) / model.RealHeight + 1;

                if ((int.Parse(rawData.Layout.height) + int.Parse(rawData.Layout.y)) % model.RealHeight == 0)
                {
                    count--;
                }
            }
            var foldModel = new FoldModel();
            foldModel.Count = count;
            foldModel.Enable = true;
            foldModel.Orientation = model.Orientation;
            foldModel.RealHeight = model.RealHeight;
            foldModel.RealWidth = model.RealWidth;
            foldModel.Uuid = rawData.Uuid.ToString();
            // For example, RealWidth 1920, x 1800 and width 300 give two items. The first has X
            // 1800 and Width 120, and the second has X 0 and Width 180, with Y moved by RealHeight
            // / Count. When the end is exactly at 1920 the count is 1, and the first-band formula
            // gives Width 120.
            for (int i = start; i < count + start; i++)
            {
                var metaData = new Brireria.Core.Program.Model.Data.LayoutBase();

                if (model.Orientation == "HORIZONTAL")
                {
                    if (i == start)
                    {
                        metaData.X = int.Parse(rawData.Layout.x) - ((i) * model.RealWidth);
                        metaData.Height = int.Parse(rawData.Layout.height);
                        metaData.Width = model.RealWidth - metaData.X;
                        metaData.Y = int.Parse(rawData.Layout.y) + i * model.RealHeight / model.Count;
                    }
                    else if (i == start + count - 1)
                    {
                        metaData.X = 0;
                        metaData.Height = int.Parse(rawData.Layout.height);
                        metaData.Width = (int.Parse(rawData.Layout.width) + int.Parse(rawData.Layout.x)) - model.RealWidth * i;
                        metaData.Y = model.RealHeight / model.Count * i + int.Parse(rawData.Layout.y);
                    }
                    else
                    {
                        metaData.X = 0;
                        metaData.Height = int.Parse(rawData.Layout.height);
                        metaData.Width = model.RealWidth;
                        metaData.Y = model.RealHeight / model.Count * i + int.Parse(rawData.Layout.y);
                    }
                }
                else
                {
                    if (i == start)
                    {
                        metaData.Y = int.Parse(rawData.Layout.y) - ((i) * model.RealHeight);
                        metaData.Width = int.Parse(rawData.Layout.width);
                        metaData.Height = model.RealHeight - metaData.Y;
                        metaData.X = int.Parse(rawData.Layout.x) + i * model.RealWidth / model.Count;
                    }
                    else if (i == start + count - 1)
                    {
                        metaData.Y = 0;
                        metaData.Width = int.Parse(rawData.Layout.width);
                        metaData.Height = (int.Parse(rawData.Layout.height) + int.Parse(rawData.Layout.y)) - model.RealHeight * i;
                        metaData.X = model.RealWidth / model.Count * i + int.Parse(rawData.Layout.x);
                    }
                    else
                    {
                        metaData.Y = 0;
                        metaData.Width = int.Parse(rawData.Layout.width);
                        metaData.Height = model.RealHeight;
                        metaData.X = model.RealWidth / model.Count * i + int.Parse(rawData.Layout.x);
                    }
                }

                foldModel.LayoutItems.Add(metaData);
            }

            // The widget now carries one layout item per band. The fold pass in ConvertPlaylist
            // uses these items to decide that the container must fill the screen.
            rawData.Fold = foldModel;
        }

        private void LayoutConvert(FoldModel tempFM, Brireria.Core.Program.Models.JsonModel.Layout layout, bool isout = true)
        {
            if (tempFM != null)
            {
                int x, y;
                switch (tempFM.Orientation)
                {
                    case "VERTICAL":
                        if (isout)
                        {
                            x = System.Convert.ToInt32(layout.y) / tempFM.RealHeight * (tempFM.RealWidth / tempFM.Count) + System.Convert.ToInt32(layout.x);
                            y = System.Convert.ToInt32(layout.y) % tempFM.RealHeight;
                        }
                        else
                        {
                            x = System.Convert.ToInt32(layout.x) % (tempFM.RealWidth / tempFM.Count);
                            y = System.Convert.ToInt32(layout.x) / (tempFM.RealWidth / tempFM.Count) * tempFM.RealHeight + System.Convert.ToInt32(layout.y);
                        }
                        break;
                    case "HORIZONTAL":
                        if (isout)
                        {
                            x = System.Convert.ToInt32(layout.x) % tempFM.RealWidth;
                            y = System.Convert.ToInt32(layout.x) / tempFM.RealWidth * (tempFM.RealHeight / tempFM.Count) + System.Convert.ToInt32(layout.y);
                        }
                        else
                        {
                            x = System.Convert.ToInt32(layout.y) / (tempFM.RealHeight / tempFM.Count) * tempFM.RealWidth + System.Convert.ToInt32(layout.x);
                            y = System.Convert.ToInt32(layout.y) % (tempFM.RealHeight / tempFM.Count);
                        }
                        break;
                    default:
                        x = 0;
                        y = 0;
                        break;
                }

                layout.x = x.ToString();
                layout.y = y.ToString();

            }

        }

        private void CorrectConstraints(List<Brireria.Core.Program.Models.JsonModel.Constraints> list)
        {
            // The first constraint must have isNotForever set. When it is false, only the times of
            // day are kept, inside the fixed far-past to far-future window. For example, a start
            // of "…T08:30:00Z+08:00" becomes "1970-01-01T08:30:00Z+08:00".
            if (list[0].isNotForever.Value == false)
            {
                var start = list[0].StartTime.Split('T')[1].Split('Z')[0];
                var end = list[0].EndTime.Split('T')[1].Split('Z')[0];
                list[0].StartTime = "1970-01-01T" + start + "Z+08:00";
                list[0].EndTime = "4012-01-01T" + end + "Z+08:00";
            }

            // An end at 23:59 with any seconds is moved to 23:59:59, so 23:59:30 becomes 23:59:59.
            // An end already written as 24:00:00 is not parsed.
            if (!list[0].EndTime.Contains("24:00:00"))
            {
                var endTime = DateTimeHelper.GetTimeFromString(list[0].EndTime);
                if (endTime.Hour == 23 && endTime.Minute == 59)
                {
                    endTime = endTime.AddSeconds((59 - endTime.Second));
                }

                list[0].EndTime = DateTimeHelper.GetDateTime(endTime);
            }

            var firstStart = list[0].StartTime.Split('T')[0];
            var firstEnd = list[0].EndTime.Split('T')[0];

            // Every later constraint takes the first constraint's dates and keeps its own times.
            for (int i = 1; i < list.Count; i++)
            {
                list[i].StartTime = firstStart + list[i].StartTime.Substring(list[i].StartTime.IndexOf('T'));
                list[i].EndTime = firstEnd + list[i].EndTime.Substring(list[i].EndTime.IndexOf('T'));
            }

            // The flag is set to null so that the NullValueHandling.Ignore setting in
            // ConvertPlanlist leaves it out of the JSON.
            foreach (var item in list)
            {
                item.isNotForever = null;
            }
        }

        /// <summary>
        /// Serializes each protocol document as indented JSON, leaving out null values and using
        /// PublishContractResolver, and wraps it in a DesUnit that carries its file name, the MD5
        /// of the JSON text and the JSON itself. Resources and thumbnails are attached, and the
        /// result is returned.
        /// </summary>
        public Planlist ConvertPlanlist(List<Brireria.Core.Program.Models.JsonModel.PlaySolutionRelation> PlayRelations,
                List<Brireria.Core.Program.Model.Data.PlaysolutionData> PlaySolutions,
                List<Brireria.Core.Program.Model.Data.PlayListData> Playlists,
                List<Brireria.Core.Program.Models.JsonModel.ScheduleConstraints> ScheduleConstraints,
                    List<Brireria.Core.Program.Models.JsonModel.AudioListData> audioDataList,
                List<Brireria.Core.Program.Models.JsonModel.DesUnit> Resources,
                string name, List<FileInfo> pageThumbnailList)
        {
            Brireria.Core.Program.Models.JsonModel.Planlist planlist = new Brireria.Core.Program.Models.JsonModel.Planlist();
            planlist.Source = new Brireria.Core.Program.Models.JsonModel.Source() { platform = 2, type = 1 };
            planlist.Name = name;
            var par = new Newtonsoft.Json.JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new PublishContractResolver()
            };
            foreach (var item in PlayRelations)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented, par);
                DesUnit desUnit = new DesUnit() { FileName = item.Name + ".json", Md5 = Base.Utils.Helper.FileManager.GetMD5WithString(json), Protocol = json };
                planlist.PlayRelations.Add(desUnit);
            }
            foreach (var item in PlaySolutions)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented, par);
                DesUnit desUnit = new DesUnit() { FileName = item.Name + ".json", Md5 = Base.Utils.Helper.FileManager.GetMD5WithString(json), Protocol = json };
                planlist.PlaySolutions.Add(desUnit);
            }
            foreach (var item in Playlists)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented, par);
                // Playlist files are named from Id rather than Name, and these are the names the
                // relation's PlaylistSource values refer to.
                DesUnit desUnit = new DesUnit() { FileName = "playlist" + item.Id + ".json", Md5 = Base.Utils.Helper.FileManager.GetMD5WithString(json), Protocol = json };
                planlist.Playlists.Add(desUnit);
            }
            foreach (var item in ScheduleConstraints)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented, par);
                DesUnit desUnit = new DesUnit() { FileName = item.Name + ".json", Md5 = Base.Utils.Helper.FileManager.GetMD5WithString(json), Protocol = json };
                planlist.ScheduleConstraints.Add(desUnit);
            }
            foreach (var item in audioDataList)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented, par);
                // An audio list without a group name gets an empty file name.
                DesUnit desUnit = new DesUnit() { FileName = item.AudioGroup ?? string.Empty, Md5 = Base.Utils.Helper.FileManager.GetMD5WithString(json), Protocol = json };
                planlist.Audiolists.Add(desUnit);
            }
            // The resource list is attached as the same object that the caller passed.
            planlist.Resources = Resources;
            foreach (var item in pageThumbnailList)
            {
                planlist.Thumbnails.Add(new Thumbnail() { FileName = item.Name, Md5 = item.MD5 });
            }
            return planlist;
        }

        //  文字转RichText类型
        private void TodoInline(Run item, ref TextAttribute ta)
        {
            if (item.Background != null)
            {
                ta.TextInfo.BackgroundColor = ((SolidColorBrush)(item.Background)).Color.ToString();
                ta.TextInfo.ShadowColor = ta.TextInfo.BackgroundColor;
            }
            else
            {
                ta.TextInfo.BackgroundColor = "#00000000";
            }

            if (item.Foreground != null)
            {
                ta.TextInfo.TextColor = ((SolidColorBrush)(item.Foreground)).Color.ToString();
            }
            ta.TextInfo.ShadowEnable = false;
            ta.TextInfo.ShadowRadius = 10;
            ta.TextInfo.ShadowDx = 2;
            ta.TextInfo.ShadowDy = 2;
            var ifUnderline = false;
            if (item.TextDecorations != null)
            {
                foreach (var dec in item.TextDecorations)
                {
                    if (dec.Location == System.Windows.TextDecorationLocation.Underline)
                    {
                        ifUnderline = true;
                    }
                }
            }
            var fontFamily = item.FontFamily.ToString();
            fontFamily = ConvertFontFamilyStr(fontFamily);
            ta.TextInfo.Font = new CustomFont
            {
                Family = new ObservableCollection<string> { fontFamily },
                Size = System.Convert.ToInt32(item.FontSize),
                Style = (CustomFontStyle)Enum.Parse(typeof(CustomFontStyle), item.FontStyle.ToString().ToUpper()), //BOLD/ BOLD_ITALIC / ITALIC / NORMAL
                IsUnderline = ifUnderline
            };
            if (item.FontWeight.ToString() == System.Windows.FontWeights.Bold.ToString())
            {
                if (ta.TextInfo.Font.Style == CustomFontStyle.NORMAL)
                {
                    ta.TextInfo.Font.Style = CustomFontStyle.BOLD;
                }
                if (ta.TextInfo.Font.Style == CustomFontStyle.ITALIC)
                {
                    ta.TextInfo.Font.Style = CustomFontStyle.BOLD_ITALIC;
                }
            }
        }
        //  从RichText转回文字
        private void TodoInline(TextAttribute taxtInfo, ref Run run)
        {
            if (taxtInfo.TextInfo.BackgroundColor != null)
            {
                run.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(taxtInfo.TextInfo.BackgroundColor));
            }
            if (taxtInfo.TextInfo.TextColor != null)
            {
                run.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(taxtInfo.TextInfo.TextColor));
            }
            run.FontFamily = new System.Windows.Media.FontFamily(taxtInfo.TextInfo.Font.Family[0]);
            run.FontSize = taxtInfo.TextInfo.Font.Size;
            if (taxtInfo.TextInfo.Font.IsUnderline == true)
            {
                run.TextDecorations.Add(new System.Windows.TextDecoration()
                {
                    Location = System.Windows.TextDecorationLocation.Underline,
                });
            }
            switch (taxtInfo.TextInfo.Font.Style)
            {
                case CustomFontStyle.BOLD:
                    run.FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case CustomFontStyle.ITALIC:
                    run.FontStyle = System.Windows.FontStyles.Italic;
                    break;
                case CustomFontStyle.BOLD_ITALIC:
                    run.FontWeight = System.Windows.FontWeights.Bold;
                    run.FontStyle = System.Windows.FontStyles.Italic;
                    break;
                default:
                    break;
            }
        }

        private string ConvertFontFamilyStr(string fontStr)
        {
            switch (fontStr)
            {
                case "宋体":
                    return "宋体";
                case "楷体":
                    return "楷体";
                case "微软雅黑":
                    return "微软雅黑";
                default:
                    return fontStr;
            }
        }

        /// <summary>
        /// 富文本 段落转行
        /// </summary>
        /// <param name="Pitem"></param>
        /// <param name="rti"></param>
        /// <returns></returns>
        private Brireria.Core.Program.Models.JsonModel.RichText.Line ConvertParagraphToLine(Paragraph Pitem, ref RichTextInfo rti)
        {
            Brireria.Core.Program.Models.JsonModel.RichText.Line line = new Brireria.Core.Program.Models.JsonModel.RichText.Line();
            foreach (Inline item in Pitem.Inlines)
            {
                TextAttribute ta = new TextAttribute();
                ta.Key = rti.Content.TextAttributes.Count;
                rti.Content.TextAttributes.Add(ta);
                Brireria.Core.Program.Models.JsonModel.RichText.Seg Seg = new Brireria.Core.Program.Models.JsonModel.RichText.Seg();
                if (item is Run)
                {
                    Seg.Content = ((Run)item).Text;
                    TodoInline((item as Run), ref ta);

                }
                else if (item is Span)
                {
                    foreach (Inline inline in ((Span)item).Inlines)
                    {
                        if (inline is Run)
                        {
                            Seg.Content = ((Run)inline).Text;
                            TodoInline((inline as Run), ref ta);

                        }
                    }
                }

                //是否存在公共属性
                if (item.Background == null && item.Foreground == null && ta.TextInfo.Font.Family == rti.Content.TextAttributes[0].TextInfo.Font.Family && ta.TextInfo.Font.Size == rti.Content.TextAttributes[0].TextInfo.Font.Size && ta.TextInfo.Font.Style == rti.Content.TextAttributes[0].TextInfo.Font.Style && ta.TextInfo.Font.IsUnderline == rti.Content.TextAttributes[0].TextInfo.Font.IsUnderline)
                {
                    Seg.AttributeKey = rti.Content.TextAttributes[0].Key;
                    line.Segs.Add(Seg);
                }
                else
                {
                    Seg.AttributeKey = ta.Key;
                    line.Segs.Add(Seg);
                }


            }
            return line;
        }

        public System.Action<RichTextInfo> RichTextCallback { get; set; }

        //如果是 office集合类型， 给春天平台转新的类型
        public object ConvertMetadata(WidgetData wm, bool isExport = false)
        {
            var obj = wm.Metadata;
            if (wm.Type == MediaTypeEnum.OfficeControl.ToString() && !isExport)
            {
                var officeData = wm.GetMetadata<OfficeData>();
                if (officeData == null)
                {
                    NLogHelper.LogError(Brireria.Base.Log.LogModuleType.MessageCenter, "GetMetadata == null");
                    return null;
                }

                var pictureList = new PictureList
                {
                    Guid = officeData.Guid
                };
                pictureList.ScrollAttributes = officeData.ScrollAttributes;
                pictureList.TwinkleAttributes = officeData.TwinkleAttributes;
                if (officeData.OfficeType != OfficeDataType.Excel)
                {
                    if (officeData.Type == SwitchingType.STATIC)
                    {
                        pictureList.Type = SwitchingType.PAGE_SWITCH;
                    }
                }
                pictureList.ScrollAttributes.Effect.MoveType = MoveType.MARQUEE_UP;
                pictureList.ScrollAttributes.Effect.IsHeadTail = true;
                pictureList.ScrollAttributes.Effect.HeadTailSpacing = "0";
                var index = 0;
                foreach (var item in officeData.ImagePaths)
                {
                    index++;
                    var md5 = FileManager.GetMD5WithFilePath(item);
                    var pictureItem = new PictureItem
                    {
                        OriginalDataSource = item,                      
                        DataSource = md5 + Path.GetExtension(item),
                        Duration = officeData.OnePageDuration,
                        InAnimation = new Animation { Type = officeData.InAnimationType, Duration = officeData.InAnimationDuration },
                        IsEnable = true,
                        Id = index
                    };
                    pictureList.PictureListSource.Add(pictureItem);
                    if (officeData.Type == SwitchingType.STATIC)
                    {
                        pictureItem.Duration = wm.Duration;
                        pictureItem.InAnimation.Type = 0;
                        break;
                    }
                }
                pictureList.Type = officeData.Type;
                pictureList.ImageType = officeData.ImageType;
                pictureList.OfficeType = officeData.OfficeType;
                pictureList.FixedRows = officeData.FixedRows;
                wm.OriginalType = wm.Type;
                wm.Type = MediaTypeEnum.PICTURE_GROUP.ToString();
                return pictureList;
            }
            else if (wm.Type == MediaTypeEnum.DATABASE.ToString())
            {
                wm.OriginalType = wm.Type;
                wm.Type = MediaTypeEnum.TABLE.ToString();
            }

            return obj;
        }

        #region 批量预览
        #region 注释破坏枚举

        /// <summary>
        /// 点对点转换
        /// </summary>
        /// <returns></returns>
        public void PointToPointConverter(PlayListData playListModel, DeviceModel deviceModel)
        {
            // 参数验证
            if (playListModel == null || deviceModel == null)
            {
                // Runs only when the program's size, truncated to int, equals the device size, the
                // program is not IsJtProgram, and there are scenes. It then visits every container
                // widget, and records each widget's current type as OriginalType before any
                // conversion. Loose page widgets are not visited.
                return;
            }

            {
                bool isCCustomSize =
                    (int)playListModel.Width == deviceModel.Width &&
                    (int)playListModel.Height == deviceModel.Height;

                // 判断是否真的需要点对点
                if (!playListModel.ProgramType.IsJtProgram() &&
                    isCCustomSize &&
                    playListModel.SceneItems != null)
                {
                    foreach (var sceneItem in playListModel.SceneItems)
                    {
                        if (sceneItem.Page?.WidgetContainers != null &&
                            sceneItem.Page.WidgetContainers.Count != 0)
                        {
                            foreach (var widgetContainer in sceneItem.Page.WidgetContainers)
                            {
                                if (widgetContainer.Contents?.Widgets != null &&
                                    widgetContainer.Contents.Widgets.Count != 0)
                                {
                                    foreach (var widgetItem in widgetContainer.Contents.Widgets)
                                    {
                                        widgetItem.OriginalType = widgetItem.Type;
                                        if (widgetItem.Type == MediaTypeEnum.ARCH_TEXT.ToString())
                                        {
                                            // 富文本 特殊处理点对点
                                            CheckRichTextAndConverter(widgetItem, deviceModel.Sn ?? "Unknown");
                                        }
                                        else if (widgetItem.Type == MediaTypeEnum.COLORFUL_TEXT.ToString())
                                        {
                                            // A device without a serial number is logged as
                                            // "Unknown".
                                            CheckColorfulTextAndConverter(widgetItem, deviceModel.Sn ?? "Unknown");

                                        }

                                    }
                                }

                            }
                        }


                    }


                }
            }
        }

        /// <summary>
        /// 图文消息点对点转换
        /// </summary>
        /// <param name="wm"></param>
        /// <param name="sn"></param>
        private void CheckRichTextAndConverter(WidgetData wm, string sn)
        {
            // Replaces a non-scrolling, non-antialiased rich text widget with a picture group made
            // from its cached images, which are stored under "<Uuid>.png" in a folder named by the
            // Uuid. If that file is missing, the widget stays unchanged. A static widget uses only
            // that file, and other types use every image in the folder.
            if (wm.Type != MediaTypeEnum.ARCH_TEXT.ToString())
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: Widget类型不是ARCH_TEXT，跳过处理，SN={sn}, Uuid={wm.Uuid}, Type={wm.Type}");
                return;
            }

            var richTextInfo = wm.GetMetadata<RichTextInfo>();
            if (richTextInfo == null)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: RichTextInfo为null，跳过处理，SN={sn}, Uuid={wm.Uuid}");
                return;
            }

            if (richTextInfo.Content?.DisplayStyle?.Type == SwitchingType.SCROLL)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 滚动类型不需要转协议，跳过处理，SN={sn}, Uuid={wm.Uuid}, DisplayStyle.Type={richTextInfo.Content?.DisplayStyle?.Type}");
                return;
            }

            // Antialiased text keeps its rich-text form.
            if (richTextInfo.TextAntialiasing) // 开启锐利化的不转
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 开启锐利化不需要转点对点，跳过处理，SN={sn}, Uuid={wm.Uuid}, TextAntialiasing={richTextInfo.TextAntialiasing}");
                return;
            }

            // 获取缓存的点对点图片路径 showcode保存的地方
            var cachePath = CommonFolderHelper.GetTextImagesCachePath($"{wm.Uuid.ToString()}.png", wm.Uuid.ToString());
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                $"CheckRichTextAndConverter: Widget SN={sn}, Uuid={wm.Uuid}, DisplayStyle.Type={richTextInfo.Content?.DisplayStyle?.Type}, CachePath={cachePath}");

            if (!FileHelper.IsExistFile(cachePath))
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 点对点图片不存在，SN={sn}, Uuid={wm.Uuid}");
                return;
            }

            // 来自showcode的imagepah
            var imagePaths = new List<string>();

            if (richTextInfo.Content?.DisplayStyle?.Type == SwitchingType.STATIC)
            {
                // 静态模式单张图片
                imagePaths.Add(cachePath);
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"CheckRichTextAndConverter: STATIC类型，添加单张图片，SN={sn}, Uuid={wm.Uuid}, path={cachePath}, imagePaths.Count={imagePaths.Count}");
            }
            else
            {
                // 获取目录下所有图片(showcode生成的)
                System.IO.FileInfo cachePathFi = new System.IO.FileInfo(cachePath);
                DirectoryInfo cacheDir = cachePathFi.Directory;

                if (cacheDir == null || !FileHelper.IsExistDirectory(cacheDir.FullName))
                {
                    NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                        $"CheckRichTextAndConverter: 点对点图片 cacheDir == null, SN={sn}, Uuid={wm.Uuid}, cacheDir={cacheDir?.FullName ?? "null"}");
                    return;
                }
                // GetCacheImageResult returns the images sorted with numeric names first. The
                // "<Uuid>.png" file sorts after them because its name is not a number.
                var cacheResult = GetCacheImageResult(cacheDir.FullName, out imagePaths, sn);
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 非STATIC类型，GetCacheImageResult返回={cacheResult}, SN={sn}, Uuid={wm.Uuid}, cacheDir={cacheDir.FullName}, imagePaths.Count={imagePaths.Count}");
            }

            // 如果imagePaths为空，记录警告
            if (imagePaths == null || imagePaths.Count == 0)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 警告！imagePaths为空，但即将转换为PICTURE_GROUP, SN={sn}, Uuid={wm.Uuid}, DisplayStyle.Type={richTextInfo.Content?.DisplayStyle?.Type}");
            }
            else
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckRichTextAndConverter: 准备转换为PICTURE_GROUP, SN={sn}, Uuid={wm.Uuid}, imagePaths.Count={imagePaths.Count}");
            }

            // 转换为图片组
            wm.OriginalType = wm.Type;
            wm.Type = MediaTypeEnum.PICTURE_GROUP.ToString();
            // The display style's PageSwitchAttributes decide the mode. When they are present,
            // even a static widget becomes PAGE_SWITCH with a single picture.
            ConvertToPictureGroup(richTextInfo, imagePaths, wm.Duration, richTextInfo.Content?.DisplayStyle?.PageSwitchAttributes, sn);
        }

        /// <summary>
        /// 将图文消息转换为图片组
        /// </summary>
        /// <param name="richTextInfo"></param>
        /// <param name="imagePaths"></param>
        /// <param name="widgetDuration"></param>
        /// <param name="pageSwitchAttributes"></param>
        /// <param name="sn"></param>
        private static void ConvertToPictureGroup(RichTextInfo richTextInfo, List<string> imagePaths, long widgetDuration, PageSwitchAttributes pageSwitchAttributes, string sn)
        {
            // 添加日志检查imagePaths
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                $"ConvertToPictureGroup: 开始转换，SN={sn}, imagePaths={(imagePaths == null ? "null" : imagePaths.Count.ToString())}, widgetDuration={widgetDuration}, pageSwitchAttributes={(pageSwitchAttributes == null ? "null" : "not null")}");

            // 检查imagePaths是否为空
            if (imagePaths == null || imagePaths.Count == 0)
            {
                // Any existing picture list is replaced, so the widget shows only the images
                // passed in.
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"ConvertToPictureGroup: 错误！imagePaths为空或null，无法转换为图片组，将创建空的PictureListSource，SN={sn}");
            }
            else
            {
                // 记录imagePaths内容
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"ConvertToPictureGroup: imagePaths详情，SN={sn}, Count={imagePaths.Count}");

                // 记录前几个路径
                for (int i = 0; i < Math.Min(5, imagePaths.Count); i++)
                {
                    NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                        $"ConvertToPictureGroup: imagePaths[{i}]={imagePaths[i]}, SN={sn}");
                }

                if (imagePaths.Count > 5)
                {
                    NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                        $"ConvertToPictureGroup: ... 还有{imagePaths.Count - 5}个图片路径未列出，SN={sn}");
                }
            }
            richTextInfo.PictureListSource = new ObservableCollection<PictureItem>();

            // 处理翻页参数
            long onePageDuration = widgetDuration;
            long inAnimationDuration = 0;
            int inAnimationType = 0;

            // In page-switch mode, each picture shows for RemainDuration with the page entrance
            // animation. In static mode it uses the widget duration and no animation.
            if (pageSwitchAttributes != null)
            {
                richTextInfo.Type = SwitchingType.PAGE_SWITCH; // 设置为翻页模式
                inAnimationDuration = pageSwitchAttributes.InAnimation.Duration;
                inAnimationType = pageSwitchAttributes.InAnimation.Type;
                onePageDuration = pageSwitchAttributes.RemainDuration; // 此处不用毫秒，Duration是毫秒，onePageDuration是秒;
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"ConvertToPictureGroup: PAGE_SWITCH模式，SN={sn}, onePageDuration={onePageDuration}, inAnimationDuration={inAnimationDuration}, inAnimationType={inAnimationType}");
            }
            else
            {
                richTextInfo.Type = SwitchingType.STATIC; // 设置为静态图片
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"ConvertToPictureGroup: STATIC模式，SN={sn}, onePageDuration={onePageDuration}");
            }

            int index = 0;
            int addedCount = 0;
            // 遍历文件，获取某个目录底下所有的元素
            foreach (var item in imagePaths)
            {
                index++;
                // Each picture is named by its MD5 plus extension, the same name
                // GetPictureListSource gives when it lists the file as a resource. Ids run from 1
                // in list order.
                string md5 = FileManager.GetMD5WithFilePath(item);

                var pictureItem = new PictureItem()
                {
                    OriginalDataSource = item,
                    DataSource = md5 + Path.GetExtension(item),
                    Duration = onePageDuration,
                    InAnimation = new Animation { Type = inAnimationType, Duration = inAnimationDuration },
                    IsEnable = true,
                    Id = index
                };
                richTextInfo.PictureListSource.Add(pictureItem);
                addedCount++;
            }

            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                $"ConvertToPictureGroup: 转换完成，SN={sn}, 处理了{addedCount}个图片项，PictureListSource.Count={richTextInfo.PictureListSource.Count}, richTextInfo.Type={richTextInfo.Type}");
        }

        /// <summary>
        /// Does the same as the rich-text converter for colorful text, with two differences: there
        /// is no antialiasing check, and ContentInfo.Type is compared as text with the
        /// SwitchingType names. The result of GetCacheImageResult is ignored, so an empty folder
        /// still produces a picture group with no pictures.
        /// </summary>
        private void CheckColorfulTextAndConverter(WidgetData wm, string sn)
        {
            if (wm.Type != MediaTypeEnum.COLORFUL_TEXT.ToString())
                return;

            var colorfulTextMediaInfo = wm.GetMetadata<ColorfulTextMediaInfo>();
            if (colorfulTextMediaInfo == null)
                return;

            if (colorfulTextMediaInfo.ContentInfo?.Type == SwitchingType.SCROLL.ToString()) //滚动类型不需要转换
                return;

            // 获取缓存的点对点图片路径 showcode保存的地方
            var cachePath = CommonFolderHelper.GetColorfulTextImagesCachePath($"{wm.Uuid.ToString()}.png", wm.Uuid.ToString());

            if (FileHelper.IsExistFile(cachePath) == false)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                    $"CheckColorfulTextAndConverter: 点对点图片不存在，SN={sn}, Uuid={wm.Uuid}");
                return;
            }

            // 来自showcode的imagepah
            var imagePaths = new List<string>();

            if (colorfulTextMediaInfo.ContentInfo?.Type == SwitchingType.STATIC.ToString())
            {
                // 静态模式单张图片
                imagePaths.Add(cachePath);
            }
            else
            {
                // 获取目录下所有图片(showcode生成的)
                System.IO.FileInfo cachePathFi = new System.IO.FileInfo(cachePath);
                DirectoryInfo cacheDir = cachePathFi.Directory;

                if (cacheDir == null || !FileHelper.IsExistDirectory(cacheDir.FullName))
                {
                    NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter,
                   $"CheckColorfulTextAndConverter: 点对点图片 cacheDir == null, SN={sn}, Uuid={wm.Uuid}");
                    return;
                }
                else
                {
                    GetCacheImageResult(cacheDir.FullName, out imagePaths, sn);
                }
            }

            // 转换为图片组
            wm.OriginalType = wm.Type;
            wm.Type = MediaTypeEnum.PICTURE_GROUP.ToString();
            ConvertColorfulTextToPictureGroup(colorfulTextMediaInfo, imagePaths, wm.Duration);
        }

        /// <summary>
        /// 将炫彩字转换为图片组
        /// </summary>
        /// <param name="colorfulTextInfo"></param>
        /// <param name="imagePaths"></param>
        /// <param name="widgetDuration"></param>
        private static void ConvertColorfulTextToPictureGroup(ColorfulTextMediaInfo colorfulTextInfo, List<string> imagePaths, long widgetDuration)
        {
            // Twinkle settings are copied up from ContentInfo. Each picture shows for the widget
            // duration without an entrance animation.
            colorfulTextInfo.TwinkleAttributes = colorfulTextInfo.ContentInfo.TwinkleAttributes;
            colorfulTextInfo.PictureListSource = new ObservableCollection<PictureItem>();

            // 处理翻页参数
            long onePageDuration = widgetDuration;

            int index = 0;

            // 遍历文件，获取某个目录底下所有的元素
            foreach (var item in imagePaths)
            {
                index++;
                string md5 = FileManager.GetMD5WithFilePath(item);


                var pictureItem = new PictureItem()
                {
                    OriginalDataSource = item,
                    DataSource = md5 + Path.GetExtension(item),
                    Duration = onePageDuration,
                    IsEnable = true,
                    Id = index
                };

                colorfulTextInfo.PictureListSource.Add(pictureItem);
            }
        }

        /// <summary>
        /// Lists the image files of a cache folder in display order. outputImages is always a new
        /// list, and the method returns false when the folder is missing or empty or contains no
        /// usable image.
        /// </summary>
        private static bool GetCacheImageResult(string outPath, out List<string> outputImages, string sn)
        {
            outputImages = new List<string>();
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"GetCacheImageResult: 开始获取缓存图片，SN={sn}, outPath={outPath}");

            if (!Directory.Exists(outPath))
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"GetCacheImageResult: 目录不存在，SN={sn}, outPath={outPath}");
                return false;
            }

            var imagePaths = Directory.GetFiles(outPath);
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"GetCacheImageResult: 目录存在，找到{imagePaths.Length}个文件，SN={sn}");

            if (imagePaths.Length == 0)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"GetCacheImageResult: 目录为空，SN={sn}, outPath={outPath}");
                return false;
            }

            // 按数字排序（处理可能的文件名）
            Array.Sort(imagePaths, (x, y) =>
            {
                // Whole-number names come first in numeric order, then other names in ordinal
                // order. For example, "10", "2" and "a" sort as 2, 10, a, whereas plain text order
                // would put 10 before 2.
                string xName = Path.GetFileNameWithoutExtension(x);
                string yName = Path.GetFileNameWithoutExtension(y);

                // 尝试解析为数字，如果成功则按数字排序
                bool xIsNum = int.TryParse(xName, out int xNum);
                bool yIsNum = int.TryParse(yName, out int yNum);

                if (xIsNum && yIsNum)
                {
                    return xNum.CompareTo(yNum);
                }
                else if (xIsNum)
                {
                    return -1; // 数字文件排在前面
                }
                else if (yIsNum)
                {
                    return 1; // 数字文件排在前面
                }
                else
                {
                    return string.Compare(xName, yName, StringComparison.Ordinal);
                }
            });

            // 过滤掉非图片文件
            int skippedCount = 0;
            for (int i = 0; i < imagePaths.Length; i++)
            {
                string item = imagePaths[i];
                string fileName = Path.GetFileName(item);

                // 跳过临时文件或非图片文件
                if (fileName.Contains("temp") ||
                    !fileName.ToLower().EndsWith(".png") &&
                    !fileName.ToLower().EndsWith(".jpg"))
                {
                    skippedCount++;
                    continue;
                }

                outputImages.Add(item);
            }

            bool result = outputImages.Count > 0;
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.MessageCenter, $"GetCacheImageResult: 处理完成，SN={sn}, 总文件数={imagePaths.Length}, 跳过文件数={skippedCount}, 有效图片数={outputImages.Count}, 返回结果={result}");

            return result;
        }

        #endregion
        #endregion

        /// <summary>
        /// 判断是否是超长屏幕节目
        /// </summary>
        /// <param name="playListModel"></param>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public static bool IsLongScreenProgram(PlayListData playListModel, DeviceModel deviceModel)
        {
            // Without a device no program counts as long, so ConvertPlaylist takes no fold path.
            if (deviceModel == null)
            {
                return false;
            }

            // The program width must be strictly greater than the device's MaxWidth. For example,
            // a width of 3840 on a device whose MaxWidth is 3840 is not long.
            return playListModel.Width > deviceModel.MaxWidth;
        }
        #endregion
    }

}
