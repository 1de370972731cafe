/*
 * Exports a schedule into an export folder and records it in that folder's command file.
 * ExportSchedule looks up the schedule's playlists and, when playing, converts them for the
 * device. It then writes the plan list JSON under "program/<name>", copies the media files
 * gathered during that conversion into "media", and adds an entry to command.json last. Each step
 * stops the export at its first failure and reports a localized message through updateProgress.
 * The command file is always stored as Base64 of UTF-8 JSON and is read back the same way, whether
 * by ExportCommandFile, SetUDiskPlayCommandFile or IsExsitProgram.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.USBProgram;
using Brireria.Bll.Schedule;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using static Brireria.Bll.ProgramScheduleCommon.ImportExportShared;
using System.Threading;
using System.Text;

namespace Brireria.Bll.ProgramScheduleCommon
{
    /// <summary>
    /// Holds no state; all members are static, and the only thing shared between calls is the
    /// command file on disk.
    /// </summary>
    public class ScheduleExportBLL
    {
        /// <summary>
        /// Returns true only when every step succeeds; on failure it sends Failed with progress 0
        /// and a message, then returns false. Successful steps report ProtocolProcessing, MediaCopy
        /// and Finish, each at 100.
        /// </summary>
        public static bool ExportSchedule(
      ScheduleData scheduleModel,
      DeviceModel deviceModel,
      string selectPath,
      bool isPlay,
      Action<ProgressStatus, int, string>? updateProgress,
      CancellationToken cancellationToken)
        {
            string exportRootPath = ImportExportShared.GetExportPath(selectPath);
            string commandFilePath = Path.Combine(exportRootPath, "command.json");
            ScheduleExportBLL.IsExsitProgram(scheduleModel.Name, commandFilePath);
            List<PlayListData> playListDataLists;
            // Fails both when the service reports failure and when it succeeds but leaves the list
            // null.
            if (!NormalSingleton<ScheduleListService>.Instance.GetPlaylistByScheduleModel(scheduleModel, deviceModel, out playListDataLists) || playListDataLists == null)
            {
                NLogHelper.LogError("GetPlaylistByScheduleModel empty", null, nameof(ExportSchedule));
                updateProgress?.Invoke(ProgressStatus.Failed, 0, ResourceDictionaryManager.GetResource("Program_Import_Failed_ProgramFolderNotExist"));
                return false;
            }
            // Runs before the JSON is built, which receives the same playlist objects and the same
            // isPlay flag.
            if (isPlay)
            {
                BaseConvertProtocol baseConvertProtocol = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
                foreach (PlayListData playListData in playListDataLists)
                    baseConvertProtocol.PointToPointConverter(playListData, deviceModel);
            }
            // ToJson fills desUnitList with the media to copy, and jsonFileMd5 later becomes the
            // entry's Identifier in the command file.
            List<DesUnit> desUnitList = new List<DesUnit>();
            string jsonFileMd5 = string.Empty;
            if (!CreateScheduleJsonFile(scheduleModel, isPlay, deviceModel, playListDataLists, exportRootPath, ref desUnitList, ref jsonFileMd5))
            {
                NLogHelper.LogError("ExportPlayList CreatePlaylistJsonFile failed", null, nameof(ExportSchedule));
                updateProgress?.Invoke(ProgressStatus.Failed, 0, ResourceDictionaryManager.GetResource("Program_Export_Failed"));
                return false;
            }
            updateProgress?.Invoke(ProgressStatus.ProtocolProcessing, 100, "");
            // Stays Success unless CopyMediaFile sets SpaceNotEnough or Cancel, so other copy
            // failures map to the generic export message.
            ExportErrorCode errorCode = ExportErrorCode.Success;
            if (!CopyMediaFile(exportRootPath, desUnitList, ref errorCode, updateProgress, cancellationToken))
            {
                NLogHelper.LogError("ExportPlayList CopyMediaFile failed", null, nameof(ExportSchedule));
                string exportErrorString = GetExportErrorString(errorCode);
                updateProgress?.Invoke(ProgressStatus.Failed, 0, exportErrorString);
                return false;
            }
            updateProgress?.Invoke(ProgressStatus.MediaCopy, 100, "");
            // Written last, so the command file gains an entry only after the plan list and all
            // media were written.
            ExportCommandFile(scheduleModel, jsonFileMd5, commandFilePath);
            updateProgress?.Invoke(ProgressStatus.Finish, 100, "");
            return true;
        }

        /// <summary>
        /// Maps SpaceNotEnough and Cancel to their own messages; any other code, Success included,
        /// gives the generic failure text.
        /// </summary>
        public static string GetExportErrorString(ExportErrorCode errorCode)
        {
            if (errorCode == ExportErrorCode.SpaceNotEnough)
                return ResourceDictionaryManager.GetResource("Program_Export_Failed_NotEnoughSpace");
            return errorCode == ExportErrorCode.Cancel ? ResourceDictionaryManager.GetResource("Program_Export_Failed_Cancel") : ResourceDictionaryManager.GetResource("Program_Export_Failed");
        }

        /// <summary>
        /// Writes the plan list to exportRoot/program/&lt;schedule name&gt;, with no interrupt data
        /// and no file list passed to ToJson. It returns false only when ToJson yields null.
        /// </summary>
        private static bool CreateScheduleJsonFile(
          ScheduleData scheduleModel,
          bool isPlay,
          DeviceModel deviceModel,
          List<PlayListData> playListDataLists,
          string exportRootPath,
          ref List<DesUnit> mediaList,
          ref string jsonFileMd5)
        {
            string? destFolder = Path.Combine(exportRootPath, "program");
            string name = scheduleModel.Name;
            string folderPath = Path.Combine(destFolder, name);
            ConvertToJsonFile convertToJsonFile = new ConvertToJsonFile();
            Planlist planlist = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal).ToJson(scheduleModel, deviceModel, playListDataLists, ref mediaList, (InterruptData)null, (List<brireria.Core.Device.Model.Publish.FileInfo>)null, isPlay);
            if (planlist == null)
            {
                NLogHelper.LogError("CreateScheduleJsonFile planlistData == null", null, nameof(CreateScheduleJsonFile));
                return false;
            }
            string planlistFilePath = convertToJsonFile.ExportConvertProtocolToFile(planlist, folderPath);
            // The hash is taken from the file as written on disk, so the command file identifier
            // matches the exported content.
            jsonFileMd5 = FileManager.GetMD5WithFilePath(planlistFilePath, false);
            return true;
        }

        /// <summary>
        /// Copies files in list order and stops at the first problem; errorCode is changed only for
        /// low space or cancellation.
        /// </summary>
        private static bool CopyMediaFile(
          string exportRootPath,
          List<DesUnit> mediaList,
          ref ExportErrorCode errorCode,
          Action<ProgressStatus, int, string>? updateProgress,
          CancellationToken cancellationToken)
        {
            // With nothing to copy, the copy step is reported as complete and counts as success.
            if (mediaList == null || mediaList.Count == 0)
            {
                updateProgress?.Invoke(ProgressStatus.MediaCopy, 100, "");
                return true;
            }
            string destFolder = Path.Combine(exportRootPath, "media");
            int mediaCount = mediaList.Count;
            // Each file owns an equal share of 0–100; with 4 files each share is 25.
            double progressPerFile = mediaCount > 0 ? 100.0 / mediaCount : 0.0;
            int countIndex;
            for (countIndex = 0; countIndex < mediaCount; ++countIndex)
            {
                DesUnit desUnit = mediaList[countIndex];
                // A missing source fails without setting errorCode, so the user sees the generic
                // failure message.
                if (!File.Exists(desUnit.Url))
                {
                    NLogHelper.LogError("desUnit.Url not exist Url=" + desUnit.Url, null, nameof(CopyMediaFile));
                    return false;
                }
                string url = desUnit.Url;
                string destFile = Path.Combine(destFolder, desUnit.FileName);
                long sourceFileLength;
                if (!ImportExportShared.CheckSourceFileValid(url, out sourceFileLength))
                {
                    NLogHelper.LogError("CheckSourceFileValid failed，sourceFile=" + url, null, nameof(CopyMediaFile));
                    return false;
                }
                // Space is checked per file, against that one file's length, just before it is
                // copied.
                if (!CheckTargetSpaceEnough(destFile, sourceFileLength))
                {
                    NLogHelper.LogError("CheckTargetSpaceEnough failed，destFile=" + destFile, null, nameof(CopyMediaFile));
                    errorCode = ExportErrorCode.SpaceNotEnough;
                    return false;
                }
                ResultStatus fileResult = ImportExportShared.CopyFileToDesPath(url, destFile, fileCopyProgress =>
                {
                    double fileFraction = fileCopyProgress / 100.0;
                    double progressBase = progressPerFile;
                    double currentFileProgress = fileFraction * progressBase;
                    // Overall progress is the finished files' shares plus the current file's
                    // fraction of its own share. For 4 files, the third file (countIndex 2) at 40%
                    // gives 2*25 + 0.4*25 = 60. The cast truncates any fraction.
                    int progress = (int)((double)countIndex * progressPerFile + currentFileProgress);
                    updateProgress?.Invoke(ProgressStatus.MediaCopy, progress, "");
                }, cancellationToken);
                // Any result other than Failed or Canceled counts as a successful copy.
                if (fileResult == ResultStatus.Failed)
                {
                    NLogHelper.LogError("CopyFileToDesPath failed", null, nameof(CopyMediaFile));
                    return false;
                }
                if (fileResult == ResultStatus.Canceled)
                {
                    NLogHelper.LogInfo("CopyFileToDesPath Canceled", nameof(CopyMediaFile));
                    errorCode = ExportErrorCode.Cancel;
                    return false;
                }
            }
            return true;
        }

        private static void ExportCommandFile(
          ScheduleData scheduleData,
          string identifier,
          string commandFilePath)
        {
            // A missing or unreadable file, or one without a ProgramInfos list, starts a fresh
            // model.
            USBProgramJsonModel? existingModel = File.Exists(commandFilePath) ? ScheduleExportBLL.GetJsonFileData(commandFilePath) : null;
            USBProgramJsonModel programJsonModel = existingModel != null && existingModel.ProgramInfos != null ? existingModel : new USBProgramJsonModel();
            string thumbnailName = "ScheduleThumb.png";
            // The model starts from any existing command file at commandFilePath, so an earlier
            // entry with the same name is replaced while other schedules' entries are kept.
            ProgramInfo existingProgramInfo = programJsonModel.ProgramInfos.FirstOrDefault<ProgramInfo>(x => x.Name == scheduleData.Name);
            if (existingProgramInfo != null)
                programJsonModel.ProgramInfos.Remove(existingProgramInfo);
            // When no MD5 was produced, the schedule's Uuid serves as the identifier.
            if (string.IsNullOrWhiteSpace(identifier))
                identifier = scheduleData.Uuid.ToString();
            // Url is the schedule name, which matches the "program/<name>" folder that
            // CreateScheduleJsonFile writes. The entry is written as not playing and importable.
            ProgramInfo newProgramInfo = new ProgramInfo()
            {
                Name = scheduleData.Name,
                Identifier = identifier,
                IsPlay = false,
                IsImport = true,
                Size = scheduleData.FileSize,
                Url = scheduleData.Name,
                ThumbnailName = thumbnailName,
                Version = "2.0"
            };
            // Put first, so SetUDiskPlayCommandFile picks this schedule to play, not an earlier one.
            programJsonModel.ProgramInfos.Insert(0, newProgramInfo);
            // With isDefault, SaveJsonFile keeps any entry already marked playing. If none is
            // marked, it marks the first entry, which is this new one.
            ScheduleExportBLL.SaveJsonFile(programJsonModel, commandFilePath, true);
        }

        /// <summary>
        /// Returns false when the file is missing or cannot be decoded. Otherwise it marks every
        /// entry for playback and saves.
        /// </summary>
        public static bool SetUDiskPlayCommandFile(
          string commandFilePath,
          bool playmode,
          bool copymode,
          string? password)
        {
            if (!File.Exists(commandFilePath))
                return false;
            USBProgramJsonModel jsonFileData = ScheduleExportBLL.GetJsonFileData(commandFilePath);
            if (jsonFileData == null)
                return false;
            bool isImport;
            bool isOverride;
            // Without play mode, entries are neither imported nor overridden. With it, entries are
            // imported and copymode decides override.
            if (!playmode)
            {
                isImport = false;
                isOverride = false;
            }
            else
            {
                isImport = true;
                isOverride = copymode;
            }
            foreach (ProgramInfo programInfo in jsonFileData.ProgramInfos)
            {
                programInfo.IsPlay = true;
                programInfo.IsImport = isImport;
                programInfo.IsOverride = isOverride;
            }
            // Only a null password skips this; any other value, even an empty one, adds an "admin"
            // credential, and each call appends another.
            if (password != null)
            {
                AuthenticUserInfo authenticUserInfo = new AuthenticUserInfo()
                {
                    PassWord = password,
                    UserName = "admin"
                };
                jsonFileData.AuthenticUserInfos.Add(authenticUserInfo);
            }
            // All entries were marked playing above, so SaveJsonFile narrows play to the entries
            // sharing the first entry's Identifier.
            ScheduleExportBLL.SaveJsonFile(jsonFileData, commandFilePath, true);
            return true;
        }

        /// <summary>
        /// With isDefault, only entries whose Identifier matches the first entry marked playing
        /// stay playing. When none is marked, the first entry is marked, so the list must then hold
        /// at least one entry.
        /// </summary>
        private static bool SaveJsonFile(
          USBProgramJsonModel jsonModel,
          string commandFilePath,
          bool isDefault = true)
        {
            if (isDefault)
            {
                ProgramInfo programInfo = jsonModel.ProgramInfos.FirstOrDefault<ProgramInfo>(x => x.IsPlay);
                if (programInfo != null)
                {
                    foreach (ProgramInfo entry in jsonModel.ProgramInfos)
                    {
                        entry.IsPlay = false;
                        if (entry.Identifier == programInfo.Identifier)
                            entry.IsPlay = true;
                    }
                }
                else
                    jsonModel.ProgramInfos[0].IsPlay = true;
            }
            string json = string.Empty;
            // A serialization failure is logged, and the write still goes ahead with the empty
            // string.
            try
            {
                json = iJsonConvert.SerializeObject(jsonModel, Formatting.Indented);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("SaveJsonFile SerializeObject failed", ex, nameof(SaveJsonFile));
            }
            // Base64 of UTF-8 is the same form that ObjectFromFileByBase64 decodes when the file
            // is read back; the write result is returned.
            string base64Json = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            return FileManager.WriteToFile(commandFilePath, base64Json);
        }

        /// <summary>
        /// Returns true when the decoded command file already has an entry with this name. A
        /// missing or undecodable file, or one with no list, gives false.
        /// </summary>
        private static bool IsExsitProgram(string name, string commandFilePath)
        {
            if (!File.Exists(commandFilePath))
                return false;
            USBProgramJsonModel jsonModel = FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
            if (jsonModel == null || jsonModel.ProgramInfos == null)
                return false;
            return jsonModel.ProgramInfos.FirstOrDefault<ProgramInfo>(x => x.Name == name) != null;
        }

        /// <summary>
        /// Can return null, for example when the file cannot be decoded, and each caller checks for
        /// that.
        /// </summary>
        private static USBProgramJsonModel GetJsonFileData(string commandFilePath)
        {
            return FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
        }
    }
}
