/*
 * Imports a program from a device, found by its serial number, into the task's ProgramListData.
 * ExecuteAsync finds the device model and its program repository, then DownloadProgram runs the
 * steps in order: it fetches the program details, pulls the planlist and first playlist JSON into
 * a per-program cache folder, merges widget audio lists into page music, downloads media with
 * percentage progress, and copies the playlist into the task. Every outcome is reported through
 * the optional callback: failures as ImportFailed with a fail code, and cancels as ImportCancel.
 * Cancellation is cooperative, since task.Status is polled only between steps. ExecuteAsync calls
 * every step directly, so it blocks its caller until the import ends.
 */
using System.Collections.ObjectModel;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Program;
using Brireria.Core.Device.Program.Model;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.ProgramImport.Common;
using Brireria.Core.ProgramImport.Model;
using Config;
using System.IO;

namespace Brireria.Core.ProgramImport.TaskImpl;

public class ImportFromDeviceTaskExecutor
{
    public void ExecuteAsync(ProgramImportFromDeviceTask task
        , Action<ProgramImportFromDeviceTaskStatus, int, ProgramImportFromDeviceFailCode>? onUpdateStatusProgress)
    {
        // When the serial-number lookup returns false, the method returns without invoking the
        // callback, so the caller gets no status for that device.
        if (DeviceManager.Instance.QueryDeviceModelsBySn(task.DeviceSn, out var deviceModel))
        {
            if (deviceModel is null)
            {
                onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.OtherFail);
                NLogHelper.LogWarn("节目导入失败，deviceModel is null");
                return;
            }
            // A new repositories wrapper is built from the device model on each call, and its
            // DeviceProgramRepository can be null, which the next check handles.
            var deviceProgramRepository=new DeviceControlRepositories(deviceModel).DeviceProgramRepository;
            if (deviceProgramRepository is null)
            {
                onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.OtherFail);
                NLogHelper.LogWarn("节目导入失败，deviceProgramRepository is null" );
                
                return;
            }
            DownloadProgram(deviceProgramRepository,deviceModel,task,
                onUpdateStatusProgress);
        }
        
        
    }
    /// <summary>
    /// 下载节目
    /// </summary>
    private void DownloadProgram(IDeviceProgramRepository deviceProgramRepository,DeviceModel deviceModel, ProgramImportFromDeviceTask task,
        Action<ProgramImportFromDeviceTaskStatus, int, ProgramImportFromDeviceFailCode>? onUpdateStatusProgress)
    {
        // These three cases are all reported as ImportCancel with fail code None, not as
        // ImportFailed.
        if (string.IsNullOrEmpty(task.ProgramId) || task.Status == ProgramImportFromDeviceTaskStatus.ImportCancel||task.ProgramListData is null)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportCancel, 0, ProgramImportFromDeviceFailCode.None);
            NLogHelper.LogWarn($"节目导入失败，取消或为空: id:{task.ProgramId},program:{task.ProgramListData}");
            return;
        }

        //1. 查询节目信息
        var programModel = deviceProgramRepository.GetProgramDetailed(task.ProgramId);
        if (!programModel.IsSuccess || programModel.Data is null)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.GetProgramFail);
            NLogHelper.LogWarn($"节目导入失败，节目信息为空: code:{programModel.Code} msg: {programModel.Message}");
            return;

        }
        
        // Downloaded JSON files for this program id are cached in this folder by every GetJsonFile
        // call below.
        var folder = CommonFolderHelper.GetProgramCacheFolder(task.ProgramId);
        
        var source = programModel.Data?.source;
        var programPath =programModel.Data?.programPath ?? "";
        // If there is no planlist entry, the path is empty, GetJsonFile returns null and the
        // import fails with DownloadJsonFail.
        var planListPath =programModel.Data?.programFiles?.planlist?.ToString() ?? "";
        
        //2、 下载planList程 
        var planList = GetJsonFile<Planlist>(deviceProgramRepository, planListPath, folder);
       

        // Cancel is checked before the null result, so a cancel during the download is reported as
        // ImportCancel even if the download also failed.
        if (CheckTaskCancel(task, onUpdateStatusProgress))
        {
            NLogHelper.LogWarn($"节目导入失败，用户取消");
            return;
        }
        
        if (planList is null)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.DownloadJsonFail);
            NLogHelper.LogWarn($"节目导入失败，Get planlist is null {planListPath}  status:{task.Status}");
            return;
        }
      
        // Only the first playlist entry is used. With no entry, Path.Combine returns programPath
        // itself, which is empty only when programPath is empty.
        var path = Path.Combine(programPath, programModel.Data?.programFiles?.playlists?.FirstOrDefault()?.fileName ?? "");

        var playList = GetJsonFile<PlayListData>(deviceProgramRepository, path, folder);
        
        if (CheckTaskCancel(task, onUpdateStatusProgress))
        {
            NLogHelper.LogWarn($"节目导入失败，用户取消");
            return;
        }
        
        if (playList is null)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.DownloadJsonFail);
            NLogHelper.LogWarn($"节目导入失败 Get playList is null {path}  status:{task.Status}");
            return;
        }
        
        // 4. 兼容处理背景音乐
        CompatibleBackMusic(deviceProgramRepository, folder, programPath, playList);

        if (CheckTaskCancel(task, onUpdateStatusProgress))
        {
            NLogHelper.LogWarn($"节目导入失败，用户取消");
            return;
        }
        
        // A zero in either dimension replaces both with the device size, so for example 0x1080
        // becomes the device's Width x Height.
        if (playList.Width == 0 || playList.Height == 0)
        {
            playList.Width = deviceModel.Width;
            playList.Height = deviceModel.Height;
        }

        //节目画板变换
        task.ProgramListData.Width = playList.Width;
        task.ProgramListData.Height = playList.Height;
        
        //二次处理
        // 5、下载媒体资源
        var mediaPathDict = GetMediaPathDic(programModel.Data?.MediaPathList);
        
        // Each percentage from DownloadMedia is forwarded as Importing status with fail code None.
        var res = DownloadMedia(deviceProgramRepository, playList, mediaPathDict,
            programPath,
            (progress) =>
            {
                NLogHelper.LogInfo($"节目导入，下载文件进度{progress}");
                onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.Importing, progress, ProgramImportFromDeviceFailCode.None);
            }
            );

        if (CheckTaskCancel(task, onUpdateStatusProgress))
        {
            NLogHelper.LogWarn($"节目导入失败，用户取消");
            return;
        }
        
        // Result mapping: protocol error becomes ProtocolError, write error becomes SaveMediaFail,
        // and network failure becomes DownloadMediaFail.
        if (res==DownloadFileResultEnum.Fail_ProtocolError)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.ProtocolError);
            NLogHelper.LogWarn($"节目导入失败 DownloadMedia is fail status:{task.Status}");
            return;
        }
        if (res==DownloadFileResultEnum.Fail_WriteError)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.SaveMediaFail);
            NLogHelper.LogWarn($"节目导入失败 DownloadMedia is fail status:{task.Status}");
            return;
        }
        
        if (res == DownloadFileResultEnum.Fail_Network)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportFailed, 0, ProgramImportFromDeviceFailCode.DownloadMediaFail);
            NLogHelper.LogWarn($"节目导入失败 DownloadMedia is fail status:{task.Status}");
            return;
        }
        //6 更新节目
        UpadtePlayList(task, playList);
        
        // Success is reported with progress 0; the final 100 was already sent by DownloadMedia.
        onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportSuccess, 0, ProgramImportFromDeviceFailCode.None);

    }


    /// <summary>
    ///设备兼容背景音乐处理
    /// </summary>
    private void CompatibleBackMusic(IDeviceProgramRepository deviceProgramRepository, string folder,
        string programPath, PlayListData playList)
    {
        // Each scene is processed separately, and a scene's page music is rebuilt only if at least
        // one of its widgets has an audio group.
        foreach (var scene in playList.SceneItems)
        {
            var hasMusic = false;

            foreach (var widget in scene.Page.WidgetContainers)
            {
                if (!string.IsNullOrWhiteSpace(widget.AudioGroup))
                {
                    // hasMusic is set even if the audio JSON download fails, so UpdatePageMusic
                    // still merges whatever audio lists the widgets already hold.
                    hasMusic = true;
                    var audioFilePath = Path.Combine(programPath, widget.AudioGroup);
                    var audioFile = GetJsonFile<AudioListData>(deviceProgramRepository, audioFilePath, folder);
                    if (audioFile is not null)
                    {
                        widget.Border.AudioListData = audioFile;
                    }

                    // The sum covers every widget in the scene, including ones not yet scanned.
                    // For example, widgets holding 3 and 2 entries give 5, which ends the scan.
                    if (scene.Page.WidgetContainers.Sum(r => r.Border.AudioListData.audioList.Count) >= 5)
                    {
                        break;
                    }
                }
            }

            if (hasMusic)
            {
                UpdatePageMusic(scene);
            }
        }
    }
    /// <summary>
    /// 更新音乐
    /// </summary>
    private static void UpdatePageMusic(SceneData scene)
    {
        // Takes the audio list of every widget, including widgets without an audio group. ToList
        // never returns null, so only the empty case ends early.
        var listData = scene.Page.WidgetContainers.Select(r => r.Border.AudioListData).ToList();
        if (listData is null || listData.Count == 0)
        {
            return;
        }
        var resData=new AudioListData();
        // Lists are appended in widget order and trimmed only once the count exceeds 5. For
        // example, 3 then 4 entries gives 7, which is cut to the first 5. A count of exactly 5
        // lets the next widget's entries be added first.
        foreach (var item in listData)
        {
            resData.audioList.TryAddAll(item.audioList);
            if (resData.audioList.Count>5)
            {
                resData.audioList = new ObservableCollection<AudioDetail>(resData.audioList.Take(5));
                break;
            }
        }
        
        resData.SetDurationTime();
        // The merged list replaces the page's previous audio list.
        scene.Page.Border.AudioListData = resData;
    }
    
    /// <summary>
    /// 获取媒体路径
    /// </summary>
    private Dictionary<string, MediaPath> GetMediaPathDic(List<MediaPath>? list)
    {
        if (list is null)
        {
            // With no media path list, every non-thumbnail lookup in DownloadMedia misses and the
            // download aborts with Fail_RemoteFilePathEmpty.
            return new Dictionary<string, MediaPath>();
        }
        // Null entries and null names are dropped, and DistinctBy keeps the first entry for a
        // repeated name, so ToDictionary does not throw on duplicates.
        return list.Where(x=>x?.FileName!=null).DistinctBy(x=>x.FileName!).ToDictionary(x => x.FileName!, x => x);
    }
    
    /// <summary>
    /// Reports ImportCancel itself when the task is cancelled, so callers only log and return.
    /// </summary>
    private bool CheckTaskCancel(ProgramImportFromDeviceTask task, Action<ProgramImportFromDeviceTaskStatus, int, ProgramImportFromDeviceFailCode>? onUpdateStatusProgress)
    {
        var res= task.Status == ProgramImportFromDeviceTaskStatus.ImportCancel;
        if (res)
        {
            onUpdateStatusProgress?.Invoke(ProgramImportFromDeviceTaskStatus.ImportCancel, 0, ProgramImportFromDeviceFailCode.None);
            NLogHelper.LogError($"节目导入失败，用户取消 DownloadMedia is fail status:{task.Status}");
        }
        return res;
    }
    /// <summary>
    /// 下载媒体资源
    /// </summary>
    private DownloadFileResultEnum DownloadMedia(IDeviceProgramRepository deviceProgramRepository,
        PlayListData playList,
        Dictionary<string, MediaPath> mediaPathDict, string remoteThumbFolder,
        Action<int> downloadProgressCallback)
    {
        var files = ImportProgram.GetMediaFiles(playList);
        if (files is null)
        {
            // A null media list from GetMediaFiles is treated as a protocol error.
            return DownloadFileResultEnum.Fail_ProtocolError;
        }
        // With zero files the loop does not run, and progress goes straight to 100 after
        // ImportMediumFileInfos.
        var maxCount=Math.Max(1,files.Count);// FFP5000 rockchip相机功能 会导致total=0, 所有需要取 1

        
        int preCount = 0;
        //当前百分比
        float singlePercent = 100f / maxCount;
        foreach (var desUnit in files)
        {
            // Units marked LocalServer are not downloaded, but they still count toward progress.
            if (desUnit.DesType != DesUnitType.LocalServer)
            {
                string remoteFilePath;
                var isThumb = desUnit.Type == "Thumbnail";

                // Non-thumbnail files take their folder from the device's media path list,
                // thumbnails are looked up under the program path, and any other miss aborts the
                // whole download.
                if (!isThumb && mediaPathDict.TryGetValue(desUnit.FileName, out var mediaPath))
                {
                    remoteFilePath = mediaPath.FolderPath + "/" + mediaPath.FileName;
                }
                else if (isThumb)
                {
                    remoteFilePath = remoteThumbFolder + "/" + desUnit.FileName;
                }
                else
                {
                    remoteFilePath = string.Empty;
                }

                if (string.IsNullOrEmpty(remoteFilePath))
                {
                    NLogHelper.LogWarn($"节目导入失败，下载文件失败 code remote file path is empty" );
                    return DownloadFileResultEnum.Fail_RemoteFilePathEmpty;

                }
                // The current count is copied so that the progress lambda uses this file's
                // starting index even if it fires after preCount changes.
                var c = preCount;
                var res = deviceProgramRepository.DownloadFile(remoteFilePath, desUnit.Url
                    , new HttpProgressCallback((current, total) =>
                    {
                        //当前文件百分比
                        var currPercent = total > 0 ? (float)current / (float)total : 0f;
                        // For example, with 4 files, file index 2 half done gives 2*25 + 25*0.5 =
                        // 62. The cap of 95 holds only within byte callbacks, so 100 comes from
                        // the per-file and final reports.
                        var p = (int)(c * singlePercent + singlePercent * currPercent);
                        p=Math.Min(p, 95);
                        downloadProgressCallback?.Invoke(p);
                    }));
                
                // A failed thumbnail download is ignored and the loop goes on to the next unit.
                if (!res.IsSuccess)
                {
                    //封面下载失败不算失败
                    if (!isThumb)
                    {
                        NLogHelper.LogWarn($"节目导入失败，下载文件失败 code{res.Code},msg:{res.OriginalMessage},文件名:{desUnit.FileName},play list:{iJsonConvert.SerializeObject(playList)}");
                        // Only FILW_WRITE_ERROR counts as a write error; any other failure code is
                        // reported as a network failure.
                        return (res.Code == GatewayProtocol.FILW_WRITE_ERROR ? DownloadFileResultEnum.Fail_WriteError : DownloadFileResultEnum.Fail_Network);
                    }
                }
               
            }
            // Skipped and failed-thumbnail units also advance the count. Integer division rounds
            // down, so with 3 files, one done reports 33.
            preCount++;
           
            downloadProgressCallback?.Invoke(preCount*100/maxCount);
        }
        // File infos are registered once, for the whole list, only after every unit has been
        // handled.
        ProgramMediaHelper.ImportMediumFileInfos(files);
        
        downloadProgressCallback?.Invoke(100);
        return DownloadFileResultEnum.Success;

    }

    private void UpadtePlayList(ProgramImportFromDeviceTask task, PlayListData playList)
    {
        // Overwrites the task's size, scenes, id, type and duration with the playlist values,
        // unless either side is null.
        if (task.ProgramListData is not null&& playList is not null)
        {
            task.ProgramListData.Width = playList.Width;
            task.ProgramListData.Height = playList.Height;
            task.ProgramListData.SceneItems = playList.SceneItems;
            task.ProgramListData.ProgramId = playList.ProgramId;
            task.ProgramListData.ProgramType = playList.ProgramType;
            task.ProgramListData.Duration = playList.Duration;
        }
    }
    
    /// <summary>
    /// An empty path returns null without calling the repository. A failed call and null data both
    /// become null, so the result code and message are not passed on to the caller.
    /// </summary>
    public T? GetJsonFile<T>(IDeviceProgramRepository deviceProgramRepository, string remotePath, string folder)
        where T : class
    {
        if (string.IsNullOrEmpty(remotePath))
        {
            return null;
        }
        var res = deviceProgramRepository.GetJsonFile<T>(remotePath, folder);
        if(!res.IsSuccess||res.Data is null) return null;
        return res.Data;
    }
    
    
}
