/*
 * Imports schedules from an exported folder. ImportSchedule reads and filters the program list
 * from command.json, checks that each program folder exists, then calls StartImport once per
 * program. StartImport loads the program's planlist and playlist files, copies their media,
 * registers media info, then stores a schedule with its playlist relations and finally the
 * playlists. Progress rises through nested callbacks: copying covers 0–90 and media registration
 * 90–100 of one program, and ImportSchedule scales that into the program's equal share of 0–100.
 * The caller's scheduleNames and programNames lists grow as names are assigned, so later programs
 * are checked against earlier ones.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Brireria.Base.Log;
using BLL.Program;
using Brireria.Bll.Schedule;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.USBProgram;
using Brireria.Core.ProgramImport.Common;
using Brireria.Base.Utils.Helper;
using static Brireria.Bll.ProgramScheduleCommon.ImportExportShared;

namespace Brireria.Bll.ProgramScheduleCommon
{
    public class ScheduleImportBLL
    {
        /// <summary>
        /// Returns false at the first failure after reporting Failed with a resource message;
        /// programs imported before that point stay imported, since nothing here removes them.
        /// </summary>
        public static bool ImportSchedule(string selectPath, List<string> scheduleNames, List<string> programNames,
           Action<ProgressStatus, int, string> updateProgress)
        {
            var importRootPath = GetImportPath(selectPath);

            var usbProgram = GetJsonFileData(Path.Combine(importRootPath, "command.json"));
            // A null result covers both an unreadable command file and a file that lists no
            // programs.
            if (usbProgram == null)
            {
                updateProgress?.Invoke(ProgressStatus.Failed, 0, "Program_Import_Failed_ProgramNotExist".GetResource());
                return false;
            }

            // Needed on top of the null check: GetJsonFileData can return a model whose list
            // became empty after dropping programs outside versions 2 to 3.
            if (usbProgram.ProgramInfos.Count < 1)
            {
                updateProgress?.Invoke(ProgressStatus.Failed, 0, "Program_Import_Failed_ProgramNotExist".GetResource());
                return false;
            }

            // All folders are checked before any copying starts, so a missing folder aborts
            // without copying media or writing database rows.
            foreach (var item in usbProgram.ProgramInfos)
            {
                if (!Directory.Exists(GetImportPath(selectPath, Path.Combine("program", item.Url))))
                {
                    updateProgress?.Invoke(ProgressStatus.Failed, 0, "Program_Import_Failed_ProgramFolderNotExist".GetResource());
                    return false;
                }
            }

            updateProgress?.Invoke(ProgressStatus.ProtocolProcessing, 100, "");

            int totalProgramCount = usbProgram.ProgramInfos.Count;
            // Each program gets an equal share of 0–100. Example: 4 programs give 25 each; for the
            // third program (i = 2) at file progress 50, the callback reports (int)(50 + 12.5) =
            // 62, truncated.
            double progressPerProgram = totalProgramCount > 0 ? 100.0 / totalProgramCount : 0;
            for (int i = 0; i < totalProgramCount; i++)
            {
                double programBaseProgress = i * progressPerProgram;
                var programInfo = usbProgram.ProgramInfos[i];
                // Stays Success unless StartImport finds too little space, so every other failure
                // maps to the generic file error message.
                ImportErrorCode errorCode = ImportErrorCode.Success;
                if (!StartImport(programInfo, importRootPath, scheduleNames, programNames, ref errorCode, (double fileProgress) =>
                {
                    int totalProgress = (int)(programBaseProgress + (fileProgress / 100.0 * progressPerProgram));
                    updateProgress?.Invoke(ProgressStatus.MediaCopy, totalProgress, "");
                }
                ))
                {
                    string failedString = GetImportErrorString(errorCode);
                    updateProgress?.Invoke(ProgressStatus.Failed, 0, failedString);
                    return false;
                }
            }

            updateProgress?.Invoke(ProgressStatus.Finish, 100, "");
            return true;
        }

        /// <summary>
        /// Only SpaceNotEnough has its own message; any other code, including Success, yields the
        /// generic import-file error text.
        /// </summary>
        public static string GetImportErrorString(ImportErrorCode errorCode)
        {
            if (errorCode == ImportErrorCode.SpaceNotEnough)
            {
                return "Program_Import_Failed_NotEnoughSpace".GetResource();
            }

            return "Program_Import_Failed_ImportFileError".GetResource();
        }

        /// <summary>
        /// 导入节目
        /// </summary>
        /// <param name="programInfo"></param>
        /// <param name="importRootPath"></param>
        /// <param name="errorCode"></param>
        /// <param name="updateFileProgress"></param>
        /// <returns></returns>
        public static bool StartImport(ProgramInfo programInfo, string importRootPath,
            List<string> scheduleNames, List<string> programNames, ref ImportErrorCode errorCode,
            Action<double> updateFileProgress)
        {
            // Media normally come from the media folder under the import root; thumbnails come
            // from the program folders.
            var mediaFoldr = Path.Combine(importRootPath, "media");
            var programFolder = Path.Combine(importRootPath, "program");

            // A missing or unreadable planlist.json stops this program before anything is copied
            // or stored.
            Planlist planlist = FileManager.ObjectFromFile<Planlist>(Path.Combine(importRootPath, "program", programInfo.Url, "planlist.json"));
            if (planlist == null)
            {
                NLogHelper.LogError("StartImport failed,planlist == null");
                return false;
            }
            List<PlayListData> playListDataLists = new();
            List<DesUnit> mediaList = new();
            foreach (var scheduleData in planlist.Playlists)
            {
                var playListData = FileManager.ObjectFromFile<PlayListData>(Path.Combine(importRootPath, "program", programInfo.Url, scheduleData.FileName));
                if (playListData == null)
                {
                    NLogHelper.LogError("StartImport failed,playListData == null");
                    return false;
                }
                // Each imported playlist gets a fresh Uuid and creation time, so importing the
                // same export twice yields separate records; the relations built later point to
                // this new Uuid.
                playListData.Uuid = Guid.NewGuid().ToString();
                playListData.DesktopCreatetime = DateTime.Now;
                // Media from all playlists go into one list so the copy loop can weight progress
                // over the program's total media count.
                var tempMediaList = ImportProgram.GetMediaFiles(playListData, false);
                if (tempMediaList == null)
                {
                    NLogHelper.LogError("StartImport failed,mediaList == null");
                    return false;
                }
                mediaList.AddRange(tempMediaList);
                playListDataLists.Add(playListData);
            }

            //复制媒体文件
            int totalMediaCount = mediaList.Count;
            // The copy phase covers 0–90 of this program's progress, split evenly per media item.
            // Example: 3 items give 30 each; item i = 1 at 50% copied reports 30 + 15 = 45.
            double copyProgressWeight = totalMediaCount > 0 ? 90.0 / totalMediaCount : 0;
            double currentProgress = 0;
            for (int i = 0; i < totalMediaCount; i++)
            {
                var item = mediaList[i];
                // Items without a Name get no copy and no progress report, but remain in mediaList
                // for ImportMediumFileInfos.
                if (item.Name != null)
                {
                    var sourceFile = Path.Combine(mediaFoldr, item.Name);
                    // The destination is the item's Url itself, not a path built from the import
                    // root.
                    var destFile = item.Url;
                    if (item.Type == "Thumbnail")
                    {
                        sourceFile = Path.Combine(programFolder, item.ProgramName, item.Name);
                    }

                    long fileSize;
                    // If the file under its name is not valid, a second source named by
                    // Md5Suffixes in the media folder is tried; fileSize comes from whichever
                    // check passes and feeds the space check.
                    if (!CheckSourceFileValid(sourceFile, out fileSize))
                    {
                        var oldSourceFile = Path.Combine(mediaFoldr, item.Md5Suffixes);
                        if (!CheckSourceFileValid(oldSourceFile, out fileSize))
                        {
                            // A thumbnail missing from both places is skipped; any other missing
                            // media fails the whole program.
                            if (item.Type == "Thumbnail")
                            {
                                continue;
                            }

                            NLogHelper.LogError($"CheckSourceFileValid failed，oldSourceFile={oldSourceFile}");
                            return false;
                        }

                        sourceFile = oldSourceFile;
                    }

                    // This is the only failure that sets errorCode, giving the caller its
                    // not-enough-space message.
                    if (!CheckTargetSpaceEnough(destFile, fileSize))
                    {
                        NLogHelper.LogError($"CheckTargetSpaceEnough failed，destFile={destFile}");
                        errorCode = ImportErrorCode.SpaceNotEnough;
                        return false;
                    }

                    if (CopyFileToDesPath(sourceFile, destFile, (double fileCopyProgress) =>
                    {
                        double itemCopyProgress = (fileCopyProgress / 100.0) * copyProgressWeight;
                        // The value counts the full weight of earlier items plus this item's
                        // partial share, so it is absolute within the copy phase.
                        currentProgress = (i * copyProgressWeight) + itemCopyProgress;
                        updateFileProgress?.Invoke(currentProgress);
                    }) != ResultStatus.Success)
                    {
                        NLogHelper.LogError($"CopyFileToDesPath failed");
                        return false;
                    }
                }
            }

            // Marks the end of copying even when the list was empty or the last items were
            // skipped, since the loop then reports nothing.
            updateFileProgress?.Invoke(90);

            // Media registration fills the remaining 90–100; for example, importProgress 50
            // reports 95.
            ProgramMediaHelper.ImportMediumFileInfos(mediaList, (double importProgress) =>
            {
                double totalProgress = 90 + (importProgress / 100.0) * 10;
                updateFileProgress?.Invoke(totalProgress);
            });
            //播单列表录入到数据库
            if (!InsertScheduleToDataBase(planlist, playListDataLists, Path.Combine(programFolder, programInfo.Url), ref scheduleNames, ref programNames))
            {
                NLogHelper.LogError($"StartImport failed,InsertScheduleToDataBase failed");
                return false;
            }

            //播放列表录入到数据库
            if (!InsertPlaylistToDataBase(playListDataLists))
            {
                NLogHelper.LogError($"StartImport failed,InsertPlaylistToDataBase failed");
                return false;
            }

            NLogHelper.LogDebug($"StartImport success, programInfo.Name={programInfo.Name}");

            return true;
        }

        /// <summary>
        /// Stops at the first playlist the service refuses; playlists added before it stay in the
        /// database.
        /// </summary>
        private static bool InsertPlaylistToDataBase(List<PlayListData> playListDataLists)
        {
            foreach (var data in playListDataLists)
            {
                if (!PlayListService.Instance.AddPlayList(data))
                {
                    NLogHelper.LogError($"StartImport failed,InsertPlaylistToDataBase failed.Name={data.Name}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the schedule first, then each relation; any refusal returns false at once,
        /// leaving earlier rows in place. A null RelationList counts as no relations.
        /// </summary>
        private static bool InsertScheduleToDataBase(Planlist planlist, List<PlayListData> playListDataLists,
            string importProgramPath, ref List<string> scheduleNames, ref List<string> programNames)
        {
            var scheduleData = ConverToScheduleDataList(planlist, playListDataLists, importProgramPath, ref scheduleNames, ref programNames);
            if (scheduleData != null)
            {
                if (!ScheduleListService.Instance.AddScheduleData(scheduleData))
                {
                    NLogHelper.LogError("StartImport failed,AddScheduleData failed");
                    return false;
                }
                if (scheduleData.RelationList != null)
                {
                    foreach (var item in scheduleData.RelationList)
                    {
                        if (!Schedule2PlayListService.Instance.AddScheduleRelation(item))
                        {
                            NLogHelper.LogError("StartImport failed,AddScheduleRelation failed");
                            return false;
                        }
                    }

                }
                return true;
            }
            else
            {
                NLogHelper.LogError("StartImport failed,scheduleData == null");
                return false;
            }
        }

        /// <summary>
        /// Builds one schedule per planlist, with a name made unique against scheduleNames and one
        /// relation per matched constraint. Returns null when there are no playlists or a
        /// constraint file can't be read; constraints without a matching playlist are only logged.
        /// </summary>
        private static ScheduleData ConverToScheduleDataList(Planlist planList, List<PlayListData> playlistDataList,
            string importProgramPath, ref List<string> scheduleNames, ref List<string> programNames)
        {
            if (playlistDataList.Count == 0)
            {
                NLogHelper.LogError("playlistDataList.Count == 0");
                return null;
            }
            // Width and Height come from the first playlist alone; the other playlists' sizes are
            // not compared.
            var sampleFileData = playlistDataList.First();
            ScheduleData root = new ScheduleData();
            root.DesktopCreateTime = DateTime.Now;
            root.DesktopUpdateTime = DateTime.Now;
            root.Name = GetUniqueProgramName(planList.Name, ref scheduleNames);
            root.Width = sampleFileData.Width;
            root.Height = sampleFileData.Height;
            // Recording the name at once keeps later programs in the same import from reusing it.
            scheduleNames.Add(root.Name);

            // Built before the renaming loop, so the keys hold the original playlist names that
            // the constraint files refer to, while the values are the same objects renamed below.
            // Two playlists whose names differ only by case make ToDictionary throw an
            // ArgumentException.
            var playlistDataMap = playlistDataList.ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            foreach (var area in playlistDataList)
            {
                // Each new name is added to programNames at once, so the next playlist's name is
                // checked against it too.
                var uniqueProgramName = GetUniqueProgramName(area.Name, ref programNames);
                programNames.Add(uniqueProgramName);
                area.Name = uniqueProgramName;
            }

            foreach (var schduleConstrain in planList.ScheduleConstraints)
            {
                var scheduleConData = FileManager.ObjectFromFile<ScheduleConstraints>
                    (Path.Combine(importProgramPath, schduleConstrain.FileName));
                if (scheduleConData == null)
                {
                    NLogHelper.LogError("scheduleConData == null");
                    return null;
                }

                foreach (var constraint in scheduleConData.Constraints)
                {
                    // 使用字典快速查找对应的 playlistData
                    if (!playlistDataMap.TryGetValue(constraint.Name, out var playlistData))
                    {
                        NLogHelper.LogError($"找不到对应的 playlistData，ConstraintName = {constraint.Name}");
                        continue;
                    }
                    // A constraint whose start time equals this exact string is not turned into a
                    // relation.
                    if (constraint.StartTime == "1640-02-01T00:00:00Z+08:00")
                    {
                        NLogHelper.LogDebug($"constraint.StartTime 为默认值，跳过录入当前播放关系");
                        continue;
                    }
                    var uniqueProgramName = playlistData.Name;
                    Schedule2Playlist schedule = new();
                    //用来关联的字段
                    schedule.ScheduleUuid = root.Uuid;
                    schedule.PlaylistUuid = playlistData.Uuid;
                    //下面是业务用的字段
                    schedule.ConstraintName = uniqueProgramName;
                    // Duration and repeat count are always zero for imported relations; only
                    // priority, time range and cron come from the constraint, and a missing
                    // priority becomes 0.
                    schedule.ConstraintDuration = 0;
                    schedule.ConstraintRepeatCount = 0;
                    schedule.ConstraintPriority = constraint.Priority ?? 0;
                    schedule.ConstraintStartTime = constraint.StartTime;
                    schedule.ConstraintEndTime = constraint.EndTime;
                    // Only the first cron entry is used; an empty list gives an empty string.
                    schedule.ConstraintCron = constraint.Cron.Count > 0 ? ConvertCron(constraint.Cron[0]) : "";
                    root.RelationList.Add(schedule);
                }
            }

            return root;
        }

        /// <summary>
        /// Normalises to seven space-separated fields. Six fields get " *" appended, so "0 0 8 * *
        /// ?" becomes "0 0 8 * * ? *"; seven pass unchanged; any other count is logged and yields
        /// an empty string. Splitting is on single spaces, so doubled spaces change the field
        /// count.
        /// </summary>
        private static string ConvertCron(string cron)
        {
            if (string.IsNullOrEmpty(cron))
            {
                return string.Empty;
            }
            var cronVs = string.Empty;
            var split = cron.Split(' ');
            if (split.Length == 6)
            {
                cronVs = cron + " *";
            }
            else if (split.Length == 7)
            {
                cronVs = cron;
            }
            else
            {
                NLogHelper.LogError($"cron格式错误，{cron}");
            }
            return cronVs;
        }

        /// <summary>
        /// 获取供对端需求的数据，过滤掉不符合要求的节目
        /// </summary>
        /// <param name="commandFilePath"></param>
        /// <returns></returns>
        public static USBProgramJsonModel GetJsonFileData(string commandFilePath)
        {
            // Returns null when the file yields nothing or lists no programs; otherwise the same
            // model comes back with a filtered program list.
            USBProgramJsonModel? usbProgram = FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
            if (usbProgram == null || usbProgram.ProgramInfos == null || usbProgram.ProgramInfos.Count < 1)
            {
                return null;
            }

            var programInfos = new List<ProgramInfo>();
            //只保留版本在2到3之间的节目
            foreach (var item in usbProgram.ProgramInfos.Where(x => x.Version.ToDouble() < 3 && x.Version.ToDouble() >= 2))
            {
                programInfos.Add(item);
            }
            // The kept range is 2 inclusive up to 3 exclusive, so "2.0" and "2.9" stay while "3.0"
            // and "1.5" are dropped; the result may be empty.
            usbProgram.ProgramInfos = programInfos;
            return usbProgram;
        }
    }
}
