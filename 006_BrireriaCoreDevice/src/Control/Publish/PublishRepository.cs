/*
 * Sends a program to a device as a chain of gateway calls, each step started from the callback of
 * the one before. Publish checks the request, sorts and de-duplicates the files and resets the
 * per-publish fields; StartTransfer sums sizes and sends the pre-transfer request, retried through
 * Polly. The response decides which media are still uploaded and which directory gets them, and
 * font lookups follow when fonts are included. Files then upload one by one as _curFileIndex
 * advances, until EndTransfer confirms the program. All progress lives in fields, so an instance
 * runs one publish at a time, and results go out through OnRequestCallback.
 */
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Enum;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Base.TrackingPoint;
using Polly;
using Polly.Timeout;
using Brireria.Core.Device.Control.Publish.Lan;
using brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Model.Publish.Enum;
using Brireria.Core.TaskCenter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Serialization;
using Brireria.Core.Device.Control.Publish;
using Brireria.Core.Device.Model;
using Brireria.Core.Device.Model.Publish;
using FileInfo = brireria.Core.Device.Model.Publish.FileInfo;
using DirectoryInfo = brireria.Core.Device.Model.Publish.DirectoryInfo;

namespace brireria.Core.Device.Control.Publish
{

    /// <summary>
    /// 节目发布
    /// </summary>
    public class PublishRepository : BaseRepository, IPublishRepository
    {
        /// <summary>
        /// 是否正在发布
        /// </summary>
        private bool _isPublishing;
        /// <summary>
        /// 发布取消令牌
        /// </summary>
        private CancellationToken _publishCt;
        /// <summary>
        /// 文件列表
        /// </summary>
        private List<FileDetailInfo> _fileList = new List<FileDetailInfo>();
        /// <summary>
        /// 文件总大小
        /// </summary>
        private long _allFileSize = 0;

        /// <summary>
        /// 当前发布的文件索引
        /// </summary>
        private int _curFileIndex = 0;
        /// <summary>
        /// 发布方案类型
        /// </summary>
        private SolutionType _solutionType = SolutionType.REGULAR;
        /// <summary>
        /// 节目详细信息
        /// </summary>
        private programInfoData _programInfoData;
        /// <summary>
        /// 存储设备类型
        /// </summary>
        private StorageDeviceType _storageDeviceType = StorageDeviceType.AUTO;
        /// <summary>
        /// FTP 路径
        /// </summary>
        private string _mediaFtpPath = string.Empty;
        /// <summary>
        /// 请求回调
        /// </summary>
        private RequestCallback _requestCallback;
        /// <summary>
        /// 下载进度回调
        /// </summary>
        private ProgressCallback _progressCallback;
        /// <summary>
        /// 预请求下载响应数据
        /// </summary>
        private StartTransferResponseData _startTransferResponseData;
        /// <summary>
        /// 节目缩略图名称
        /// </summary>
        private string _programThumbnailPicName = string.Empty;

        /// <summary>
        /// 节目名称
        /// </summary>
        private string _programName = string.Empty;
        /// <summary>
        /// 下载文件已下载的字节总数
        /// </summary>
        private long _transferred = 0;
        /// <summary>
        /// 下载进度
        /// </summary>
        private double _progress = 0;
        /// <summary>
        /// 是否下载完立即播放
        /// </summary>
        private bool _playImmediately = true;
        /// <summary>
        /// 字体上传路径
        /// </summary>
        private string _uploadFontPath = "";
        /// <summary>
        /// 字体列表
        /// </summary>
        private List<FontItem> _supportFonts = new ();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deviceModel"></param>
        public PublishRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// 请求回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        private void OnRequestCallback(int code, string message = "")
        {
            // The busy flag is cleared before the callback runs, so code reacting to the result
            // can call Publish again on this instance; success, failures and cancellation are all
            // reported through this method.
            _isPublishing = false;
            _requestCallback?.Invoke(ResultData<string>.Create(code, message));
        }

