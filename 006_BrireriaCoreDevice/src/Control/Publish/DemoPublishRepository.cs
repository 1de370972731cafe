/*
 * Simulates program publishing for a virtual device: Publish records the program in
 * DemoProgramDicHelper under the device serial number and reports success without transferring any
 * file. A PublishRequest registers a ProgramInfo built from its programInfoData. A
 * JtPublishRequest stores its Context bytes either as a partial update or as the current program
 * plus a ProgramInfo. Any other request type, or one missing that data, gets an error result. The
 * file list is then sorted and sorted into a programFiles structure, a message is broadcast
 * through MessageCenter, and the request callback fires with code 0.
 */
using Base.MessageCenter;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Program;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Publish;
using Brireria.Core.Device.Program.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;


namespace brireria.Core.Device.Control.Publish
{
    /// <summary>
    /// Implements IPublishRepository on BaseRepository, whose DeviceModel supplies the serial
    /// number used as the key for every entry recorded in DemoProgramDicHelper.
    /// </summary>
    public class DemoPublishRepository : BaseRepository, IPublishRepository
    {
        public DemoPublishRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }


        private bool _isPublishing;
        private CancellationToken _publishCt;

        /// <summary>
        /// Running byte total built from each file's FileSize; Publish only adds to it and does not
        /// set it back to zero.
        /// </summary>
        private long _allFileSize = 0L;

        private int _curFileIndex = 0;

        private Model.Publish.Enum.SolutionType _solutionType;
        private programInfoData _programInfoData;
        private brireria.Core.Device.Model.Publish.Enum.StorageDeviceType _storageDeviceType;

        private RequestCallback _requestCallback;

        private ProgressCallback _progressCallback;

        /// <summary>
        /// Holds the same list object that was passed to Publish, so the sort applied to
        /// fileDetailInfos also orders this field before the loop walks it.
        /// </summary>
        private List<FileDetailInfo> _fileList = new();

        private string _mediaFtpPath = string.Empty;

        private string _programThumbnailPicPath = string.Empty;
      
        private string _programName = string.Empty;
        /// <summary>
        /// Clears the publishing flag before the caller's handler runs, so that handler already
        /// sees the flag as false; a null callback is skipped.
        /// </summary>
        private void OnRequestCallback(int code, string message = "")
        {
            _isPublishing = false;

            _requestCallback?.Invoke(ResultData<string>.Create(code, message));
        }


