/*
 * Works out which video and picture media in device playlists are over spec, and transcodes or
 * resizes them so the widgets point at files the device can play.
 * VideoTranscodingProtocolConversion drives the video path in three steps. GetMediaInfo walks each
 * playlist's scene pages, top-level widgets and widget containers and builds a ProgramData
 * request. IsOverSpec submits that request to the CbbOfSpecMedia rule engine, and
 * VideoConvertForCBB transcodes the media the engine flagged. An instance keeps a cache of probed
 * media per source path and running counters for media and window IDs, so these values carry over
 * between calls on the same instance. PicTranscodingProtocolConversion is a separate pass that
 * resizes PICTURE widgets under a per-path lock shared by all instances.
 */
using Config;
using Newtonsoft.Json;
using brireria.Core.Device;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Overspec;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Overspec.DAL;
using Brireria.Core.TaskCenter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using MediaInfo = Brireria.Core.Program.Overspec.DAL.MediaInfo;
using PageItem = Brireria.Core.Program.Overspec.DAL.PageItem;

namespace Brireria.Core.Program.Overspec
{
    /// <summary>
    /// 节目超规格检测：收集设备节目中的媒体信息，提交规则校验，并对超规格的视频和图片进行转码。
    /// </summary>
    public class OverspecManager
    {
        /// <summary>
        /// Cache of probe results keyed by the widget's OriginalDataSource, so each source path is
        /// sent to CBB for parsing at most once per successful probe on this instance. No shown
        /// member removes entries.
        /// </summary>
        private Dictionary<string, MediaInfo> mediaInfos { get; set; } = new Dictionary<string, MediaInfo>();

        /// <summary>
        /// Starts at 0 and is incremented for each media item collected in GetMediaInfoForVideo. It
        /// is never reset, so IDs keep counting up across programs processed by the same instance.
        /// </summary>
        private int mediaId;//媒体标识，媒体查询排序。

        /// <summary>
        /// Assigned, with post-increment, only to windows built from widget containers. Windows
        /// built from top-level VIDEO widgets keep whatever default WindowInfo gives them.
        /// </summary>
        private int windowId;
        /// <summary>
        /// Advances in step with windowId, so each container window gets the same running number
        /// for ID and priority.
        /// </summary>
        private int WindowPriority;

        /// <summary>
        /// Receives every media copy that is also added to a window list, accumulating across all
        /// GetMediaInfo calls on this instance.
        /// </summary>
        private List<MediaInfo> mediaInfosTempCopy = new();

        public OverspecManager()
        {
        }

        /// <summary>
        /// Static map from picture source path to a lock object plus a reference count. It is
        /// shared by every OverspecManager, so two instances resizing the same file are serialized.
        /// An entry is removed when its last user leaves.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (object fileLock, int refCount)> FileLocks = new ConcurrentDictionary<string, (object, int)>();

        public enum OverSpecCode
        {
            //转码文件超规格校验返回码
            Success = 0,

            /// <summary>
            /// 返回通用错误：规则引擎校验失败，返回超规格错误
            /// </summary>
            Error_RuleFailed = 1,

            /// <summary>
            /// Returned before any transcoding when a page reports more actual windows than its
            /// allowed maximum.
            /// </summary>
            Error_RuleFailed_OverWidget = 2,

            //表示执行转码失败（算法层面）
            Error_TransCodeFailed = 3,

            // 超规格转码任务被取消
            Error_TransCodeCancel = 4,

        }

        /// <summary>
        /// 超规格转码返回值
        /// </summary>
        public enum OverSpecInterfaceErrorCode
        {
            /// <summary>
            /// Codes the CBB transcoding callback can report; TranscodingExp maps them onto
            /// OverSpecCode.
            /// </summary>
            Success = 0,
            /// <summary>
            /// When the transcoding callback reports code 772, TranscodingExp returns
            /// Error_TransCodeCancel instead of the generic transcoding failure.
            /// </summary>
            Error_TransCodeCancel = 772,          // 转码任务被取消
        }

        /// <summary>
        /// Fills programData with the program header, the pages that contain video windows, the
        /// sync flag, the player version and the platform. It returns true as soon as any VIDEO
        /// widget is seen, even if none of them yields usable media info.
        /// </summary>
        public bool GetMediaInfo(PlayListData playListData, DeviceModel deviceModel, ref ProgramData programData)
        {
            bool isVideo = false;

            //构建超规格JSON请求参数中的表头字段
            programData.programUuid = playListData.Uuid;
            programData.ProgramName = playListData.Name;
            // Fixed to 1 here and not derived from the playlist.
            programData.programId = 1;//1 表示有对应的节目，后继可能有其他状态，假如节目模块返回0 也是不应该转码的

            // 是否是超长屏节目
            programData.superScreen = BaseConvertProtocol.IsLongScreenProgram(playListData, deviceModel);


            //pageItems对应超规格请求参数ProgramData中的PageItems
            //pageItems代表每个scene创建的每个节目的信息，不包括具体的媒体信息；
            List<PageItem> PageItems = new List<PageItem>();

            // Fills PageItems and sets isVideo. Each collected media copy is also appended to the
            // instance-wide mediaInfosTempCopy list.
            GetMediaInfoForSceneItems (playListData, PageItems, ref isVideo,mediaInfosTempCopy);  //获取节目中的媒体列表
            // PageItems and ModelId are written only when some page produced a video window.
            // Otherwise programData keeps the values it came in with.
            if (PageItems.Count != 0)
            {
                programData.PageItems = PageItems;
                programData.ModelId = deviceModel.ModelId.ToString();
            }

            //获取设备是否支持同步
            programData.synchrPlay = IsSupportSync(deviceModel);

            // Queries the device only when its capability config supports a player version;
            // otherwise the value is "V1.0".
            programData.Version = GetPlayVersion(deviceModel);

            programData.Platform = deviceModel.Platform;

            // A true result tells the caller to run the rule check next. With false, the program
            // is skipped.
            return isVideo;
        }