        /// <summary>
        /// 发布节目
        /// </summary>
        /// <param name="progressCallback"></param>
        /// <param name="requestCallback"></param>
        /// <param name="fileDetailInfos"></param>
        /// <param name="basePublishRequest"></param>
        /// <param name="cancellationTokenSource"></param>
        public void Publish(ProgressCallback progressCallback, RequestCallback requestCallback,
            List<FileDetailInfo> fileDetailInfos, BasePublishRequest basePublishRequest, CancellationTokenSource cancellationTokenSource = null)
        {
            // Only one publish per instance at a time, because all of its progress lives in
            // fields; a second call gets error code 1 and the running publish is left untouched.
            if (_isPublishing)
            {
                requestCallback?.Invoke(ResultData<string>.Error(1));
                return;
            }
            // The request must be a PublishRequest with a non-blank program name; any other
            // BasePublishRequest type is rejected with -1 before any field is changed.
            if (basePublishRequest is not PublishRequest request || string.IsNullOrWhiteSpace(request.ProgramName))
            {
                requestCallback?.Invoke(ResultData<string>.Error(-1));
                return;
            }
            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，开始发布");

            // Without a token source, the publish runs without a cancellation token.
            if (cancellationTokenSource != null)
            {
                // The token is checked between steps by CheckIsCancel and is also passed to the
                // uploads.
                _publishCt = cancellationTokenSource.Token;
            }
            else
            {
                _publishCt = CancellationToken.None;
            }

            // 按文件类型排序
            fileDetailInfos.Sort((x, y) => x.FileType.CompareTo(y.FileType));

            // Entries with the same local path collapse to the first one after sorting; GroupBy
            // keeps first-seen order, so _fileList stays ordered by FileType, and that order is
            // the upload order used by _curFileIndex.
            _fileList = fileDetailInfos.GroupBy(x => x.FileInfo.Path).Select(y => y.First()).ToList();
            _storageDeviceType = request.StorageDeviceType;
            _solutionType = request.SolutionType;
            _programInfoData = request.ProgramInfoData;
            _requestCallback = requestCallback;
            // Set before the pre-request is sent, so a Publish call made while it is pending is
            // refused.
            _isPublishing = true;
            _programName = request.ProgramName;
            _playImmediately = request.PlayImmediately;
            _progressCallback = progressCallback;

            // These are per-publish counters: StartTransfer adds into _allFileSize from zero and
            // re-picks the thumbnail name, and progress restarts at zero.
            _programThumbnailPicName = string.Empty;
            _curFileIndex = 0;
            _allFileSize = 0;
            _transferred = 0;
            _progress = 0;

            StartTransfer();
        }

        /// <summary>
        /// 开始发布
        /// </summary>
        private void StartTransfer()
        {
            // Media Md5Suffixes go into the request so that CheckStartResData can match the
            // response's checkFiles against the same values.
            List<string> checkFile = [];
            BaseSolutionDiscription solutionDiscription = new()
            {
                Name = _programName,
            };
            List<FileDetailInfo> fontList = [];
            long allMeidaSize = 0;
            long allSize = 0;
            // Planlist, thumbnail and font sizes go to totalSize and media sizes to
            // totalMediaSize, while _allFileSize counts every file, PlaySolution included; it
            // later bounds the disk check and is the progress denominator.
            foreach (FileDetailInfo item in _fileList)   //mark:计算文件大小
            {
                if (item.FileType == FileType.Planlist)
                {
                    // With more than one planlist, the last one's MD5 becomes the solution
                    // identifier.
                    solutionDiscription.Identifier = item.FileInfo.MD5;
                    allSize += item.FileInfo.FileSize;
                }
                else if (item.FileType == FileType.Media)
                {
                    checkFile.Add(item.FileInfo.Md5Suffixes);
                    allMeidaSize += item.FileInfo.FileSize;
                }
                else if (item.FileType == FileType.ProgramThumbnailPic)
                {
                    // Only the first thumbnail's Name is kept; EndTransfer builds thumbnailUrl
                    // from it.
                    if (string.IsNullOrWhiteSpace(_programThumbnailPicName))
                    {
                        _programThumbnailPicName = item.FileInfo.Name;
                    }
                    allSize += item.FileInfo.FileSize;
                }
                else if (item.FileType == FileType.Font)
                {
                    fontList.Add(item);
                    allSize += item.FileInfo.FileSize;
                }
                // 计算文件总大小
                _allFileSize += item.FileInfo.FileSize;
            }

            // The identifier, type, local and storage fields of the request are read back from
            // this object rather than taken from the fields directly.
            PreloadInformation preloadInformation = new(System.Environment.MachineName, _storageDeviceType, _solutionType, solutionDiscription, true);
            StartTransferRequestData startTransferRequestData = new()
            {
                deviceIdentifier = preloadInformation.Identifier,
                totalSize = allSize,
                totalMediaSize = allMeidaSize,
                judgeForDevice = true,
                type = preloadInformation.Type,
                local = preloadInformation.Local,
                source = (int)preloadInformation.AssignedStorage,
                checkFiles = checkFile,
            };
            startTransferRequestData.solutions.name = preloadInformation.PlaySolution.Name;
            startTransferRequestData.solutions.identifier = preloadInformation.PlaySolution.Identifier;

            // A cancel here has already been reported by CheckIsCancel, so returning is enough.
            if (CheckIsCancel())
            {
                NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，取消发布");
                return;
            }

            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，StartTransfer Start");
            // Returns at once; the retry chain runs in the background and the publish continues
            // from its continuation.
            RetryStartTransferAsync(startTransferRequestData, fontList);
        }

