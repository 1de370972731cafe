/*
 * Drives a command-based local upgrade of one device, found by DeviceModel.Sn. Files are uploaded
 * over FTP, and their presence under /cache/ is checked by MD5 or deleted. An upgrade command that
 * names the cached file is then sent. Each command is an ObjectRequest added to that device's
 * RequestQueue from a TCP session manager; when no queue exists, the caller gets Error(3) at once
 * and nothing is sent. DeleteFile, FileIsExist and FeasibilityVerification use the main business
 * session, while SendUpgrade logs in first and then uses the settings session. Results come
 * through callbacks, except in FeasibilityVerification, which returns an awaitable Task.
 */
using System.Threading.Tasks;

using BaseComponent.Services.NetworkServices;

using Newtonsoft.Json;

using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using brireria.Core.Device.Control;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.Core.Device.Util;

namespace Brireria.Core.Device.Control.Upgrade.Local;

public class CommandUpgradeRepository : BaseRepository, IUpgradeRepository
{
    /// <summary>
    /// Prefix joined to bare file names to form the device-side path, e.g. "pkg.zip" becomes
    /// "/cache/pkg.zip"; DeleteFile, FileIsExist and SendUpgrade all build their paths this way.
    /// </summary>
    public const string FILE_PATHPRE = "/cache/";
    /// <summary>
    /// User name for the FTP login in UploadFile; the matching password comes from
    /// DeviceModel.GetFtpPassword().
    /// </summary>
    private const string FTP_NAME = "supervisor";

    public CommandUpgradeRepository(DeviceModel deviceModel) : base(deviceModel)
    {
    }

    /// <summary>
    /// Asks the device to delete /cache/ + fileName. Any reply counts as success and its body is
    /// ignored; an error reply is passed on with only its code.
    /// </summary>
    public void DeleteFile(string fileName, Action<ResultData<bool>> onResult)
    {
        FileUrl fileUrl = new FileUrl()
        {
            Url = FILE_PATHPRE + fileName
        };
        ObjectRequest<FileUrl, object> request = new ObjectRequest<FileUrl, object>(
            2,
            3,
            0,
            0,
            fileUrl,
            (object o, int c) =>
            {
                onResult?.Invoke(ResultData<bool>.Success(true));
            },
            (ErrorResult description, int errorCode) =>
            {
                onResult?.Invoke(ResultData<bool>.Error(errorCode));
            });
        // Queues are looked up per serial number; null means there is no main business session for
        // this device, so the request is never sent and onResult fires synchronously.
        RequestQueue? queue = TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(DeviceModel.Sn);
        if (queue != null)
        {
            queue.Add(request);
        }
        else
        {
            onResult?.Invoke(ResultData<bool>.Error(3, "tcp 未连接"));
        }
    }

    /// <summary>
    /// Sends the upgrade page info as the request body and turns the callback API into a Task;
    /// TrySetResult is used because it does not throw if the task has already been completed.
    /// </summary>
    public async Task<ResultData<bool>> FeasibilityVerification(string upgradePageInfo)
    {
        var tcs = new TaskCompletionSource<ResultData<bool>>();

        ResultData<bool> resultData = null!;

        ObjectRequest<object, object> request = new ObjectRequest<object, object>(
            12,
            19,
            0,
            0,
            upgradePageInfo,
            (object o, int c) =>
            {
                resultData = ResultData<bool>.Success(true);
                tcs.TrySetResult(resultData);
            },
            (ErrorResult error, int errorCode) =>
            {
                resultData = ResultData<bool>.Error(errorCode);
                tcs.TrySetResult(resultData);
            });

        RequestQueue? queue = TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(DeviceModel.Sn);
        if (queue == null)
        {
            // Returned before the request is queued, so neither callback can run for this call.
            return ResultData<bool>.Error(3, "TCP未连接");
        }
        queue.Add(request);

        // 默认30S超时
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        // Whichever finishes first wins: after 30 seconds with no reply Error(5) is returned, and
        // a later reply only completes tcs, which nothing awaits any more.
        if (await Task.WhenAny(tcs.Task, timeoutTask) == timeoutTask)
        {
            return ResultData<bool>.Error(5, "TCP请求超时");
        }
        return await tcs.Task;
    }

