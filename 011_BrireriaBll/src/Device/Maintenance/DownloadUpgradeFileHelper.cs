/*
 * Downloads upgrade packages to disk through one shared instance and reports progress and results
 * through the OnDownloadComplete event, keyed by local path. StartDownload registers the path, so
 * a second request for it is ignored until the first finishes. It then either reports an existing
 * file as done or downloads into a temporary file. Code 512 triggers a retry, and a successful
 * download is checked against the expected MD5 and renamed into place before Success is raised.
 * Every final outcome clears the path's entry.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Upgrade;
using brireria.Core.Device.Protocol;
using System.Collections.Concurrent;

namespace Brireria.Bll.Device.Maintenance
{
    /// <summary>
    /// 下载升级文件帮助类（使用单例模式）
    /// </summary>
    public class DownloadUpgradeFileHelper
    {
        private static DownloadUpgradeFileHelper _instance;
        /// <summary>
        /// In-flight downloads keyed by local path. An entry lives from StartDownload until the
        /// final success or failure, across retries.
        /// </summary>
        private ConcurrentDictionary<string, DownloadRequest> _downloadTasks = new();

        //线程安全
        private static readonly object InstanceLock = new object();

        // 私有构造函数防止外部实例化
        private DownloadUpgradeFileHelper() { }

        public static DownloadUpgradeFileHelper Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                // 双重检查锁保证线程安全
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new DownloadUpgradeFileHelper();
                    }
                }
                return _instance;
            }
        }
        public delegate void DownloadCallback(string loaclPath, DownloadType downloadType, TransferringResult? transferringResult = null);
        public event DownloadCallback OnDownloadComplete;

        public void StartDownload(string localPath, DownloadRequest downloadRequest)
        {
            // A path that is already downloading is ignored without raising any event.
            if (_downloadTasks.TryAdd(localPath, downloadRequest) == false)
            {
                return;
            }
            if (!FileHelper.IsExistFile(localPath))
            {
                Download(localPath, downloadRequest);
            }
            else
            {
                // An existing file counts as success at once, with no MD5 check.
                OnDownloadComplete?.Invoke(localPath, DownloadType.Success);
                _downloadTasks.Remove(localPath, out _);
            }
        }

        private void Download(string localPath, DownloadRequest downloadRequest, int tryCount = 0)
        {
            // Data goes to a _temp sibling that is cleared first, so a partial download never sits
            // at the final path.
            var localPathTemp = FileHelper.AddSuffix(localPath, "_temp");
            FileHelper.DeleteFile(localPathTemp);
            NLogHelper.LogInfo(LogModuleType.UpgradeScript, "文件下载路径:" + downloadRequest.Url + " " + localPathTemp);
            HttpsProtocol.Instance.DownloadAsync<string>((res) =>
            {
                // Code 512 retries: tryCount becomes 1 and then 2 for the second and third
                // attempts. A third 512 makes it 3, fails the test and falls through to the normal
                // result handling, so there are at most three attempts.
                if (res.Code == 512 && ++tryCount < 3)
                {
                    Download(localPath, downloadRequest, tryCount);
                }
                else
                {
                    if (res.IsSuccess)
                    {
                        DownloadSuccess(localPath, downloadRequest, localPathTemp);
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.UpgradeScript, $"文件下载失败:{localPathTemp} {res.Code}");
                        OnDownloadComplete?.Invoke(localPath, DownloadType.Failed);
                    }
                    _downloadTasks.Remove(localPath, out _);
                }
            }, downloadRequest.Url, null, localPathTemp, string.Empty, (transferred, total) =>
            {
                // Progress goes out through the same event as Transferring, carrying the total and
                // transferred counts.
                OnDownloadComplete?.Invoke(localPath, DownloadType.Transferring, new TransferringResult(total, transferred));
            });
        }

        private void DownloadSuccess(string localPath, DownloadRequest downloadRequest, string localPathTemp)
        {
            // The temp file's MD5 must equal the request's. The rename target is
            // downloadRequest.LocalPath, while events keep using the localPath key.
            var fileMd5 = FileManager.GetMD5WithFilePath(localPathTemp, false);
            // On a checksum mismatch or a failed rename a log is written, the temporary file is
            // deleted and a failure event is raised.
            if (downloadRequest.MD5 == fileMd5)
            {
                // 重命名路径
                if (FileHelper.RenameFile(localPathTemp, downloadRequest.LocalPath))
                {
                    OnDownloadComplete?.Invoke(localPath, DownloadType.Success);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.UpgradeScript, "重命名文件失败:" + localPathTemp);
                    FileHelper.DeleteFile(localPathTemp);
                    OnDownloadComplete?.Invoke(localPath, DownloadType.Failed);
                }
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UpgradeScript, "文件MD5不一致:" + localPathTemp);
                FileHelper.DeleteFile(localPathTemp);
                OnDownloadComplete?.Invoke(localPath, DownloadType.Failed);
            }
        }
    }
}
