/*
 * Turns play-control, media and device-status operations into single HTTP-style requests against
 * one device, sending each to a fixed gateway path through the shared GatewayProtocol instance.
 * Reads go out as GETs, and writes go out as POSTs or PUTs whose body is the model the caller
 * passes in. Each method wraps the caller's callback in a GatewayProtocolCallBack typed to the
 * expected response and hands the result on, so every result arrives asynchronously and a null
 * callback is ignored. The only state is the DeviceModel from the base class, and no call depends
 * on another having been made first. A few methods differ: DeleteOffLineImage reshapes its
 * response into a bool, PausePlayAll can refuse locally before sending anything, and the
 * screenshot method awaits a raw byte download.
 */
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace brireria.Core.Device.Control.PlayControl
{
    /// <summary>
    /// 播控的Repository
    /// </summary>
    public class PlayControlRepository : BaseRepository, IPlayControlRepository
    {
        /// <summary>
        /// Hands the device model to the base class, which exposes it as DeviceModel; every request
        /// below is addressed to that device.
        /// </summary>
        public PlayControlRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// The Obsolete attribute makes callers get a compiler warning, but the method still works
        /// by issuing a GET on the volume path.
        /// </summary>
        [Obsolete("该方法已弃用，请改用deviceInfo里面的功能介绍")]
        #region 获取音量
        public void GetVolume(Action<ResultData<Volume>> onResult)
        {
            GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<Volume >(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/volume");

        }
        #endregion

        /// <summary>
        /// Posts the caller's Volume as the body, with no query parameters (the null argument), to
        /// the same path GetVolume reads; the device's reply is parsed back as a Volume.
        /// </summary>
        public void SetVolume(Volume volume,Action<ResultData<Volume>> onResult)
        {
            GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<Volume>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/volume",null,volume);
        }

        /// <summary>
        /// Reads the stand-alone play settings from the udisk parameter path; SetStandAlonePlayInfo
        /// writes to the same path, so both sides share one model shape.
        /// </summary>
        public void GetStandAlonePlayInfo(Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<StandAlonePlayManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/udisk/parameter");
        }

        /// <summary>
        /// Posts the whole config object, so the device receives every field of
        /// StandAlonePlayManageInfo as set by the caller.
        /// </summary>
        public void SetStandAlonePlayInfo(StandAlonePlayManageInfo config, Action<ResultData<StandAlonePlayManageInfo>> onResult)
        {
            GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<StandAlonePlayManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/udisk/parameter", null, config);
        }

        /// <summary>
        /// GET and POST on the hdmi splice path form a read/write pair over one
        /// AutoSpliceManageInfo model.
        /// </summary>
        public void GetAutoSpliceInfo(Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<AutoSpliceManageInfo>(new GatewayProtocolCallBack<AutoSpliceManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/splice/hdmi");
        }

        public void SetAutoSpliceInfo(AutoSpliceManageInfo config, Action<ResultData<AutoSpliceManageInfo>> onResult)
        {
            GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<AutoSpliceManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/splice/hdmi", null, config);
        }

        public void GetSyncPlay(Action<ResultData<Play.SyncPlay>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<Control.Play.SyncPlay>(new GatewayProtocolCallBack<Play.SyncPlay>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/sync");
        }

        /// <summary>
        /// Wraps the flag in a new SyncPlay with only enable set, so any other SyncPlay fields are
        /// sent at their default values.
        /// </summary>
        public void SetSyncPlay(bool data,Action<ResultData<Play.SyncPlay>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<Play.SyncPlay>(new GatewayProtocolCallBack<Play.SyncPlay>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/sync",null,new Play.SyncPlay { enable = data });
        }

        public void ReadRotation(Action<ResultData<RotationData>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<RotationData>(new GatewayProtocolCallBack<RotationData >(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/rotation");

        }

        /// <summary>
        /// The integer is copied into RotationValue without a range check, so any value is sent and
        /// the device decides whether to accept it.
        /// </summary>
        public void SetRotation(int Number, Action<ResultData<RotationData>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<RotationData>(new GatewayProtocolCallBack<RotationData>(result =>
            {
                onResult?.Invoke(result);

            }), DeviceModel, "/terminal/core/v1/rotation", null, new RotationData { RotationValue = Number });
        }

        /// <summary>
        /// GetPresetImage and SetPresetImage share the preset picture path, reading with GET and
        /// writing with POST.
        /// </summary>
        public void GetPresetImage(Action<ResultData<PresetImage>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<PresetImage>(new GatewayProtocolCallBack<PresetImage>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/media/preset/picture");
        }

        public void SetPresetImage(PresetImage image, Action<ResultData<PresetImage>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<PresetImage>(new GatewayProtocolCallBack<PresetImage>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/media/preset/picture",null,image);
        }
        /// <summary>
        /// Sends a PUT to the separate show path with a TestPresetImage body carrying only the
        /// flag, but parses the reply as a PresetImage.
        /// </summary>
        public void TestPresetImage(bool image, Action<ResultData<PresetImage>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<PresetImage>(new GatewayProtocolCallBack<PresetImage>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/media/preset/picture/show", null, new TestPresetImage { Value = image });
        }
        /// <summary>
        /// Builds a one-entry FileList whose only entry has fileType 1 and sends it as the PUT
        /// body; the reply is parsed as a FileList too.
        /// </summary>
        public void GetOffLineImageInfo(Action<ResultData<FileList>> onResult)
        {
            FileList fileList = new FileList()
            {
                customFileList = new List<CustomFileInfo>()
                {
                    new CustomFileInfo(){fileType=1},
                }
            };

            GatewayProtocol.Instance.PutAsync<FileList>(new GatewayProtocolCallBack<FileList>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/offlineimageinfo",null, fileList);
        }

        /// <summary>
        /// Same request shape as GetOffLineImageInfo, but the single entry also carries the
        /// caller's file size, and it goes to the offline image path endpoint.
        /// </summary>
        public void GetOffLineImagePath(int filesize, Action<ResultData<FileList>> onResult)
        {
            FileList fileList = new FileList()
            {
                customFileList = new List<CustomFileInfo>()
                {
                    new CustomFileInfo(){fileType=1,fileSize = filesize},
                }
            };
            GatewayProtocol.Instance.PutAsync<FileList>(new GatewayProtocolCallBack<FileList>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/offlineimagepath",null, fileList);
        }

        /// <summary>
        /// A null path is replaced with an empty string before it goes into the filePath query
        /// parameter. Unlike most methods here, the dictionary fills the parameter slot rather than
        /// the body.
        /// </summary>
        public void DeleteOffLineImage(string filePath, Action<ResultData<bool>> onResult)
        {
            GatewayProtocol.Instance.DeleteAsync<string>(new GatewayProtocolCallBack<string>(res =>
            {
                // The string payload of the DELETE is dropped: success becomes true, and failure
                // keeps the gateway's code and original message.
                if (res.IsSuccess)
                    onResult?.Invoke(ResultData<bool>.Success(true));
                else
                    onResult?.Invoke(ResultData<bool>.Error( res.Code,  res.OriginalMessage));
            }), DeviceModel, "/terminal/tools/v1/file",new Dictionary<string,string> {{"filePath", filePath ?? ""}});
        }

        /// <summary>
        /// Reads the last backup time with a plain GET; there is no matching setter in this class.
        /// </summary>
        public void GetBackupTime(Action<ResultData<BackupTime>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<BackupTime>(new GatewayProtocolCallBack<BackupTime>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/last/backup/time");
        }

        /// <summary>
        /// Reads the boot logo configuration; SetStartingUpLogo writes through a different path
        /// (upload) using PUT instead of POST.
        /// </summary>
        public void GetStartingUpLogoConfig(Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<StartingUpLogoManageInfo>(new GatewayProtocolCallBack<StartingUpLogoManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/boot/logo/info");
        }

        public void SetStartingUpLogo(StartingUpLogoManageInfo image, Action<ResultData<StartingUpLogoManageInfo>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<StartingUpLogoManageInfo>(new GatewayProtocolCallBack<StartingUpLogoManageInfo>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/boot/logo/upload",null, image);
        }


        #region 播控相关功能
        /// <summary>
        /// 暂停全部播放，设备已登录且不支持暂停时直接返回错误
        /// </summary>
        /// <param name="onResult"></param>
        public void PausePlayAll(Action<ResultData<bool>> onResult)
        {
            // The pause-support check runs only when the device is online and logged in; in every
            // other status the pause request is sent unchecked.
            if(DeviceModel.Status == DeviceStatus.OnlineLogged)
            {
                if (!IsSupportPause(DeviceModel)) 
                {
                    // Returns the local error code with no message and stops there, so no request
                    // reaches the device.
                    onResult?.Invoke(ResultData<bool>.Error(UNSUPPORT_PAUSE_ERROR));
                    return;
                }
            }
           
           
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
                
            }), DeviceModel, "/terminal/core/v1/play/player/pause");
        }
        /// <summary>
        /// Public static and not readonly, so its value is shared by all instances; callers compare
        /// the error code with it to tell a local refusal from a gateway error.
        /// </summary>
        public static int UNSUPPORT_PAUSE_ERROR = -9999;

        public bool IsSupportPause(DeviceModel deviceModel)
        {
            // False when the model or its SFConfig is null; otherwise the result comes from the
            // SupportPause setting in the device's play manager config.
            return deviceModel != null && deviceModel.SFConfig != null && deviceModel.SFConfig.ConfigInfo.PlayManager.SupportPause == true;
                             
        }

        /// <summary>
        /// Resume and replay of all playback skip the support check that PausePlayAll does and
        /// always send their PUT without a body.
        /// </summary>
        public void ResumePlayAll(Action<ResultData<bool>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/player/resume");

        }
        public void RestartPlayAll(Action<ResultData<bool>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/replay");

        }
        

        /// <summary>
        /// The parameter dictionary is sent unchanged as the PUT body; this class neither checks
        /// nor builds its keys.
        /// </summary>
        public void PausePlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter)
        {
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/pause", null, parameter);

        }

        /// <summary>
        /// Same request shape as PausePlay, with the caller's dictionary as the body, sent to the
        /// start path.
        /// </summary>
        public void StartPlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter)
        {
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/start", null, parameter);

        }

        /// <summary>
        /// Same request shape as PausePlay, sent to the resume path.
        /// </summary>
        public void ResumePlay(Action<ResultData<bool>> onResult, Dictionary<string, string> parameter)
        {
            GatewayProtocol.Instance.PutAsync<bool>(new GatewayProtocolCallBack<bool>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/play/resume", null, parameter);

        }
        #endregion


        #region 文件操作

        /// <summary>
        /// No-op progress handler, used when the caller passes none so that UploadAsync and
        /// DownloadAsync always get a non-null delegate.
        /// </summary>
        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        {
        }

        /// <summary>
        /// Uploads the local file through the binary upload endpoint to the given remote path; the
        /// reply is parsed as a GatewayFilePath.
        /// </summary>
        public void SetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            GatewayProtocol.Instance.UploadAsync(new GatewayProtocolCallBack<GatewayFilePath>(result =>
                        {
                            onResult?.Invoke(result);

                        }), DeviceModel, "/terminal/tools/v1/file/uploadUseBinary", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback);
        }

        /// <summary>
        /// Mirror of SetFile: fetches the remote file into localPath through the download endpoint,
        /// with the same progress fallback.
        /// </summary>
        public void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            GatewayProtocol.Instance.DownloadAsync(new GatewayProtocolCallBack<GatewayFilePath>(result =>
            {
                onResult?.Invoke(result);

            }), DeviceModel, "/terminal/tools/v1/file/download", localPath, romatePath, httpProgressCallback ?? defaultHttpProgressCallback);
        }
        #endregion


        #region 获取设备信息
        /// <summary>
        /// Storage, memory, device-info and CPU queries below are all plain GETs whose payload is
        /// handed straight to the callback.
        /// </summary>
        public void GetStorageInfo(Action<ResultData<StorageJson>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<StorageJson>(new GatewayProtocolCallBack<StorageJson>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/monitor/storage");
        }

        public void GetMemoryInfo(Action<ResultData<MemoryJson>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<MemoryJson>(new GatewayProtocolCallBack<MemoryJson>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/monitor/available/memory");
        }

        /// <summary>
        /// Device information comes from the support/function path and is parsed as DeviceJson.
        /// </summary>
        public void GetDeviceInfo(Action<ResultData<DeviceJson>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<DeviceJson>(new GatewayProtocolCallBack<DeviceJson>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/support/function/product/device/info");
        }

        /// <summary>
        /// Unlike the other writers, the request model is serialized to a JSON string with
        /// iJsonConvert before it is sent, and the read goes out as a PUT rather than a GET.
        /// </summary>
        public void GetReceiveCardInfo(ReceiveCardGetInfo info,Action<ResultData<ReceiveCardReturnInfo>> onResult)
        {
            GatewayProtocol.Instance.PutAsync<ReceiveCardReturnInfo>(new GatewayProtocolCallBack<ReceiveCardReturnInfo>(result =>
              {
                  onResult?.Invoke(result);
              }), DeviceModel, "/terminal/core/v1/receiveCard/versionInfo/get", null, iJsonConvert.SerializeObject(info));
        }

        public void GetCPUUsage(Action<ResultData<CPUUsage>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<CPUUsage>(new GatewayProtocolCallBack<CPUUsage>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/monitor/cpu/usage");

        }
        #endregion
        /// <summary>
        /// Reads the ambient brightness sensor value with a GET.
        /// </summary>
        public void GetEnvironmentBrightness(Action<ResultData<EnvironmentBrightness>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<EnvironmentBrightness>(new GatewayProtocolCallBack<EnvironmentBrightness>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/sensor/environment/brightness");
        }

        /// <summary>
        /// The path is used as given rather than a fixed endpoint, and the whole stream is awaited
        /// into one byte array before the callback runs.
        /// </summary>
        public async Task GetScreenShotStreamAsync(string path,Action<byte[]> onResult)
        {
            byte[] data = await GatewayProtocol.Instance.DownlaodByStream(DeviceModel, path);

            // When the download yields null, a line is written to the console and the callback is
            // still invoked with null, so callers must handle a null array.
            if (data != null)
            {
                onResult?.Invoke(data);
            }
            else
            {
                Console.WriteLine("下载的流数据为 null");
                onResult?.Invoke(null);
            }
        }
        
        #region EYT-39
        /// <summary>
        /// 获取当前播放的渲染模式
        /// </summary>
        /// <param name="onResult"></param>
		public void GetRenderMode(Action<ResultData<RenderMode>> onResult)
        {
            // Reads the current render mode; SetRenderMode posts to the same path.
            GatewayProtocol.Instance.GetAsync<RenderMode>(new GatewayProtocolCallBack<RenderMode>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/rendermode");
        }

        /// <summary>
        /// 获取Afbc状态
        /// </summary>
        /// <param name="onResult"></param>
        public void GetAfbc(Action<ResultData<OperateAfbcResult>> onResult)
        {
            // Reads the AFBC state; SetAfbc posts to the same path, and both replies are parsed as
            // OperateAfbcResult.
            GatewayProtocol.Instance.GetAsync<OperateAfbcResult>(new GatewayProtocolCallBack<OperateAfbcResult>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/afbc");
        }

        /// <summary>
        /// 设置当前状态的渲染模式
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="renderType"></param>
        public void SetRenderMode(Action<ResultData<RenderMode>> onResult, RenderType renderType)
        {
            // The enum is wrapped in a RenderModeData body, while the reply is parsed as
            // RenderMode, so the request and response models differ.
            GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<RenderMode>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/rendermode", null, new RenderModeData { RenderType = renderType }); 
        }

        /// <summary>
        /// 设置Afbc状态
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="isOpen"></param>
        public void SetAfbc(Action<ResultData<OperateAfbcResult>> onResult, bool isOpen)
        {
            // The flag is wrapped in a SetAfbcData body with IsOpenAFBC set, and the callback
            // receives the device's OperateAfbcResult.
            GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<OperateAfbcResult>(result =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/play/afbc", null, new SetAfbcData { IsOpenAFBC = isOpen });
        }
        #endregion
    }
}
