/*
 * Publishes a program to a JT device in stages: font files are uploaded through the gateway and
 * registered on the device, media files are uploaded with retries, and then the program is sent as
 * JT frames. That final send is either one partial-update frame or a sequence that sets the
 * play-list file name, sends its content and then sends its id. Each stage finishes in an
 * asynchronous callback that advances an index and calls TransferNextFile again, so the run is a
 * chain of callbacks rather than a loop. All run state lives in instance fields that Publish
 * resets, so one instance carries one publish at a time, and every outcome reaches the caller
 * through the stored request callback.
 */
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Publish;
using Brireria.Core.Device.Control.Publish.Lan;
using System.Net.Sockets;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.TaskCenter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Base.MessageCenter;
using Brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Model.Publish.Enum;
using System.Windows.Threading;

namespace brireria.Core.Device.Control.Publish
{
    /// <summary>
    /// JT节目发布的仓库类，该类实现<seealso cref="IPublishRepository"/>接口
    /// </summary>
    public class JtPublishRepository : BasePublishRepository, IPublishRepository
    {
        /// <summary>
        /// 用于保存文件的默认路径
        /// </summary>
        private const string JT_MEDIA_DEFAULT_PATH = "sdcard/nova/viplex_terminal/media/";

        /// <summary>
        /// 用于保存文件夹内所有文件的大小
        /// </summary>
        private long _allFileSize;

        /// <summary>
        /// 用于保存媒资文件路径列表
        /// </summary>
        private readonly List<string> _filePaths = new List<string>();


        /// <summary>
        /// 用于保存字体文件列表
        /// </summary>
        private readonly List<FileDetailInfo> _fontFilePaths = new List<FileDetailInfo>();

        /// <summary>
        /// 用于保存当前传输文件序号
        /// </summary>
        private int _curFileIndex;

        /// <summary>
        /// 用于保存当前传输文件序号
        /// </summary>
        private int _curFontFileIndex;

        /// <summary>
        /// 用于保存是否取消发布的标记
        /// </summary>
        private CancellationToken _publishCt;

        /// <summary>
        /// 用于保存返回结果的回调
        /// </summary>
        private RequestCallback _requestCallback;

        /// <summary>
        /// 用于保存进度的回调
        /// </summary>
        private ProgressCallback _progressCallback;

        /// <summary>
        /// 用于保存当前是否发布中的标记
        /// </summary>
        private bool _isPublishing;

        /// <summary>
        /// 用于保存发布的请求
        /// </summary>
        private JtPublishRequest _jtPublishRequest;

        /// <summary>
        /// JT协议成功码
        /// </summary>
        private const byte JT_SUCCESS = 1;

        /// <summary>
        /// 用于保存传输数量
        /// </summary>
        private long _transferred;

        /// <summary>
        /// 用于保存进度
        /// </summary>
        private double _progress;