        /// <summary>
        /// Runs to completion on the calling thread, and the callbacks and file list it stores
        /// replace those of any earlier call on this instance.
        /// </summary>
        public void Publish(ProgressCallback progressCallback, RequestCallback requestCallback, List<FileDetailInfo> fileDetailInfos, BasePublishRequest basePublishRequest, CancellationTokenSource? cancellationTokenSource = null)
        {
            _fileList = fileDetailInfos;
            _progressCallback = progressCallback;
            _requestCallback = requestCallback;
            // Takes the path of the first ProgramThumbnailPic entry, or an empty string when there
            // is none or its FileInfo path is null.
            _programThumbnailPicPath = fileDetailInfos.Find(f => f.FileType == Model.Publish.Enum.FileType.ProgramThumbnailPic)?.FileInfo.Path ?? string.Empty;
            // These defaults stay empty in the Jt branch, so the Jt ProgramInfo carries a blank
            // ProgramBaseInfo.
            ProgramBaseInfo programBaseInfo =new ProgramBaseInfo();
            BaseSolutionDiscription baseSolutionDiscription = new BaseSolutionDiscription();
            // A PublishRequest whose ProgramInfoData is null matches neither branch and ends in
            // the error result.
            if (basePublishRequest is PublishRequest publishRequest && publishRequest.ProgramInfoData != null)
            {
                _programName = publishRequest.ProgramName;
                _programInfoData = publishRequest.ProgramInfoData;
                _solutionType = publishRequest.SolutionType;
                _storageDeviceType = publishRequest.StorageDeviceType;

                programBaseInfo = new ProgramBaseInfo
                {
                    uuid = publishRequest.ProgramInfoData.uuid,
                    size = publishRequest.ProgramInfoData.size,
                    duration = publishRequest.ProgramInfoData.duration,
                    width = publishRequest.ProgramInfoData.width,
                    height = publishRequest.ProgramInfoData.height,
                    publishTime = publishRequest.ProgramInfoData.publishTime,
                    isSchedule = publishRequest.ProgramInfoData.isSchedule
                };

                // The thumbnail path was taken from this publish's file list above.
                DemoProgramDicHelper.AddProgramInfo(DeviceModel.Sn, new ProgramInfo() { 
                    identifier = publishRequest.ProgramInfoData.uuid,
                    name = _programName,
                    thumbnailUrl = _programThumbnailPicPath,
                    programBaseInfo = programBaseInfo,
                    type = "program",
                    statusCode = 1,
                    source = 1,             // 节目来源：1-节目制作工具导出；2-云工具制作
                    isSupportMd5Checkout = true,
                    programType = publishRequest.ProgramInfoData.isSchedule ? DeviceProgramType.schedule : DeviceProgramType.program
                });
            }
            else if (basePublishRequest is JtPublishRequest jtRequest && jtRequest.Context != null)
            {
                // D3 pads the id to at least three digits: id 7 gives "play007lst", and id 1234
                // gives "play1234lst".
                _programName = $"play{jtRequest.JtProgramId:D3}lst";
                baseSolutionDiscription.Identifier = jtRequest.JtProgramId.ToString();

                // A partial publish only stores the bytes as an update for that program id; no
                // ProgramInfo is added in this case.
                if (jtRequest.isPartiallyPublish)
                {
                    // The Context text is stored as its UTF-8 bytes, keyed by serial number and
                    // program id.
                    DemoProgramDicHelper.AddPartialUpdate(DeviceModel.Sn, jtRequest.JtProgramId, Encoding.UTF8.GetBytes(jtRequest.Context));
                }
                else
                {
                    DemoProgramDicHelper.AddCurrentJtProgram(DeviceModel.Sn, jtRequest.JtProgramId, Encoding.UTF8.GetBytes(jtRequest.Context));
                    DemoProgramDicHelper.AddProgramInfo(DeviceModel.Sn, new ProgramInfo()
                    {
                        identifier = baseSolutionDiscription.Identifier,
                        name = _programName,
                        thumbnailUrl = _programThumbnailPicPath,
                        programBaseInfo = programBaseInfo,
                        type = "program",
                        statusCode = 1,
                        source = 1,             // 节目来源：1-节目制作工具导出；2-云工具制作
                        isSupportMd5Checkout = true,
                        programType = DeviceProgramType.program
                    });
                }
            }
            else
            {
                // Reports -1 directly instead of through OnRequestCallback, so the publishing flag
                // is not touched and no message is broadcast.
                requestCallback?.Invoke(ResultData<string>.Error(-1));
                return;
            }

            // The name is either PublishRequest.ProgramName or the padded Jt form built above.
            baseSolutionDiscription.Name = _programName;
            //按照文件类型进行排序：素材、文件列表、播控文件
            fileDetailInfos.Sort((x, y) =>
            {
                // Orders entries by the numeric FileType values; List.Sort is not stable, so
                // entries of the same type may swap places.
                return x.FileType.CompareTo(y.FileType);
            });

            var programFiles = new programFiles
            {
                playRelations = new List<ProgramFileInfo>(),
                playSolutions = new List<ProgramFileInfo>(),
                playlists = new List<ProgramFileInfo>(),
                scheduleConstraints = new List<ProgramFileInfo>()
            };

            foreach (var fileDetailInfo in _fileList)
            {
                // With several Planlist entries, the last one in sorted order sets both the
                // identifier and the planlist name. Its MD5 replaces the Jt program id set
                // earlier.
                if (fileDetailInfo.FileType == Model.Publish.Enum.FileType.Planlist)
                {
                    baseSolutionDiscription.Identifier = fileDetailInfo.FileInfo.MD5;
                    programFiles.planlist = fileDetailInfo.FileInfo.Name;
                }

                if (fileDetailInfo.FileType == Model.Publish.Enum.FileType.PlaySolution)
                {
                    string fileName = Path.GetFileName(fileDetailInfo.FileInfo.Path);
                    // Checks stop at the first match. "schedule_constraint_playlist.json" goes
                    // only to scheduleConstraints, and a PlaySolution name matching none of the
                    // four substrings is added nowhere.
                    if (fileName.Contains("schedule_constraint", StringComparison.OrdinalIgnoreCase))
                    {
                        programFiles.scheduleConstraints.Add(new ProgramFileInfo()
                        {
                            fileName = fileName,
                            md5 = fileDetailInfo.FileInfo.MD5,
                            filePath = fileDetailInfo.FileInfo.Path
                        });
                    }
                    else if (fileName.Contains("play_solution", StringComparison.OrdinalIgnoreCase))
                    {
                        programFiles.playSolutions.Add(new ProgramFileInfo()
                        {
                            fileName = fileName,
                            md5 = fileDetailInfo.FileInfo.MD5,
                            filePath = fileDetailInfo.FileInfo.Path
                        });
                    }
                    else if (fileName.Contains("playSolutionRelation", StringComparison.OrdinalIgnoreCase))
                    {
                        programFiles.playRelations.Add(new ProgramFileInfo()
                        {
                            fileName = fileName,
                            md5 = fileDetailInfo.FileInfo.MD5,
                            filePath = fileDetailInfo.FileInfo.Path
                        });
                    }
                    else if (fileName.Contains("playlist", StringComparison.OrdinalIgnoreCase))
                    {
                        programFiles.playlists.Add(new ProgramFileInfo()
                        {
                            fileName = fileName,
                            md5 = fileDetailInfo.FileInfo.MD5,
                            filePath = fileDetailInfo.FileInfo.Path
                        });
                    }
                }

                // If the first thumbnail path was blank, later thumbnail entries are taken while
                // the stored path stays blank. The ProgramInfo records above have already captured
                // the earlier value.
                if (fileDetailInfo.FileType == Model.Publish.Enum.FileType.ProgramThumbnailPic && string.IsNullOrWhiteSpace(_programThumbnailPicPath))
                {
                    _programThumbnailPicPath = fileDetailInfo.FileInfo.Path;
                }

                _allFileSize += fileDetailInfo.FileInfo.FileSize;
            }

            // Broadcast under the name PartialUpdatePushSuccess for every accepted request, full
            // or partial, before the caller's callback runs.
            MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("PartialUpdatePushSuccess", 0));

