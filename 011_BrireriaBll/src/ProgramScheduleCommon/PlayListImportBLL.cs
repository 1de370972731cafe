/*
 * Imports the playlists described in a USB package's command.json into the local store.
 * ImportPlayList reads and version-filters the package description and checks that every program
 * folder exists. It then calls StartImport once per program and maps each program's media progress
 * into one overall progress value. StartImport loads the program's playlist0.json, copies its
 * media, imports the media file records, repairs scene borders, background music and play periods,
 * and inserts the playlist into the database. A single ImportErrorCode is passed by ref through
 * every StartImport call. It carries a space failure out to the error message, and a non-permanent
 * period out to the returned flag.
 */
using System.Collections.ObjectModel;
using System.IO;
using BLL.Program;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.USBProgram;
using Brireria.Core.ProgramImport.Common;

namespace Brireria.Bll.ProgramScheduleCommon
{
    /// <summary>
    /// 节目单导入，默认会导入引用到的素材。
    /// </summary>
    public class PlayListImportBLL
    {
        /// <summary>
        /// 编辑下发使用
        /// </summary>
        /// <param name="selectPath">选择的USB的路径</param>
        /// <param name="programNames">已添加的节目，用于重名判断限制</param>
        /// <param name="updateProgress"></param>
        /// <returns>1.执行是否成功;2.是否有任意周期外的节目;3.添加的节目</returns>
        public static (bool result, bool isSelfProgram, PlayListData planPlayListData) ImportPlayList(string selectPath,
            List<string> programNames, Action<ProgressStatus, int, string> updateProgress)
        {
            // Every path below is built from this resolved root, which contains command.json plus
            // the media and program folders.
            var importRootPath = ImportExportShared.GetImportPath(selectPath);

            var jsonData = GetJsonFileData(Path.Combine(importRootPath, "command.json"));
            if (jsonData == null)
            {
                updateProgress?.Invoke(ProgressStatus.Failed, 0,
                    ResourceDictionaryManager.GetResource("Program_Import_Failed_ProgramNotExist"));
                return (false, false, null);
            }

            // GetJsonFileData returns null only when the raw list is empty. Its version filter can
            // still leave an empty list, so both cases are rejected here with the same message.
            if (jsonData.ProgramInfos.Count < 1)
            {
                updateProgress?.Invoke(ProgressStatus.Failed, 0,
                    ResourceDictionaryManager.GetResource("Program_Import_Failed_ProgramNotExist"));
                return (false, false, null);
            }

            foreach (var programInfo in jsonData.ProgramInfos)
            {
                // All program folders are checked before anything is copied, so a missing folder
                // stops the import before any media or database work starts.
                if (!Directory.Exists(ImportExportShared.GetImportPath(selectPath,
                        Path.Combine("program", programInfo.Url))))
                {
                    updateProgress?.Invoke(ProgressStatus.Failed, 0,
                        ResourceDictionaryManager.GetResource("Program_Import_Failed_ProgramFolderNotExist"));
                    return (false, false, null);
                }
            }

            updateProgress?.Invoke(ProgressStatus.ProtocolProcessing, 100, "");
            var programCount = jsonData.ProgramInfos.Count;
            // Each program gets an equal share of the 0–100 range. With 4 programs, each share is
            // 25.
            double progressPerProgram = programCount > 0 ? 100.0 / programCount : 0;

            var errCode = ImportErrorCode.Success;
            PlayListData playListData = null;
            for (var i = 0; i < programCount; i++)
            {
                // Program i's progress starts at i shares. For example, program index 2 of 4
                // starts at 50.
                var programBaseProgress = i * progressPerProgram;
                var (result, model) = StartImport(jsonData.ProgramInfos[i], importRootPath, programNames, ref errCode,
                    fileProgress =>
                    {
                        // StartImport reports its own 0–100 progress, which is scaled into this
                        // program's share. For example, 50 + 50/100*25 = 62.5, cast to 62.
                        var totalProgress = (int)(programBaseProgress + fileProgress / 100.0 * progressPerProgram);
                        updateProgress?.Invoke(ProgressStatus.MediaCopy, totalProgress, "");
                    });
                if (!result)
                {
                    // errCode is shared across iterations. SpaceNotEnough gets its own message,
                    // and every other failure, including one after an earlier NotPermanentlyValid,
                    // gets the generic import-error text.
                    var errString = GetImportErrorString(errCode);
                    updateProgress?.Invoke(ProgressStatus.Failed, 0, errString);
                    return (false, false, null);
                }

                // Only the first imported playlist is returned, even when the package holds
                // several programs.
                playListData ??= model;
            }

            updateProgress?.Invoke(ProgressStatus.Finish, 100, "");
            // errCode is never reset between programs, so the flag is true if any program had its
            // play period replaced. A failure returns earlier, so SpaceNotEnough never reaches
            // this line.
            return (true, errCode == ImportErrorCode.NotPermanentlyValid, playListData);
        }