        /// <summary>
        /// JtPublishRepository的构造函数，用于创建JtPublishRepository的实例
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        public JtPublishRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// Starts a publish and returns before it finishes; the result arrives later through
        /// requestCallback and progress through progressCallback. The request must be a
        /// JtPublishRequest with a non-blank Context.
        /// </summary>
        public void Publish(ProgressCallback progressCallback, RequestCallback requestCallback,
            List<FileDetailInfo> fileDetailInfos, BasePublishRequest basePublishRequest, CancellationTokenSource cancellationTokenSource = null)
        {
            // A second call while a run is active is refused with code 1, and the active run's
            // fields are left as they are.
            if (_isPublishing)
            {
                requestCallback?.Invoke(ResultData<string>.Error(1,
                    ResourceDictionaryManager.GetResource("Publish_Error")));

                return;
            }

            JtPublishRequest publishRequest = basePublishRequest as JtPublishRequest;

            // Code -1 covers both a request of another type (the cast yields null) and a blank
            // Context; nothing is sent to the device.
            if (publishRequest == null || string.IsNullOrWhiteSpace(publishRequest.Context))
            {
                requestCallback?.Invoke(ResultData<string>.Error(-1,
                    ResourceDictionaryManager.GetResource("Publish_Error")));
                return;
            }

            // Without a source, the publish runs with no cancellation token.
            if (cancellationTokenSource!=null)
            {
                _publishCt =  cancellationTokenSource.Token;
            }
            else
            {
                _publishCt = CancellationToken.None;
            }
         
            // 用GroupBy对List<FileDetailInfo>进行去重，根据Path属性
            fileDetailInfos = fileDetailInfos.GroupBy(x => x.FileInfo.Path)
                .Select(y => y.First()).ToList();
            // The per-run fields are reset only after validation, so a refused call cannot disturb
            // a run in progress. The GroupBy above keeps the first entry for each path, so a file
            // listed twice is counted and sent once.
            _requestCallback = requestCallback;
            _progressCallback = progressCallback;
            _jtPublishRequest = publishRequest;
            _isPublishing = true;
            _filePaths.Clear();
            _fontFilePaths.Clear();
            _curFileIndex = 0;
            _curFontFileIndex = 0;
            _allFileSize = 0;
            _transferred = 0;
            _progress = 0;
            // Only Media and Font entries are kept, and both add their size to _allFileSize, the
            // progress denominator. For example, a 600-byte font and a 400-byte video give 1000.
            foreach (var fileDetailInfo in fileDetailInfos)
            {
                if (fileDetailInfo.FileType == FileType.Media)
                {
                    _filePaths.Add(fileDetailInfo.FileInfo.Path);
                    _allFileSize += fileDetailInfo.FileInfo.FileSize;
                }
                else if (fileDetailInfo.FileType == FileType.Font)
                {
                    _fontFilePaths.Add(fileDetailInfo);
                    _allFileSize += fileDetailInfo.FileInfo.FileSize;
                }
            }

            NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} JT节目发布 _fontFilePaths.Count:{_fontFilePaths.Count}");
            if (_fontFilePaths.Count > 0)
            {
                // When fonts are present, CheckFontFile from the base class runs first and is
                // handed TransferNextFile as the step to continue with.
                CheckFontFile(TransferNextFile);
            }
            else
            {
                TransferNextFile();
            }
        }

        /// <summary>
        /// Drives the chain: every font is handled before any media file, and EndTransfer runs once
        /// both indices have reached their list counts. Cancellation is checked before each step,
        /// so a cancel takes effect at the next step boundary.
        /// </summary>
        private void TransferNextFile()
        {
            if (CheckIsCancel())
            {
                return;
            }

            if (_curFontFileIndex < _fontFilePaths.Count)
            {
                TransferFont(_fontFilePaths[_curFontFileIndex]);
            }
            else if (_curFileIndex < _filePaths.Count)
            {
                var localPath = _filePaths[_curFileIndex];
                // The remote path keeps only the file name under the media folder. For example,
                // C:\clips\a.mp4 becomes sdcard/nova/viplex_terminal/media/a.mp4.
                TransferFile(localPath, Path.Combine(JT_MEDIA_DEFAULT_PATH, Path.GetFileName(localPath)));
            }
            else
            {
                EndTransfer();
            }
        }

        /// <summary>
        /// 传输字体
        /// </summary>
        private void TransferFont(FileDetailInfo FileDetailInfo)
        {
            if (CheckIsCancel())
            {
                return;
            }

            // A font is skipped without an error when there is no upload folder, when its path is
            // blank or missing on disk, or when the device already lists a font with the same
            // name. Skipping still advances the index, so the chain continues.
            if (string.IsNullOrWhiteSpace(_uploadFontPath)
                || string.IsNullOrWhiteSpace(FileDetailInfo.FileInfo.Path)
                || !FileHelper.IsExistFile(FileDetailInfo.FileInfo.Path)
                || _supportFonts.Any(x => x.FontName == FileDetailInfo.FileInfo.Name))
            {
                _curFontFileIndex++;
                TransferNextFile();
                return;
            }

            long transferredTemp = 0;
            // The font is placed in the device's upload font folder under its local file name.
            var remotePath = $"{_uploadFontPath}/{Path.GetFileName(FileDetailInfo.FileInfo.Path)}";

            // 传输字体文件
            GatewayProtocol.Instance.UploadAsync(
                (ResultData<GatewayFilePath> data) => {
                    // A failed font upload is not reported to the caller. The next file is taken,
                    // and only fonts that uploaded successfully are registered.
                    if (data.IsSuccess)
                    {
                        UpdateFontInfo(FileDetailInfo, remotePath);
                    }
                    else
                    {
                        _curFontFileIndex++;
                        TransferNextFile();
                    }
                }, this.DeviceModel, "/terminal/tools/v1/file/uploadUseBinary", FileDetailInfo.FileInfo.Path, remotePath, (transerfered, total) => {
                    // The upload reports cumulative bytes, so only the increase since the last
                    // report is added. For example, reports of 300 then 700 add 300 and then 400.
                    this.CalculateProgress(transerfered - transferredTemp);
                    transferredTemp = transerfered;
                }, new TimeSpan?(), new CancellationToken?(_publishCt));
        }