        /// <summary>
        /// Builds one PageItem per scene. Windows from top-level widgets come first, then one
        /// window per widget container. A page is kept only if it ended up with at least one
        /// window.
        /// </summary>
        private void GetMediaInfoForSceneItems(PlayListData playList, List<PageItem> PageItems, ref bool isVideo, List<MediaInfo> mediaInfosTempCopy)
        {
            // Iterates a snapshot of SceneItems taken by ToList.
            foreach (var SCitem in playList.SceneItems.ToList())
            {
                //设备下的每个节目信息
                PageItem pageItem = new PageItem();
                PageInfo pageInfo = new PageInfo();

                //设置节目名，对应文件名
                pageInfo.PageId = SCitem.Id;
                pageItem.PageInfo = pageInfo;
                pageInfo.pageName = SCitem.Page.Name;

                //节目中的多个安全容器信息
                List<WindowInfo> windowInfos = new List<WindowInfo>();

                //在设备节目下添加节目直接添加媒体信息
                GetMediaInfoForWidgets(SCitem,windowInfos,ref isVideo, mediaInfosTempCopy);

                //在设备节目下添加媒体和安全容器添加媒体
                GetMediaInfoForWidgetContainers(SCitem, windowInfos, ref isVideo, mediaInfosTempCopy);

                // Pages without any video window are dropped from the request entirely.
                if (windowInfos.Count != 0)
                {
                    pageInfo.WindowInfoList = windowInfos;
                    pageItem.PageInfo = pageInfo;
                    PageItems.Add(pageItem);
                }
            }
        }

        /// <summary>
        /// Each top-level VIDEO widget becomes a window of its own. WindowId and WindowPriority are
        /// not set for these windows.
        /// </summary>
        private void GetMediaInfoForWidgets(SceneData SCitem, List<WindowInfo> windowInfos, ref bool isVideo, List<MediaInfo> mediaInfosTempCopy)
        {
            //节目中非DSP媒体
            foreach (var widget in SCitem.Page.Widgets)
            {
                // The type match is an exact, case-sensitive string comparison, as in every other
                // type check in this class.
                if (widget.Type == "VIDEO")
                {
                    // Set before probing, so a VIDEO widget with no source or no video stream
                    // still makes GetMediaInfo return true.
                    isVideo = true;
                    WindowInfo windowInfo = new WindowInfo();
                    List<MediaInfo> mediaInfosTemp = new List<MediaInfo>();
                    GetMediaInfoForVideo(mediaInfosTemp,widget, mediaInfosTempCopy);
                    if (mediaInfosTemp.Count != 0)
                    {
                        windowInfo.MediaInfos = mediaInfosTemp;
                        windowInfos.Add(windowInfo);
                    }
                }

            }
        }

        /// <summary>
        /// All VIDEO widgets inside one container are gathered into a single window. The window is
        /// kept only if at least one of them produced media info.
        /// </summary>
        private void GetMediaInfoForWidgetContainers(SceneData SCitem, List<WindowInfo> windowInfos, ref bool isVideo, List<MediaInfo> mediaInfosTempCopy)
        {
            //获取节目中的媒体列表
            foreach (var item in SCitem.Page.WidgetContainers.ToList())
            {                
                // Iterates a snapshot of WidgetContainers taken by ToList.
                WindowInfo windowInfo = new WindowInfo();
                List<MediaInfo> mediaInfosTemp = new List<MediaInfo>();

                foreach (var widget in item.Contents.Widgets.ToList())
                {
                    if (widget.Type == "VIDEO")
                    {
                        isVideo = true;
                        GetMediaInfoForVideo(mediaInfosTemp, widget, mediaInfosTempCopy);
                    }
                }
                if (mediaInfosTemp.Count != 0)
                {
                    windowInfo.MediaInfos = mediaInfosTemp;
                    // The ID counters advance only for containers that are kept. Example: if the
                    // first container has no video and the next two do, they get IDs 0 and 1. A
                    // later GetMediaInfo call on the same instance would continue from 2.
                    windowInfo.WindowId = windowId++;
                    windowInfo.WindowPriority = WindowPriority++;
                    windowInfos.Add(windowInfo);
                }
            }
        }

        /// <summary>
        /// Looks up media info for one VIDEO widget, from the cache or by asking CBB to parse the
        /// file. It adds a per-widget copy to both lists only when the info reports a height,
        /// meaning a video stream is present.
        /// </summary>
        private void GetMediaInfoForVideo(List<MediaInfo> mediaInfosTemp,WidgetData widget, List<MediaInfo> mediaInfosTempCopy)
        {
            // Default value used when the cache holds nothing for this path. An empty Height on it
            // means nothing is added below.
            MediaInfo mediaInfo = new MediaInfo();

            // 添加空值校验
            if (widget.OriginalDataSource == null) return;

            //判断约定视频媒体是否获取过信息，获取过不再发cbb验证
            if (!mediaInfos.ContainsKey(widget.OriginalDataSource))
            {
                // On a cache miss, the parse result is taken from the callback. With code 0, the
                // deserialized info is cached, or the empty default if deserialization gave null.
                // With any other code nothing is cached, so the next widget using this path is
                // probed again.
                CbbOfSpecMedia.Instance.nGetSpecMediaInfoParseExp(widget.OriginalDataSource, (code, res) =>
                {
                    if (code == 0)
                    {
                        // The callback passes a native pointer to a UTF-8 JSON string, which is
                        // turned into a managed string before it is deserialized.
                        MediaInfoJson? mediaInfoJsonTemp = iJsonConvert.DeserializeObject<MediaInfoJson>(
                                                                                System.Runtime.InteropServices.Marshal.PtrToStringUTF8(res));
                        if (mediaInfoJsonTemp != null)
                        {
                            mediaInfo = mediaInfoJsonTemp.mediaInfo;
                        }
                        mediaInfos.Add(widget.OriginalDataSource, mediaInfo);
                    }
                });
            }
            else
            {
                // Cache hit: reuses the earlier result without another CBB call.
                mediaInfos.TryGetValue(widget.OriginalDataSource, out mediaInfo);
            }

            // Can be null when the cached entry itself was stored as null from a parsed JSON whose
            // mediaInfo was missing.
            if (mediaInfo != null)
            {
                //考虑执行同播时，媒体是视频时，校验是否有视频流，（同播时有插入媒体为空）
                if (!string.IsNullOrEmpty(mediaInfo.Height))
                {
                    // Copies the cached info so the per-widget fields set below do not change the
                    // shared cache entry that other widgets with the same source also use.
                    var item = iJsonConvert.CopyObject<MediaInfo>(mediaInfo);
                    // mediaExtend carries the widget's Uuid. AddVideoFileForWidgets later uses it
                    // to match the rule engine's over-spec results back to this widget.
                    item.mediaExtend = widget.Uuid.ToString();
                    // Post-increment, so the first media item collected by an instance gets ID 0.
                    item.MediaId = mediaId++;
                    item.MediaPath = widget.OriginalDataSource;
                    item.mediaReserve = widget.Name;
                    mediaInfosTemp.Add(item);
                    mediaInfosTempCopy.Add(item);
                }
            }
        }

