/*
 * Turns a playlist or schedule into a publish operation for one device. StartPublish only wraps
 * the model in a CustomTask, with the model serialized as JSON, and queues it on the publish task
 * manager. PublishSchedule and the JSON overload of PublishPlaylist do the publishing itself: they
 * deserialize the model and look up the device by serial. They transcode pictures and video
 * through OverspecManager, then write planlist protocol files with the Normal protocol converter.
 * Finally PublishToDevice collects each referenced file, with its MD5 and size, and hands the list
 * to the device's publish repository. Devices that support protocol debugging go through
 * PublishToJtDevice instead, and a second PublishPlaylist overload builds local preview output.
 */
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using brireria.Core.Device;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Overspec;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.JtProgram;
using Brireria.Core.TaskCenter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using brireria.Core.Device.Model.Publish;
using Brireria.Base.Uitls;
using brireria.Core.Device.Model.Publish.Enum;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using FileInfo = brireria.Core.Device.Model.Publish.FileInfo;

namespace Brireria.Core.Program.Publish
{
	/// <summary>
	/// Holds no state; every member is static, so the calls can be made in any order.
	/// </summary>
	public class Publish
    {
        /// <summary>
        /// Picks the typed overload from the runtime type of dataModel. A null or any other type
        /// matches neither check, so nothing is queued and no error is raised.
        /// </summary>
        public static void StartPublish(DeviceModel deviceModel, object dataModel, string batchId = "")
        {
            if (dataModel is PlayListData playListModel)
            {
                StartPublish(deviceModel, playListModel, batchId);
                return;
            }
            if (dataModel is ScheduleData scheduleModel)
            {
                StartPublish(deviceModel, scheduleModel, batchId);
                return;
            }
        }

        /// <summary>
        /// Queues a Play task. The device serial and alias name and the playlist name are copied
        /// onto the task, so the task can be identified without deserializing TaskContent.
        /// </summary>
        private static void StartPublish(DeviceModel deviceModel, PlayListData playListModel, string batchId = "")
        {
            var task = new CustomTask()
            {
                TaskId = Guid.NewGuid().ToString(),
                TaskType = TaskType.Play,
                TaskTime = DateTime.Now,
                DeviceSn = deviceModel.Sn,
                DeviceName = deviceModel.AliasName,
                TaskName = playListModel.Name,
                BatchId = batchId
            };
            // A JtPlayListData is handed to the serializer under its derived static type, and any
            // other playlist under the base type.
            if(playListModel is JtPlayListData jt)
            {
                task.TaskContent = Brireria.Base.Utils.Helper.iJsonConvert.SerializeObject(jt);
            }
            else
            {
                task.TaskContent = Brireria.Base.Utils.Helper.iJsonConvert.SerializeObject(playListModel);
            }

            // Nothing is sent to the device here; the task is only added to the singleton task
            // manager.
            PublichTaskManager.GetInstance().AddTask(task);
        }

        /// <summary>
        /// Schedule counterpart of the playlist overload; it differs only in TaskType.Schedule and
        /// always serializes the ScheduleData itself.
        /// </summary>
        private static void StartPublish(DeviceModel deviceModel, ScheduleData scheduleModel, string batchId = "")
        {
            var task = new CustomTask()
            {
                TaskId = Guid.NewGuid().ToString(),
                TaskType = TaskType.Schedule,
                TaskTime = DateTime.Now,
                DeviceSn = deviceModel.Sn,
                DeviceName = deviceModel.AliasName,
                TaskName = scheduleModel.Name,
                TaskContent = Brireria.Base.Utils.Helper.iJsonConvert.SerializeObject(scheduleModel),
                BatchId = batchId
            };
            PublichTaskManager.GetInstance().AddTask(task);
        }

