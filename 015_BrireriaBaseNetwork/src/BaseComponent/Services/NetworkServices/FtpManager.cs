/*
 * Wraps libcurl's easy interface, reached through CurlDll, to upload, download, list and delete
 * files on one FTP server whose address, port and login are fixed at construction. Two styles sit
 * side by side. A long-lived handle in _curl is created by InitCurl and configured by ConnectCurl,
 * and DownloadFileForCurl, the UploadFileForCurl pair, GetFtpDirectoryList, DeleteFile and
 * DeleteDirectory all reuse it. GetFtpFileList, DeleteFtpFile, DownloadFtpFile and UploadFileToFtp
 * each create, configure and clean up a handle of their own. Easy-handle options persist between
 * transfers, so methods on the shared handle either set back the options they change or rebuild
 * the handle through ResetCurlConnection. Progress targets, cancel flags and the listing buffer
 * are instance fields that the shared-handle callbacks read and write, while local files are
 * opened through FileUtil's C-style stream calls and handed to libcurl as callback user data.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Ftp;
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BaseComponent.Services.NetworkServices
{
    public class FtpManager
    {
        /// <summary>
        /// Shared easy handle, zero until InitCurl succeeds; the shared-handle methods pass it
        /// straight to libcurl, so InitCurl and ConnectCurl are expected to have run before any of
        /// them.
        /// </summary>
        private IntPtr _curl;
        private readonly string _ip;
        private readonly int _port;
        private readonly string _username;
        private readonly string _password;
        /// <summary>
        /// Progress targets for the shared handle: CurlProgressCallback forwards upload figures to
        /// _sentProgressCallback and download figures to _receivedProgressCallback, and each stays
        /// set until a later transfer replaces it.
        /// </summary>
        private System.Action<long, long> _sentProgressCallback;
        private System.Action<long, long> _receivedProgressCallback;
        /// <summary>
        /// Result callback saved by the last UploadFileForCurlAsync call; UploadFileForCurl also
        /// reports a local open failure through it.
        /// </summary>
        private Action<int, object> _curlCallback;
        /// <summary>
        /// Total download size last reported to CurlProgressCallback, compared with the written
        /// file's length once DownloadFileForCurl finishes.
        /// </summary>
        long _downloadAllSize = 0;
        /// <summary>
        /// These delegates are created once in the constructor and held for the object's lifetime,
        /// so the garbage collector cannot reclaim them while libcurl holds function pointers to
        /// them on the shared handle.
        /// </summary>
        private readonly CurlDll._CurlProgressCallback _CurlProgressCallback;
        private readonly CurlDll._CurlDataCallback _CurlWriteDataCallback;
        private readonly CurlDll._CurlDataCallback _CurlReadDataCallback;
        /// <summary>
        /// Created on first use by GetFtpDirectoryList and then kept, for the same lifetime reason
        /// as the readonly delegates above.
        /// </summary>
        private CurlDll._CurlDataCallback _CurlDirectoryListCallback;
        /// <summary>
        /// Cancel flags checked by the data callbacks on every chunk; each transfer method clears
        /// its flag before it starts, so a cancel only stops the transfer that is running.
        /// </summary>
        private bool _cancelDownload = false;
        private bool _cancelUpload = false;
        public static readonly List<CurlCode> DeleteFileSuccessCodes = [CurlCode.Ok,
            CurlCode.FileNotExist,CurlCode.FtpAccessDenied];
        /// <summary>
        /// libcurl requires an error buffer of at least this many bytes; DeleteFile,
        /// DeleteDirectory and DeleteFtpFile size their buffers with it.
        /// </summary>
        private const int CURL_ERROR_SIZE = 256;

        /// <summary>
        /// Only stores the connection details and binds the callbacks; no handle exists until
        /// InitCurl runs.
        /// </summary>
        public FtpManager(string ip, int port, string username, string password)
        {
            _ip = ip;
            _port = port;
            _username = username;
            _password = password;

            _CurlProgressCallback = CurlProgressCallback;
            _CurlWriteDataCallback = CurlWriteDataCallback;
            _CurlReadDataCallback = CurlReadDataCallback;
        }

        /// <summary>
        /// Creates the shared handle, logging and returning false when libcurl cannot allocate one;
        /// ConnectCurl has to follow before the handle is used for transfers.
        /// </summary>
        public bool InitCurl()
        {
            _curl = CurlDll.curl_easy_init();
            if (_curl == IntPtr.Zero)
            {
                NLogHelper.LogInfo(LogModuleType.Export, "curl创建失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the shared handle's base options without contacting the server, which is why it
        /// always returns true; the first network traffic happens at the next curl_easy_perform.
        /// Both timeouts are in seconds, so the default transfer limit is 6000 seconds.
        /// </summary>
        public bool ConnectCurl(long connectTimeout = 20, long transferTimeout = 6000)
        {
            // This URL points at the server root; every transfer method replaces it with its own
            // target URL before performing.
            string url = $"ftp://{_ip}:{_port}";
            string userInfo = _username + ":" + _password;
            CurlDll.curl_easy_setopt(_curl, CurlOption.UserPwd, Encoding.UTF8.GetBytes(userInfo));
            CurlDll.curl_easy_setopt(_curl, CurlOption.Url, Encoding.UTF8.GetBytes(url));
            CurlDll.curl_easy_setopt(_curl, CurlOption.Verbose, 1L);
            CurlDll.curl_easy_setopt(_curl, CurlOption.ConnectTimeout, connectTimeout);
            // Together with LowSpeedLimit below, a transfer averaging under 5 bytes per second for
            // 10 seconds is aborted as a timeout.
            CurlDll.curl_easy_setopt(_curl, CurlOption.LowSpeedTime, 10L);
            CurlDll.curl_easy_setopt(_curl, CurlOption.LowSpeedLimit, 5L);
            CurlDll.curl_easy_setopt(_curl, CurlOption.Timeout, transferTimeout);
            // Zero turns progress calls on, which CurlProgressCallback needs both for progress
            // reports and for the total that DownloadFileForCurl checks sizes against.
            CurlDll.curl_easy_setopt(_curl, CurlOption.NoProgress, new IntPtr(0));
            // NoSignal keeps libcurl from using signals for its timeouts, which libcurl asks for
            // when handles are used from several threads, as the thread-pool methods here do.
            CurlDll.curl_easy_setopt(_curl, CurlOption.NoSignal, 1L);
            // Uploads to a path whose folders are missing make libcurl create them;
            // DeleteDirectory switches this off, and the handle reset puts it back.
            CurlDll.curl_easy_setopt(_curl, CurlOption.FtpCreateMissingDirs, 1L);
            // With append off, an upload replaces an existing remote file instead of adding to its
            // end.
            CurlDll.curl_easy_setopt(_curl, CurlOption.FtpAppend, 0L);
            return true;
        }

        /// <summary>
        /// Frees the shared handle; InitCurl and ConnectCurl have to run again before the shared
        /// handle is used for another transfer.
        /// </summary>
        public void CloseCurl()
        {
            if (_curl != IntPtr.Zero)
            {
                CurlDll.curl_easy_cleanup(_curl);
            }
        }

        /// <summary>
        /// Called by libcurl during shared-handle transfers with the bytes moved so far and the
        /// expected totals; returning 0 lets the transfer go on, while a non-zero value would abort
        /// it.
        /// </summary>
        int CurlProgressCallback(IntPtr extraData, long dlTotal, long dlNow, long ulTotal, long ulNow)
        {
            _receivedProgressCallback?.Invoke(dlNow, dlTotal);
            // Overwritten on every tick, so after a download ends it holds the final total the
            // server announced, for example 1048576 for a 1 MiB file.
            _downloadAllSize = dlTotal;
            _sentProgressCallback?.Invoke(ulNow, ulTotal);
            return 0;
        }

        /// <summary>
        /// Writes each received chunk of sz times nmemb bytes to the FILE handle set as WriteData.
        /// After CancelDownload it returns 0, which libcurl treats as a write error, so the
        /// transfer aborts at the next chunk.
        /// </summary>
        long CurlWriteDataCallback(IntPtr ptr, int sz, int nmemb, IntPtr userdata)
        {
            if (_cancelDownload)
            {
                return 0;
            }
            FileUtil.fwrite(ptr, sz, nmemb, userdata);
            return sz * nmemb;
        }

        /// <summary>
        /// Takes effect at the next chunk libcurl hands to the write callback; DownloadFileForCurl
        /// clears the flag at its start, so a cancel made while no download runs does not carry
        /// over.
        /// </summary>
        public void CancelDownload()
        {
            _cancelDownload = true;
        }

        /// <summary>
        /// Fills libcurl's upload buffer from the FILE handle set as ReadData, passing fread's
        /// result back as this chunk's byte count. Returning 0 tells libcurl no data is left, so
        /// after CancelUpload the upload ends at the next chunk.
        /// </summary>
        long CurlReadDataCallback(IntPtr ptr, int sz, int nmemb, IntPtr userdata)
        {
            if (_cancelUpload)
            {
                return 0;
            }
            return FileUtil.fread(ptr, sz, nmemb, userdata);
        }

        /// <summary>
        /// Same timing as CancelDownload: it acts on the next read and is cleared again when the
        /// next upload starts.
        /// </summary>
        public void CancelUpload()
        {
            _cancelUpload = true;
        }

        /// <summary>
        /// Downloads romatePath from the configured server into localPath over the shared handle
        /// and returns libcurl's result, with two codes of its own: PartialFile when the local file
        /// cannot be opened, and UnsupportedProtocol after an exception or a size mismatch.
        /// progressCallback receives bytes received and total bytes.
        /// </summary>
        public CurlCode DownloadFileForCurl(string localPath, string romatePath, System.Action<long, long> progressCallback)
        {
            _cancelDownload = false;
            // Backslashes become forward slashes before the C runtime opens the file, and "wb"
            // truncates any existing file.
            IntPtr localFileHandle = FileUtil.fopen(localPath.Replace("\\", "/"), "wb");
            if (localFileHandle == IntPtr.Zero)
            {
                NLogHelper.LogInfo(LogModuleType.Export, "DownloadFileForCurl open fail " + localPath);
                // No transfer is attempted on this path, and nothing is sent to the progress
                // callback.
                return CurlCode.PartialFile;
            }
            string url = GetFtpUrl(romatePath);
            try
            {
                // Stored in a field because libcurl calls CurlProgressCallback, which forwards
                // from this field, not the passed delegate.
                _receivedProgressCallback = progressCallback;
                CurlDll.curl_easy_setopt(_curl, CurlOption.Url, Encoding.UTF8.GetBytes(url));
                // WriteData is the user data libcurl passes to CurlWriteDataCallback, so every
                // chunk lands in this local file.
                CurlDll.curl_easy_setopt(_curl, CurlOption.WriteData, localFileHandle);
                CurlDll.curl_easy_setopt(_curl, CurlOption.WriteFunction, _CurlWriteDataCallback);
                CurlDll.curl_easy_setopt(_curl, CurlOption.CURLOPT_XFERINFOFUNCTION, _CurlProgressCallback);
                // Blocks until the transfer finishes, fails or is cancelled; a cancel comes back
                // here as a write error.
                CurlCode res = CurlDll.curl_easy_perform(_curl);
                if (res != CurlCode.Ok)
                {
                    NLogHelper.LogInfo(LogModuleType.Export, $"DownloadFileForCurl error {url} {res}");
                }
                FileUtil.fclose(localFileHandle);
                // The handle is cleared after closing so the finally block does not close it a
                // second time, and the shared curl handle no longer points at the closed file.
                localFileHandle = IntPtr.Zero;
                CurlDll.curl_easy_setopt(_curl, CurlOption.WriteData, IntPtr.Zero);
                FileInfo localFile = new FileInfo(localPath);
                // Compares against the last total from the progress callback: with 2048 reported
                // and 2048 bytes on disk the result is kept, while 1500 bytes on disk, as after a
                // cancel or an interrupted transfer, deletes the file and returns
                // UnsupportedProtocol.
                if (localFile.Length != _downloadAllSize)
                {
                    res = CurlCode.UnsupportedProtocol;
                    localFile.Delete();
                }
                return res;
            }
            catch (Exception ec)
            {
                NLogHelper.LogError(LogModuleType.Export, "DownloadFileForCurl Exception", ec);
                return CurlCode.UnsupportedProtocol;
            }
            finally
            {
                // A non-zero handle reaches this point only when an exception fired before the
                // close in the try block.
                if (localFileHandle != IntPtr.Zero)
                {
                    FileUtil.fclose(localFileHandle);
                }
            }
        }

        //上传文件使用的curl
        public CurlCode UploadFileForCurl(string localPath, string romatePath, System.Action<long, long> progressCallback)
        {
            // Uploads localPath to romatePath on the shared handle and returns libcurl's result,
            // or UnsupportedProtocol when the file cannot be opened or an exception occurs.
            // Clearing the flag first keeps an earlier CancelUpload from stopping this upload.
            _cancelUpload = false;
            NLogHelper.LogInfo(LogModuleType.Export, "UploadFileForCurl " + localPath + " " + romatePath);
            IntPtr localFileHandle = FileUtil.fopen(localPath, "rb");
            if (localFileHandle == IntPtr.Zero)
            {
                NLogHelper.LogInfo(LogModuleType.Export, "UploadFileForCurl open fail " + localPath);
                // Reports through the callback saved by the last UploadFileForCurlAsync call, if
                // there was one, while the return value carries UnsupportedProtocol.
                _curlCallback?.Invoke(1, "File open fail");
                return CurlCode.UnsupportedProtocol;
            }
            try
            {
                _sentProgressCallback = progressCallback;

                string url = GetFtpUrl(romatePath);
                CurlDll.curl_easy_setopt(_curl, CurlOption.Url, Encoding.UTF8.GetBytes(url));
                // Upload mode makes the next perform send data from the read callback instead of
                // fetching; the finally block turns it off again.
                CurlDll.curl_easy_setopt(_curl, CurlOption.Upload, 1L);
                CurlDll.curl_easy_setopt(_curl, CurlOption.ReadFunction, _CurlReadDataCallback);
                CurlDll.curl_easy_setopt(_curl, CurlOption.ReadData, localFileHandle);
                CurlDll.curl_easy_setopt(_curl, CurlOption.CURLOPT_XFERINFOFUNCTION, _CurlProgressCallback);

                CurlCode res = CurlDll.curl_easy_perform(_curl);
                if (res != CurlCode.Ok)
                {
                    NLogHelper.LogInfo(LogModuleType.Export, $"UploadFileForCurl error {url} {res}");
                }
                return res;
            }
            catch (Exception ec)
            {
                NLogHelper.LogError(LogModuleType.Export, "UploadFileForCurl Exception", ec);
                return CurlCode.UnsupportedProtocol;
            }
            finally
            {
                FileUtil.fclose(localFileHandle);
                // The shared handle is set back from upload, so the next download, listing or
                // delete on it does not send the closed file instead.
                CurlDll.curl_easy_setopt(_curl, CurlOption.Upload, 0L);
            }
        }

        /// <summary>
        /// Returns at once and runs the upload on a thread-pool task over the shared handle,
        /// reporting the outcome only through curlCallback: 1 and a message when the file cannot be
        /// opened or an exception occurs, otherwise the numeric CurlCode and its name.
        /// </summary>
        public void UploadFileForCurlAsync(string localPath, string romatePath, System.Action<long, long> progressCallback,
            Action<int, object> curlCallback)
        {
            // The task is not returned, so callers cannot await it; completion is known only
            // through curlCallback.
            _ = Task.Run(() =>
            {
                _cancelUpload = false;
                IntPtr localFileHandle = FileUtil.fopen(localPath, "rb");
                if (localFileHandle == IntPtr.Zero)
                {
                    NLogHelper.LogInfo(LogModuleType.Export, "UploadFileForCurlAsync: fopen " + localPath + " failed.");
                    curlCallback?.Invoke(1, "File open fail");
                    return;
                }
                try
                {
                    _sentProgressCallback = progressCallback;
                    _curlCallback = curlCallback;

                    string url = GetFtpUrl(romatePath);
                    CurlDll.curl_easy_setopt(_curl, CurlOption.Url, Encoding.UTF8.GetBytes(url));
                    CurlDll.curl_easy_setopt(_curl, CurlOption.Upload, 1L);
                    CurlDll.curl_easy_setopt(_curl, CurlOption.ReadFunction, _CurlReadDataCallback);
                    CurlDll.curl_easy_setopt(_curl, CurlOption.ReadData, localFileHandle);
                    CurlDll.curl_easy_setopt(_curl, CurlOption.CURLOPT_XFERINFOFUNCTION, _CurlProgressCallback);

                    CurlCode res = CurlDll.curl_easy_perform(_curl);
                    // Invoked on the thread-pool thread, before the failure, if any, is logged.
                    _curlCallback?.Invoke((int)res, res.ToString());
                    if (res != CurlCode.Ok)
                    {
                        NLogHelper.LogInfo(LogModuleType.Export, $"UploadFileForCurlAsync error {url} {res}");
                    }
                    return;
                }
                catch (Exception ec)
                {
                    NLogHelper.LogError(LogModuleType.Export, "UploadFileForCurlAsync Exception", ec);
                    _curlCallback?.Invoke(1, "Upload fail");
                    return;
                }
                finally
                {
                    FileUtil.fclose(localFileHandle);
                    // Resetting upload mode keeps the shared handle ready for a later download or
                    // listing.
                    CurlDll.curl_easy_setopt(_curl, CurlOption.Upload, 0L);
                }
            });
        }

        /// <summary>
        /// Lists names in a remote directory on a handle of its own and returns only those ending
        /// in ".cfg". An empty list comes back when the handle cannot be created or the request
        /// fails. Exceptions are not caught here and reach the caller after the handle is cleaned
        /// up. ftpUrl goes to libcurl unchanged, not built from the stored address.
        /// </summary>
        public List<string> GetFtpFileList(string ftpUrl)
        {
            var fileList = new List<string>();

            // The write callback below decodes each chunk libcurl delivers and appends it here.
            string responseData = string.Empty;

            // 初始化 cURL
            IntPtr ptrCurl = CurlDll.curl_easy_init();
            // A separate handle keeps this listing independent of whatever options are left on
            // _curl.
            if (ptrCurl == IntPtr.Zero)
            {
                // 初始化失败
                NLogHelper.LogError("Failed to initialize _curl");
                return fileList;
            }

            // The delegate handed to libcurl is held until the handle is cleaned up, so the GC
            // cannot free it while libcurl still calls it.
            CurlDll._CurlGenericCallback writeCallback = null;
            try
            {
                // 设置 FTP URL
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.Url, ftpUrl);

                if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                {
                    // 设置用户名和密码（如果需要）
                    string userInfo = _username + ":" + _password;
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.UserPwd, userInfo);
                }

                // 列出 FTP 目录内容
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.FtpListOnly, true);

                // 设置主响应写入回调
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.WriteFunction, writeCallback = new CurlDll._CurlGenericCallback((buffer, size, nmemb, userdata) =>
                {
                    // Returning the full chunk length tells libcurl the data was consumed; any
                    // other count would abort the transfer.
                    int length = size * nmemb;
                    byte[] data = new byte[length];
                    Marshal.Copy(buffer, data, 0, length);
                    responseData += Encoding.UTF8.GetString(data);
                    return length;
                }));

                // 执行 FTP 请求
                CurlCode res = CurlDll.curl_easy_perform(ptrCurl);

                // On success the text is split on CR and LF with empty entries dropped, so
                // "a.cfg\r\nb.txt\r\n" yields a.cfg and b.txt, and the suffix filter keeps only
                // a.cfg; the match is case-sensitive, so A.CFG is dropped.
                if (res != CurlCode.Ok)
                {
                    NLogHelper.LogError("FTP list failed: " + res.ToString());
                    return fileList; // 返回空列表
                }

                // 解析响应数据
                fileList = responseData.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries).ToList();

                // 过滤出以 ".cfg" 结尾的文件
                fileList = fileList.Where(file => file.EndsWith(".cfg")).ToList();
            }
            finally
            {
                // 清理 cURL 句柄
                CurlDll.curl_easy_cleanup(ptrCurl);
                GC.KeepAlive(writeCallback);
            }

            return fileList;
        }

        /// <summary>
        /// 删除指定FTP地址的文件
        /// </summary>
        /// <param name="ftpUrlPath">FTP目录地址，格式如：ftp://host.example/path/to/</param>
        /// <param name="name">文件名</param>
        /// <returns>删除操作的成功状态</returns>
        public bool DeleteFtpFile(string ftpUrlPath, string name)
        {
            // Deletes ftpUrlPath plus name by sending a DELE command on a fresh handle and reports
            // success as a bool; every failure, including a URL that Uri cannot parse, is logged
            // and returns false.
            NLogHelper.LogDebug("尝试删除FTP文件: " + ftpUrlPath + name);

            // Concatenation turns null into an empty string, so this rejects only the case where
            // both arguments are null or empty.
            if (string.IsNullOrEmpty(ftpUrlPath + name))
            {
                NLogHelper.LogError("FTP URL不能为空");
                return false;
            }

            IntPtr curl = IntPtr.Zero;
            bool success = false;
            // The delegate handed to libcurl is held until the handle is cleaned up, so the GC
            // cannot free it while libcurl still calls it.
            CurlDll._CurlDebugCallback debugCallback = null;

            try
            {
                // 1. 初始化libcurl
                curl = CurlDll.curl_easy_init();
                if (curl == IntPtr.Zero)
                {
                    NLogHelper.LogError("无法初始化cURL");
                    return false;
                }

                // 2. 设置FTP URL
                CurlCode result = CurlDll.curl_easy_setopt(curl, CurlOption.Url, ftpUrlPath);
                if (result != CurlCode.Ok)
                {
                    NLogHelper.LogError($"设置URL失败，错误码: {result}");
                    return false;
                }

                // 3. 设置认证信息（如果需要）
                if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                {
                    string userInfo = _username + ":" + _password;
                    result = CurlDll.curl_easy_setopt(curl, CurlOption.UserPwd, userInfo);
                    if (result != CurlCode.Ok)
                    {
                        NLogHelper.LogError($"设置用户认证失败，错误码: {result}");
                        return false;
                    }

                    NLogHelper.LogDebug("已设置认证信息 for " + _username);
                }
                else
                {
                    NLogHelper.LogDebug("未提供用户名/密码，使用匿名访问");
                }

                // 4. 设置调试选项
                CurlDll.curl_easy_setopt(curl, CurlOption.Verbose, 1);
                // The debug callback receives libcurl's protocol trace; lines starting with PASS
                // carry the FTP password and are dropped, and all others are logged at debug
                // level. Returning 0 is what libcurl expects from this callback.
                CurlDll.curl_easy_setopt(curl, CurlOption.DebugFunction, debugCallback = new CurlDll._CurlDebugCallback((ptrCurl, infoType, message, size, ptrUserData) =>
                {
                    if (message != null && message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
                    {
                        return 0;
                    }
                    NLogHelper.LogDebug("Debug: " + message);
                    return 0;
                }));

                // 5. 设置缓冲区用于捕获错误
                byte[] errorBuffer = new byte[CURL_ERROR_SIZE];
                // On failure libcurl writes a NUL-terminated message into this buffer; the unused
                // tail stays zero, and the TrimEnd below removes it.
                CurlDll.curl_easy_setopt(curl, CurlOption.ErrorBuffer, errorBuffer);

                // 6. 解析FTP URL，提取文件路径
                Uri uri = new Uri(ftpUrlPath);
                string deleteCommand = $"DELE {uri.AbsolutePath}{name}";

                // 7. 创建命令队列
                IntPtr headerList = CurlDll.curl_slist_append(IntPtr.Zero, Encoding.UTF8.GetBytes(deleteCommand));
                // Quote commands are sent after login and before libcurl's own step for the URL,
                // so the DELE runs even though the URL names a directory.
                CurlDll.curl_easy_setopt(curl, CurlOption.Quote, headerList);

                // 8. 执行删除操作
                CurlCode res = CurlDll.curl_easy_perform(curl);
                if (res != CurlCode.Ok)
                {
                    // 如果cURL操作失败，提供详细的错误信息
                    string errorMsg = Encoding.UTF8.GetString(errorBuffer).TrimEnd('\0');
                    NLogHelper.LogError($"FTP删除失败: {res}, 错误: {errorMsg}");
                    return false;
                }

                success = true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("删除FTP文件时发生异常: " + ex.Message, ex);
                success = false;
            }
            finally
            {
                // 清理资源
                if (curl != IntPtr.Zero)
                {
                    CurlDll.curl_easy_cleanup(curl);
                }
                GC.KeepAlive(debugCallback);
            }

            return success;
        }

        /// <summary>
        /// Downloads a file given by a full FTP URL into localSavePath on a handle of its own,
        /// returning true only when libcurl reports Ok. Unlike DownloadFileForCurl, it does not
        /// compare sizes, does not react to CancelDownload, and caps the whole transfer with the
        /// timeout set below.
        /// </summary>
        public bool DownloadFtpFile(string localSavePath, string remoteFilePath, System.Action<long, long> progressCallback = null)
        {
            IntPtr ptrCurl = CurlDll.curl_easy_init(); // 直接创建独立句柄
            if (ptrCurl == IntPtr.Zero)
            {
                NLogHelper.LogError("Failed to initialize _curl");
                return false;
            }

            // The delegates handed to libcurl are held until the handle is cleaned up, so the GC
            // cannot free them while libcurl still calls them.
            CurlDll._CurlGenericCallback writeCallback = null;
            CurlDll._CurlProgressCallback xferInfoCallback = null;
            try
            {
                // 解析 URI
                Uri uri = new Uri(remoteFilePath);
                // Uri throws on malformed input and nothing here catches it, though the outer
                // finally still cleans up the handle; AbsoluteUri also percent-encodes characters
                // such as spaces.
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.Url, uri.AbsoluteUri);

                // 设置认证（仅在需要时设置）
                if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                {
                    string userInfo = _username + ":" + _password;
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.UserPwd, userInfo);
                }

                // 创建本地文件
                IntPtr localFileHandle = FileUtil.fopen(localSavePath.Replace("\\", "/"), "wb"); // "wb" 模式确保是二进制写入
                // Returning here still runs the outer finally, so the handle is cleaned up.
                if (localFileHandle == IntPtr.Zero)
                {
                    NLogHelper.LogError("Failed to open local file: " + localSavePath);
                    return false;
                }

                // The nested try blocks release in reverse order on every exit, including early
                // returns: the local file is closed first, then the handle is cleaned up.
                try
                {
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.WriteFunction, writeCallback = new CurlDll._CurlGenericCallback((buffer, size, nmemb, stream) =>
                    {
                        return FileUtil.fwrite(buffer, size, nmemb, stream);
                    }));

                    // 设置文件写入数据
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.WriteData, localFileHandle);

                    // 设置进度回调（如果有提供）
                    if (progressCallback != null)
                    {
                        // Only download figures are forwarded; libcurl calls this repeatedly, also
                        // while no data moves, so progressCallback can see the same values several
                        // times.
                        CurlDll.curl_easy_setopt(ptrCurl, CurlOption.CURLOPT_XFERINFOFUNCTION, xferInfoCallback = new CurlDll._CurlProgressCallback((extraData, dlTotal, dlNow, ulTotal, ulNow) =>
                        {
                            // 将当前进度传递给外部的 progressCallback
                            progressCallback(dlNow, dlTotal);
                            return 0; // 返回0表示继续，非0表示中止
                        }));

                        // Progress calls are off by default on a new handle, so the callback above
                        // runs only once this is switched on.
                        CurlDll.curl_easy_setopt(ptrCurl, CurlOption.NoProgress, false); // 启用进度显示
                    }

                    // 设置下载超时
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.Timeout, new IntPtr(30)); // 30秒超时

                    // 执行请求
                    CurlCode res = CurlDll.curl_easy_perform(ptrCurl);

                    if (res != CurlCode.Ok)
                    {
                        NLogHelper.LogError("FTP download failed: " + res.ToString());
                        return false;
                    }

                    return true;
                }
                finally
                {
                    // 关闭文件
                    FileUtil.fclose(localFileHandle);
                }
            }
            finally
            {
                // 清理 cURL 句柄
                CurlDll.curl_easy_cleanup(ptrCurl);
                GC.KeepAlive(writeCallback);
                GC.KeepAlive(xferInfoCallback);
            }
        }

        /// <summary>
        /// Uploads each entry of fileMap, local path to remote URL, one after another through
        /// UploadFileToFtp, and returns a success flag per local path. An exception for one file
        /// marks it false and the loop moves on to the next; an empty map gives an empty result.
        /// </summary>
        public Dictionary<string, bool> UploadMultipleFilesToFtp(
    Dictionary<string, string> fileMap,
    System.Action<string, long, long, long> progressCallback = null)
        {
            var results = new Dictionary<string, bool>();
            int total = fileMap.Count;
            int completed = 0;

            foreach (var kvp in fileMap)
            {
                string localPath = kvp.Key;
                string remotePath = kvp.Value;

                try
                {
                    // Each report carries the local path, so a caller can tell which file the
                    // figures belong to.
                    bool success = UploadFileToFtp(localPath, remotePath, (uploaded, totalBytes) =>
                    {
                        if (progressCallback != null)
                        {
                            progressCallback(localPath, uploaded, totalBytes, ++completed);
                        }
                    });

                    // Keys come from fileMap, which cannot hold duplicates, so Add never meets an
                    // existing key.
                    results.Add(localPath, success);
                }
                catch (Exception)
                {
                    results.Add(localPath, false);
                }
            }

            return results;
        }

        /// <summary>
        /// Uploads one local file to a full FTP URL on a handle of its own and returns true only
        /// when libcurl reports Ok. It does not react to CancelUpload; progressCallback, when
        /// given, receives bytes sent and total bytes.
        /// </summary>
        public bool UploadFileToFtp(string localFilePath, string remoteFtpPath, System.Action<long, long> progressCallback = null)
        {
            IntPtr ptrCurl = CurlDll.curl_easy_init();
            if (ptrCurl == IntPtr.Zero)
            {
                NLogHelper.LogError("Failed to initialize _curl");
                return false;
            }

            // The delegates handed to libcurl are held until the handle is cleaned up, so the GC
            // cannot free them while libcurl still calls them.
            CurlDll._CurlGenericCallback readCallback = null;
            CurlDll._CurlProgressCallback xferInfoCallback = null;
            try
            {
                // 设置远程URL（自动补全ftp://协议和编码）
                Uri uri = new Uri(remoteFtpPath);
                // Uri throws on malformed input and nothing here catches it, though the outer
                // finally still cleans up the handle.
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.Url, uri.AbsoluteUri);

                // 设置认证（如果需要）
                if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                {
                    string userInfo = _username + ":" + _password;
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.UserPwd, userInfo);
                }

                // 启用上传模式
                CurlDll.curl_easy_setopt(ptrCurl, CurlOption.Upload, true);

                // 打开本地文件
                IntPtr localFileHandle = FileUtil.fopen(localFilePath.Replace("\\", "/"), "rb");
                if (localFileHandle == IntPtr.Zero)
                {
                    NLogHelper.LogError("Failed to open local file: " + localFilePath);
                    return false;
                }

                // The file size is passed as InFileSizeLarge before reading starts, so libcurl
                // knows the total in advance and ulTotal in the progress callback equals the file
                // length.
                try
                {
                    // 设置上传数据流
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.InFileSizeLarge, new FileInfo(localFilePath).Length);
                    // The lambda passes fread's result back as the byte count; at end of file that
                    // is 0, which ends the upload.
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.ReadFunction, readCallback = new CurlDll._CurlGenericCallback((buffer, size, nmemb, stream)
                        => FileUtil.fread(buffer, size, nmemb, stream)));
                    CurlDll.curl_easy_setopt(ptrCurl, CurlOption.ReadData, localFileHandle);

                    // 设置进度条
                    if (progressCallback != null)
                    {
                        CurlDll.curl_easy_setopt(ptrCurl, CurlOption.CURLOPT_XFERINFOFUNCTION, xferInfoCallback = new CurlDll._CurlProgressCallback((extraData, dlTotal, dlNow, ulTotal, ulNow) =>
                        {
                            progressCallback(ulNow, ulTotal);
                            return 0;
                        }));
                        CurlDll.curl_easy_setopt(ptrCurl, CurlOption.NoProgress, false);
                    }

                    // 执行请求
                    CurlCode res = CurlDll.curl_easy_perform(ptrCurl);
                    if (res != CurlCode.Ok)
                    {
                        NLogHelper.LogError("FTP upload failed: " + res.ToString());
                        return false;
                    }

                    return true;
                }
                finally
                {
                    // 关闭文件
                    FileUtil.fclose(localFileHandle);
                }
            }
            finally
            {
                // 清理 cURL 句柄
                CurlDll.curl_easy_cleanup(ptrCurl);
                GC.KeepAlive(readCallback);
                GC.KeepAlive(xferInfoCallback);
            }
        }

        /// <summary>
        /// Write callback of the shared-handle listing: it appends each chunk, decoded as UTF-8, to
        /// _directoryListBuffer and returns the full length so libcurl keeps going.
        /// </summary>
        private long CurlDirectoryListCallback(IntPtr buffer, int size, int nmemb, IntPtr userdata)
        {
            int length = size * nmemb;
            byte[] data = new byte[length];
            Marshal.Copy(buffer, data, 0, length);
            _directoryListBuffer += Encoding.UTF8.GetString(data);
            return length;
        }

        /// <summary>
        /// Collects text during one GetFtpDirectoryList call; the method clears it before and
        /// after, so it is empty between calls.
        /// </summary>
        private string _directoryListBuffer = string.Empty;

        /// <summary>
        /// Fetches a directory listing over the shared handle and returns the numeric CurlCode
        /// together with the raw text. The code stays UnsupportedProtocol when an exception occurs
        /// before libcurl returns, and the text holds whatever had arrived by then.
        /// </summary>
        private (int, string) GetFtpDirectoryList(string romatePath)
        {
            // romatePath is appended directly after the port, so it needs a leading slash;
            // backslashes anywhere in the URL become forward slashes.
            string url = $"ftp://{_ip}:{_port}{romatePath}".Replace("\\", "/");
            _directoryListBuffer = string.Empty;
            CurlCode res = CurlCode.UnsupportedProtocol;
            try
            {
                if (_CurlDirectoryListCallback == null)
                {
                    _CurlDirectoryListCallback = CurlDirectoryListCallback;
                }
                CurlDll.curl_easy_setopt(_curl, CurlOption.Url, Encoding.UTF8.GetBytes(url));
                // Replaces the write function on the shared handle; DownloadFileForCurl sets its
                // own again before its next transfer.
                CurlDll.curl_easy_setopt(_curl, CurlOption.WriteFunction, _CurlDirectoryListCallback);
                // A zero value turns name-only mode off, so the server's full listing comes back,
                // laid out however the server formats it, instead of bare names.
                CurlDll.curl_easy_setopt(_curl, CurlOption.FtpListOnly, IntPtr.Zero);
                res = CurlDll.curl_easy_perform(_curl);
                if (res != CurlCode.Ok)
                {
                    NLogHelper.LogInfo(LogModuleType.Export, $"GetFtpDirectoryList error {url} {res}");
                }
            }
            catch (Exception ec)
            {
                NLogHelper.LogError(LogModuleType.Export, "GetFtpDirectoryList Exception " + url + " ", ec);
            }
            // Copying before clearing returns this call's text while leaving the buffer empty for
            // the next call.
            string curDicList = _directoryListBuffer;
            _directoryListBuffer = string.Empty;
            return ((int)res, curDicList);
        }

        /// <summary>
        /// Runs the blocking listing on the thread pool so the caller can await it instead of
        /// blocking its own thread.
        /// </summary>
        public async Task<(int, string)> GetFtpDirectoryListAsync(string romatePath)
        {
            return await Task.Run(() =>
            {
                return GetFtpDirectoryList(romatePath);
            });
        }

        /// <summary>
        /// Callback form of the listing: TaskAsyncHelper runs the blocking call, and its tuple is
        /// passed on to curlCallback as code and text. The default tuple is only the request value
        /// given to the work function, which ignores it.
        /// </summary>
        public void GetFtpDirectoryList(string romatePath, System.Action<int, string> curlCallback)
        {
            TaskAsyncHelper.RunWithParam<(int, string), (int, string)>(
                (req) =>
                {
                    return GetFtpDirectoryList(romatePath);
                },
                default((int, string)),
                (result) =>
                {
                    curlCallback(result.Item1, result.Item2);
                });
        }

        // 辅助方法：获取 null 结尾的字节数组
        private static byte[] GetNullTerminatedBytes(string input)
        {
            // Example: "DELE /a" encodes to 7 bytes, so an 8-byte array comes back with its last
            // byte 0, which gives libcurl the C string it reads up to the terminator.
            byte[] bytes = new byte[Encoding.UTF8.GetByteCount(input) + 1]; // 预留 1 字节给 null 结尾
            Encoding.UTF8.GetBytes(input, 0, input.Length, bytes, 0);
            bytes[bytes.Length - 1] = 0; // 添加 null 结尾
            return bytes;
        }

        // 增强路径处理方法
        private static string SanitizeFtpPath(string path)
        {
            // 防止路径注入攻击
            if (path.Contains("..") || path.Contains("//"))
            {
                throw new ArgumentException("Invalid path characters detected", nameof(path));
            }

            // Reached only when the path contains neither ".." nor "//"; trimming happens after
            // the check, so " /data " becomes "/data" while "/data/../etc" has already thrown.
            // Both delete methods call this inside their try, so the throw becomes an
            // UnsupportedProtocol result.
            return path.Trim();
        }

        /// <summary>
        /// Rejects names containing slashes, backslashes, a colon, wildcard or quote characters,
        /// angle brackets, a pipe, or "..", so the name stays one entry inside the target
        /// directory: a.txt passes, while sub/a.txt and ..x throw ArgumentException.
        /// </summary>
        private static string SanitizeFtpFileName(string fileName)
        {
            // 防止非法文件名
            char[] invalidChars = ['/', '\\', ':', '*', '?', '"', '<', '>', '|'];
            if (fileName.IndexOfAny(invalidChars) >= 0 || fileName.Contains(".."))
            {
                throw new ArgumentException("Invalid filename characters detected", nameof(fileName));
            }

            return fileName.Trim();
        }

        /// <summary>
        /// Builds log text from libcurl's error buffer: when the trimmed message is empty or
        /// whitespace it gives "cURL error: " plus the code, otherwise the code, a dash and the
        /// message; the code is only formatted into the text.
        /// </summary>
        private string GetErrorMessage(byte[] errorBuffer, CurlCode code)
        {
            // 简单增强错误信息
            var message = Encoding.ASCII.GetString(errorBuffer).Trim('\0');

            if (!string.IsNullOrWhiteSpace(message))
            {
                return $"{code} - {message}";
            }

            return $"cURL error: {code}";
        }

        /// <summary>
        /// 强制关闭并重新初始化cURL会话
        /// </summary>
        private void ResetCurlConnection()
        {
            // 关闭现有连接
            CloseCurl();

            // 重新初始化cURL（复用原有初始化逻辑）
            InitCurl();

            // 重设连接参数（重用原有配置方法）
            ConnectCurl(connectTimeout: 20, transferTimeout: 6000);
        }

        /// <summary>
        /// Deletes fileName inside the remote folder filePath by sending DELE as a quote command on
        /// the shared handle, returns libcurl's result, and rebuilds the shared handle after the
        /// attempt so the delete options do not carry into later transfers. Empty or whitespace
        /// arguments throw ArgumentNullException to the caller, and any later exception is logged
        /// and returns UnsupportedProtocol.
        /// </summary>
        public CurlCode DeleteFile(string filePath, string fileName)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException(nameof(filePath));

            if (string.IsNullOrWhiteSpace(fileName))  // 检查文件名而非路径
                throw new ArgumentNullException(nameof(fileName));

            // 增强路径处理：组合路径和文件名
            string fullPath = GetFtpUrl(filePath.TrimEnd('/'));

            // Owned by this method and freed in finally, so the command list is released on every
            // path once it has been created.
            IntPtr cmdList = IntPtr.Zero;
            byte[] errorBuffer = new byte[CURL_ERROR_SIZE];
            try
            {
                // 错误缓冲区设置
                CurlDll.curl_easy_setopt(_curl, CurlOption.ErrorBuffer, errorBuffer);
                CurlDll.curl_easy_setopt(_curl, CurlOption.Verbose, 1L);

                // 基础操作设置
                byte[] urlBytes = GetNullTerminatedBytes(fullPath);
                // The URL names the folder, not the file; the DELE command alone addresses the
                // file.
                CurlDll.curl_easy_setopt(_curl, CurlOption.Url, urlBytes);

                // 构建并执行命令
                string safePath = SanitizeFtpPath(filePath);  // 安全处理路径
                string safeFileName = SanitizeFtpFileName(fileName);  // 安全处理文件名

                // 避免出现双斜杠问题
                string fullRemotePath = safePath.TrimEnd('/') + "/" + safeFileName.TrimStart('/');

                // Example: filePath "/logs/" and fileName "a.txt" give "DELE /logs/a.txt", since
                // trimming the trailing and leading slashes leaves exactly one separator between
                // them.
                byte[] deleteCommand = GetNullTerminatedBytes("DELE " + fullRemotePath);

                // curl_slist_append returns zero when it cannot build the list; that case throws
                // into the catch below.
                cmdList = CurlDll.curl_slist_append(IntPtr.Zero, deleteCommand);
                if (cmdList == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Failed to create FTP command list");
                }

                CurlDll.curl_easy_setopt(_curl, CurlOption.Quote, cmdList);
                // Only the DELE is sent: no listing or download of the folder URL follows it.
                CurlDll.curl_easy_setopt(_curl, CurlOption.NoBody, 1L);
                CurlCode res = CurlDll.curl_easy_perform(_curl);

                // 详细错误报告
                if (res != CurlCode.Ok)
                {
                    string errorMessage = GetErrorMessage(errorBuffer, res);
                    NLogHelper.LogInfo(LogModuleType.Export,
                        $"DeleteFile failed: {fullPath}/{fileName}. Error: {errorMessage}");
                }

                return res;
            }
            catch (Exception ex)
            {
                string error = GetErrorMessage(errorBuffer, CurlCode.UnknownTelnetOption);
                NLogHelper.LogError(LogModuleType.Export, "DeleteFile Exception: " + error, ex);
                return CurlCode.UnsupportedProtocol;
            }
            finally
            {
                // The list is freed only after perform has returned, because libcurl reads the
                // commands during the transfer. The reset then discards the Quote, NoBody and
                // ErrorBuffer settings, which still point at freed or method-local memory.
                if (cmdList != IntPtr.Zero)
                    CurlDll.curl_slist_free_all(cmdList);

                // 关闭连接确保状态清洁
                ResetCurlConnection();
            }
        }

        /// <summary>
        /// Removes the remote directory fileName from the parent of filePath by sending CWD to that
        /// parent and then RMD on the shared handle. It returns libcurl's result, or
        /// UnsupportedProtocol after an exception, and like DeleteFile it rebuilds the shared
        /// handle in the finally block.
        /// </summary>
        public CurlCode DeleteDirectory(string filePath, string fileName)
        {
            // Trimming first makes "/data/old/" and "/data/old" lead to the same parent, and a
            // value made only of slashes becomes empty and throws.
            filePath = filePath.TrimEnd('/');
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException(nameof(filePath));
            string url = GetFtpUrl(filePath);

            // 增强路径处理：组合路径和文件名
            IntPtr cmdList = IntPtr.Zero;
            byte[] errorBuffer = new byte[CURL_ERROR_SIZE];

            try
            {
                // 错误缓冲区设置
                CurlDll.curl_easy_setopt(_curl, CurlOption.ErrorBuffer, errorBuffer);
                CurlDll.curl_easy_setopt(_curl, CurlOption.Verbose, 1L);
                // With creation of missing folders off, libcurl does not create folders in the URL
                // path when it cannot change into them; the reset in finally turns the option back
                // on.
                CurlDll.curl_easy_setopt(_curl, CurlOption.FtpCreateMissingDirs, 0);


                // 基础操作设置
                byte[] urlBytes = GetNullTerminatedBytes(url);
                CurlDll.curl_easy_setopt(_curl, CurlOption.Url, urlBytes);
                // Example: "/data/old" gives the parent "/data", which Path.GetDirectoryName may
                // return with backslashes that the next line turns into forward slashes; a root
                // path gives null, and the path itself is kept.
                filePath = Path.GetDirectoryName(filePath) ?? filePath;

                filePath = TransferredMeaningFtpUrl(filePath);
                // 构建修正后的命令
                string safePath = SanitizeFtpPath(filePath);  // 安全处理路径
                string safeFileName = SanitizeFtpFileName(fileName);  // 安全处理文件名

                // 关键修正：CWD 到父目录，RMD 目录名
                string deleteCwd = "CWD " + safePath; // 切换到父目录
                // For filePath "/data/old" and fileName "old", the commands are "CWD /data" then
                // "RMD old"; the RMD name comes from fileName, not from the last part of filePath.
                string deleteRmd = "RMD " + safeFileName;      // 删除目录名（正确）

                byte[] cwdBytes = GetNullTerminatedBytes(deleteCwd);
                byte[] rmdBytes = GetNullTerminatedBytes(deleteRmd);

                // 构建命令队列
                cmdList = CurlDll.curl_slist_append(cmdList, cwdBytes);
                // Appending to the list returned by the first call keeps both commands in one
                // list, which is sent in this order.
                cmdList = CurlDll.curl_slist_append(cmdList, rmdBytes);

                if (cmdList == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Failed to create FTP command list");
                }

                CurlDll.curl_easy_setopt(_curl, CurlOption.Quote, cmdList);
                CurlCode res = CurlDll.curl_easy_perform(_curl);

                // 详细错误报告
                if (res != CurlCode.Ok)
                {
                    string errorMessage = GetErrorMessage(errorBuffer, res);
                    NLogHelper.LogInfo(LogModuleType.Export,
                       $"DeleteDirectory failed: {url} Error: {errorMessage} deleteCwd：{deleteCwd} deleteRmd：{deleteRmd}");
                }

                return res;
            }
            catch (Exception ex)
            {
                string error = GetErrorMessage(errorBuffer, CurlCode.UnknownTelnetOption);
                NLogHelper.LogError(LogModuleType.Export, "DeleteDirectory Exception: " + error, ex);
                return CurlCode.UnsupportedProtocol;
            }
            finally
            {
                if (cmdList != IntPtr.Zero)
                    CurlDll.curl_slist_free_all(cmdList);

                // 关闭连接确保状态清洁
                ResetCurlConnection();
            }
        }

        /// <summary>
        /// Builds a URL on the configured server for a path relative to its root and normalises it
        /// through TransferredMeaningFtpUrl; a path "a b\c.txt" comes out ending in /a%20b/c.txt.
        /// </summary>
        private string GetFtpUrl(string path)
        {
            return TransferredMeaningFtpUrl("ftp://" + $"{_ip}:{_port}/{path}");
        }

        /// <summary>
        /// Only backslashes, doubled slashes and spaces are changed; other characters that URLs
        /// reserve, such as # or %, pass through unchanged.
        /// </summary>
        private static string TransferredMeaningFtpUrl(string path)
        {
            // 将所有反斜杠替换为正斜杠
            string normalizedPath = path.Replace("\\", "/");

            // 确保连续斜杠不会产生多余路径（处理可能的重复斜杠）
            normalizedPath = normalizedPath.Replace("//", "/");

            // URL 编码特殊字符
            return normalizedPath.Replace(" ", "%20");
        }
    }
}