        /// <summary>
        /// Maps an import error code to a localized message, with only SpaceNotEnough distinguished
        /// from the rest.
        /// </summary>
        public static string GetImportErrorString(ImportErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ImportErrorCode.SpaceNotEnough:
                    return ResourceDictionaryManager.GetResource("Program_Import_Failed_NotEnoughSpace");
                default:
                    return ResourceDictionaryManager.GetResource("Program_Import_Failed_ImportFileError");
            }
        }

        /// <summary>
        /// Returns false with a null playlist on any failure, and sets errorCode only for lack of
        /// space or a replaced play period. Progress runs from 0 to 90 during media copying, then
        /// from 90 to 100 during media record import.
        /// </summary>
        public static (bool, PlayListData) StartImport(
            ProgramInfo programInfo,
            string importRootPath,
            List<string> programNames,
            ref ImportErrorCode errorCode,
            Action<double> updateFileProgress)
        {
            //导入图片和视频
            var mediaDir = Path.Combine(importRootPath, "media");
            // Thumbnails are read from programDir. Every other media file is read from mediaDir.
            var programDir = Path.Combine(importRootPath, "program");
            var playListData = FileManager.ObjectFromFile<PlayListData>(Path.Combine(importRootPath, "program",
                programInfo.Url, "playlist0.json"));
            if (playListData == null)
            {
                NLogHelper.LogError("StartImport failed,playListData == null");
                return (false, null);
            }

            // A fresh Uuid and a name made unique against programNames mean that re-importing the
            // same package creates a separate playlist rather than colliding with an existing one.
            playListData.Uuid = Guid.NewGuid().ToString();
            playListData.Name = ImportExportShared.GetUniqueProgramName(playListData.Name, ref programNames);
            playListData.DesktopCreatetime = DateTime.Now;
            var mediaList = ImportProgram.GetMediaFiles(playListData, true);
            if (mediaList == null)
            {
                NLogHelper.LogError("StartImport failed,mediaList == null");
                return (false, null);
            }

            var mediaCount = mediaList.Count;
            // Copying shares 90 points equally among the media entries. With 3 entries, each entry
            // is worth 30.
            double copyProgressWeight = mediaCount > 0 ? 90.0 / mediaCount : 0;
            double currentProgress = 0;
            for (var i = 0; i < mediaCount; i++)
            {
                var mediaItem = mediaList[i];
                // Entries without a name, or RSS entries, have no file to copy. They are skipped,
                // but still count in the progress division.
                if (mediaItem.Name == null ||
                    mediaItem.DesType == DesUnitType.Rss)
                {
                    continue;
                }

                var sourceMediaFile = Path.Combine(mediaDir, mediaItem.Name);
                var destMediaFile = mediaItem.Url;
                if (mediaItem.Type == "Thumbnail")
                {
                    // The thumbnail path uses programInfo.Name as the folder, while playlist0.json
                    // is read from the programInfo.Url folder.
                    sourceMediaFile = Path.Combine(programDir, programInfo.Name, mediaItem.Name);
                }

                // A missing or invalid source fails the whole import, except for thumbnails, which
                // are just skipped.
                if (!ImportExportShared.CheckSourceFileValid(sourceMediaFile, out var fileSize))
                {
                    if (mediaItem.Type != "Thumbnail")
                    {
                        NLogHelper.LogError("CheckSourceFileValid failed，sourceFile=" + sourceMediaFile);
                        return (false, null);
                    }

                    continue;
                }

                // Free space is checked against the destination before each copy, and a shortage
                // is reported through errorCode.
                if (!ImportExportShared.CheckTargetSpaceEnough(destMediaFile, fileSize))
                {
                    NLogHelper.LogError("CheckTargetSpaceEnough failed，destFile=" + destMediaFile);
                    errorCode = ImportErrorCode.SpaceNotEnough;
                    return (false, null);
                }

                if (ImportExportShared.CopyFileToDesPath(sourceMediaFile, destMediaFile, fileCopyProgress =>
                    {
                        // 计算当前文件复制进度对应的总体进度
                        double fileProgress = (fileCopyProgress / 100.0) * copyProgressWeight;
                        // For example, entry index 1 of 3 at 50% copied gives 1*30 + 0.5*30 = 45.
                        currentProgress = i * copyProgressWeight + fileProgress;
                        updateFileProgress?.Invoke(currentProgress);
                    }) != ResultStatus.Success)
                {
                    NLogHelper.LogError("CopyFileToDesPath failed");
                    return (false, null);
                }
            }

            // Forces progress to 90 even if entries were skipped or there was no media.
            updateFileProgress?.Invoke(90);
            //导入素材文件的MediumFile表的信息
            ProgramMediaHelper.ImportMediumFileInfos(mediaList, importProgress =>
            {
                // 计算导入进度，剩余10%的进度
                double totalProgress = 90 + (importProgress / 100.0) * 10;
                updateFileProgress?.Invoke(totalProgress);
            });
            // The scene and container AudioGroup values are file names relative to this program's
            // folder.
            var pathMsc = Path.Combine(importRootPath, "program", programInfo.Url);
            foreach (var sceneItem in playListData.SceneItems)
            {
                UpdateBorderSource(sceneItem);
                UpdatePageMusic(sceneItem, pathMsc);
                // A scene whose first constraint does not match the permanent form has its
                // constraints replaced with that form. The replacement is recorded as
                // NotPermanentlyValid so the caller can report it.
                if (!CheckIsPermanentlyValid(sceneItem.Constraints))
                {
                    sceneItem.Constraints =
                    [
                        new Constraints()
                        {
                            // These end-time and cron strings are the ones CheckIsPermanentlyValid
                            // accepts, so the replaced scene passes that check afterwards.
                            StartTime = "1970-01-01T00:00:00Z+08:00",
                            EndTime = "4012-01-01T23:59:59Z+08:00",
                            Cron =
                            [
                                "0 0 0 ? * 1,2,3,4,5,6,7"
                            ]
                        }
                    ];
                    errorCode = ImportErrorCode.NotPermanentlyValid;
                }
            }

            // This is the last step, reached only after all media copying and the scene repairs.
            if (!InsertPlaylistToDataBase(playListData))
            {
                NLogHelper.LogError("StartImport failed,InsertPlaylistToDataBase failed");
                return (false, null);
            }

            NLogHelper.LogDebug("StartImport success, programInfo.Name=" + programInfo.Name);
            return (true, playListData);
        }