        /// <summary>
        /// 日程发布
        /// </summary>
        public static bool PublishSchedule(string scheduleJson, string deviceSn, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback)
        {
            // Newtonsoft throws on malformed JSON, and that exception is not caught here. A null
            // result, for example from the JSON text null, is logged and returns false.
            ScheduleData scheduleModel = JsonConvert.DeserializeObject<ScheduleData>(scheduleJson);
            if (scheduleModel == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "ScheduleData convert not success.json=" + scheduleJson);
                return false;
            }
            DeviceModel deviceModel = null;
            // The lookup reports through the out parameter; an unknown serial leaves deviceModel
            // null and the method stops.
            DeviceManager.Instance.QueryDeviceModelsBySn(deviceSn, out deviceModel);
            if (deviceModel == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, deviceSn + " not exsit");
                return false;
            }
            ScheduleListManager ScheduleListManager = new ScheduleListManager();
            List<PlayListData> playlists = null;
            bool b = ScheduleListManager.GetPlaylistByScheduleModel(scheduleModel, deviceModel, out playlists);
            // Only a null list stops the publish here. An empty list carries on into transcoding
            // and conversion.
            if (playlists == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "GetPlaylistByScheduleModel empty");
                return false;
            }
            OverspecManager overspecOur = new OverspecManager();
            // Picture conversion runs over every playlist before video transcoding, which also
            // receives the cancel token and progress callback.
            overspecOur.PicTranscodingProtocolConversion(playlists);
            string errorDescription=string.Empty;
            OverspecManager.OverSpecCode transcodingResult = overspecOur.VideoTranscodingProtocolConversion(playlists, deviceModel, cancelToken, progressCallback, ref errorDescription);
            // When transcoding fails, the error text goes only to requestCallback and the method
            // returns true. The false returns in this method are for failures that are only
            // logged.
            if (transcodingResult != OverspecManager.OverSpecCode.Success)
            {
                if (requestCallback!=null)
                {
                    requestCallback(ResultData<string>.Create((int)RequestResult.Error, errorDescription, null, null));
                }
                return true;
            }
            if (progressCallback != null)
            {
                // Progress is reset to Retrying at 0 after transcoding and before protocol
                // conversion, so the caller's progress display restarts for the next phase.
                progressCallback(CustomTaskStatus.Retrying, 0);
            }
            List<DesUnit> mediaList = new List<DesUnit>();
            ConvertToJsonFile convertToJsonFile = new ConvertToJsonFile();
            BaseConvertProtocol convertProtocolBase = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            // The point-to-point conversion changes each playlist in place before ToJson builds
            // the planlist from the same list objects.
            foreach (PlayListData playListModel in playlists)
            {
                convertProtocolBase.PointToPointConverter(playListModel, deviceModel);
            }
            List<FileInfo> PageThumbnailList = new List<global::brireria.Core.Device.Model.Publish.FileInfo>();
            // ToJson returns the planlist and also fills mediaList through the ref argument and
            // PageThumbnailList as a side effect. Both lists then go on to PublishToDevice.
            Planlist PlanlistData = convertProtocolBase.ToJson(scheduleModel, deviceModel, playlists, ref mediaList,null,PageThumbnailList);
            if (PlanlistData == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "planlistData == null");
                return false;
            }
            // The directory of this file is the base that PublishToDevice uses to find every other
            // protocol file named in the planlist.
            string planlistFilePath = convertToJsonFile.WriteConvertProtocolToFile(PlanlistData);
            // The schedule's program info carries only uuid, name, size and isSchedule = true;
            // duration, dimensions and publish time are left unset.
            var programInfoData = new programInfoData
            {
                uuid = scheduleModel.Uuid.ToString(),
                programName = scheduleModel.Name,
                isSchedule = true,
                size = scheduleModel.FileSize
            };
            return PublishToDevice(deviceModel, planlistFilePath, PlanlistData,PageThumbnailList,mediaList, programInfoData, cancelToken, progressCallback, requestCallback);
        }

        /// <summary>
        /// Builds the planlist file locally and returns its path, or an empty string on failure.
        /// Fonts are collected into priviewFonts and media files are copied into the common media
        /// folder. priviewFonts and its FontInfos list must be non-null once any font is in the
        /// media list.
        /// </summary>
        public static string PublishPlaylist(PlayListData playListModel, DeviceModel deviceModel, PriviewFonts priviewFonts, bool isPreview)
        {
            PlayListData playListToConvert = playListModel;
            if (isPreview)
            {
                // In preview mode the caller's playlist is deep-copied, so the constraint rewrite
                // below does not touch the original. If the copy fails, an empty string is
                // returned.
                playListToConvert = playListModel.CopyObject<PlayListData>();
                if (playListToConvert == null)
                {
                    return string.Empty;
                }
                foreach (var sceneData in playListToConvert.SceneItems)
                {
                    // Each scene's own constraints are discarded and replaced by one fixed
                    // constraint, so the preview does not depend on the scene's schedule.
                    sceneData.Constraints = new List<Constraints>()
                    {
                        new Constraints()
                        {
                            StartTime="1970-01-01T00:00:00Z+08:00",
                            EndTime="4012-01-01T24:00:00Z+08:00",
                            Cron=new List<string>()
                            {
                                "0 0 0 ? * 1,2,3,4,5,6,7"
                            }
                        }
                    };
                }
                // These three properties are set again from the source after copying, so the
                // preview conversion sees the source values.
                playListToConvert.IsSuperWideScreen = playListModel.IsSuperWideScreen;
                playListToConvert.Height = playListModel.Height;
                playListToConvert.Width = playListModel.Width;
                Preview.PreviewCovert(playListToConvert);
            }
            // This overwrites the value set just above with the device's capability. Without
            // preview it writes straight onto the caller's playlistModel.
            playListToConvert.IsSuperWideScreen = PlayListManager.Instance.IsSupportSuperWideScreen(deviceModel);
            List<DesUnit> mediaList = new List<DesUnit>();
            ConvertToJsonFile convertToJsonFile = new ConvertToJsonFile();

            // Uses the three-argument ToJson, so no thumbnail list is produced on this path.
            Planlist PlanlistData = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal).ToJson(playListToConvert, deviceModel, ref mediaList);
            if (PlanlistData == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "planlistData == null");
                return "";
            }
            string planlistFilePath = convertToJsonFile.WriteConvertProtocolToFile(PlanlistData);

            if (mediaList.Count > 0)
            {
                try
                {
                    foreach (var item in mediaList)
                    {
                        // Fonts are not copied. Their name and Url are registered in priviewFonts
                        // so the preview can load them from where they are.
                        if (item.Type == MediaTypeEnum.FONT.ToString())
                        {
                            FontInfo fontInfo = new FontInfo();
                            fontInfo.FontName = item.Name;
                            fontInfo.FontPath = item.Url;
                            priviewFonts.FontInfos.Add(fontInfo);
                        }
                        else
                        {
                            // Other media go to the media folder under their FileName. An existing
                            // file with that name is kept, even if its content differs.
                            string filePath = CommonFolderHelper.GetMediaPath(item.FileName);
                            if (!File.Exists(filePath))
                            {
                                FileManager.CopyFile(item.Url, filePath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the rest of the loop, but it is only logged and the
                    // planlist path is still returned.
                    NLogHelper.LogError("发布核心接口异常,Media复制", ex);
                }
            }
            return planlistFilePath;
        }

        /// <summary>
        /// Main playlist publish: deserialize, check the device, reject empty playlists, convert,
        /// transcode, write the protocol files and publish. It returns true both when the publish
        /// is handed off and when a failure is reported through requestCallback. It returns false
        /// for failures that are only logged.
        /// </summary>
        public static bool PublishPlaylist(string playListJson, string deviceSn, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback,SolutionType SolutionType=SolutionType.Smil)
        {
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布");
            PlayListData playListModel = JsonConvert.DeserializeObject<PlayListData>(playListJson);
            if (playListModel == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "PlayListData convert not success.json=" + playListJson);
                return false;
            }
            DeviceModel deviceModel = null;
            DeviceManager.Instance.QueryDeviceModelsBySn(deviceSn, out deviceModel);
            if (deviceModel == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, deviceSn + " not exsit");
                return false;
            }

            //显示屏的能力进行修改协议转换
            playListModel.IsSuperWideScreen = PlayListManager.Instance.IsSupportSuperWideScreen(deviceModel);
            ConvertToJsonFile convertToJsonFile = new ConvertToJsonFile();
            //协议转换
            BaseConvertProtocol convertProtocolBase = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            // The empty check runs before any conversion or transcoding. The localized message
            // goes to requestCallback and the method returns true.
            if (ProgramCheckManager.GetInstance().IsPlayListEmpty(playListModel))
            {
                NLogHelper.LogDebug("playListModel is empty");
                if (requestCallback != null)
                {
                    requestCallback(ResultData<string>.Create((int)RequestResult.Error, ResourceDictionaryManager.GetResource("TaskCenter_Failed_PlaylistEmpty"), null, null, null));
                }

                return true;
            }
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,判断是否空节目完成");
            convertProtocolBase.PointToPointConverter(playListModel, deviceModel);
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,点对点协议转换");
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,判断是否超带载完成");
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,段落对其协议转换");
            //新的超带载
            OverspecManager overspecManager = new OverspecManager();
            // The single playlist is wrapped in a list because OverspecManager works on playlist
            // lists, as the schedule path does.
            overspecManager.PicTranscodingProtocolConversion(new List<PlayListData>() { playListModel });

            string errorDescription = string.Empty;
            OverspecManager.OverSpecCode transcodingResult = overspecManager.VideoTranscodingProtocolConversion(new List<PlayListData> { playListModel }, deviceModel, cancelToken, progressCallback, ref errorDescription);
            if (transcodingResult != OverspecManager.OverSpecCode.Success)
            {
                if (requestCallback != null)
                {
                    requestCallback(ResultData<string>.Create((int)RequestResult.Error, errorDescription, null, null));
                }
                return true;
            }
            if (progressCallback != null)
            {
                progressCallback(CustomTaskStatus.Retrying, 0);
            }
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,视频超规格转码协议转换");

            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布,针对文件路径去重");
            List<FileInfo> PageThumbnailList = new List<FileInfo>();
            List<DesUnit> mediaList = new List<DesUnit>();
            
            bool isCheckAudit = false;
            if (deviceModel.SFConfig != null)
            {
                if (deviceModel.SFConfig.ConfigInfo.PlayManager.ProgramImport == false && !string.IsNullOrEmpty(playListModel.AuditSn))
                {
                    isCheckAudit = true;
                }
            }
            // Called with a thumbnail list, unlike the preview overload, so page thumbnails go out
            // with the program.
            Planlist PlanlistData = convertProtocolBase.ToJson(playListModel, deviceModel, ref mediaList,null,PageThumbnailList);
            if (PlanlistData == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "planlistData == null");
                return false;
            }
            string planlistFilePath = convertToJsonFile.WriteConvertProtocolToFile(PlanlistData);
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceSn + " 节目发布，生成协议文件路径：" + planlistFilePath);
            
            // Devices that support protocol debugging leave the planlist path here. The planlist
            // file written above is not sent on this path; only the Jt traffic protocol text and
            // the media are.
            if (deviceModel.GetIsSupportProtocolDebugging())
            {
                // Width and Height are cut to int by the cast, so a fractional size is truncated
                // here.
                JtProgram.JtProgram jtProgram = new JtProgram.JtProgram((int)playListModel.Width, (int)playListModel.Height);
                JtTranslatorCode translatorCode = jtProgram.ToTrafficModel(playListModel);
                // The original JSON is deserialized again as JtPlayListData to read JTProgramId,
                // IsPartialUpdate and PartialUpdateID.
                JtPlayListData jtPlayList = JsonConvert.DeserializeObject<JtPlayListData>(playListJson);

                if (translatorCode != JtTranslatorCode.Success || jtPlayList == null)
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager,$"JtProgram.ToTrafficModel error:{translatorCode}");
                    return false;
                }

                // A plain substring test on the raw JSON for the ANALOG_CLOCK enum name. If the
                // name appears anywhere, the fixed clock images are added to the media list.
                if (playListJson.Contains(MediaTypeEnum.ANALOG_CLOCK.ToString()))
                {
                    mediaList.AddRange(GetAnalogClockMediaList());
                }
                // For a partial update, PartialUpdateID replaces JTProgramId as the program id
                // sent to the device.
                if (jtPlayList.IsPartialUpdate)
                {
                    jtPlayList.JTProgramId = jtPlayList.PartialUpdateID;
                }

                return PublishToJtDevice(deviceModel, jtPlayList.JTProgramId, jtProgram.ToTrafficProtocol(), jtPlayList.IsPartialUpdate, mediaList, cancelToken, progressCallback, requestCallback);
            }
            // Publish time is milliseconds since 1970-01-01 in local time, not UTC. For example, a
            // local clock reading of 1970-01-02 00:00 gives 86,400,000.
            var timeStart =new System.DateTime(1970,1,1,0,0,0,DateTimeKind.Local);
            var millis = (long) (DateTime.Now - timeStart).TotalMilliseconds;

            // Convert.ToInt32 rounds a fractional width or height to the nearest value, with ties
            // to even, where the Jt branch truncates. So 1919.5 becomes 1920 here but 1919 there.
            var programInfoData = new programInfoData
            {
                uuid = playListModel.Uuid,
                size = System.Convert.ToInt64(playListModel.OwnFileSize),
                duration = playListModel.TotalDuration,
                programName = playListModel.Name,
                width = System.Convert.ToInt32(playListModel.Width),
                height = System.Convert.ToInt32(playListModel.Height),
                publishTime = millis,
                isSchedule = false,
            };
            NLogHelper.LogDebug(LogModuleType.ProgramManager,deviceSn + " 节目发布，调用发布接口");
            return PublishToDevice(deviceModel, planlistFilePath, PlanlistData,PageThumbnailList,mediaList, programInfoData, cancelToken, progressCallback, requestCallback,SolutionType);
        }

        /// <summary>
        /// Returns the seven analog clock images with Md5 and Size set in code. Because Size is
        /// set, PublishToJtDevice's check for a null size passes and GetItemSize never reads the
        /// disk for them. If any image file changes, its Md5 and Size here must be updated with it.
        /// </summary>
        private static List<DesUnit> GetAnalogClockMediaList()
        {
            // The images are expected directly under AnalogClock.BackgroundImgPath, joined with a
            // backslash separator.
            string clockMediaPath = AnalogClock.BackgroundImgPath + "\\";

            return new List<DesUnit>
            {
                new DesUnit
                {
                    Url = clockMediaPath + "clock01.png",
                    Md5 = "43c99f1db285a46d33a240b4d703a00b",
                    Size = 27227L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "clock02.png",
                    Md5 = "596fdd3764d41c4c3ae7244a17250dd9",
                    Size = 52445L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "clock03.png",
                    Md5 = "44867b1f8b7e96134571eeee0176373c",
                    Size = 57989L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "clock04.png", 
                    Md5 = "fd4aa7f5d4878c734b4abac5d6e3f9f0", 
                    Size = 62808L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "hHand.png", 
                    Md5 = "a28c1b41fcced9785921c82b60724908", 
                    Size =  2821L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "mHand.png", 
                    Md5 = "a28c1b41fcced9785921c82b60724908", 
                    Size = 2821L
                },
                new DesUnit
                {
                    Url = clockMediaPath + "sHand.png", 
                    Md5 = "7a7d29f8d0a0ed44a90b0cf1e3aa2c4e", 
                    Size =  3008L
                }
            };
        }
        
        /// <summary>
        /// Builds the upload list in a fixed order: the planlist, then schedule constraints, play
        /// solutions, play relations, playlists, audiolists, thumbnails and media. Any missing file
        /// stops the method with false before anything is sent, so a partial list never reaches the
        /// device.
        /// </summary>
        public static bool PublishToDevice(DeviceModel deviceModel, string planlistFilePath, Planlist PlanlistData,List<FileInfo> pageThumbnailList,List<DesUnit> mediaList, programInfoData programInfoData, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback,SolutionType SolutionType=SolutionType.Smil)
        {
            // Path.GetDirectoryName returns null for a null path or a root directory, and the
            // protocol files cannot be found without this directory.
            string programPath = Path.GetDirectoryName(planlistFilePath);
            if (programPath == null)
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "PublishToDevice programPath == null " + planlistFilePath);
                return false;
            }
            List<FileDetailInfo> fileList = new List<FileDetailInfo>();
            if (!File.Exists(planlistFilePath))
            {
                NLogHelper.LogError(LogModuleType.ProgramManager, "Planlist json not exsit");
                return false;
            }
            // Only the planlist is tagged FileType.Planlist. Its MD5 and size are computed from
            // the file on disk.
            fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.Planlist, new global::brireria.Core.Device.Model.Publish.FileInfo(planlistFilePath, FileManager.GetMD5WithFilePath(planlistFilePath), FileHelper.GetFileSize(planlistFilePath))));
            foreach (var item in PlanlistData.ScheduleConstraints)
            {
                // The protocol files are found by FileName relative to the planlist's directory,
                // where the converter wrote them.
                string path = Path.Combine(programPath, item.FileName);
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, "ScheduleConstraints json not exsit");
                    return false;
                }
                // Schedule constraints, play solutions, play relations, playlists and audiolists
                // are all tagged PlaySolution.
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.PlaySolution, new global::brireria.Core.Device.Model.Publish.FileInfo(path, FileManager.GetMD5WithFilePath(path), FileHelper.GetFileSize(path))));
            }
            foreach (var item in PlanlistData.PlaySolutions)
            {
                string path = Path.Combine(programPath, item.FileName);
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, "PlaySolutions json not exsit");
                    return false;
                }
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.PlaySolution, new global::brireria.Core.Device.Model.Publish.FileInfo(path, FileManager.GetMD5WithFilePath(path), FileHelper.GetFileSize(path))));
            }
            foreach (var item in PlanlistData.PlayRelations)
            {
                string path = Path.Combine(programPath, item.FileName);
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, "PlayRelations json not exsit");
                    return false;
                }
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.PlaySolution, new global::brireria.Core.Device.Model.Publish.FileInfo(path, FileManager.GetMD5WithFilePath(path), FileHelper.GetFileSize(path))));
            }
            foreach (var item in PlanlistData.Playlists)
            {
                string path = Path.Combine(programPath, item.FileName);
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, "Playlists json not exsit");
                    return false;
                }
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.PlaySolution, new global::brireria.Core.Device.Model.Publish.FileInfo(path, FileManager.GetMD5WithFilePath(path), FileHelper.GetFileSize(path))));
            }
            foreach (var item in PlanlistData.Audiolists)
            {
                string path = Path.Combine(programPath, item.FileName);
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, "Audiolists json not exsit");
                    return false;
                }
                // Audiolist entries get a size of 0 instead of a measured size; their MD5 is still
                // computed.
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.PlaySolution, new global::brireria.Core.Device.Model.Publish.FileInfo(path, FileManager.GetMD5WithFilePath(path),0)));
            }
            //预览图
            foreach (var item in pageThumbnailList)
            {
                string path = item.Path;
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, path + " json not exsit");
                    return false;
                }
                // Thumbnail MD5, size and name are taken from the FileInfo entries that ToJson
                // produced, without being computed again.
                fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.ProgramThumbnailPic, new global::brireria.Core.Device.Model.Publish.FileInfo(item.Path, item.MD5,item.FileSize, item.Name)));
            }
            foreach (var item in mediaList)
            {
                // A media Url is a local file path and is checked as is, not against programPath.
                string path = item.Url;
                if (!File.Exists(path))
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, path + " json not exsit");
                    return false;
                }
                //字体的name 传font路径
                if (item.Type == MediaTypeEnum.FONT.ToString())
                {
                    // Fonts keep their Name as the name on the device. Other media are named by
                    // MD5 plus the original extension, so Url D:\m\a.mp4 with Md5 abc becomes
                    // abc.mp4, and identical content gets one name.
                    fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.Font, new global::brireria.Core.Device.Model.Publish.FileInfo(item.Url, item.Md5, GetItemSize(item),item.Name)));
                }
                else
                {
                    fileList.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.Media, new global::brireria.Core.Device.Model.Publish.FileInfo(item.Url, item.Md5, GetItemSize(item), item.Md5 + Path.GetExtension(item.Url))));
                }
            }
            NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceModel.Sn + " 节目发布，调用设备发布接口");
            var deviceControlRepositories = new DeviceControlRepositories(deviceModel);
            // A device model with no publish repository is logged and returns false before any
            // upload.
            if (deviceControlRepositories.PublishRepository == null)
            {
                NLogHelper.LogDebug(LogModuleType.ProgramManager, deviceModel.Sn + " 节目发布，PublishRepository == null");
                return false;
            }

            // The repository receives the callbacks and the cancel token, so progress and results
            // are left to those callbacks. A true return only means the request was handed over.
            deviceControlRepositories.PublishRepository?.Publish(progressCallback, requestCallback, fileList, new PublishRequest(programInfoData){SolutionType = SolutionType}, cancelToken);
            return true;
        }

        /// <summary>
        /// Uses the Size already known for the item. When Size is null, it falls back to the file's
        /// size on disk.
        /// </summary>
        private static long GetItemSize(DesUnit item)
        {
            return item.Size ?? FileHelper.GetFileSize(item.Url);
        }

        /// <summary>
        /// Publishes to a Jt device: the program itself travels as the context string inside
        /// JtPublishRequest, and only media and font files are uploaded. No planlist protocol files
        /// are included.
        /// </summary>
        public static bool PublishToJtDevice(DeviceModel deviceModel, int jtProgramId, string context, bool isPartiallyPublish, List<DesUnit> mediaList, CancellationTokenSource cancelToken, ProgressCallback progressCallback, RequestCallback requestCallback)
        {
            var detailInfos = new List<FileDetailInfo>();
            foreach (var item in mediaList)
            {
                string path = item.Url;
                // Here a media entry without a Size is refused, like a missing file. A localized
                // error goes to requestCallback and the method returns false, so GetItemSize below
                // always uses the stored Size.
                if (!File.Exists(path) || item.Size == null)
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, path + " json not exsit");
                    requestCallback?.Invoke(ResultData<string>.Error(-1, ResourceDictionaryManager.GetResource("Publish_Error"), null, null));
                    return false;
                }

                if (!File.Exists(path) )
                {
                    NLogHelper.LogError(LogModuleType.ProgramManager, path + " json not exsit");
                    return false;
                }
                
                if (item.Type == MediaTypeEnum.FONT.ToString())
                {
                    detailInfos.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.Font, new global::brireria.Core.Device.Model.Publish.FileInfo(item.Url, item.Md5, GetItemSize(item),item.Name)));
                }
                else
                {
                    // Media entries here get no device-side name. PublishToDevice, by contrast,
                    // renames them by MD5.
                    detailInfos.Add(new FileDetailInfo(global::brireria.Core.Device.Model.Publish.Enum.FileType.Media, new global::brireria.Core.Device.Model.Publish.FileInfo(item.Url, item.Md5, GetItemSize(item))));
                }
            }

            var deviceControlRepositories = new DeviceControlRepositories(deviceModel);
            deviceControlRepositories.PublishRepository?.Publish(progressCallback, requestCallback, detailInfos, new JtPublishRequest(jtProgramId, context, isPartiallyPublish), cancelToken);

            return true;
        }
    }
}