        /// <summary>
        /// Serializes the request and runs the CBB rule check. If CBB reports a nonzero code, it
        /// falls back to the local 1920x1080 check in DefaultOverSpec. It returns true only when
        /// the resulting ProgramData has OverSpec set, and only then is programTempResult replaced.
        /// </summary>
        public bool IsOverSpec(ProgramData programData, ref ProgramData programTempResult)
        {
            bool isOverSpec = false;
            string programDataStr = iJsonConvert.SerializeObject(programData, Newtonsoft.Json.Formatting.Indented);
            // Remains this empty instance unless the callback assigns a parsed or default result.
            ProgramData programTemp = new ProgramData();
            
            CbbOfSpecMedia.Instance.nOverSpecProgramRulingExp(programDataStr, (code, res) =>
            {
                try
                {
                    if (code == 0)
                    {
                        string strJson = System.Runtime.InteropServices.Marshal.PtrToStringUTF8(res);
                        // Deserialization can yield null. That case is handled after the call by
                        // logging and returning false.
                        programTemp = iJsonConvert.DeserializeObject<ProgramData>(strJson);
                    }
                    else
                    {
                        //这种情况下CBB验证隐患成功，但是解析失败的造成规则失败，定义失败是否会隐藏节目，时长放开
                        NLogHelper.LogError(LogModuleType.ProgramEdit, $"nOverSpecProgramRulingExp Failed code = {code}");
                        // Local fallback. Its int.Parse calls throw on an empty or non-numeric
                        // width or height, and the catch below logs that exception.
                        DefaultOverSpec(programData, ref programTemp);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions inside the callback are logged and swallowed. programTemp keeps
                    // whatever value it had at that point.
                    NLogHelper.LogError(LogModuleType.ProgramEdit, "IsOverSpec nOverSpecProgramRulingExp Exception " + ex.Message + ":" + ex.StackTrace, ex);
                }
            });

            // A null result is treated as not over spec, so the program is left untranscoded.
            if (programTemp == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramEdit, "IsOverSpec programTemp == null");
                return isOverSpec;
            }

            if (programTemp.OverSpec)
            {
                isOverSpec = true;
                // Copies the request's programUuid onto the result, because VideoConvertForCBB
                // finds each playlist's result by matching programUuid.
                programTemp.programUuid = programData.programUuid;
                programTempResult = programTemp;
            }

            return isOverSpec;
        }

        /// <summary>
        /// Copies the request and caps each media item at 1920 wide and 1080 high. For every capped
        /// item it records a copy, with error code -5, in that window's OverSpecInfos. OverSpec is
        /// true if any item was capped. Example: a 3840x2160 video is rewritten to 1920x1080, and
        /// that capped copy becomes the transcode target.
        /// </summary>
        private static void DefaultOverSpec(ProgramData programReq,ref ProgramData programRes)
        {
            bool isOver = false;
            programRes = iJsonConvert.CopyObject<ProgramData>(programReq);
            foreach (PageItem programReq_pageItem in programRes.PageItems)  
            {
                // Each page gets a fresh OverSpecThroughput, so the later window-count check sees
                // that type's default values.
                OverSpecThroughput overSpecThroughput = new OverSpecThroughput();
                //获取规格阈值测试数据
                programReq_pageItem.PageInfo.overSpecThroughput = overSpecThroughput;

                foreach (WindowInfo programReq_windowInfo in programReq_pageItem.PageInfo.WindowInfoList)
                {
                    List<MediaInfo> overSpecInfos = new List<MediaInfo>();
                    foreach (MediaInfo programReq_mediaInfo in programReq_windowInfo.MediaInfos)
                    {
                        bool isSetOrverSpec = false;
                        // Parsed as an integer, so a width such as "1920.0" or an empty string
                        // throws FormatException.
                        if (int.Parse(programReq_mediaInfo.Width) > 1920)
                        {
                            programReq_mediaInfo.Width = "1920";
                            isSetOrverSpec = true;
                            isOver = true;
                        }

                        if (int.Parse(programReq_mediaInfo.Height) > 1080)
                        {
                            programReq_mediaInfo.Height = "1080";
                            isSetOrverSpec = true;
                            isOver = true;
                        }

                        //设置超规格
                        if (isSetOrverSpec)
                        {
                            // The copy is taken after capping, so OverSpecInfos carries the target
                            // size used later as the transcoding output size.
                            MediaInfo copyMediaInfo = iJsonConvert.CopyObject<MediaInfo>(programReq_mediaInfo);
                            copyMediaInfo.overSpecErrorCode = new List<int> { -5};
                            overSpecInfos.Add(copyMediaInfo);
                        }
                    }
                    // Set for every window, even when nothing was capped, leaving an empty list
                    // there.
                    programReq_windowInfo.OverSpecInfos = overSpecInfos;
                }
            }
            programRes.OverSpec = isOver;
        }

