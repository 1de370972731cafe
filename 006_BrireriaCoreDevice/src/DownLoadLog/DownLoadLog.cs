/*
 * Downloads a device's system or running log, or packs this application's own log folder, into a
 * local zip for a stored task, reporting progress and results through the supplied callbacks.
 * DownLoadingLogNew reads the task record, deserializes its DownloadModel and blocks on the async
 * routine that matches the DownloadType. Each device routine takes three callback-driven steps:
 * fetch the remote zip path, poll until the device reports the zip is built, then download the
 * file. The application-log routine builds a temporary zip locally, rewrites it into a second
 * archive and moves that to the final path.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using brireria.Core.Device;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.TaskCenter;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Brireria.Core.Device.DownLoadLog
{
    public class DownLoadLog
    {
        /// <summary>
        /// Returns true only when the chosen routine succeeds; a missing task, null task content or
        /// unknown type is logged and gives false. The async routines are waited on with .Result,
        /// so this call blocks the calling thread until the whole download finishes.
        /// </summary>
        public bool DownLoadingLogNew(string taskId, string deviceSn, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback)
        {
            var downloadTask = TaskCenterDB.Instance.QueryTaskByGuid(taskId);
            if(downloadTask != null)
            {
                // TaskContent holds the JSON of a DownloadModel; the device routines rewrite it
                // later with the resolved FileName.
                var downloadModel = JsonConvert.DeserializeObject<DownloadModel>(downloadTask.TaskContent);
                if(downloadModel != null)
                {
                    if (downloadModel.DownloadType == DownloadType.SystemLog)
                    {
                        return DownLoadingSystemLogNewAsync(deviceSn, downloadModel, cancelToken, progressCallback, requestCallback, downloadTask).Result;
                    }
                    else if (downloadModel.DownloadType == DownloadType.RunningLog)
                    {
                        return DownLoadingRunningLogNewAsync(deviceSn, downloadModel, cancelToken, progressCallback, requestCallback, downloadTask).Result;
                    }
                    else if (downloadModel.DownloadType == DownloadType.ViplexLog)
                    {
                        return DownLoadingViplexLogAsync(deviceSn, downloadModel,cancelToken, progressCallback, requestCallback, downloadTask).Result;
                    }
                    else
                    {
                        NLogHelper.LogWarn($"下载日志失败，为支持的日志类型：{downloadModel.DownloadType.ToString()}");
                    }
                }
                else
                {
                    NLogHelper.LogWarn($"下载日志失败，下载参数为空{taskId}");

                }
            }else
            {
                NLogHelper.LogWarn($"下载日志失败，任务已经不存在{taskId}");

            }
            return false;
        }


        /// <summary>
        /// Task parameters stored as JSON in the task record: the log kind, the local destination
        /// folder and the file name, which the device routines fill in once the remote path is
        /// known.
        /// </summary>
        public class DownloadModel
        {
            public DownloadType DownloadType { get; set; }
            /// <summary>
            /// Local folder where the downloaded or generated zip is written.
            /// </summary>
            public string FileFolder { get; set; }
            /// <summary>
            /// Set by the device routines to the file name part of the remote zip path, which is
            /// also the local file name used at download time.
            /// </summary>
            public string FileName { get; set; }
        }
        /// <summary>
        /// Each value maps to one branch in DownLoadingLogNew; any other value is logged as
        /// unsupported.
        /// </summary>
        public enum DownloadType
        {
            SystemLog,
            RunningLog,
            ViplexLog
        }

        /// <summary>
        /// Three device steps run in order, each awaited through its own TaskCompletionSource that
        /// is completed inside the repository callback: get the remote zip path, poll until
        /// compression is done, then download. The return value comes from the last callback, and
        /// requestCallback receives the code and message of any failed step and of the download
        /// result.
        /// </summary>
        private async Task<bool> DownLoadingSystemLogNewAsync(string deviceSn, DownloadModel downloadmodel, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback, CustomTask customTask = null)
        {

            NLogHelper.LogInfo($"下载系统日志【{deviceSn}】，本地路径：{downloadmodel.FileFolder}");
            var cancellationToken = cancelToken.Token;
            // The device is looked up by serial number; without a model there is nothing to build
            // repositories from.
            DeviceManager.Instance.QueryDeviceModelsBySn(deviceSn, out DeviceModel deviceModel);
            if (deviceModel == null)
            {
                NLogHelper.LogWarn($"下载系统日志【{deviceSn}】屏幕不存在");
                return false;
            }
            DeviceControlRepositories baseRepository = new DeviceControlRepositories(deviceModel);

            // Written inside the callback and read after the await, so the path is only valid once
            // tcsPath has completed.
            string logPath = string.Empty;
            TaskCompletionSource<bool> tcsPath = new TaskCompletionSource<bool>(cancellationToken);
            baseRepository.LogRepository.GetSysLogFtpPath(r =>
            {
                if (r.IsSuccess)
                {
                    logPath = r.Data.ZipUrl;
                    NLogHelper.LogInfo($"下载系统日志【{deviceSn}】，获取系统日志路径成功，远端路径：{logPath}");
                    tcsPath.TrySetResult(true);
                }
                else
                {
                    NLogHelper.LogWarn($"下载系统日志【{deviceSn}】，获取系统日志路径失败：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsPath.TrySetResult(false);
                }
            });
            // A successful response with a blank ZipUrl is handled the same way as a failure.
            if (!await tcsPath.Task || string.IsNullOrWhiteSpace(logPath))
            {
                NLogHelper.LogWarn($"下载系统日志【{deviceSn}】获取系统日志路径为空返回");
                return false;
            }
            // Only done when a task record exists: the remote file name is saved back into the
            // task content so the record names the file that will be written locally.
            if (customTask != null)
            {
                var fileName = Path.GetFileName(logPath);
                downloadmodel.FileName = fileName;
                var newStr = JsonConvert.SerializeObject(downloadmodel);
                new TaskCenterDB().ModifyTaskContentByID(customTask.TaskId, newStr);
            }
            // Progress during compression is simulated, because the device reports only done or
            // not done.
            int DownLoadingSysPercent = 0;
            // Shared with CanReportProgress across all download progress callbacks so each
            // percentage is reported at most once.
            Dictionary<int, int> progressReportCount = new Dictionary<int, int>();
            // Set from inside the check callback; the loop reads it after awaiting tcsCheck, so
            // the callback's write comes before the read.
            bool Complated = false;
            while (!Complated && !cancellationToken.IsCancellationRequested)
            {
                TaskCompletionSource<bool> tcsCheck = new TaskCompletionSource<bool>(cancellationToken);
                baseRepository.LogRepository.CheckSysLogZip(r =>
                {
                    if (r.IsSuccess && r.Data != null)
                    {
                        Complated = r.Data.Result;
                        // Adds a random step only while the total stays below 100, so the bar
                        // never shows 100 before the device confirms. Example: at 95 a step of 7
                        // would give 102, so it stays at 95 until completion.
                        int percent = Brireria.Base.Utils.Helper.NumberHelper.GenerateSecureRandomNumber(1, 10);
                        if (DownLoadingSysPercent + percent < 100)
                        {
                            DownLoadingSysPercent += percent;
                        }
                        NLogHelper.LogInfo($"下载系统日志【{deviceSn}】压缩状态：{r.Data.Result}；压缩进度{DownLoadingSysPercent}");
                        progressCallback?.Invoke(CustomTaskStatus.Running, DownLoadingSysPercent);
                        tcsCheck.TrySetResult(true);
                    }
                    else
                    {
                        NLogHelper.LogWarn($"下载系统日志【{deviceSn}】压缩状态：失败 {r.Message}");
                        requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                        tcsCheck.TrySetResult(false);
                    }
                });
                // A failed check ends the method at once unless cancellation was requested; in
                // that case the loop exits on its condition and the cancellation branch below
                // returns false.
                if (!await tcsCheck.Task && !cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                else if (!Complated && !cancellationToken.IsCancellationRequested)
                {

                    // Polls every two seconds; a cancellation during this wait ends the delay with
                    // a cancellation exception instead of a false result.
                    await Task.Delay(2000, cancellationToken);
                }
                else if (Complated)
                {
                    // Compression is confirmed, so progress jumps to 100 before the download phase
                    // starts reporting its own percentages.
                    DownLoadingSysPercent = 100;
                    NLogHelper.LogInfo($"下载系统日志【{deviceSn}】压缩状态：{Complated}；压缩进度{DownLoadingSysPercent}");
                    progressCallback?.Invoke(CustomTaskStatus.Running, DownLoadingSysPercent);
                }
            }
            if (cancellationToken.IsCancellationRequested)
            {
                NLogHelper.LogWarn($"下载系统日志【{deviceSn}】压缩中操作被取消");
                return false;
            }
            // The local file takes the remote file's name, the same name saved into the task
            // content above.
            string LocalFilePath = Path.Combine(downloadmodel.FileFolder, Path.GetFileName(logPath));
            TaskCompletionSource<bool> tcsDownload = new TaskCompletionSource<bool>(cancellationToken);
            // The progress lambda turns received and total bytes into a whole percentage, e.g. 512
            // of 2048 gives 25, and passes it through CanReportProgress so repeated values are
            // dropped.
            baseRepository.LogRepository.DownloadLog(LocalFilePath, logPath, r =>
            {
                if (r.IsSuccess)
                {
                    DownLoadingSysPercent = 100;
                    NLogHelper.LogInfo($"下载系统日志【{deviceSn}】下载成功：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsDownload.TrySetResult(true);
                }
                else
                {
                    NLogHelper.LogWarn($"下载系统日志【{deviceSn}】下载失败：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsDownload.TrySetResult(false);
                }
            }, (percent, total) =>
            {
                // 计算下载进度百分比
                int progress = (int)((percent * 1.0 / total) * 100);

                // 判断这个显示的数字是否达到上报次数
                if (CanReportProgress(progress, progressReportCount))
                {
                    NLogHelper.LogInfo($"下载系统日志【{deviceSn}】下载进度 ：{progress}");
                    progressCallback?.Invoke(CustomTaskStatus.Download, progress);
                }
            }, cancellationToken);
            // The result reflects only the download callback; progress is reported under Download
            // status here, Running during compression.
            return await tcsDownload.Task;
        }



        /// <summary>
        /// Same three-step flow and rules as the system-log routine, using the running-log path and
        /// zip-check calls; compression polling is logged at Debug level and a failed check logs an
        /// extra warning before returning false.
        /// </summary>
        private async Task<bool> DownLoadingRunningLogNewAsync(string deviceSn, DownloadModel downloadmodel, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback, CustomTask customTask = null)
        {

            NLogHelper.LogInfo($"下载运行日志【{deviceSn}】，本地路径：{downloadmodel.FileFolder}");
            var cancellationToken = cancelToken.Token;
            DeviceManager.Instance.QueryDeviceModelsBySn(deviceSn, out DeviceModel deviceModel);
            if (deviceModel == null)
            {
                NLogHelper.LogWarn($"下载运行日志【{deviceSn}】屏幕不存在");
                return false;
            }
            DeviceControlRepositories baseRepository = new DeviceControlRepositories(deviceModel);

            string logPath = string.Empty;
            TaskCompletionSource<bool> tcsPath = new TaskCompletionSource<bool>(cancellationToken);
            baseRepository.LogRepository.GetRunningLogFtpPath(r =>
            {
                if (r.IsSuccess)
                {
                    logPath = r.Data.ZipUrl;
                    NLogHelper.LogInfo($"下载运行日志【{deviceSn}】，获取系统日志路径成功，远端路径：{logPath}");
                    tcsPath.TrySetResult(true);
                }
                else
                {
                    NLogHelper.LogWarn($"下载运行日志【{deviceSn}】，获取系统日志路径失败：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsPath.TrySetResult(false);
                }
            });
            if (!await tcsPath.Task || string.IsNullOrWhiteSpace(logPath))
            {
                NLogHelper.LogWarn($"下载运行日志【{deviceSn}】获取系统日志路径为空返回");
                return false;
            }
            if (customTask != null)
            {
                var fileName = Path.GetFileName(logPath);
                downloadmodel.FileName = fileName;
                var newStr = JsonConvert.SerializeObject(downloadmodel);
                new TaskCenterDB().ModifyTaskContentByID(customTask.TaskId, newStr);
            }
            // Simulated compression progress, kept below 100 until the device reports the zip is
            // complete.
            int DownLoadingSysPercent = 0;
            Dictionary<int, int> progressReportCount = new Dictionary<int, int>();
            bool Complated = false;
            while (!Complated && !cancellationToken.IsCancellationRequested)
            {
                TaskCompletionSource<bool> tcsCheck = new TaskCompletionSource<bool>(cancellationToken);
                baseRepository.LogRepository.CheckRunningLogZip(r =>
                {
                    if (r.IsSuccess && r.Data != null)
                    {
                        // Written by the callback and read after awaiting tcsCheck, which ends or
                        // continues the polling loop.
                        Complated = r.Data.Result;
                        int percent = Brireria.Base.Utils.Helper.NumberHelper.GenerateSecureRandomNumber(1, 10);
                        if (DownLoadingSysPercent + percent < 100)
                        {
                            DownLoadingSysPercent += percent;
                        }
                        NLogHelper.LogDebug($"下载运行日志【{deviceSn}】压缩状态：{r.Data.Result}；压缩进度{DownLoadingSysPercent}");
                        progressCallback?.Invoke(CustomTaskStatus.Running, DownLoadingSysPercent);
                        tcsCheck.TrySetResult(true);
                    }
                    else
                    {
                        NLogHelper.LogWarn($"下载运行日志【{deviceSn}】压缩状态：失败 {r.Message}");
                        requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                        tcsCheck.TrySetResult(false);
                    }
                });

                if (!await tcsCheck.Task && !cancellationToken.IsCancellationRequested)
                {
                    NLogHelper.LogWarn($"下载运行日志【{deviceSn}】压缩失败");
                    return false;
                }
                else if (!Complated && !cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(2000, cancellationToken);
                }
                else if (Complated)
                {
                    DownLoadingSysPercent = 100;
                    NLogHelper.LogInfo($"下载运行日志【{deviceSn}】压缩状态：{Complated}；压缩进度{DownLoadingSysPercent}");
                    progressCallback?.Invoke(CustomTaskStatus.Running, DownLoadingSysPercent);
                }
            }
            if (cancellationToken.IsCancellationRequested)
            {
                NLogHelper.LogWarn($"下载运行日志【{deviceSn}】压缩中操作被取消");
                return false;
            }
            string LocalFilePath = Path.Combine(downloadmodel.FileFolder, Path.GetFileName(logPath));
            TaskCompletionSource<bool> tcsDownload = new TaskCompletionSource<bool>(cancellationToken);
            baseRepository.LogRepository.DownloadLog(LocalFilePath, logPath, r =>
            {
                if (r.IsSuccess)
                {
                    DownLoadingSysPercent = 100;
                    NLogHelper.LogInfo($"下载运行日志【{deviceSn}】下载成功：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsDownload.TrySetResult(true);
                }
                else
                {
                    NLogHelper.LogWarn($"下载运行日志【{deviceSn}】下载失败：{r.Message}");
                    requestCallback?.Invoke(ResultData<string>.Create(r.Code, r.Message));
                    tcsDownload.TrySetResult(false);
                }
            }, (percent, total) =>
            {
                // 计算下载进度百分比
                int progress = (int)((percent * 1.0 / total) * 100);

                // 判断这个显示的数字是否达到上报次数
                if (CanReportProgress(progress, progressReportCount))
                {
                    NLogHelper.LogInfo($"下载运行日志【{deviceSn}】下载进度 ：{progress}");
                    progressCallback?.Invoke(CustomTaskStatus.Download, progress);
                }
            }, cancellationToken);
            return await tcsDownload.Task;
        }


        /// <summary>
        /// 逐个文件压缩并上报进度
        /// </summary>
        /// <param name="deviceSn"></param>
        /// <param name="downloadmodel"></param>
        /// <param name="cancelToken"></param>
        /// <param name="progressCallback"></param>
        /// <param name="requestCallback"></param>
        /// <param name="customTask"></param>
        /// <returns></returns>
        private async Task<bool> DownLoadingViplexLogAsync(string deviceSn, DownloadModel downloadmodel, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback, CustomTask customTask = null)
        {
            // Works only on local files under the application's log folder; deviceSn is used only
            // in log messages and is not looked up.
            NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，本地路径：{downloadmodel.FileFolder}");
            var token = cancelToken.Token;
            var tempFile = string.Empty;
            // Every file under this folder, recursively, goes into the archive.
            string logsFolder = CommonFolderHelper.LogFilesFolder;
            // 定义最终压缩文件名
            string finalZipPath = Path.Combine(downloadmodel.FileFolder, $"{CommonAppConfig.DefaultAppDataFolderName}_{customTask?.TaskTime.ToString("yyyyMMddHHmmss") ?? DateTime.Now.ToString("yyyyMMddHHmmss")}.zip");

            try
            {
                // Random file name in the system temp folder for the first-stage zip; any existing
                // file with that name is removed so ZipArchiveMode.Create starts empty.
                tempFile = Path.Combine(Path.GetTempPath(),
                Path.GetRandomFileName());                       // 临时压缩文件路径
                NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，临时文件目录：{tempFile}");
                // 确保临时压缩文件不存在
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，复制文件，临时文件路径：{tempFile}");
                // Paths of "_copy" duplicates made for files that could not be added directly;
                // they are deleted once the first archive is closed.
                List<string> Failedfile = new List<string>();
                // 第一步：将日志文件逐个压缩到临时压缩文件
                if (Directory.Exists(logsFolder))
                {
                    // 获取所有文件
                    string[] allFiles = Directory.GetFiles(logsFolder, "*", SearchOption.AllDirectories);
                    // Used to turn the processed-file count into a percentage, e.g. 3 of 12 files
                    // gives 25.
                    int totalFiles = allFiles.Length;
                    int processedFiles = 0;
                    using (var tempArchive = ZipFile.Open(tempFile, ZipArchiveMode.Create))
                    {
                        foreach (var file in allFiles)
                        {
                            // Cancellation is checked before each file and ends the method with
                            // false without calling requestCallback.
                            if (token.IsCancellationRequested)
                            {
                                NLogHelper.LogWarn($"下载上位机日志【{deviceSn}】压缩中操作被取消");
                                return false;
                            }
                            // Entry names are relative to the parent of the log folder, so they
                            // start with the log folder's own name. Example: for folder
                            // C:\App\Logs, the file C:\App\Logs\sub\a.log becomes the entry
                            // Logs\sub\a.log.
                            string basePath = Directory.GetParent(logsFolder)?.FullName ?? logsFolder;
                            try
                            {
                                // 计算相对路径
                                var relativePath = Path.GetRelativePath(basePath, file);
                                NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，复制文件， {file}到临时压缩文件{relativePath}");
                                // 创建条目（关键：指定relativePath作为条目名称）
                                tempArchive.CreateEntryFromFile(file, relativePath);

                                // Short yield between files; the loop itself does synchronous zip
                                // work.
                                await Task.Delay(5);
                                processedFiles++;
                                int percent = (int)((processedFiles * 1.0 / totalFiles) * 100);
                                NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，压缩进度: {percent}%");
                                progressCallback?.Invoke(CustomTaskStatus.Running, percent);

                            }
                            catch (Exception ex)
                            {
                                // Adding the file failed, for example because another process
                                // holds it open; CopyFileAndZip copies it alongside the original
                                // and adds the copy instead.
                                NLogHelper.LogWarn($"下载上位机日志,复制文件异常重试，{file}压缩过程中出现错误: ");
                                string newPath = CopyFileAndZip(file, basePath, tempArchive);
                                if (!string.IsNullOrEmpty(newPath))
                                {
                                    Failedfile.Add(newPath);
                                }
                                await Task.Delay(5);
                                processedFiles++;
                                // This branch scales the percentage by 0.4, so after a failed file
                                // the reported value is lower than in the normal branch for the
                                // same count.
                                int percent = (int)((processedFiles * 1.0 / totalFiles) * 0.4 * 100);
                                NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，复制文件异常重试，进度: {percent}%");
                                progressCallback?.Invoke(CustomTaskStatus.Running, percent);
                            }
                        }
                    }
                    // Size is computed in whole megabytes by integer division before formatting.
                    NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，复制文件，完成{tempFile}，文件大小: {(new FileInfo(tempFile).Length / 1024 / 1024):F2}MB");
                }
                else
                {
                    NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，日志文件路径不存在 {logsFolder}");
                    return false;
                }

                // 第二步：优化临时文件，压缩到最终目标文件
                if (Failedfile.Count > 0)
                {
                    foreach (var file in Failedfile)
                    {
                        FileHelper.TryDeleteFile(file);
                    }
                }
                // Second-stage zip, built by copying every entry of the first archive.
                string optimizedTempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());   // 新的优化压缩文件
                // 确保优化后的临时文件不存在
                if (File.Exists(optimizedTempFile))
                {
                    File.Delete(optimizedTempFile);
                }
                NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，压缩文件，到：{optimizedTempFile}");


                using (var optimizedArchive = ZipFile.Open(optimizedTempFile, ZipArchiveMode.Create))
                {
                    //将先前的zip拷贝到新zip
                    using (var tempStream = File.OpenRead(tempFile))
                    using (var tempArchive = new System.IO.Compression.ZipArchive(tempStream, ZipArchiveMode.Read))
                    {
                        // Entry count drives the Download-status percentage in this stage, e.g. 40
                        // of 80 entries gives 50.
                        int totalEntries = tempArchive.Entries.Count;
                        int processedEntries = 0;

                        foreach (var entry in tempArchive.Entries)
                        {
                            if (token.IsCancellationRequested)
                            {
                                NLogHelper.LogWarn($"下载上位机日志【{deviceSn}】传输中操作被取消");
                                return false;
                            }

                            // Each entry is copied by streaming its decompressed content into a
                            // new entry with the same full name, so directory structure is kept.
                            using (var sourceStream = entry.Open())
                            using (var targetStream = optimizedArchive.CreateEntry(entry.FullName).Open())
                            {
                                sourceStream.CopyTo(targetStream);
                            }

                            await Task.Delay(5);

                            processedEntries++;
                            int percent = (int)((processedEntries * 1.0 / totalEntries) * 100);
                            NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，压缩文件，进度: {percent}%");
                            progressCallback?.Invoke(CustomTaskStatus.Download, percent);
                        }
                    }
                    //将最后的zip加入zip
                    if (File.Exists(finalZipPath))
                    {
                        // If a zip already exists at the final path, it is added as a single entry
                        // under its own file name before being replaced below.
                        var zipName = Path.GetFileName(finalZipPath);

                        // 创建条目（关键：指定relativePath作为条目名称）
                        optimizedArchive.CreateEntryFromFile(finalZipPath, zipName);
                        NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，压缩文件，文件 {zipName} 到最终压缩文件");
                    }
                }

                // 第三步：将优化后的压缩文件移动到用户指定的最终位置
                if (File.Exists(finalZipPath))
                {
                    // Removed first because File.Move here does not overwrite an existing
                    // destination.
                    File.Delete(finalZipPath);
                    NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，已删除原始文件 {finalZipPath}");
                }
                // 将目标文件重命名为最终压缩文件
                File.Move(optimizedTempFile, finalZipPath);
                // The first-stage temp zip is deleted after the move; the second-stage file no
                // longer exists under its temp name.
                NLogHelper.LogInfo($"下载上位机日志【{deviceSn}】，已将临时最终压缩文件重命名为 {finalZipPath}");

                // 删除第一步生成的临时压缩文件
                File.Delete(tempFile);
                NLogHelper.LogDebug($"下载上位机日志【{deviceSn}】，已删除临时压缩文件 {tempFile}");

                // Success is reported with code 0 and no message; the outer catch reports -1 for
                // any exception thrown in these steps.
                requestCallback?.Invoke(ResultData<string>.Create(0));
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged.
                NLogHelper.LogError($"下载上位机日志【{deviceSn}】，压缩过程中出现错误: {ex.Message}");
                requestCallback?.Invoke(ResultData<string>.Create(-1));
                return false;
            }
        }

        /// <summary>
        /// Static lock, so calls to CopyFileAndZip from any instance run one at a time.
        /// </summary>
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Copies a file that could not be zipped directly to a "_copy" sibling and adds that copy
        /// to the archive. Returns the copy's path so the caller can delete it, or null when the
        /// copy fails or an exception is caught.
        /// </summary>
        private static string CopyFileAndZip(string file, string basePath, ZipArchive tempArchive)
        {
            lock (_lockObject)
            {
                try
                {
                    // A file without an extension gets ".log" on its copy, e.g. "trace" becomes
                    // "trace_copy.log" while "app.txt" becomes "app_copy.txt".
                    string extension = Path.GetExtension(file);
                    if (string.IsNullOrEmpty(extension))
                    {
                        extension = ".log";
                    }

                    string newFileName = Path.GetFileNameWithoutExtension(file);
                    string directory = Path.GetDirectoryName(file);
                    string newFilePath = "";
                    // With no directory part, the copy name is the original name plus "_copy.log",
                    // keeping any existing extension before it.
                    if (string.IsNullOrEmpty(directory))
                    {
                        newFilePath = file + "_copy.log";
                    }
                    else
                    {
                        newFilePath = Path.Combine(directory, newFileName + "_copy" + extension);
                    }
                    // Any earlier copy with the same name is removed before copying with overwrite
                    // allowed.
                    FileHelper.TryDeleteFile(newFilePath);
                    if (FileHelper.Copy(file, newFilePath, true))
                    {

                        // 计算相对路径
                        var relativePath = Path.GetRelativePath(basePath, newFilePath);
                        // 创建条目（关键：指定relativePath作为条目名称）
                        tempArchive.CreateEntryFromFile(newFilePath, relativePath);
                        return newFilePath;
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError($"{file} 压缩过程中出现错误: Copy 文件压缩失败", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// 进度显示，重复次数限制，且结果为从小到大，比如 10、20、30
        /// </summary>
        /// <param name="currentProgress">当前进度</param>
        /// <param name="progressReportCount">存储进度显示次数的字典</param>
        /// <param name="sameProgressReportMaxCount">同一个进度显示最多次数限制</param>
        /// <returns>是否可以上报进度，可以为true，不可以为false</returns>
        private bool CanReportProgress(int currentProgress, Dictionary<int, int> progressReportCount, int sameProgressReportMaxCount = 1)
        {
            // 检查当前进度是否已经记录过
            if (!progressReportCount.ContainsKey(currentProgress))
            {
                // 如果没有记录过，添加或初始化记录，次数为1
                progressReportCount[currentProgress] = 1;
                NLogHelper.LogDebug($"任务进度【{currentProgress}】进度次数【{progressReportCount[currentProgress]}】");
                return true;
            }
            else if (progressReportCount[currentProgress] < sameProgressReportMaxCount)
            {
                // Only reached when the limit is above 1; the count is raised so the same value is
                // reported at most sameProgressReportMaxCount times.
                progressReportCount[currentProgress]++;
                NLogHelper.LogDebug($"任务进度【{currentProgress}】进度次数【{progressReportCount[currentProgress]}】");
                // 同一个进度显示次数反馈
                return true;
            }
            // The value has already been reported the maximum number of times.
            return false;
        }
    }
}