        /// <summary>
        /// 重试开始下载
        /// </summary>
        /// <param name="startTransferRequestData"></param>
        private void RetryStartTransferAsync(StartTransferRequestData startTransferRequestData, List<FileDetailInfo> fontList)
        {
            // Up to four attempts in all, the first plus three retries 15 seconds apart, so at
            // most 45 seconds of waiting; a success or code 72 ends retrying at once. After the
            // last retry Polly hands back the failed result or rethrows the last exception.
            Policy
                .Handle<Exception>()
                .OrResult<ResultData<StartTransferResponseData>>(r => !r.IsSuccess && r.Code != 72) // 异常或请求失败（72 除外）时重试
                .WaitAndRetryAsync(3,
                    _ => TimeSpan.FromSeconds(15),
                    onRetry: (outcome, delay, retryCount, context) =>
                    {
                        // 这里是同步回调，不能 await
                        NLogHelper.LogInfo(LogModuleType.Publish,
                            $"{DeviceModel.Sn} 第 {retryCount} 次重试，间隔 {delay.TotalSeconds}秒，错误：{outcome.Exception?.Message ?? outcome.Result?.Message}");
                    })
                .ExecuteAsync(async () =>
                {
                    // The callback-style PutAsync is turned into a Task through the completion
                    // source, so Polly can await and inspect each attempt's result.
                    var tcs = new TaskCompletionSource<ResultData<StartTransferResponseData>>();
                    GatewayProtocol.Instance.PutAsync<StartTransferResponseData>(result =>
                    {
                        tcs.SetResult(result);
                    }, DeviceModel, "/terminal/core/v1/play/transfer/start", null, startTransferRequestData);
                    return await tcs.Task;
                })
                .ContinueWith(t =>
                {
                    try
                    {
                        // t.Result rethrows, inside an AggregateException, whatever the final
                        // attempt threw; exceptions raised synchronously further down the chain
                        // from here land in the same catch and end the publish as a request error.
                        CheckStartTransferResult(t.Result, fontList);
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，StartTransfer Error: " + ex.Message, ex);
                        OnRequestCallback((int)PublishErrorCode.RequestError, ResourceDictionaryManager.GetResource("Publish_Error"));
                        PublishLanHelper.Instance.AddData("Publish_Error");
                    }
                });
        }

        /// <summary>
        /// 校验发布预请求结果
        /// </summary>
        /// <param name="startTransferResult"></param>
        private void CheckStartTransferResult(ResultData<StartTransferResponseData> startTransferResult, List<FileDetailInfo> fontList)
        {
            ResultData<StartTransferResponseData> result = startTransferResult;
            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，StartTransfer End: " + result.Message);
            if (result.IsSuccess)
            {
                _startTransferResponseData = result.Data;
                StartTransferSuccess(fontList);
                return;
            }
            else
            {
                // Timeout, code 72 and other failures differ only in the message text and the LAN
                // log key; all carry StartResultException.
                if (result.Code == GatewayProtocol.GATEWAY_TIMEOUT)
                {
                    OnRequestCallback((int)PublishStatus.StartResultException, ResourceDictionaryManager.GetResource("Publish_TimeOut"));
                    PublishLanHelper.Instance.AddData("Publish_TimeOut");
                }
                else if (result.Code == 72)
                {
                    OnRequestCallback((int)PublishStatus.StartResultException, ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed"));
                    PublishLanHelper.Instance.AddData("PureSymbolsNotAllowed");
                }
                else
                {
                    OnRequestCallback((int)PublishStatus.StartResultException, ResourceDictionaryManager.GetResource("Publish_Error"));
                    PublishLanHelper.Instance.AddData("Publish_Error");
                }
                NLogHelper.LogError(DeviceModel.Sn + $" StartTransfer {result.Code} {result.OriginalData}");
            }
        }

        /// <summary>
        /// 预请求下载成功，开始下载
        /// </summary>
        private void StartTransferSuccess(List<FileDetailInfo> fontList)
        {
            // False covers both canTranster being false and no directory with enough room, and
            // both are reported as lack of space.
            if (!CheckStartResData())
            {
                OnRequestCallback((int)PublishStatus.DeviceNotEnoughSpace, ResourceDictionaryManager.GetResource("Publish_NoSpace"));
                PublishLanHelper.Instance.AddData("Publish_NoSpace");
                return;
            }

            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + $" 节目发布，fontList.Count:{fontList.Count}");
            // Font support and path lookups are made only when the program contains fonts;
            // otherwise the uploads start directly.
            if (fontList.Count > 0)
            {
                CheckFontFile();
            }
            else
            {
                TransferNextFile();
            }        
        }