            // Success is code 0 with an empty message.
            OnRequestCallback(0);
           
         
        }

    
    }

    /// <summary>
    /// Common base for publish requests; DemoPublishRepository.Publish accepts only the two
    /// subclasses below and returns an error for any other.
    /// </summary>
    public abstract class BasePublishRequest
    {
        /// <summary>
        /// 是否立即发布
        /// </summary>
        public bool PlayImmediately { get; set; } = true;
    }

    public class PublishRequest : BasePublishRequest
    {
        /// <summary>
        /// ProgramName starts as programInfo.programName, while StorageDeviceType and SolutionType
        /// keep their enum defaults until set.
        /// </summary>
        public PublishRequest(programInfoData programInfo)
        {
            ProgramName = programInfo.programName;
            ProgramInfoData = programInfo;
        }
        /// <summary>
        /// 节目名称
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 存储类型
        /// </summary>
        public Model.Publish.Enum.StorageDeviceType StorageDeviceType { get; set; }

        /// <summary>
        /// 发布的方案类型
        /// </summary>
        public Model.Publish.Enum.SolutionType SolutionType { get; set; }

        public programInfoData ProgramInfoData { get; set; }
    }



    public class JtPublishRequest : BasePublishRequest
    {
        /// <summary>
        /// With isPartiallyPublish left false, Publish stores Context as the current program and
        /// adds a ProgramInfo for it.
        /// </summary>
        public JtPublishRequest(int jtProgramId, string context, bool isPartiallyPublish = false)
        {
            JtProgramId = jtProgramId;
            Context = context;
            this.isPartiallyPublish = isPartiallyPublish;
        }

        public int JtProgramId { get; set; }

        public string Context { get; set; }

        public bool isPartiallyPublish { get; set; }
    }
}