    /// <summary>
    /// Checks that /cache/ + fileName exists with the expected hash. Success(true) means the
    /// returned MD5 equals fileMd5 by ordinal, case-sensitive comparison, Success(false) means it
    /// differs, and a reply that is not a FileMd5 gives Error with the callback code c.
    /// </summary>
    public void FileIsExist(string fileName, string fileMd5, Action<ResultData<bool>> onResult)
    {
        FileUrl fileUrl = new FileUrl()
        {
            Url = FILE_PATHPRE + fileName
        };
        ObjectRequest<FileUrl, FileMd5> request = new ObjectRequest<FileUrl, FileMd5>(
            2,
            5,
            1,
            0,
            fileUrl,
            new Action<object?, int>((object? o, int c) =>
            {
                if (o is FileMd5 fileRespons)
                {
                    if (fileRespons.Md5 == fileMd5)
                    {
                        onResult?.Invoke(ResultData<bool>.Success(true));
                    }
                    else
                    {
                        onResult?.Invoke(ResultData<bool>.Success(false));
                    }
                }
                else
                {
                    onResult?.Invoke(ResultData<bool>.Error(c));
                }
            }),
            (ErrorResult description, int errorCode) =>
            {
                onResult?.Invoke(ResultData<bool>.Error(errorCode));
            });
        RequestQueue? queue = TcpManager.Instance.MainBusinessSessionManager.GetRequestQueue(DeviceModel.Sn);
        if (queue != null)
        {
            queue.Add(request);
        }
        else
        {
            onResult?.Invoke(ResultData<bool>.Error(3, "tcp 未连接"));
        }
    }

