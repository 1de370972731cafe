/*
 * Exports a playlist to a USB disk and records it in a shared command file there. The program JSON
 * is built first, because building it also yields the list of media and thumbnail files that must
 * be copied. The JSON goes under program/<name>, media files go under media, and thumbnails go
 * beside the JSON. A Base64-encoded command.json at the export root lists every exported program.
 * Its entry is keyed by the MD5 of playlist0.json, and its play flag is rebuilt on each save.
 * SetUDiskPlayCommandFile later rewrites the play and import flags in that same file and can add a
 * login entry.
 */
using MediaToolkit;
using Newtonsoft.Json;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.USBProgram;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Brireria.Base.Utils.Helper;
using System.Threading;
using brireria.Core.Device.Model.Publish;

namespace Brireria.Bll.ProgramScheduleCommon
{
    /// <summary>
    /// 节目导出BLL类
    /// </summary>
    public class PlayListExportBLL
    {
        /// <summary>
        /// 导出节目Json文件
        /// </summary>
        /// <param name="playlistData"></param>
        /// <param name="deviceModel"></param>
        /// <param name="selectPath"></param>
        /// <param name="isPlay"></param>
        public static bool ExportPlayList(PlayListData playlistData, DeviceModel deviceModel, string selectPath, bool isPlay,
            Action<ProgressStatus, int, string> updateProgress, CancellationToken cancellationToken)
        {
            // command.json sits at the export root, not in the program folder, so every program
            // exported to the same root shares one command file.
            string exportRootPath = ImportExportShared.GetExportPath(selectPath, "");
            string commandFilePath = Path.Combine(exportRootPath, "command.json");
            IsExsitProgram(playlistData.Name, commandFilePath);
            // The priority conversion runs only for USB-disk play, and it runs before
            // CreatePlaylistJsonFile so the JSON is built after it.
            if (isPlay)
            {
                //U盘播放的时候进行优先级转换
                ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal).PointToPointConverter(playlistData, deviceModel);
            }
            // CreatePlaylistJsonFile fills both of these through ref: the list of files to copy,
            // with thumbnails appended, and the MD5 that becomes the program identifier.
            List<DesUnit> mediaList = new List<DesUnit>();
            string jsonFileMd5 = string.Empty;
            if (!CreatePlaylistJsonFile(playlistData, deviceModel, exportRootPath, isPlay, ref mediaList, ref jsonFileMd5))
            {
                NLogHelper.LogError("ExportPlayList CreatePlaylistJsonFile failed");
                updateProgress?.Invoke(ProgressStatus.Failed, 0, ResourceDictionaryManager.GetResource("Program_Export_Failed"));
                return false;
            }
            // Each stage reports 100 when it completes; any failure reports Failed with 0 and a
            // localized message.
            updateProgress?.Invoke(ProgressStatus.ProtocolProcessing, 100, "");// Json文件生成完成
            // Only CopyMediaFile changes this, to SpaceNotEnough or Cancel. Every other copy
            // failure leaves Success, which GetExportErrorString maps to the generic failure text.
            ExportErrorCode errorCode = ExportErrorCode.Success;
            string programPath = Path.Combine(exportRootPath, "program", playlistData.Name);
            if (!CopyMediaFile(exportRootPath, mediaList, ref errorCode, updateProgress, cancellationToken, programPath))
            {
                NLogHelper.LogError("ExportPlayList CopyMediaFile failed");
                string errorString = GetExportErrorString(errorCode);
                updateProgress?.Invoke(ProgressStatus.Failed, 0, errorString);
                return false;
            }
            updateProgress?.Invoke(ProgressStatus.MediaCopy, 100, "");//文件拷贝完成
            // The thumbnail name comes from the first unit tagged Thumbnail by
            // CreatePlaylistJsonFile. Without one, the command file is not updated, so the copied
            // program is not listed in it.
            var thumbUrl = mediaList.FirstOrDefault(x => x.Type == "Thumbnail")?.FileName;
            if (string.IsNullOrEmpty(thumbUrl))
            {
                NLogHelper.LogError("thumbnail is null");
                return false;
            }
            ExportCommandFile(playlistData, jsonFileMd5, commandFilePath, thumbUrl);
            updateProgress?.Invoke(ProgressStatus.Finish, 100, "");//完成
            return true;
        }