        /// <summary>
        /// 节目中视频文件超规格转码协议转换
        /// </summary>
        /// <param name="playListDatas">播放列表</param>
        /// <param name="deviceModel">设备信息</param>
        /// <returns></returns>
        public OverSpecCode VideoTranscodingProtocolConversion(List<PlayListData> playListDatas, DeviceModel deviceModel,CancellationTokenSource cancelToken, ProgressCallback progressCallback,ref string errorMsg)
        {
            //组装超规格json
            List<ProgramData> overSpecProgramDatas = new List<ProgramData>();
            // Runs GetMediaInfo and IsOverSpec for each playlist and keeps only the rule-engine
            // results flagged as over spec.
            foreach (PlayListData plItem in playListDatas)
            {
                // A fresh ProgramData per playlist, so the header and page fields do not leak
                // between programs.
                ProgramData? programData = new ProgramData();
                //返回值代表节目有没有视频媒体
                if (GetMediaInfo(plItem, deviceModel, ref programData))
                {
                    ProgramData programTempResult = new ProgramData();

                    //IsOverSpec方法进行超规格规则校验
                    if (IsOverSpec(programData, ref programTempResult))
                    {
                        // The stored result carries the engine's OverSpecInfos and throughput
                        // figures, not the request.
                        overSpecProgramDatas.Add(programTempResult);
                    }
                    else
                    {
                        NLogHelper.LogDebug(LogModuleType.ProgramEdit, $"OverspecManager IsOverSpec false ");
                    }
                }
                else
                {
                    NLogHelper.LogDebug(LogModuleType.ProgramEdit, $"OverspecManager GetMediaInfo false ");
                }
            }

            // The window-count limit is checked for every flagged program before any transcoding
            // starts. The first page whose ActualWindowCount exceeds maxWindowCount ends the call
            // with a localized message that includes the maximum.
            foreach (ProgramData? programData in overSpecProgramDatas)
            {
                foreach (PageInfo item in programData.PageItems.Select(pageWindows => pageWindows.PageInfo))
                {
                    if (item.overSpecThroughput.maxWindowCount < item.overSpecThroughput.ActualWindowCount)
                    {
                        var res = string.Format(ResourceDictionaryManager.GetResource("PublishCheck_Overspec_ErrorSuggestion"), item.overSpecThroughput.maxWindowCount);

                        errorMsg = ResourceDictionaryManager.GetResource("PublishCheck_Overspec_TransCode_Failed_WidgetCountOverSpec") + "，" + res;
                        return OverSpecCode.Error_RuleFailed_OverWidget;
                    }
                }
            }

            // Runs even when no program was flagged; the empty list then yields Success. errorMsg
            // is written only on cancellation or failure, so on success it keeps its incoming
            // value.
            OverSpecCode videoTranscodingFileResult = VideoConvertForCBB(overSpecProgramDatas, playListDatas, cancelToken, progressCallback);
            if(videoTranscodingFileResult == OverSpecCode.Error_TransCodeCancel)
            {
                errorMsg = ResourceDictionaryManager.GetResource("TaskCenter_Failed_PublishCancel");
            }
            else if (videoTranscodingFileResult != OverSpecCode.Success)
            {
                errorMsg = ResourceDictionaryManager.GetResource("PublishCheck_Overspec_TransCode_Failed");
            }
            return videoTranscodingFileResult;
        }

        /// <summary>
        /// 视频转码
        /// </summary>
        /// <param name="overSpecProgramDatas"></param>
        /// <param name="playListDatas"></param>
        /// <param name="cancelToken"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        public OverSpecCode VideoConvertForCBB(List<ProgramData> overSpecProgramDatas, List<PlayListData> playListDatas, CancellationTokenSource cancelToken, ProgressCallback progressCallback)
        {
            // Collects the widgets that need transcoding. For each playlist with a flagged result,
            // the result's over-spec media are matched to that playlist's VIDEO widgets.
            List<WidgetData> videoFileList = new List<WidgetData>();

            // 注意 ！！！！ 创建节目都是VIDEO 由此判空，不会遍历到占位符安全容器
            foreach (PlayListData playListData in playListDatas)
            {
                // Matching is by programUuid, which IsOverSpec copied onto each result. The first
                // match wins if several share a UUID.
                ProgramData? pData = overSpecProgramDatas.FirstOrDefault(x => x.programUuid == playListData.Uuid);
                if (pData != null)
                {
                    List<MediaInfo> mediaInfoList = new List<MediaInfo>();
                    // Flattens every window's OverSpecInfos into one list, which is searched by
                    // widget Uuid below.
                    GetMediaInfosForProgramData(pData, ref mediaInfoList);

                    // Scans top-level widgets and container widgets alike, mirroring how
                    // GetMediaInfo collected them.
                    foreach (var SCitem in playListData.SceneItems.Select(SCitem => SCitem.Page))
                    {
                        AddVideoFileForWidgets(ref videoFileList, mediaInfoList, SCitem.Widgets);//收集节目的主媒体超视频转码媒体
                        AddVideoFileForWidgetContainers(ref videoFileList, mediaInfoList, SCitem.WidgetContainers);
                    }
                }

            }

            // Calls the private overload that takes the widget list.
            return VideoConvertForCBB(videoFileList, progressCallback, cancelToken);
        }

        private void GetMediaInfosForProgramData(ProgramData programData, ref List<MediaInfo> mediaInfoList)
        {
            foreach (PageItem item in programData.PageItems)
            {
                foreach (WindowInfo windowInfo in item.PageInfo.WindowInfoList)
                {
                    mediaInfoList.AddRange(windowInfo.OverSpecInfos);
                }
            }
        }