        /// <summary>
        /// 更新字体信息
        /// </summary>
        private void UpdateFontInfo(FileDetailInfo curFile, string remotePath)
        {

            // The registered name is the file's Name, or, when that is null, the remote file name
            // without its extension. For example, Arial.ttf gives Arial.
            var fontUpdateModel = new FontUpdateModel(new List<FontUpdateItem>() {
                new FontUpdateItem(curFile?.FileInfo?.Name?? Path.GetFileNameWithoutExtension(remotePath), Path.GetFileName(remotePath))
            }, true);

            GatewayProtocol.Instance.PutAsync<string>(
                    (ResultData<string> result) => {
                        // The next file is taken once the device answers, whether or not the
                        // font update succeeded.
                        _curFontFileIndex++;
                        TransferNextFile();
                    },
                    DeviceModel,
                    "/terminal/core/v1/update/font", null, fontUpdateModel);
        }

        /// <summary>
        /// 结束传输
        /// </summary>
        private void EndTransfer()
        {
            // Without a stored request there is nothing to send, so the run ends with code -1 and
            // the error key is also passed to PublishLanHelper.
            if (_jtPublishRequest == null)
            {
                OnRequestCallback(-1,
                    ResourceDictionaryManager.GetResource("Publish_Error"));

                PublishLanHelper.Instance.AddData("Publish_Error");

                return;
            }
            // 为部分更新时
            if (_jtPublishRequest.isPartiallyPublish)
            {
                // A partial update sends the context in one RealTimeUpdate frame instead of the
                // three-frame play-list sequence.
                SendProgarmPartialUpdate(_jtPublishRequest.JtProgramId, _jtPublishRequest.Context);
            }
            else
            {
                SendPlayList(_jtPublishRequest.JtProgramId, _jtPublishRequest.Context);
            }
        }

        /// <summary>
        /// 传输文件
        /// </summary>
        private void TransferFile(string localPath, string romatePath)
        {
            if (CheckIsCancel())
            {
                return;
            }
            // Media uploads go through the base class retry helper with the run's cancel token.
            // Progress goes straight to CalculateProgress, and the outcome lands in
            // TransferFileResult.
            RetryTransferFile(localPath, romatePath, TransferFileResult, CalculateProgress, _publishCt);
        }

        private void TransferFileResult(ResultData<GatewayFilePath> resultData)
        {
            NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} 节目发布，UploadAsync:{resultData.Message}");

            // On success, the index advances and the next file is taken.
            if (resultData.IsSuccess)
            {
                _curFileIndex++;
                TransferNextFile();
                return;
            }

            // Unlike a font failure, a failed media upload ends the whole publish with code 6, and
            // the remaining files are not sent.
            OnRequestCallback(6,
                ResourceDictionaryManager.GetResource("Publish_Error"));