        /// <summary>
        /// 修复老数据直连边框设置错误的数据
        /// </summary>
        private static void UpdateBorderSource(SceneData sceneData)
        {
            // For each container whose BorderSource equals a known pattern style's Svalue, the
            // style and both border sources are rewritten from that pattern entry. Containers with
            // no match are left unchanged.
            var containers = sceneData.Page.WidgetContainers;
            foreach (var container in containers)
            {
                // 检查当前容器是否支持当前边款式。
                var borderType =
                    MemberValue.PatternBorderStyles.FirstOrDefault(x => x.Svalue == container.Border.BorderSource);
                if (borderType != null)
                {
                    container.Border.Style = borderType.Mvalue;
                    container.Border.BorderSource = borderType.ImagePath;
                    container.Border.OriginalBorderSource = borderType.ImagePath;
                }
            }
        }

        /// <summary>
        /// 检查是否時永久有效、永久有效使用周期
        /// </summary>
        private static bool CheckIsPermanentlyValid(List<Constraints> constraints)
        {
            // Only the first constraint is inspected. A null or empty list counts as not
            // permanent.
            if (constraints is { Count: > 0 })
            {
                var constraintInfo = constraints[0];
                // Two end-time spellings are accepted, and the first cron entry must also equal
                // the fixed all-days expression.
                if (constraintInfo.EndTime == "4012-01-01T23:59:59Z+08:00" ||
                    constraintInfo.EndTime == "4012-01-01T24:00:00Z+08:00")
                {
                    if (constraintInfo.Cron is { Count: > 0 } && constraintInfo.Cron[0] == "0 0 0 ? * 1,2,3,4,5,6,7")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 修复和创建页面背景音乐
        /// 1、读取下发的音乐源
        /// 2、当读取不到时，根据控件容器生成
        /// </summary>
        private static void UpdatePageMusic(SceneData scene, string pathMsc)
        {
            // 默认下发的节目场景audio.json，场景的背景音乐
            if (!string.IsNullOrWhiteSpace(scene.AudioGroup))
            {
                // The scene-level audio file takes priority. If it loads, the page uses it as is
                // and container audio files are not read at all.
                var pathAudio = Path.Combine(pathMsc, scene.AudioGroup);
                if (File.Exists(pathAudio))
                {
                    var sceneAudioData = FileManager.ObjectFromFile<AudioListData>(pathAudio);
                    if (sceneAudioData != null)
                    {
                        scene.Page.Border.AudioListData = sceneAudioData;
                        return;
                    }
                }
            }

            // Otherwise, each container with a readable audio file gets its own list. Containers
            // whose file is missing or unreadable keep whatever list they already had.
            foreach (var container in scene.Page.WidgetContainers)
            {
                // 读取每个控件容器的配置
                if (!string.IsNullOrWhiteSpace(container.AudioGroup))
                {
                    var pathAudio = Path.Combine(pathMsc, container.AudioGroup);
                    if (File.Exists(pathAudio))
                    {
                        var audioData = FileManager.ObjectFromFile<AudioListData>(pathAudio);
                        if (audioData != null)
                        {
                            container.Border.AudioListData = audioData;
                        }
                    }
                }
            }

            // 读取控件容器中存在的音频源
            var listAudio = scene.Page.WidgetContainers
                .Where(r => r.Border.AudioListData != null && r.Border.AudioListData.audioList.Count > 0)
                .Select(r => r.Border.AudioListData).ToList();
            // 如果下发的json无音源，并且控件容器也设置了音源，那么用控件容器的生成配置
            if (scene.Page.Border.AudioListData != null && scene.Page.Border.AudioListData.audioList.Count > 0)
            {
                // If the page border already had a non-empty list, it is kept, and no list is
                // built from the containers.
                return;
            }

            var newData = new AudioListData();
            foreach (var audioListItem in listAudio)
            {
                if (audioListItem != null)
                {
                    newData.audioList.TryAddAll(audioListItem.audioList);
                    // The merged list is capped at 5 entries. If two containers add 3 and 4
                    // entries, the count reaches 7, so it is cut to the first 5 and merging stops.
                    if (newData.audioList.Count > 5)
                    {
                        newData.audioList = new ObservableCollection<AudioDetail>(newData.audioList.Take(5));
                        break;
                    }
                }
            }

            // The new list is assigned even when no container had audio, which leaves the page
            // with an empty list.
            newData.SetDurationTime();
            scene.Page.Border.AudioListData = newData;
        }

        /// <summary>
        /// 将节目数据插入数据库
        /// </summary>
        /// <returns>是否插入成功</returns>
        private static bool InsertPlaylistToDataBase(PlayListData playListData)
        {
            // The result comes straight from the shared PlayListService's AddPlayList.
            return NormalSingleton<PlayListService>.Instance.AddPlayList(playListData);
        }

        /// <summary>
        /// 获取接收到的Json文件参数
        /// </summary>
        public static USBProgramJsonModel GetJsonFileData(string commandFilePath)
        {
            // Returns null when the Base64-read file cannot be parsed or lists no programs.
            var resultModel = FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
            if (resultModel == null || resultModel.ProgramInfos == null || resultModel.ProgramInfos.Count < 1)
            {
                return null;
            }

            // Only programs with a version from 1.0 up to, but not including, 2.0 are kept. For
            // example, "1.5" is kept and "2.0" is dropped.
            resultModel.ProgramInfos = resultModel.ProgramInfos
                .Where(x => x.Version.ToDouble() < 2.0 && x.Version.ToDouble() >= 1.0).ToList();
            return resultModel;
        }
    }
}