        /// <summary>
        /// 定位节目是否有视频媒体，有则追加到文件转码列表
        /// </summary>
        /// <param name="videoFileList"></param>
        /// <param name="mediaInfoList"></param>
        /// <param name="widgetContainers"></param>
        private void AddVideoFileForWidgetContainers(ref List<WidgetData> videoFileList, List<MediaInfo> mediaInfoList, ObservableCollection<WidgetContainerData> widgetContainers)
        {
            // Container widgets get the same treatment as top-level widgets.
            foreach (var item in widgetContainers)
            {
                AddVideoFileForWidgets(ref videoFileList, mediaInfoList, item.Contents.Widgets);
            }
        }

        /// <summary>
        /// For each VIDEO widget whose Uuid matches an over-spec media entry, it derives a cache
        /// file name and fills the widget's transcoding request. The widget is then queued. Widgets
        /// without a match are left unchanged.
        /// </summary>
        private void AddVideoFileForWidgets(ref List<WidgetData> videoFileList, List<MediaInfo> mediaInfoList, ObservableCollection<WidgetData> widgets)
        {
            foreach (WidgetData widget in widgets)
            {
                if (widget.Type == "VIDEO")
                {
                    // mediaExtend holds the widget Uuid set in GetMediaInfoForVideo, which links
                    // the rule engine's output back to the widget.
                    MediaInfo mediaInfo = mediaInfoList.FirstOrDefault(x => x.mediaExtend == widget.Uuid.ToString());
                    if (mediaInfo != null)
                    {
                        //获取参数
                        string Md5File = FileManager.GetMD5WithFilePath(widget.OriginalDataSource, false);
                        //MD5+Hight+width+bitRate+codec+fps+
                        string md5File = Md5File + "-" + mediaInfo.Height + "x" + mediaInfo.Width + "-" + mediaInfo.ByteRate + "-"
                            + mediaInfo.Codec + "-" + mediaInfo.FramesPerSecond;
                        // Dots are stripped from the whole stem before the extension is added.
                        // Example: MD5 "3f2a", Height "1080", Width "1920", ByteRate "4000", Codec
                        // "h264", FPS "29.97" and Postfix "mp4" give
                        // "3f2a-1080x1920-4000-h264-2997.mp4". The same source and target settings
                        // therefore always map to the same cache name.
                        md5File = md5File.Replace(".", "") + "." + mediaInfo.Postfix;

                        //超规格未转码执行转码这个文件会被赋值TemporiginalDataSource，数据库未更新。
                        string fileLoadRemote = CommonFolderHelper.GetVideoConvertPath(md5File, true); //必须是临时资源文件，否则cbb验证失败
                        // This generated name is the key used by the later existence checks and by
                        // the rename from the temporary path to the final path.
                        widget.TemporiginalDataSource = md5File;

                        // The request is rebuilt for each queued widget. It carries the target
                        // width, height, fps, extension, byte rate and codec from the over-spec
                        // entry.
                        widget.specMediaTranscodingReJson = new Brireria.Core.Program.Model.Data.SpecMediaTranscodingReJson();
                        widget.specMediaTranscodingReJson.mediaInfo = new Brireria.Core.Program.Model.Data.MediaInfo();
                        widget.specMediaTranscodingReJson.mediaInfo.Width = mediaInfo.Width;
                        widget.specMediaTranscodingReJson.mediaInfo.Height = mediaInfo.Height;
                        widget.specMediaTranscodingReJson.mediaInfo.FPS = mediaInfo.FramesPerSecond;
                        widget.specMediaTranscodingReJson.mediaInfo.Postfix = mediaInfo.Postfix;
                        widget.specMediaTranscodingReJson.mediaInfo.ByteRate = mediaInfo.ByteRate;
                        widget.specMediaTranscodingReJson.mediaInfo.Codec = mediaInfo.Codec;
                        // Double backslashes in both paths are collapsed to single ones before the
                        // request is serialized.
                        widget.specMediaTranscodingReJson.InputFilePath = widget.OriginalDataSource.Replace("\\\\", "\\");
                        widget.specMediaTranscodingReJson.OutputFilePath = fileLoadRemote.Replace("\\\\", "\\");

                        //转码的文件
                        videoFileList.Add(widget);
                    }
                }
            }
        }