            PublishLanHelper.Instance.AddData("Publish_Error");
        }

        /// <summary>
        /// 计算进度
        /// </summary>
        /// <param name="transerfered">传输的大小</param>
        private void CalculateProgress(long transerfered)
        {
            // Progress is an integer percentage of all font and media bytes, reported only when it
            // rises by at least one point. For example, with 1000 bytes in total, 15 bytes give 1
            // and are reported, and a further 4 bytes still give 1 and are not.
            _transferred += transerfered;
            int newProgress = (int) (_transferred * 100 / _allFileSize);
            if (newProgress - _progress >= 1)
            {
                _progress = newProgress;
                _progressCallback?.Invoke(CustomTaskStatus.Ongoing, _progress);
            }
        }

        /// <summary>
        /// 结果回调
        /// </summary>
        /// <param name="code">code</param>
        /// <param name="message">message</param>
        private void OnRequestCallback(int code, string message = "")
        {
            // The busy flag is cleared before the callback runs, so the callback can start a new
            // publish.
            _isPublishing = false;
            _requestCallback?.Invoke(ResultData<string>.Create(code, message));
        }

        /// <summary>
        /// 检查是否已经取消
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckIsCancel()
        {
            // A cancel ends the run with code 2 and tells PublishLanHelper. Returning true makes
            // the caller stop, so no further callback in the chain is started.
            if (_publishCt != null && _publishCt.IsCancellationRequested)
            {
                OnRequestCallback(2,
                    ResourceDictionaryManager.GetResource("TaskCenter_Failed_PublishCancel"));

                PublishLanHelper.Instance.AddData("TaskCenter_Failed_PublishCancel");
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// 验证收到的数据是否正确
        /// </summary>
        private bool ValidateData(JTData recvData, byte code, int lenth = 0, int successIndex = 1)
        {
            // A reply passes only when TrafficData is longer than lenth, its first byte echoes the
            // expected code and the byte at successIndex equals JT_SUCCESS. For example, {0x12,
            // 0x01} passes for code 0x12 with lenth 1 and index 1, while {0x12, 0x00} fails.
            return recvData != null && recvData.TrafficData != null && recvData.TrafficData.Length > lenth && recvData.TrafficData[0] == code && recvData.TrafficData[successIndex] == JT_SUCCESS;
        }

        /// <summary>
        /// 发送PlayList
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="context">context</param>
        private void SendPlayList(int id, string context)
        {
            // The id is padded to at least three digits: id 7 gives play007.lst and id 1234 gives
            // play1234.lst.
            var fileName = $"play{id:000}.lst";
            //请求设置节目文件名称协议(0x12)
            JTData request = new JTData(InstructionCode.SetPlayProgramName, Encoding.UTF8.GetBytes(fileName),
                new byte[] {0xFF, 0xFF});
            // Only a valid echo of 0x12 moves on to sending the content; any other reply ends the
            // run with code 4.
            GetJTData(request, (res) =>
            {
                NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} JT节目发布 SendPlayList:{res.Message}");
                JTData? data = res.Data;
                if (data != null && ValidateData(data, 0x12, 1, 1))
                {
                    SendContent(id, context);
                }
                else
                {
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Error(4,
                        ResourceDictionaryManager.GetResource("Publish_Error")));
                }
            });
        }

        /// <summary>
        /// 发送内容
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="context">context</param>
        private void SendContent(int id, string context)
        {
            //请求设置节目播放单(0xf9)
            JTData request = new JTData(InstructionCode.SetPlayProgramSend, Encoding.UTF8.GetBytes(context),
                new byte[] {0x01, 0x00});
            // The context goes out as UTF-8 bytes. A valid echo of 0xF9 leads to SendId, and
            // anything else ends the run with code 4.
            GetJTData(request, (res) =>
            {
                NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} JT节目发布 SendContent:{res.Message}");
                JTData? data = res.Data;
                if (data != null && ValidateData(data, 0xF9, 1, 1))
                {
                    SendId(id);
                }
                else
                {
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Error(4,
                        ResourceDictionaryManager.GetResource("Publish_Error")));
                }
            });
        }

        /// <summary>
        /// 发送Id
        /// </summary>
        /// <param name="id">id</param>
        private void SendId(int id)
        {
            // The request has no payload, and the id is cast to a single byte sent as the only
            // parameter byte.
            JTData request = new JTData(InstructionCode.SetPlayListSend, null, new byte[] {(byte) id});
            GetJTData(request, (res) =>
            {
                NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} JT节目发布 SendId:{res.Message}");
                JTData? data = res.Data;
                if (data != null && ValidateData(data, 0x1c, 1, 1))
                {
                    // This reply is the last step of a full publish, so success here ends the run.
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Success());
                }
                else
                {
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Error(4,
                        ResourceDictionaryManager.GetResource("Publish_Error")));
                }
            });
        }
        
        /// <summary>
        /// 发送部分更新Id
        /// </summary>
        /// <param name="id">id</param>
        private void SendProgarmPartialUpdate(int id, string context)
        {
            // The context is the payload and the id is cast into the second parameter byte.
            JTData request = new JTData(InstructionCode.RealTimeUpdate, Encoding.UTF8.GetBytes(context),
                new byte[] {0x01, (byte) id});
            GetJTData(request, (result) =>
            {
                NLogHelper.LogDebug(LogModuleType.Http, $"{DeviceModel.Sn} JT节目发布 SendProgarmPartialUpdate:{result.Message}");
                JTData? data = result.Data;
                if (data != null && ValidateData(data, 0x89, 1, 1))
                {
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Success());
                    // After the caller's success callback, a PartialUpdatePushSuccess message
                    // carrying the id is broadcast through MessageCenter at DataBind priority.
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("PartialUpdatePushSuccess", id), DispatcherPriority.DataBind);
                }
                else
                {
                    _isPublishing = false;
                    _requestCallback?.Invoke(ResultData<string>.Error(4,
                        ResourceDictionaryManager.GetResource("Publish_Error")));
                }
            });
        }
        
       
    }
}