        /// <summary>
        /// 拉取字体，发布之前对比
        /// </summary>
        private void CheckFontFile()
        {
            // Cleared first, so a failed lookup leaves no font list from an earlier publish that
            // would make TransferFont skip uploads.
            _supportFonts.Clear();
            GatewayProtocol.Instance.GetAsync<FontData>((gatewayProtocolResultData) =>
            {
                if (gatewayProtocolResultData.IsSuccess)
                {
                    FontData result = gatewayProtocolResultData.Data;
                    if (result != null)
                    {
                        _supportFonts = result.SupportFonts;
                        CheckFontPath();
                        return;
                    }
                }
                // A failed lookup does not stop the publish: it logs and goes on to the uploads
                // without fetching a font path.
                NLogHelper.LogError(DeviceModel.Sn + $" GetSupportFonts {gatewayProtocolResultData.Code} {gatewayProtocolResultData.OriginalData}");
                TransferNextFile();
            }, DeviceModel, "/terminal/core/v1/font/support", null, null);
        }

        /// <summary>
        /// 获取可上传路径
        /// </summary>
        private void CheckFontPath()
        {
            GatewayProtocol.Instance.GetAsync<FontPathData>((gatewayProtocolResultData) =>
            {
                if (gatewayProtocolResultData.IsSuccess)
                {
                    FontPathData result = gatewayProtocolResultData.Data;
                    if (result != null)
                    {
                        // A null path is stored as empty, which makes TransferFont skip every
                        // font.
                        _uploadFontPath = result.FontPath ?? string.Empty;
                        TransferNextFile();                       
                        return;
                    }
                }
                // As with the support list, a failure only logs and continues with the uploads.
                NLogHelper.LogError(DeviceModel.Sn + $" GetSupportFonts {gatewayProtocolResultData.Code} {gatewayProtocolResultData.OriginalData}");
                TransferNextFile();
            }, DeviceModel, "/terminal/core/v1/font/path", null, null);
        }

        /// <summary>
        /// 校验预请求响应数据
        /// </summary>
        /// <returns></returns>
        private bool CheckStartResData()
        {
            // With canTranster false nothing is uploaded and no disk check is made.
            if (!_startTransferResponseData.canTranster)
            {
                return false;
            }
            
            // ToList takes a snapshot, so _fileList can be changed while this list is filtered
            // below.
            List<FileDetailInfo> fileDetailInfos = _fileList.Where(x => x.FileType == FileType.Media ).ToList();
            if (fileDetailInfos.Count > 0)
            {
                // Media whose Md5Suffixes the response's checkFiles does not list are removed from
                // _fileList, and a null or empty checkFiles removes every media file. Remove runs
                // inside the Where predicate, so the trailing ToList is what performs the
                // removals, and only items actually removed are kept for the sum.
                fileDetailInfos = (_startTransferResponseData.checkFiles?.Count > 0 ? fileDetailInfos.Where(file => !_startTransferResponseData.checkFiles.Contains(file.FileInfo.Md5Suffixes)) : fileDetailInfos).Where(item => _fileList.Remove(item)).ToList();
                // Example: media A of 100 bytes, B of 200 and a planlist of 5 give 305; if
                // checkFiles lists only A, B is removed and _allFileSize becomes 105.
                _allFileSize -= fileDetailInfos.Sum(item => item.FileInfo.FileSize);
            }
            // Without directory info no disk check is made and _mediaFtpPath keeps its current
            // value.
            if (_startTransferResponseData.directoryInfos != null)
                return CheckTheDiskSize();
            else
                return true;
        }