        /// <summary>
        /// Maps an export error to a localized resource string; Success and any unlisted code fall
        /// through to the generic failure text.
        /// </summary>
        public static string GetExportErrorString(ExportErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ExportErrorCode.SpaceNotEnough:
                    return ResourceDictionaryManager.GetResource("Program_Export_Failed_NotEnoughSpace");
                case ExportErrorCode.Cancel:
                    return ResourceDictionaryManager.GetResource("Program_Export_Failed_Cancel");
                default:
                    return ResourceDictionaryManager.GetResource("Program_Export_Failed");
            }
        }

        /// <summary>
        /// 生成节目Json文件
        /// </summary>
        /// <param name="playlistData"></param>
        /// <param name="deviceModel"></param>
        /// <param name="exportRootPath"></param>
        /// <param name="isUDiskPlay"></param>
        /// <param name="mediaList"></param>
        /// <param name="jsonFileMd5"></param>
        /// <returns></returns>
        private static bool CreatePlaylistJsonFile(PlayListData playlistData, DeviceModel deviceModel, string exportRootPath,
            bool isUDiskPlay, ref List<DesUnit> mediaList, ref string jsonFileMd5)
        {
            // This path must match the one built in ExportPlayList, because thumbnails are later
            // copied here, beside the JSON.
            string programPath = Path.Combine(exportRootPath, "program", playlistData.Name);
            //Json文件生成
            ConvertToJsonFile convertToJsonFile = new ConvertToJsonFile();
            BaseConvertProtocol baseConvertProtocol = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            List<brireria.Core.Device.Model.Publish.FileInfo> thumbList = new List<brireria.Core.Device.Model.Publish.FileInfo>();
            // ToJson fills mediaList through ref and collects thumbnails into thumbList. A null
            // result means conversion failed, and nothing has been written yet.
            Planlist publishPlanlist = baseConvertProtocol.ToJson(playlistData, deviceModel, ref mediaList, null, thumbList, !isUDiskPlay, false, isUDiskPlay);
            if (publishPlanlist == null)
            {
                NLogHelper.LogError("ExportPlayList planlistData == null");
                return false;
            }
            //生成Json文件
            convertToJsonFile.ExportConvertProtocolToFile(publishPlanlist, programPath);//生成JSon文件

            // The "Thumbnail" tag does two jobs: CopyMediaFile copies these units into the program
            // folder instead of media, and ExportPlayList finds the thumbnail name by it.
            mediaList.AddRange(thumbList.Select(x => new DesUnit() { Type = "Thumbnail", Url = x.Path, FileName = x.Name }));
            string jsonFilePath = Path.Combine(programPath, "playlist0.json");
            // The hash is taken from playlist0.json in the program folder, so it changes whenever
            // the generated playlist content changes.
            jsonFileMd5 = FileManager.GetMD5WithFilePath(jsonFilePath, false);
            return true;
        }

        /// <summary>
        /// 拷贝素材文件
        /// </summary>
        /// <param name="exportRootPath"></param>
        /// <param name="mediaList"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        private static bool CopyMediaFile(string exportRootPath, List<DesUnit> mediaList, ref ExportErrorCode errorCode,
            Action<ProgressStatus, int, string> updateProgress, CancellationToken cancellationToken, string programPath)
        {
            // An empty or null list counts as success and still reports a finished copy stage.
            if (mediaList == null || mediaList.Count == 0)
            {
                updateProgress?.Invoke(ProgressStatus.MediaCopy, 100, "");//文件拷贝完成
                return true;
            }
            string mediaPath = Path.Combine(exportRootPath, "media");
            int totalFiles = mediaList.Count;
            // Each file gets an equal share of the bar. For example, with 4 files each gets 25.
            double progressPerFile = totalFiles > 0 ? 100.0 / totalFiles : 0;
            for (int i = 0; i < totalFiles; i++)
            {
                var desUnit = mediaList[i];
                // A missing source aborts the whole copy and leaves errorCode at Success, so the
                // user sees the generic failure text.
                if (!File.Exists(desUnit.Url))
                {
                    NLogHelper.LogError($"desUnit.Url not exist Url={desUnit.Url}");
                    return false;
                }
                if (desUnit.Type == MediaTypeEnum.GIF.ToString())
                {
                    //动画素材有多个文件，这里改成通过文件名来判断
                    //多个动画使用同一个url，会导致重复拷贝。
                    //这里只能保留最后一个拷贝的文件，所以改成文件名，强制只能有一个动画
                    desUnit.FileName = Path.GetFileName(desUnit.Url);
                }
                string sourceFile = desUnit.Url;
                // Thumbnails go into the program folder beside playlist0.json; all other media
                // share the common media folder, so equal file names overwrite each other there.
                string targetFile = Path.Combine((desUnit.Type == "Thumbnail") ? programPath : mediaPath, desUnit.FileName);

                //目标空间检测
                long fileSize;
                // The source size read here is the amount the target check below requires to be
                // free.
                if (!ImportExportShared.CheckSourceFileValid(sourceFile, out fileSize)) {
                    NLogHelper.LogError($"CheckSourceFileValid failed，sourceFile={sourceFile}");
                    return false;
                }
                if (!ImportExportShared.CheckTargetSpaceEnough(targetFile, fileSize)) {
                    NLogHelper.LogError($"CheckTargetSpaceEnough failed，destFile={targetFile}");
                    errorCode = ExportErrorCode.SpaceNotEnough;
                    return false;
                }
                // The callback scales per-file percent into the overall bar. For example, with 4
                // files, file i=2 at 50% gives 2*25 + 0.5*25 = 62.5, reported as 62.
                var result = ImportExportShared.CopyFileToDesPath(sourceFile, targetFile, fileCopyProgress =>
                {
                    var fileProgress = fileCopyProgress / 100.0 * progressPerFile;
                    int overallProgress = (int)(i * progressPerFile + fileProgress);
                    //报告总进度
                    updateProgress?.Invoke(ProgressStatus.MediaCopy, overallProgress, "");
                }, cancellationToken);
                // A plain failure leaves errorCode at Success, which maps to the generic message;
                // only cancellation is reported as Cancel.
                if (result == ResultStatus.Failed)
                {
                    NLogHelper.LogError("CopyFileToDesPath failed");
                    return false;
                }
                else if (result == ResultStatus.Canceled)
                {
                    NLogHelper.LogInfo("CopyFileToDesPath Canceled");
                    errorCode = ExportErrorCode.Cancel;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds or replaces this program's entry in command.json, keyed by name, and keeps the
        /// other entries. The MD5 is the identifier, with the playlist Uuid as fallback. The entry
        /// goes first, and SaveJsonFile then fixes which entry is marked to play.
        /// </summary>
        private static void ExportCommandFile(PlayListData palylistData, string identifier, string commandFilePath, string thumbName)
        {
            // The existing command file is loaded when present, so earlier programs and users are kept.
            USBProgramJsonModel jsonModel = File.Exists(commandFilePath) ? GetJsonFileData(commandFilePath) : null;
            if (jsonModel == null || jsonModel.ProgramInfos == null)
            {
                jsonModel = new USBProgramJsonModel();
            }
            // Only the first entry with the same name is removed, so re-exporting a program
            // replaces its entry instead of adding a second one.
            var programInfo = jsonModel.ProgramInfos.FirstOrDefault(x => x.Name == palylistData.Name);
            if (programInfo != null)
            {
                jsonModel.ProgramInfos.Remove(programInfo);
            }
            // If hashing produced an empty string, the playlist Uuid stands in as the identifier.
            if (string.IsNullOrWhiteSpace(identifier))
            {
                identifier = palylistData.Uuid.ToString();
            }
            // Url holds the program name because the JSON and thumbnail were written under
            // program/<name>. IsPlay starts false and is settled by SaveJsonFile.
            programInfo = new ProgramInfo()
            {
                Name = palylistData.Name,
                Identifier = identifier,
                IsPlay = false,
                IsImport = true,
                Size = Convert.ToInt64(palylistData.OwnFileSize),
                Url = palylistData.Name,
                ThumbnailName = thumbName,
                Version = "1.0"
            };
            // Put first, so SetUDiskPlayCommandFile picks this program to play, not an earlier one.
            jsonModel.ProgramInfos.Insert(0, programInfo);
            // When an earlier entry is already marked to play, that entry keeps play; only when
            // none is marked does this new entry at index 0 get it.
            SaveJsonFile(jsonModel, commandFilePath);
        }

        /// <summary>
        /// 设置U盘播放命令操作
        /// </summary>
        /// <param name="commandFilePath"></param>
        /// <param name="playmode"></param>
        /// <param name="copymode"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool SetUDiskPlayCommandFile(string commandFilePath, bool playmode, bool copymode, string password)
        {
            // Returns false when command.json is missing or cannot be read; otherwise it applies
            // the flags to every entry and saves.
            if (!File.Exists(commandFilePath))
            {
                return false;
            }
            USBProgramJsonModel? jsonModel = GetJsonFileData(commandFilePath);
            if (jsonModel == null)
            {
                return false;
            }
            bool isPlay = false;
            bool isImport = false;
            // The flags map as follows: playmode false gives IsImport false and IsOverride false.
            // Playmode true with copymode true gives true and true, and with copymode false gives
            // true and false.
            if (!playmode)
            {
                isPlay = false;
                isImport = false;
            }
            else
            {
                isPlay = true;
                isImport = copymode;
            }
            foreach (var item in jsonModel.ProgramInfos)
            {
                // Marking every entry IsPlay makes SaveJsonFile keep play on the entry at index 0,
                // plus any entries sharing its identifier.
                item.IsPlay = true;
                item.IsImport = isPlay;
                item.IsOverride = isImport;
            }
            // A null password adds no user. Any other value, including an empty string, appends
            // another admin entry on each call.
            if (password != null)
            {
                AuthenticUserInfo authenticUserInfo = new AuthenticUserInfo()
                {
                    PassWord = password,
                    UserName = "admin"
                };
                jsonModel.AuthenticUserInfos.Add(authenticUserInfo);
            }
            // SaveJsonFile narrows IsPlay and writes the file; this method returns true regardless
            // of the write result.
            SaveJsonFile (jsonModel, commandFilePath);
            return true;
        }
        /// <summary>
        /// 保存Json文件
        /// </summary>
        /// <param name="jsonModel"></param>
        /// <param name="commandFilePath"></param>
        /// <param name="isDefault"></param>
        /// <returns></returns>
        private static bool SaveJsonFile(USBProgramJsonModel jsonModel, string commandFilePath, bool isDefault = true)
        {
            // Play goes to the first entry already marked IsPlay, and also to every entry with the
            // same identifier, so two exports of identical playlists are both marked.
            if (isDefault)
            {
                var programInfo = jsonModel.ProgramInfos.FirstOrDefault(x => x.IsPlay);
                if (programInfo != null)
                {
                    foreach (var item in jsonModel.ProgramInfos)
                    {
                        item.IsPlay = false;
                        if (item.Identifier == programInfo.Identifier)
                        {
                            item.IsPlay = true;
                        }
                    }
                }
                else
                {
                    // Reached only when no entry is marked, and it requires at least one entry in
                    // the list.
                    jsonModel.ProgramInfos[0].IsPlay = true;
                }
            }
            string strToJson = string.Empty;
            try
            {
                strToJson = iJsonConvert.SerializeObject(jsonModel, 1);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("SaveJsonFile SerializeObject failed", ex);
            }
            // The file holds Base64 of the UTF-8 JSON, matching what ObjectFromFileByBase64 reads
            // back; for example, "{}" is stored as "e30=".
            var strToJsonBase64 = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(strToJson), Base64FormattingOptions.None);
            return FileManager.WriteToFile(commandFilePath, strToJsonBase64);
        }

        /// <summary>
        /// 检查是否存在能同名信息
        /// </summary>
        /// <param name="name"></param>
        /// <param name="commandFilePath"></param>
        /// <returns></returns>
        private static bool IsExsitProgram(string name, string commandFilePath)
        {
            // Returns true only when command.json exists, decodes, and holds an entry whose name
            // equals the given name exactly.
            if (!File.Exists(commandFilePath))
            {
                return false;
            }
            USBProgramJsonModel jsonModel = FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
            if (jsonModel == null || jsonModel.ProgramInfos == null)
            {
                return false;
            }
            return jsonModel.ProgramInfos.FirstOrDefault(x => x.Name == name) != null;
        }

        /// <summary>
        /// 获取JsonModel数据
        /// </summary>
        /// <param name="commandFilePath"></param>
        /// <returns></returns>
        private static USBProgramJsonModel GetJsonFileData(string commandFilePath)
        {
            // Shared reader for command.json, which decodes the same Base64 format that
            // SaveJsonFile writes.
            return FileManager.ObjectFromFileByBase64<USBProgramJsonModel>(commandFilePath);
        }
    }
}