        /// <summary>
        /// 视频转码
        /// </summary>
        /// <param name="videoFileList"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        private OverSpecCode VideoConvertForCBB(List<WidgetData> videoFileList, ProgressCallback progressCallback, CancellationTokenSource cancelToken)
        {
            #region 过滤掉已存在转码文件

            //1.去除设备侧已经生成的转码文件
            List<WidgetData> videoFileListTemp = new List<WidgetData>();
            // Widgets whose converted file already exists are repointed to it straight away. Only
            // the rest are queued for transcoding.
            foreach (WidgetData item in videoFileList) //此时item中获取了宽高等参数
            {
                if (FileHelper.IsExistVideoConvertFile(item.TemporiginalDataSource))
                {
                    // DataSource takes the cache file name, and OriginalDataSource takes its final
                    // path (the false flag), matching what a successful transcode sets.
                    item.DataSource = item.TemporiginalDataSource;
                    item.OriginalDataSource = CommonFolderHelper.GetVideoConvertPath(item.TemporiginalDataSource, false);
                }
                else
                {
                    videoFileListTemp.Add(item);//能存在已存在转码文件被过滤，需要转码的视频文件收集在此列表
                }
            }

            // Returns Success without reporting progress or taking a transcoding slot when every
            // file was already converted.
            if (videoFileListTemp.Count == 0)
            {
                return OverSpecCode.Success;
            }
            #endregion

            try
            {
                // Reports the executing state at 0 before waiting for the shared transcoding slot.
                progressCallback?.Invoke(CustomTaskStatus.executing, 0);

                // Takes the shared transcoding slot. Each return path of the inner try below calls
                // ReleaseTranscoding. The outer catch returns without releasing.
                PublichTaskManager.GetInstance().WaitForTranscodingAsync(cancelToken.Token);

                OverSpecCode result;
                try
                {
                    // Cancellation from the per-file check in VideoTranscode arrives here as
                    // OperationCanceledException.
                    result = VideoTranscode(videoFileListTemp, progressCallback, cancelToken);
                }
                catch (OperationCanceledException)
                {
                    NLogHelper.LogInfo(LogModuleType.ProgramEdit, "超规格视频转码操作已被取消");
                    PublichTaskManager.GetInstance().ReleaseTranscoding();
                    return OverSpecCode.Error_TransCodeCancel;
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.ProgramEdit, "超规格视频转码异常", ex);
                    PublichTaskManager.GetInstance().ReleaseTranscoding();
                    return OverSpecCode.Error_TransCodeFailed;
                }

                // Released on the normal path too, whether the result is success or failure.
                PublichTaskManager.GetInstance().ReleaseTranscoding(); // 操作完成后释放
                return result;
            }
            catch (OperationCanceledException)
            {
                NLogHelper.LogInfo(LogModuleType.ProgramEdit, "转码任务等待信号量时被取消");
                return OverSpecCode.Error_TransCodeCancel;
            }
        }

        /// <summary>
        /// Transcodes the queued widgets one at a time, checking for cancellation before each file.
        /// A file converted in the meantime is reused. A successful output is renamed from its
        /// temporary path to its final path, and the first failure stops the loop. It returns the
        /// code of the last file processed.
        /// </summary>
        private OverSpecCode VideoTranscode(List<WidgetData> videoFileList, ProgressCallback progressCallback, CancellationTokenSource cancelToken)
        {
            OverSpecCode overSpecCode = OverSpecCode.Success;

            #region 进度条使用
            int progressPoints = 0;
            double schedule = 0;
            int counts = 0;
            #endregion

            foreach (WidgetData widget in videoFileList)
            {   //组装JSON调用CBB转码
                // Throws OperationCanceledException, which the caller maps to
                // Error_TransCodeCancel after releasing the slot.
                cancelToken.Token.ThrowIfCancellationRequested(); // 添加状态检查点
                counts += 1;
     
                // Checked again here because the file may have appeared after the pre-filter, for
                // example when several queued widgets share one cache name.
                if (FileHelper.IsExistVideoConvertFile(widget.TemporiginalDataSource))
                {
                    widget.OriginalDataSource = CommonFolderHelper.GetVideoConvertPath(widget.TemporiginalDataSource, false);
                    widget.DataSource = widget.TemporiginalDataSource;

                    // Counts a reused file as fully done. Example: the 1st of 3 files gives
                    // 100/300, about 0.333, which rounds to 0.3 and so reports 30. Rounding to one
                    // decimal before multiplying means progress moves in steps of 10.
                    progressPoints = counts * 100;
                    schedule = Math.Round((double)progressPoints / (double)(videoFileList.Count * 100), 1) * 100;
                    progressCallback?.Invoke(CustomTaskStatus.video_transcoding, schedule);
                    continue;
                }

                string jsonString = iJsonConvert.SerializeObject(widget.specMediaTranscodingReJson, Newtonsoft.Json.Formatting.Indented);

                // Removes any leftover output at the temporary path before CBB writes it.
                FileHelper.TryDeleteFile(widget.specMediaTranscodingReJson.OutputFilePath);

                // progressPoints and schedule are passed by value, so progress computed inside
                // TranscodingExp does not flow back into this loop.
                overSpecCode = TranscodingExp(jsonString, progressPoints, schedule, counts, videoFileList, progressCallback,cancelToken);

                if (overSpecCode == OverSpecCode.Success)
                {
                    string oldPath = CommonFolderHelper.GetVideoConvertPath(widget.TemporiginalDataSource, true);
                    string newPath = CommonFolderHelper.GetVideoConvertPath(widget.TemporiginalDataSource, false);
                    // If the rename fails, the widget keeps its original source while the code
                    // stays Success.
                    if (FileHelper.RenameFile(oldPath, newPath))
                    {
                        widget.DataSource = widget.TemporiginalDataSource;
                        widget.OriginalDataSource = newPath;
                    }
                }
                else
                {
                    NLogHelper.LogError(LogModuleType.ProgramEdit, $"超规格视频转码失败or取消");
                    // Removes the partial temporary output. Widgets after this one are left
                    // untouched.
                    FileHelper.DeleteVideoConvertTempFile(widget.TemporiginalDataSource);
                    break;
                }
            }
            return overSpecCode;
        }