        /// <summary>
        /// 检查磁盘大小
        /// </summary>
        /// <returns></returns>
        private bool CheckTheDiskSize()
        {
            // Reset so a path from an earlier publish cannot pass the emptiness checks below.
            _mediaFtpPath = string.Empty;
            
            // A media URL supplied in MediaInfo is taken as is and skips the size check entirely.
            if (_startTransferResponseData.MediaInfo != null && !string.IsNullOrEmpty(_startTransferResponseData.MediaInfo.uploadMediaUrl))
            {
                NLogHelper.LogInfo(LogModuleType.Publish, "百兆新增,素材路径" + _startTransferResponseData.MediaInfo.uploadMediaUrl + "类型:"+ _startTransferResponseData.MediaInfo.type);
                _mediaFtpPath = _startTransferResponseData.MediaInfo.uploadMediaUrl;
                return true;
            }
            else
            {
                NLogHelper.LogDebug(LogModuleType.Publish, "百兆新增,获取素材路径,结构为空走旧逻辑");
            }
             
            // Auto-recovery takes the response's own uploadMediaUrl, also without a size check.
            if (_solutionType == SolutionType.AUTO_RECOVERY)
            {
                _mediaFtpPath = _startTransferResponseData.uploadMediaUrl;
                return true;
            }
            
            // Any stops at the first directory CheckSize accepts, so LOCAL directories are tried
            // in response order first, and the others only when none of them fits.
            _startTransferResponseData.directoryInfos.Where(x => x.type == DirectoryInfoType.LOCAL).Any(diskitem =>
            {
                return CheckSize(diskitem);
            });

            if (string.IsNullOrWhiteSpace(_mediaFtpPath))
            {
                _startTransferResponseData.directoryInfos.Where(x => x.type != DirectoryInfoType.LOCAL).Any(diskitem =>
                {
                    return CheckSize(diskitem);
                });
            }
            // Still empty means no directory had more free space than the bytes left to send.
            if (string.IsNullOrWhiteSpace(_mediaFtpPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查磁盘大小
        /// </summary>
        /// <param name="diskitem"></param>
        /// <returns></returns>
        private bool CheckSize(DirectoryInfo diskitem)
        {
            // Strictly greater than _allFileSize, which by now counts only the files left after
            // CheckStartResData. A directoryUrl "data" becomes "data/", or "mnt/data/" for an
            // EXTERNAL directory; the trailing slash lets Path.Combine append the file name
            // without adding a separator.
            if (diskitem.ActuallyAvailableSize > _allFileSize)
            {
                if (!diskitem.directoryUrl.EndsWith('/'))
                {
                    _mediaFtpPath = diskitem.directoryUrl + "/";
                }
                else
                {
                    _mediaFtpPath = diskitem.directoryUrl;
                }
                if (diskitem.type == DirectoryInfoType.EXTERNAL)
                {
                    _mediaFtpPath = "mnt/" + _mediaFtpPath;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新传输结束错误信息
        /// </summary>
        /// <param name="errorInfo"></param>
        private static void UpTransEndErrorInfo(EndTransferResponseData errorInfo)
        {

            // Codes not listed leave ErrorStr as the response delivered it; each case only swaps
            // in localized text.
            switch (errorInfo.ErrorType)
            {
                case -1:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo1");
                    break;
                case -2:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo2");
                    break;
                case -3:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo3");
                    break;
                case -4:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo4");
                    break;
                case -5:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo5");
                    break;
                case -6:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo6");
                    break;
                case -7:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo7");
                    break;
                case -8:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo8");
                    break;
                case -9:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo9");
                    break;
                case 512:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo512");
                    break;
                case -13:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo13");
                    break;
                case -15:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo15");
                    break;
                case -16:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo16");
                    break;
                case -20:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo20");
                    break;
                case -21:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo21");
                    break;
                case -22:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo22");
                    break;
                case -23:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo23");
                    break;
                case -24:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo24");
                    break;
                case -25:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo25");
                    break;
                case -26:
                    errorInfo.ErrorStr = ResourceDictionaryManager.GetResource("PlayErrorInfo26");
                    break;
            }
        }
        /// <summary>
        /// 结束传输
        /// </summary>
        private void EndTransfer()
        {
            EndTransferRequestData endTransferRequestData = new();
            // appliedInfos comes from the pre-request response; planListUrl assumes the fixed name
            // planlist.json under its uploadUrl, and with no thumbnail in the program thumbnailUrl
            // ends in "/".
            TransferSolutionlData transferSolutionlData = new()
            {
                identifier = _startTransferResponseData.appliedInfos.identifier,
                name = _startTransferResponseData.appliedInfos.name,
                planListUrl = _startTransferResponseData.appliedInfos.uploadUrl + "/planlist.json",
                thumbnailUrl = _startTransferResponseData.appliedInfos.uploadUrl + "/" + _programThumbnailPicName,
                type = _solutionType,
                programBaseInfo = _programInfoData
            };
            endTransferRequestData.playImmediately = _playImmediately;
            endTransferRequestData.confirmedInfos = transferSolutionlData;
            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，EndTransfer Start");
            // The end call gets a 120000 ms, that is two-minute, timeout.
            GatewayProtocol.Instance.PutAsync<EndTransferResponseData>((gatewayProtocolResultData) =>
            {
                NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，EndTransfer End:" + gatewayProtocolResultData.Message);
                
                if (gatewayProtocolResultData.IsSuccess)
                {
                    // A successful call can still carry a playback error: a non-zero ErrorType is
                    // turned into text and reported as PlayError, while a null Data counts as
                    // success.
                    if (gatewayProtocolResultData.Data != null && gatewayProtocolResultData.Data.ErrorType != 0)
                    {
                        UpTransEndErrorInfo(gatewayProtocolResultData.Data);
                        OnRequestCallback((int)PublishStatus.PlayError, gatewayProtocolResultData.Data.ErrorStr);
                    }
                    else
                    {
                        OnRequestCallback((int)PublishStatus.Success);
                    }
                }
                else
                {
                    // Only the message and LAN log key differ between timeout and other failures;
                    // both are EndResultException.
                    if (gatewayProtocolResultData.Code == GatewayProtocol.GATEWAY_TIMEOUT)
                    {
                        OnRequestCallback((int)PublishStatus.EndResultException, ResourceDictionaryManager.GetResource("Publish_TimeOut"));
                        PublishLanHelper.Instance.AddData("Publish_TimeOut");
                    }
                    else
                    {
                        OnRequestCallback((int)PublishStatus.EndResultException, ResourceDictionaryManager.GetResource("Publish_Error"));
                        PublishLanHelper.Instance.AddData("Publish_Error");
                    }
                    NLogHelper.LogError(DeviceModel.Sn + $" EndTransfer {gatewayProtocolResultData.Code} {gatewayProtocolResultData.OriginalData}");
                }
            }, DeviceModel, "/terminal/core/v1/play/transfer/end", null, endTransferRequestData, TimeSpan.FromMilliseconds(120000));
        }

        /// <summary>
        /// 传输下一个文件
        /// </summary>
        private void TransferNextFile()
        {
            // Checked before each file, so a cancel takes effect between files; uploads already
            // running get _publishCt as well.
            if (CheckIsCancel())
            {
                return;
            }

            // Once the index passes the end, every remaining file has been handled and EndTransfer
            // confirms the program.
            if (_curFileIndex < _fileList.Count)
            {
                FileDetailInfo fileDetailInfo = _fileList[_curFileIndex];
                FileInfo fileInfo = fileDetailInfo.FileInfo;
                string extension = Path.GetExtension(fileInfo.Path);
                string md5 = fileInfo.MD5;
                // A missing MD5 is computed from the file at its path; if that still yields
                // nothing, the publish ends with ProgramCheckError.
                if (string.IsNullOrWhiteSpace(md5))
                {
                    fileInfo.MD5 = FileManager.GetMD5WithFilePath(fileInfo.Path) ?? "";
                    md5 = fileInfo.MD5;
                }

                if (string.IsNullOrWhiteSpace(md5))
                {
                    OnRequestCallback((int)PublishStatus.ProgramCheckError, ResourceDictionaryManager.GetResource("Publish_ProgramCheckError"));
                    PublishLanHelper.Instance.AddData("Publish_ProgramCheckError");
                    NLogHelper.LogError(DeviceModel.Sn + $" TransferNextFile {fileInfo.Path} {fileInfo.MD5} error " );
                    return;
                }
                // The extension is appended unless the hash already contains a dot: MD5 "abc" for
                // "clip.mp4" gives "abc.mp4". This name is used only for media uploads.
                if (!md5.Contains('.'))
                {
                    md5 += extension;
                }

                TransferFile(fileDetailInfo, md5);
            }
            else
            {
                EndTransfer();
            }
        }

        /// <summary>
        /// 传输字体文件到设备上位机的指定位置
        /// </summary>
        /// <param name="curFile"></param>
        private void TransferFont(FileDetailInfo curFile)
        {
            // 取消发布
            if (CheckIsCancel())
            {
                return;
            }

            // 发布字体文件与上位机字体对比一致，取消上传
            if (string.IsNullOrWhiteSpace(_uploadFontPath)
                || string.IsNullOrWhiteSpace(curFile?.FileInfo?.Path)
                || !FileHelper.IsExistFile(curFile.FileInfo.Path)
                || _supportFonts.Any(x => x.FontName == curFile.FileInfo.Name))
            {
                // The font counts as done without uploading when there is no upload path, no local
                // file, or the device already lists a font with the same Name; its bytes are never
                // added to _transferred.
                _curFileIndex++;
                TransferNextFile();
                return;
            }

            // 设备上位机上的目标路径
            long transferredTemp = 0;            
            // The device-side target is the font path from CheckFontPath plus the local file name.
            var remotePath = $"{_uploadFontPath}/{Path.GetFileName(curFile.FileInfo.Path)}";

            // Fonts go through UploadAsync directly, without RetryTransferFile, and a failed
            // upload just moves on to the next file.
            GatewayProtocol.Instance.UploadAsync(data =>
            {
                //字体执行更新
                if (data.IsSuccess)
                {
                    UpdateFontInfo(curFile,remotePath);
                }
                else
                {
                    _curFileIndex++;
                    TransferNextFile();
                }              
            }, DeviceModel, "/terminal/tools/v1/file/uploadUseBinary", curFile.FileInfo.Path, remotePath, httpProgressCallback: (transerfered, total) =>
            {
                // The upload reports cumulative bytes while CalculateProgress adds increments:
                // reports of 1000 then 2500 add 1000 then 1500.
                CalculateProgress(transerfered - transferredTemp);
                transferredTemp = transerfered;
            }, cancellationToken: _publishCt);
        }

        /// <summary>
        /// 执行字体更新
        /// </summary>
        /// <param name="curFile"></param>
        private void UpdateFontInfo(FileDetailInfo curFile, string remotePath)
        {
            // One update item pairs the font's Name with the file name it was stored under on the
            // device.
            FontUpdateModel fontUpdateModel = new(
                new List<FontUpdateItem>([
                    new FontUpdateItem (
                        curFile.FileInfo.Name,
                        Path.GetFileName(remotePath)
                    )
                ]), true);
            // The next file is taken once the device answers the font update; a failed update is
            // skipped rather than failing the publish.
            GatewayProtocol.Instance.PutAsync<string>((result) =>
            {
                if (result.IsSuccess)
                {
                    _curFileIndex++;
                    TransferNextFile();
                }
                else
                {
                    NLogHelper.LogError(DeviceModel.Sn + $" UpdateFont {result.Code} {result.OriginalData}");
                    _curFileIndex++;
                    TransferNextFile();
                }
            }, DeviceModel, "/terminal/core/v1/update/font", null, fontUpdateModel);
        }

        /// <summary>
        /// 传输文件，选择FTP路径，文件名称
        /// </summary>
        /// <param name="curFile"></param>
        /// <param name="fileName"></param>
        private void TransferFile(FileDetailInfo curFile, string fileName)
        {
            if (curFile.FileType == FileType.Media)
            {
                // The media path is set while checking the pre-request response; an empty one here
                // is reported as lack of space.
                if (!string.IsNullOrWhiteSpace( _mediaFtpPath))
                {
                    // Media are stored under the hash-based name built in TransferNextFile, not
                    // under their local name.
                    TransferFile(curFile.FileInfo.Path, Path.Combine(_mediaFtpPath, fileName));
                }
                else
                {
                    NLogHelper.LogError(DeviceModel.Sn + " " + curFile.FileInfo.Path + " _mediaFtpPath error");
                    OnRequestCallback((int)PublishStatus.DeviceNotEnoughSpace, ResourceDictionaryManager.GetResource("Publish_NoSpace"));
                    PublishLanHelper.Instance.AddData("Publish_NoSpace");
                }
            }
            else if (curFile.FileType == FileType.PlaySolution || curFile.FileType == FileType.Planlist)
            {
                // PlaySolution and planlist files go to appliedInfos.uploadUrl under their local
                // file name.
                TransferFile(curFile.FileInfo.Path, Path.Combine(_startTransferResponseData.appliedInfos.uploadUrl, Path.GetFileName(curFile.FileInfo.Path)));
            }
            else if (curFile.FileType == FileType.ProgramThumbnailPic)
            {
                // Thumbnails use FileInfo.Name, the same name EndTransfer puts into thumbnailUrl
                // for the first thumbnail.
                TransferFile(curFile.FileInfo.Path, Path.Combine(_startTransferResponseData.appliedInfos.uploadUrl, curFile.FileInfo.Name));
            }
            //传输字体
            else if (curFile.FileType == FileType.Font)
            {
                TransferFont(curFile);
            }
            else
            {
                // Any other FileType ends the publish with ProgramCheckError.
                NLogHelper.LogError(DeviceModel.Sn + " " + curFile.FileInfo.Path + " TransferFile else");
                OnRequestCallback((int)PublishStatus.ProgramCheckError, ResourceDictionaryManager.GetResource("Publish_ProgramCheckError"));
                PublishLanHelper.Instance.AddData("Publish_ProgramCheckError");
            }
        }

        /// <summary>
        /// 传输文件
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="romatePath"></param>
        private void TransferFile(string localPath, string romatePath)
        {
            if (CheckIsCancel())
            {
                return;
            }
            // TransferFileResult is the completion callback that carries the chain on, and
            // CalculateProgress receives the progress reports.
            RetryTransferFile(localPath, romatePath, TransferFileResult, CalculateProgress, _publishCt);
        }

        /// <summary>
        /// 传输文件结果回调
        /// </summary>
        /// <param name="resultData"></param>
        private void TransferFileResult(ResultData<GatewayFilePath> resultData)
        {
            NLogHelper.LogDebug(LogModuleType.Publish, DeviceModel.Sn + " 节目发布，UploadAsync:" + resultData.Message);
            if (resultData.IsSuccess)
            {
                // The index advances only after a successful upload, so a failure ends the publish
                // on the current file.
                _curFileIndex++;
                TransferNextFile();
            }
            else
            {
                // Because of short-circuiting, cancellation is checked only on a timeout, and then
                // CheckIsCancel has already reported Cancel, so no second result is sent; any
                // other failure becomes DataTransferError.
                if (resultData.Code == GatewayProtocol.GATEWAY_TIMEOUT && CheckIsCancel())
                {
                    return;
                }
                OnRequestCallback((int)PublishStatus.DataTransferError, ResourceDictionaryManager.GetResource("Publish_Error"));
                PublishLanHelper.Instance.AddData("Publish_Error");
            }
        }

        /// <summary>
        /// 计算传输进度
        /// </summary>
        /// <param name="transerfered"></param>
        private void CalculateProgress(long transerfered)
        {
            _transferred += transerfered;
            // Whole percent by long integer division, which needs _allFileSize above zero: with
            // 2000 bytes in all, 150 sent gives 7 and 175 gives 8.
            int progress = (int)(_transferred * 100 / _allFileSize);
            // The callback fires only when the percent has risen by at least one point, so 7 then
            // 8 reports both and a further 8 reports nothing.
            if (progress - _progress >= 1)
            {
                _progress = progress;
                _progressCallback?.Invoke(CustomTaskStatus.Running, _progress);
            }
        }

        /// <summary>
        /// 检查发布是否取消
        /// </summary>
        /// <returns></returns>
        private bool CheckIsCancel()
        {
            if (_publishCt.IsCancellationRequested)
            {
                // Besides answering, this reports Cancel through OnRequestCallback, which clears
                // the busy flag, so callers only need to return.
                OnRequestCallback((int)PublishStatus.Cancel, ResourceDictionaryManager.GetResource("TaskCenter_Failed_PublishCancel"));
                PublishLanHelper.Instance.AddData("TaskCenter_Failed_PublishCancel");
                return true;
            }
            return false;
        }

    }
    
}
