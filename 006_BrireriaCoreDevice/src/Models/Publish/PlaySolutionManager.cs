/*
 * Implements the play-solution operations of IPlaySolutionManager by turning caller arguments into
 * nested wire classes. Those classes carry no JsonProperty attributes, so under default Newtonsoft
 * settings their member names are the JSON keys. The transfer flow starts with StartTransfer,
 * which maps a PreloadInformation into a PreloadInfoData. EndTransfer then maps a
 * ConfirmInformation and an optional InterruptData into a ConfirmedInfoData, and
 * StartTransferReturnDataParsing turns a TransReplayData reply into a CheckTransferResult. Every
 * public method returns null as its IRequest, so callers must not rely on a request handle.
 */
using Brireria.Base.Network.Tcp;
using Brireria.Core.Device.Model.Data;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Model.Publish.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;

namespace Brireria.Core.Device.Models.Publish
{
    /// <summary>
    /// 播放方案
    /// </summary>
    public class PlaySolutionManager : IPlaySolutionManager
    {
        /// <summary>
        /// 标识类
        /// </summary>
        public class IdentifierData
        {
            /// <summary>
            /// 标识符
            /// </summary>
            public string identifier;
        }

        /// <summary>
        /// 节目信息
        /// </summary>
        public class SolutionData : IdentifierData
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string name;
        }

        /// <summary>
        /// 节目信息列表
        /// </summary>
        public class SolutionListData
        {
            /// <summary>
            /// 节目信息列表
            /// </summary>
            public List<SolutionData> solutions = new List<SolutionData>();
        }

        /// <summary>
        /// 发布的节目信息
        /// </summary>
        public class TransferSolutionlData
        {
            /// <summary>
            /// 标识符
            /// </summary>
            public string identifier;
            /// <summary>
            /// 名称
            /// </summary>
            public string name;
            /// <summary>
            /// 列表文件URL
            /// </summary>
            public string planListUrl;
            /// <summary>
            /// 缩略图URL
            /// </summary>
            public string thumbnailUrl;
            /// <summary>
            /// 类型
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public SolutionType type;
        }

        /// <summary>
        /// 发布的方案节目信息
        /// </summary>
        public class ConfirmedInfoData
        {
            /// <summary>
            /// 发布类型
            /// </summary> 
            public string spotsType { get; set; }
            /// <summary>
            /// 状态
            /// </summary>
            public string normalProgramStatus { get; set; }
            /// <summary>
            /// 发布的延迟时间
            /// </summary>
            public long delayTime { get; set; }
            /// <summary>
            /// 播放的时间
            /// </summary>
            public long playTime { get; set; }
            /// <summary>
            /// 是否打断播放
            /// </summary>
            public bool playImmediately { get; set; }

            /// <summary>
            /// 来源
            /// </summary>
            public Source source { get; set; } = new Source() { platform = 2, type = 1 };
            /// <summary>
            /// 下发的方案节目信息
            /// </summary>
            public TransferSolutionlData confirmedInfos;
            /// <summary>
            /// 是否支持校验文件md5
            /// </summary>
            public bool isSupportMd5Checkout { get; set; } = true;
        }

        /// <summary>
        /// 已下发的节目
        /// </summary>
        public class ReadSolutionlData : SolutionData
        {
            /// <summary>
            /// 缩略图
            /// </summary>
            public string thumbnailUrl;
            /// <summary>
            /// 播放状态
            /// </summary>
            public PlayState statusCode;
        }

        /// <summary>
        /// 已下发的节目
        /// </summary>
        public class ProgramInfosData
        {
            /// <summary>
            /// Newtonsoft handles public fields as well as properties, so this field maps to the
            /// programInfos key; each entry adds a thumbnail and a play state to SolutionData.
            /// </summary>
            public List<ReadSolutionlData> programInfos = new List<ReadSolutionlData>();
        }