        /// <summary>
        /// 在此方法中转码视频文件，并携带JSON
        /// </summary>
        /// <returns></returns>
        private OverSpecCode TranscodingExp(string mediaInfoStr, int progressPoints, double schedule, int counts, List<WidgetData> videoFileListTemp,
                                             ProgressCallback? progressCallback, CancellationTokenSource cancelToken)
        {
            // Set to 1 by the callback on completion ("100"), on an unparsable progress string, or
            // on an error code. WaitForSomeFlag below blocks until that happens.
            int Flag = 0;
            OverSpecCode overSpecCode = OverSpecCode.Success;

            CbbOfSpecMedia.Instance.nSpecMediaTranscodingExp(mediaInfoStr, (code, res) =>
            {
                if (code == 0)
                {
                    string resTemp = Marshal.PtrToStringUTF8(res);
                    // A successful callback carries the current file's percentage as text. It is
                    // combined with the count of finished files to report batch progress.
                    if (int.TryParse(resTemp, out int resInt))
                    {
                        // Progress is cumulative over the batch. Each finished file counts as 100
                        // and the current file adds the reported percent. Example: the 3rd of 4
                        // files at 40 gives progressPoints = 240, then 240/400 = 0.6, rounded to one decimal,
                        // times 100, so 60.
                        progressPoints = ((counts == 1) ? resInt : (counts - 1) * 100 + resInt);
                        schedule = Math.Round((double)progressPoints / (double)(videoFileListTemp.Count * 100), 1) * 100;
                        progressCallback?.Invoke(CustomTaskStatus.video_transcoding, schedule);

                        // Only the exact string "100" ends the wait on success. Other percentages
                        // just report progress.
                        if (resTemp == "100")
                            Flag = 1;
                    }
                    else
                    {
                        NLogHelper.LogError(LogModuleType.ProgramEdit, "转换失败，无法将resTemp转换为整数 " + resTemp);
                        overSpecCode = OverSpecCode.Error_TransCodeFailed;
                        Flag = 1;
                    }
                }
                else
                {
                    NLogHelper.LogError(LogModuleType.ProgramEdit, $"nSpecMediaTranscodingExp Failed code = {code}");
                    overSpecCode = OverSpecCode.Error_TransCodeFailed;
                    // 772 is CBB's cancel code, so a cancelled transcode is told apart from a
                    // failed one.
                    if (code == (int)OverSpecInterfaceErrorCode.Error_TransCodeCancel)
                    {
                        overSpecCode = OverSpecCode.Error_TransCodeCancel;
                    }
                    Flag = 1;
                }

                try
                {
                    // On each callback, if the token has been cancelled, CBB is asked to stop. The
                    // wait still lasts until a callback sets Flag.
                    if (cancelToken.IsCancellationRequested)
                    {
                        CbbOfSpecMedia.Instance.nCancelMediaTranscoding(true, (code, data) => { });
                    }
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.ProgramEdit, "超规格视频转码CBB异常", e);
                }
            });