    /// <summary>
    /// Logs in to the settings channel, then sends the upgrade command carrying upgradeParameter
    /// with task appended. CommandLogin returns its result directly, so the login is settled before
    /// anything is queued.
    /// </summary>
    public void SendUpgrade(UpgradeParameter upgradeParameter, UpgradeTask task, Action<ResultData<bool>> onResult)
    {
        // An empty password is reported with the same Error(3) as a missing connection; only the
        // log tells the two cases apart.
        if (string.IsNullOrWhiteSpace(DeviceModel.Password))
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} 密码为空");
            onResult?.Invoke(ResultData<bool>.Error(3, "tcp 未连接"));
            return;
        }
        CommodAuthRespository commodAuthRespository = new CommodAuthRespository(DeviceModel);
        var authResult = commodAuthRespository.CommandLogin(DeviceModel.Password, "admin", LoginType.Setting);
        // Login counts only if the call succeeded and the reply has both logined and validition
        // set; a reply that refuses login gives code 10001, and a failed call gives 3.
        if (!authResult.IsSuccess || authResult.Data == null || !(authResult.Data.logined && authResult.Data.validition))
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} tcp setting 登陆失败 {authResult.Code} {authResult.OriginalData}");
            onResult?.Invoke(ResultData<bool>.Error(authResult.IsSuccess ? 10001 : 3, "tcp setting 登陆失败"));
            return;
        }
        NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} tcp setting 登陆成功 发送升级指令");
        // Changes the caller's objects: SourcePath gets the /cache/ prefix and the task is
        // appended to Tasks, so reusing the same objects in a second call prefixes twice and adds
        // the task twice.
        task.SourcePath = FILE_PATHPRE + task.SourcePath;
        upgradeParameter.Tasks.Add(task);
        // The reply path, the error path and the 15 s timer each check and set this flag before
        // reporting, so later paths stay silent.
        bool isResult = false;
        ObjectRequest<UpgradeParameter, object> request = new ObjectRequest<UpgradeParameter, object>(
            12,
            8,
            0,
            0,
            upgradeParameter,
            (object o, int c) =>
            {
                if (!isResult)
                {
                    isResult = true;
                    onResult?.Invoke(ResultData<bool>.Success(true));
                }
            },
            (ErrorResult description, int errorCode) =>
            {
                if (!isResult)
                {
                    isResult = true;
                    // Error code 4 is reported as Success(true), like a normal reply; any other
                    // code is passed on with the device's description.
                    if (errorCode == 4)
                    {
                        onResult?.Invoke(ResultData<bool>.Success(true));
                    }
                    else
                    {
                        onResult?.Invoke(ResultData<bool>.Error(errorCode, description.errorDiscription));
                    }
                }
            });
        // Unlike the other commands in this class, this one goes through SyssetSessionManager
        // rather than the main business session.
        RequestQueue? queue = TcpManager.Instance.SyssetSessionManager.GetRequestQueue(DeviceModel.Sn);

        if (queue != null)
        {
            queue.Add(request);
        }
        else
        {
            // Set before reporting so that the timer below stays silent, although the timer is
            // still started.
            isResult = true;
            onResult?.Invoke(ResultData<bool>.Error(3, "setting tcp 未连接"));
        }

        // Fallback timer: after 15 s with no outcome, the caller gets Success(false), which
        // differs from both a success and an Error. Thread.Sleep holds a pool thread for the whole
        // wait.
        Task.Run(() =>
        {
            Thread.Sleep(15000);
            if (!isResult)
            {
                isResult = true;
                NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} 发送升级命令超时");
                onResult?.Invoke(ResultData<bool>.Success(false));
            }
        });
    }

    /// <summary>
    /// Uploads localPath to the device over FTP as fileName, using port DeviceModel.SyssetFtpPort;
    /// progress is forwarded as (nowSize, totalSize). onResult and onProgress must not be null
    /// here.
    /// </summary>
    public void UploadFile(string fileName, string localPath, Action<ResultData<bool>> onResult, Action<long, long> onProgress)
    {
        string ftpPassword = DeviceModel.GetFtpPassword();
        if (string.IsNullOrWhiteSpace(ftpPassword))
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} {fileName} {localPath} 未设置ftp密码");
            onResult.Invoke(ResultData<bool>.Error(3, "未设置ftp密码"));
            return;
        }
        FtpManager curlHelper = new FtpManager(DeviceModel.IpAddress, DeviceModel.SyssetFtpPort, FTP_NAME, ftpPassword);
        NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} UploadFile {DeviceModel.IpAddress} {DeviceModel.SyssetFtpPort} {localPath} {FTP_NAME}");
        // InitCurl must come before ConnectCurl and the upload; the helper is closed only in the
        // completion callback.
        curlHelper.InitCurl();
        curlHelper.ConnectCurl(20, 6000);
        curlHelper.UploadFileForCurlAsync(localPath, fileName, (long nowSize, long totalSize) =>
        {
            onProgress.Invoke(nowSize, totalSize);
        },
        (int errorCode, object errorInfo) =>
        {
            // The connection is closed before reporting, on success and on failure alike;
            // errorCode 0 is the only value treated as success.
            curlHelper.CloseCurl();
            curlHelper = null!;
            if (errorCode == 0)
            {
                // A completed upload reports Success(true).
                onResult.Invoke(ResultData<bool>.Success(true));
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UI, $"{DeviceModel.Sn} error {fileName} {localPath} {errorCode} {errorInfo}");
                onResult.Invoke(ResultData<bool>.Error(errorCode, errorInfo.ToString()));
            }
        });
    }
}

/// <summary>
/// JSON body {"url": ...} sent by DeleteFile and FileIsExist.
/// </summary>
internal class FileUrl
{
    [JsonProperty("url")]
    public string Url;
}

/// <summary>
/// Reply body of FileIsExist; its md5 field is compared with the expected hash.
/// </summary>
internal class FileMd5
{
    [JsonProperty("md5")]
    public string Md5;
}