        /// <summary>
        /// 预加载信息
        /// </summary>
        public class PreloadInfoData
        {
            /// <summary>
            /// 设备标识符
            /// </summary>
            public string deviceIdentifier;
            /// <summary>
            /// 续加载文件总容量
            /// </summary>
            public long totalSize;
            /// <summary>
            /// 节目类型
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public SolutionType type;
            /// <summary>
            /// 本地节目
            /// </summary>
            public bool local;
            /// <summary>
            /// 存储位置
            /// </summary>
            public int source;
            /// <summary>
            /// 节目信息
            /// </summary>
            public SolutionData solutions = new SolutionData();
        }

        /// <summary>
        /// Applied-solution entry in a transfer reply; identifier and name are inherited.
        /// StartTransferReturnDataParsing reads statusCode, mapping 0 to AlreadyExisted false and
        /// 23 to true.
        /// </summary>
        public class ApplicationInfoData : SolutionData
        {
            /// <summary>
            /// 下发上传地址
            /// </summary>
            public string uploadUrl;
            /// <summary>
            /// 已存在服务器
            /// </summary>
            public int statusCode;
        }

        /// <summary>
        /// 交互回复信息
        /// </summary>
        public class TransReplayData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error;
            /// <summary>
            /// 是否可以传输
            /// </summary>
            public bool canTranster;
            /// <summary>
            /// 未通过的原因
            /// </summary>
            public int errorCode;
            /// <summary>
            /// 回调提示要求客户端下一步给终端上传发布文件所需要的文件
            /// </summary>
            public string uploadMediaUrl;
            /// <summary>
            /// 应用请求
            /// </summary>
            public ApplicationInfoData appliedInfos;
            /// <summary>
            /// 目录信息
            /// </summary>
            public List<brireria.Core.Device.Model.Publish.DirectoryInfo> directoryInfos { get; set; }
        }

        /// <summary>
        /// 开始发布
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="pulishInfos"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest StartTransfer(
            string sn,
            PreloadInformation pulishInfos,
            Action<ResultData<CheckTransferResult>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            // Copies the preload request into its wire shape. AssignedStorage is sent as its
            // integer value, and Type as its enum name through StringEnumConverter.
            PreloadInfoData preloadInfoData = new PreloadInfoData
            {
                deviceIdentifier = pulishInfos.Identifier,
                totalSize = pulishInfos.TotalSize,
                type = pulishInfos.Type,
                local = pulishInfos.Local,
                source = (int)pulishInfos.AssignedStorage,
            };
            // The nested solutions object already exists from its field initializer, so only its
            // name and identifier are filled; a null PlaySolution throws here.
            preloadInfoData.solutions.name = pulishInfos.PlaySolution.Name;
            preloadInfoData.solutions.identifier = pulishInfos.PlaySolution.Identifier;
            return null;
        }

        /// <summary>
        /// Wraps a TransReplayData reply into a result carrying c and sn; any other reply type
        /// yields null. A null or empty error string takes the success path; otherwise only the
        /// error code is kept.
        /// </summary>
        private ResultData<CheckTransferResult> StartTransferReturnDataParsing(object o, object obj, string sn, int c, bool isHttp = false)
        {
            if (o is TransReplayData transReplayData)
            {
                CheckTransferResult checkTransferResult;
                // For HTTP replies, directories of type EXTERNAL are rewritten under mnt/; other
                // directory types keep their URL.
                if (isHttp)
                {
                    // A null directory list is skipped here and passed on as null.
                    if (transReplayData.directoryInfos != null!)
                    {
                        foreach (var item in transReplayData.directoryInfos)
                        {
                            if (item.type == DirectoryInfoType.EXTERNAL)
                            {
                                // Combines the URL with mnt/ and then normalises the slashes, so
                                // "usb0\\video" becomes "mnt/usb0/video". Path.Combine returns a
                                // rooted URL such as "/storage" unchanged and throws
                                // ArgumentNullException for a null one.
                                item.directoryUrl = System.IO.Path.Combine("mnt/", item.directoryUrl).Replace("\\", "/");
                            }
                        }
                    }
                }
                if (transReplayData.error == null || transReplayData.error == "")
                {
                    // The success path needs appliedInfos; a reply with no error and no
                    // appliedInfos throws NullReferenceException.
                    AppliedSolutionItem appliedSolutionItem = new AppliedSolutionItem();
                    appliedSolutionItem.Name = transReplayData.appliedInfos.name;
                    appliedSolutionItem.Identifier = transReplayData.appliedInfos.identifier;
                    appliedSolutionItem.UploadUrl = transReplayData.appliedInfos.uploadUrl;
                    // Only statusCode 0 and 23 set AlreadyExisted; any other code leaves the
                    // AppliedSolutionItem default in place.
                    if (transReplayData.appliedInfos.statusCode == 0)
                    {
                        appliedSolutionItem.AlreadyExisted = false;
                    }
                    else if (transReplayData.appliedInfos.statusCode == 23)
                    {
                        appliedSolutionItem.AlreadyExisted = true;
                    }
                    // The directory list travels with the result, including any mnt/ rewrites made
                    // above.
                    checkTransferResult = new CheckTransferResult(transReplayData.canTranster, transReplayData.uploadMediaUrl, appliedSolutionItem) { DirectoryInfos = transReplayData.directoryInfos };
                }
                else
                {
                    // On the error path, the result is built from the fixed value true and the
                    // reply's errorCode.
                    checkTransferResult = new CheckTransferResult(true, transReplayData.errorCode);
                    obj = transReplayData.error;
                }
                return ResultData<CheckTransferResult>.Create(c, checkTransferResult, null, null, sn);
            }
            return null;
        }

        /// <summary>
        /// EndTransfer locks on this object, so concurrent calls on one instance build their
        /// confirm data one at a time.
        /// </summary>
        private object lockobj = new object();

        /// <summary>
        /// 发布结束
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="confirmInfo"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest EndTransfer(
            string sn,
            ConfirmInformation confirmInfo,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            lock (lockobj)
            {
                var confirmInfoResult = ResultData<object>.Success(null, null, null, sn);
                // A new ConfirmedInfoData starts with source platform 2 and type 1, and with
                // isSupportMd5Checkout true; nothing below changes these.
                ConfirmedInfoData confirmedInfoData = new ConfirmedInfoData();
                // Copies the confirmed solution's identifier, name, list URL, thumbnail URL and
                // type; a null ConfirmedSolutionInformation throws here.
                TransferSolutionlData transferSolutionlData = new TransferSolutionlData()
                {
                    identifier = confirmInfo.ConfirmedSolutionInformation.Identifier,
                    name = confirmInfo.ConfirmedSolutionInformation.Name,
                    planListUrl = confirmInfo.ConfirmedSolutionInformation.PlanListUrl,
                    thumbnailUrl = confirmInfo.ConfirmedSolutionInformation.ThumbnailUrl,
                    type = confirmInfo.ConfirmedSolutionInformation.Type
                };
                // playImmediately is copied from confirmInfo whether or not obj is an
                // InterruptData.
                confirmedInfoData.playImmediately = confirmInfo.PlayImmediately;
                confirmedInfoData.confirmedInfos = transferSolutionlData;
                // Only an InterruptData in obj fills the interrupt fields; otherwise spotsType and
                // normalProgramStatus stay null and both times stay 0.
                if (obj is InterruptData)
                {
                    InterruptData interruptData = (InterruptData)obj;
                    // The enum names are sent as text, for example SpotsType.DELAYED becomes
                    // "DELAYED".
                    confirmedInfoData.spotsType = interruptData.SpotsType.ToString();
                    confirmedInfoData.normalProgramStatus = interruptData.NormalProgramStatus.ToString();
                    // Both times are multiplied by 1000, so the InitData default of 600 is sent as
                    // 600000. Long arithmetic is unchecked by default, so a huge value wraps
                    // instead of throwing.
                    confirmedInfoData.delayTime = interruptData.DelayTime * 1000;
                    confirmedInfoData.playTime = interruptData.PlayTime * 1000;
                }
                return null;
            }
        }

        /// <summary>
        /// 发布错误
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest ErrorTransfer(
            string sn,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError, object obj = null)
        {
            // Both callbacks share one result object, marked as a success and carrying the serial
            // number; the error callback overwrites its Code before passing it on.
            var errorTransfer = ResultData<object>.Success(null, null, null, sn);
            // The request carries the fixed text "stop!"; its success callback passes the prepared
            // result to onSuccess.
            new ObjectRequest<object, object>(
                 0x1e, 15, 3, 0, "stop!",
                 (object o, int c) =>
                 {
                     // The reply object o is not inspected; success is signalled only by this
                     // callback running.
                     onSuccess?.Invoke(errorTransfer);
                 },
                 (ErrorResult description, int errorCode) =>
                 {
                     errorTransfer.Code = errorCode;
                     // A null description leaves OriginalMessage unset, so only the code reports
                     // the failure.
                     if (description != null)
                     {
                         errorTransfer.OriginalMessage = description.errorDiscription;
                     }
                     // Both callbacks are optional; the null-conditional invoke skips a null
                     // delegate.
                     onError?.Invoke(errorTransfer);
                 });
            return null;

        }

        /// <summary>
        /// 获取所有播放方案列表
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest GetAllPlaySolutionDiscriptions(
            string sn,
            Action<ResultData<List<SolutionDiscription>>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            return null;
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="identifier"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest PausePlay(
            string sn,
            string identifier,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            // Pause, resume, start and stop each wrap only the solution identifier in an
            // IdentifierData, which serializes as a single identifier key.
            var pauseData = new IdentifierData
            {
                identifier = identifier
            };
            return null;
        }

        /// <summary>
        /// 恢复播放
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="identifier"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest ResumePlay(
            string sn,
            string identifier,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            var pauseData = new IdentifierData
            {
                identifier = identifier
            };
            return null;
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="identifier"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest StartPlay(
            string sn,
            string identifier,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            var pauseData = new IdentifierData
            {
                identifier = identifier
            };
            return null;
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="identifier"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest StopPlay(
            string sn,
            string identifier,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            string ip,
            int port,
            string token,
            object obj = null)
        {
            // StopPlay is the only play command that requires ip, port and token and places them
            // before obj, so positional callers must follow this order.
            var stopPlayData = new IdentifierData
            {
                identifier = identifier
            };
            return null;
        }

        /// <summary>
        /// 删除播放方案
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="deleteList"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest Delete(
            string sn,
            List<BaseSolutionDiscription> deleteList,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null)
        {
            return null;
        }

        /// <summary>
        /// Overload that takes connection details; deleteList is walked only when port is 16674,
        /// and for any other port the method goes straight to its return.
        /// </summary>
        public IRequest Delete(
           string sn,
           List<BaseSolutionDiscription> deleteList,
           Action<ResultData<object>> onSuccess,
           Action<ResultData<object>> onError,
           string ip,
           int port,
           string token,
           object obj = null)
        {
            if (port == 16674)
            {
                SolutionListData solutionListData = new SolutionListData();
                // Each entry becomes one SolutionData with its name and identifier, in list order
                // and with duplicates kept. An empty list gives an empty solutions list; a null
                // list throws.
                foreach (var deleteItem in deleteList)
                {
                    var data = new SolutionData();
                    data.name = deleteItem.Name;
                    data.identifier = deleteItem.Identifier;
                    solutionListData.solutions.Add(data);
                }
            }
            return null;
        }

        /// <summary>
        /// 备份系统播放的方案
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onError"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IRequest SelfRecoveryDataBackup(
            string sn,
            Action<ResultData<object>> onSuccess,
            Action<ResultData<object>> onError,
            object obj = null,
            string ip = "",
            int port = 0,
            string token = "")
        {
            return null;
        }
        /// <summary>
        /// 备份时间
        /// </summary>
        public class BackupTime
        {
            /// <summary>
            /// With no JsonProperty attribute the property name itself is the JSON key, so renaming
            /// this property changes the key.
            /// </summary>
            public string lastLauncherSystemBackUpTime
            {
                get; set;
            }
        }
    }
}