            // Flag is passed by reference, so the wait sees the callback's write.
            WaitForFlag.WaitForSomeFlag(1, ref Flag);
            return overSpecCode;
        }


        /// <summary>
        /// 修改图片媒体分辨率来完成图片实际格式分辨率和设档分辨率不一样的转码任务
        /// </summary>
        /// <param name="playListDatas"></param>
        public void PicTranscodingProtocolConversion(List<PlayListData> playListDatas)
        {
            // Resizes every PICTURE widget on every page of each playlist, top-level and in
            // containers, rewriting the widget's sources to the resized copy.
            foreach (var plItem in playListDatas)
            {
                foreach (var SCitem in plItem.SceneItems.Select(SCitem => SCitem.Page))
                {
                    PicTranscodingProtocolConversionForWidgets(SCitem.Widgets);
                    PicTranscodingProtocolConversionForWidgetContainers(SCitem.WidgetContainers);
                }
            }
        }

        private void PicTranscodingProtocolConversionForWidgets(ObservableCollection<WidgetData> widgetDatas)
        {
            foreach (WidgetData widget in widgetDatas)
            {
                if (widget.Type != "PICTURE") continue;

                // The source path is the lock key. A null path makes the ConcurrentDictionary
                // calls throw ArgumentNullException.
                string filePath = widget.OriginalDataSource; // 文件路径作为锁的键

                // 获取或创建文件锁（线程安全）
                var @lock = FileLocks.AddOrUpdate(
                    key: filePath,
                    addValue: (new object(), 1), // 初始引用计数为1
                    updateValueFactory: (key, oldValue) => (oldValue.fileLock, oldValue.refCount + 1)
                ).fileLock;

                // The lock serializes PicTranscoding for one source path across threads and
                // instances, so two callers never resize into the same cache file at once.
                try
                {
                    lock (@lock) // 此时 @lock 是提取出的 object 类型
                    {
                        PicTranscoding(widget);
                    }
                }
                finally
                {
                    // 清理未使用的锁
                    while (FileLocks.TryGetValue(filePath, out var removedInfo))
                    {
                       // 只有当没有其他线程正在使用时才真正清理
                        if (removedInfo.refCount <= 1)
                        {
                            // The ICollection Remove deletes the entry only if it still holds the
                            // exact tuple just read. TryUpdate likewise changes the count only if
                            // it is unchanged. If another thread changed the entry in between, the
                            // loop reads it again and retries. Example: with a count of 2, this
                            // thread lowers it to 1, and the last user then removes the entry.
                            if (((ICollection<KeyValuePair<string, (object fileLock, int refCount)>>)FileLocks).Remove(new KeyValuePair<string, (object fileLock, int refCount)>(filePath, removedInfo)))
                                break;
                        }
                        else if (FileLocks.TryUpdate(filePath, (removedInfo.fileLock, removedInfo.refCount - 1), removedInfo))
                        {
                          //如果还有其他线程在使用，引用计数减一
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Container widgets go through the same locked resize as top-level widgets.
        /// </summary>
        private void PicTranscodingProtocolConversionForWidgetContainers(ObservableCollection<WidgetContainerData> widgetContainerDatas)
        {
            foreach (var item in widgetContainerDatas)
            {
                PicTranscodingProtocolConversionForWidgets(item.Contents.Widgets);
            }
        }


        /// <summary>
        /// Resizes one picture to its target display size and caches it under the file's MD5 plus
        /// its original extension. The widget is repointed only if the cached file exists
        /// afterwards.
        /// </summary>
        private void PicTranscoding(WidgetData widgetData)
        {
            if (widgetData.Type == "PICTURE")
            {
                string MD5File = FileManager.GetMD5WithFilePath(widgetData.OriginalDataSource, false);
                string extension = Path.GetExtension(widgetData.OriginalDataSource);
                // Example: MD5 "3f2a" with ".png" gives "3f2a.png". Identical content therefore
                // shares one cache file whatever its name.
                string newFileMd5 = MD5File + extension;
                //获取目标显示画面尺寸
                var targetPictureSize = ImageHelper.GetTargetPicSize(widgetData.OriginalDataSource);
                //转码图片成功则展示目标画面尺寸的图片，否者展示原始画面尺寸的图片(或者margin重新计算的图片)

                if (Size.Empty == targetPictureSize)
                {
                    // An empty target size leaves the widget on its original file.
                    return;
                }

                NLogHelper.LogInfo(LogModuleType.ProgramEdit, widgetData.OriginalDataSource + " 准备开始图片转码 " + newFileMd5);
                //方案：获取新图片文件名
                string newFile = newFileMd5;
                string loadPath = string.IsNullOrEmpty(newFile) ? "" : CommonFolderHelper.GetVideoConvertPath(newFile, false);
                // An existing cache file is reused instead of being resized again.
                if (string.IsNullOrEmpty(newFile) || !FileHelper.IsExistFile(loadPath))
                {
                    NLogHelper.LogInfo(LogModuleType.ProgramEdit, widgetData.OriginalDataSource + " 开始图片转码 " + loadPath);
                    //缩放图片
                    ImageHelper.ResizeImage(widgetData.OriginalDataSource, loadPath, targetPictureSize.Width, targetPictureSize.Height);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.ProgramEdit, widgetData.OriginalDataSource + " 图片转码缓存文件已存在 " + loadPath);
                }

                // Checked after the resize, so if resizing produced no file the widget keeps its
                // original source.
                if (FileHelper.IsExistFile(loadPath))
                {
                    widgetData.DataSource = newFile;
                    widgetData.OriginalDataSource = loadPath;
                }
            }
        }

        /// <summary>
        /// 获取文件的MD5值
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetFileMd5ByCache(string filePath)
        {
            // Uses the same false flag that the video and picture naming paths pass to this
            // helper.
            return FileManager.GetMD5WithFilePath(filePath, false);
        }

        /// <summary>
        /// 检查是否支持同步
        /// </summary>
        /// <returns></returns>
        private bool IsSupportSync(DeviceModel deviceModel)
        {
            // Sync is reported only when the capability config allows it and the device itself
            // reports sync enabled. A missing SFConfig gives false without querying the device.
            bool supportSync = false;
            if (deviceModel.SFConfig != null)
            {
                supportSync = deviceModel.SFConfig.ConfigInfo.SyncPlay;
            }
            //能力集支持同步
            if (supportSync)
            {
                //设备支持同步
                supportSync = GetSyncPlay(deviceModel);
            }

            return supportSync;
        }

        /// <summary>
        /// 读取设备的同步信息
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        private bool GetSyncPlay(DeviceModel deviceModel)
        {
            // Queries the device through a new repository instance. A null result, a failed call
            // or null data all count as not synced.
            var instance = new DeviceControlRepositories(deviceModel);
            //读取设备的同步信息 返回值不用返回处理
            ResultData<brireria.Core.Device.Control.Play.SyncPlay>? readSyncPlayResultData = instance.PlayRepository?.GetSyncPlay();
            // Also null when the repository has no PlayRepository, because of the null-conditional
            // call.
            if (readSyncPlayResultData == null)
            {
                NLogHelper.LogError("GetSyncPlay return == null");
                return false;
            }

            if (readSyncPlayResultData.IsSuccess == false)
            {
                NLogHelper.LogError("GetSyncPlay obj.IsSuccess == false");
                return false;
            }

            //同步模式信息
            brireria.Core.Device.Control.Play.SyncPlay? syncplay = readSyncPlayResultData.Data;
            if (syncplay != null)
            {
                NLogHelper.LogInfo($"GetSyncPlay success syncplay.enable={syncplay.enable}");
                return syncplay.enable;
            }

            NLogHelper.LogError("GetSyncPlay failed");

            return false;
        }


        /// <summary>
        /// 获取播放版本，默认V1.0；能力集不支持或查询失败时返回默认值
        /// </summary>
        private string GetPlayVersion(DeviceModel deviceModel)
        {
            // Default returned when the capability is missing, the query fails or it returns no
            // data.
            string playVersion = "V1.0";
            if (!IsSupportPlayVersion(deviceModel))
            {
                NLogHelper.LogError("UnSupport PlayVersion");
                return playVersion;
            }

            // The device is queried only after the capability check has passed.
            var instance = new DeviceControlRepositories(deviceModel);
            //读取设备的播放版本信息
            ResultData<brireria.Core.Device.Control.Play.PlayerVersion>? readPlayVersionResultData = instance.PlayRepository?.GetPlayVersion();
            if (readPlayVersionResultData == null)
            {
                NLogHelper.LogError("GetPlayVersion return == null");
                return playVersion;
            }

            if (readPlayVersionResultData.IsSuccess == false)
            {
                NLogHelper.LogError("GetPlayVersion obj.IsSuccess == false");
                return playVersion;
            }

            //播放版本信息
            brireria.Core.Device.Control.Play.PlayerVersion? syncplay = readPlayVersionResultData.Data;
            if (syncplay != null)
            {
                NLogHelper.LogInfo("GetPlayVersion success syncplay.enable=" + syncplay.Value);
                // The device's reported string is used as-is as the request's Version.
                playVersion = syncplay.Value;
                return playVersion;
            }

            NLogHelper.LogError("GetPlayVersion failed");

            return playVersion;
        }

        /// <summary>
        /// A null model or a null SFConfig counts as unsupported, so GetPlayVersion falls back to
        /// "V1.0".
        /// </summary>
        private bool IsSupportPlayVersion(DeviceModel deviceModel)
        {
            bool isSupportPlayVersion = false;
            if (deviceModel != null && deviceModel.SFConfig != null)
            {
                isSupportPlayVersion = deviceModel.SFConfig.ConfigInfo.PlayManager.PlayerVersion;
            }
            return isSupportPlayVersion;
        }
    }
}
