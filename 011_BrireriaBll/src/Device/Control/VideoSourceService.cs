/*
 * Gives one shared entry point for a device's video source settings: SetDeviceModel chooses the
 * device from a tree item, and the other methods forward to its video-source repository. Most pass
 * the caller's callback straight through, but the resolution list, the current resolution and
 * source switching unwrap the repository's model objects into plain strings or ints before calling
 * back, copying the code, original message, original data and Sn over. The switch-mode query alone
 * returns a Task and still yields an error result when no device is set.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.VideoSource;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Bll.Device.Control
{
    public class VideoSourceService
    {
        private static readonly VideoSourceService _instance = new VideoSourceService();
        /// <summary>
        /// Null until a TreeDeviceItemModel is set; callback methods then do nothing and never call
        /// back, while GetVideoSouthModeAsync returns an error result.
        /// </summary>
        private IVideoSourceRepository _videoSourceRepository; 
        private DeviceModel? _deviceModel;

        public static VideoSourceService Instance { get { return _instance; } }

        /// <summary>
        /// Private constructor, so Instance is the only object.
        /// </summary>
        private VideoSourceService()
        {
        }

        /// <summary>
        /// Ignores anything that is not a TreeDeviceItemModel, null included, so the previous
        /// device stays active; otherwise a new repository set is built and only the video-source
        /// repository is kept.
        /// </summary>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel device)
            {
                NLogHelper.LogInfo("设置设备的视频源参数：" + device.Name);
                _deviceModel = device.DeviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _videoSourceRepository = deviceControlRepositories.VideoSourceRepository;
            }
        }

        /// <summary>
        /// 获取支持的分辨率
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSupportedResolution(Action<ResultData<List<string>>> onResult)
        {
            // Repackages the response: code, original message, original data and Sn are copied,
            // and Data is filled only when the response has data. For example, two ResolutionRatio
            // items A and B reach the caller as a list holding A.Resolution then B.Resolution.
            _videoSourceRepository?.GetSupportedResolution((ResultData<ResolutionResult> result) =>
            {
                ResultData<List<string>> resultData = new ResultData<List<string>>(result.Code, null, null, null, null)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn
                };
                // Without data, Data is not set here, so callers should not expect an empty list.
                if (result.Data != null)
                {
                    List<string> resolutions = new List<string>();
                    foreach (ResolutionRatio resolutionRatio in result.Data.Resolutions)
                    {
                        resolutions.Add(resolutionRatio.Resolution);
                    }
                    resultData.Data = resolutions;
                }
                // onResult may be null; the repository call still happens and the result is
                // dropped.
                onResult?.Invoke(resultData);
            });
        }

        /// <summary>
        /// Same repackaging as GetSupportedResolution, reducing a ResolutionRatio to its Resolution
        /// string.
        /// </summary>
        public void GetResolution(Action<ResultData<string>> onResult)
        {
            _videoSourceRepository?.GetResolution((ResultData<ResolutionRatio> result) =>
            {
                ResultData<string> resultData = new ResultData<string>(result.Code, null, null, null, null)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn
                };
                if (result.Data != null)
                {
                    resultData.Data = result.Data.Resolution;
                }
                onResult?.Invoke(resultData);
            });
        }

        /// <summary>
        /// 获取EDID配置
        /// </summary>
        /// <param name="onResult"></param>
        public void GetEDIDConfig(Action<ResultData<EDIDConfig>> onResult)
        {
            _videoSourceRepository?.GetEDIDConfig(onResult);
        }

        /// <summary>
        /// 获取HDMI 格式转换配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetHDMIConfig(Action<ResultData<VideoSourceConfigData>> onResult)
        {
            _videoSourceRepository?.GetHDMIConfig(onResult);
        }

        /// <summary>
        /// 设置HDMI 格式转换配置
        /// </summary>
        /// <param name="config"></param>
        /// <param name="onResult"></param>
        public void SetHDMIConfig(VideoSourceConfigData config, Action<ResultData<VideoSourceConfigData>> onResult)
        {
            _videoSourceRepository?.SetHDMIConfig(config, onResult);
        }

        /// <summary>
        ///  设置分辨率数据
        /// </summary>
        /// <param name="resolutionData"></param>
        /// <param name="onResult"></param>
        public void SetResolution(ResulutionData resolutionData, Action<ResultData<ResulutionData>> onResult)
        {
            _videoSourceRepository?.SetResolution(resolutionData, onResult);
        }

        /// <summary>
        /// Custom and receiver custom resolutions go through separate repository calls, each
        /// echoing its own type back.
        /// </summary>
        public void SetCustomResolution(CustomResolution resolutionData, Action<ResultData<CustomResolution>> onResult)
        {
            _videoSourceRepository?.SetCustomResolution(resolutionData, onResult);
        }

        public void SetRecCustomResolution(RecCustomResolution resolutionData, Action<ResultData<RecCustomResolution>> onResult)
        {
            _videoSourceRepository?.SetRecCustomResolution(resolutionData, onResult);
        }

        /// <summary>
        /// 设置EDID数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="onResult"></param>
        public void SetEDIDConfig(EDIDConfig model, Action<ResultData<EDIDConfig>> onResult)
        {
            _videoSourceRepository?.SetEDIDConfig(model, onResult);
        }

        /// <summary>
        /// 获取视频源全部信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetALLVideoSourceInfo(Action<ResultData<AllVideoSourceInfo>> onResult)
        {
            _videoSourceRepository?.GetALLVideoSourceInfo(onResult);
        }

        /// <summary>
        /// 切换源
        /// </summary>
        /// <param name="currentSource"></param>
        /// <param name="onResult"></param>
        public void SwitchSource(int currentSource, Action<ResultData<int>> onResult)
        {
            // The repository expects a CurrentSource object, so the int source type is wrapped
            // here, and the caller gets back the VideoSourceType from the device's response rather
            // than the value sent.
            CurrentSource source = new CurrentSource();
            source.VideoSourceType = currentSource;
            _videoSourceRepository?.SwitchSource(source, (ResultData<CurrentSource> result) =>
            {
                ResultData<int> resultData = new ResultData<int>(result.Code, 0, null, null, null)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn
                };
                // Data is replaced only when the response has data; otherwise it keeps what the
                // constructor call set.
                if (result.Data != null)
                {
                    resultData.Data = result.Data.VideoSourceType;
                }
                onResult?.Invoke(resultData);
            });
        }

        /// <summary>
        /// 获取视频制式
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVideoMode(Action<ResultData<VideoMode>> onResult)
        {
            _videoSourceRepository?.GetVideoMode(onResult);
        }

        /// <summary>
        /// 设置视频制式
        /// </summary>
        /// <param name="videoMode"></param>
        /// <param name="onResult"></param>
        public void SetVideoMode(VideoMode videoMode, Action<ResultData<VideoMode>> onResult)
        {
            _videoSourceRepository?.SetVideoMode(videoMode, onResult);
        }

        /// <summary>
        /// 获取视频制式(视频优先规则)
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVideoPolicy(Action<ResultData<VideoConditions>> onResult)
        {
            _videoSourceRepository?.GetVideoPolicy(onResult);
        }

        /// <summary>
        /// 设置视频格式(视频优先规则)
        /// </summary>
        /// <param name="conditions"></param>
        /// <param name="onResult"></param>
        public void SetVideoPolicy(VideoConditions conditions, Action<ResultData<VideoConditions>> onResult)
        {
            _videoSourceRepository?.SetVideoPolicy(conditions, onResult);
        }

        /// <summary>
        /// 获取是否开启视频缩放
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVideoZoom(Action<ResultData<int>> onResult)
        {
            _videoSourceRepository?.GetVideoZoom(onResult);
        }

        /// <summary>
        /// 设置视频缩放开启与否
        /// </summary>
        /// <param name="status"></param>
        /// <param name="onResult"></param>
        public void SetVideoZoom(int status, Action<ResultData<int>> onResult)
        {
            _videoSourceRepository?.SetVideoZoom(status, onResult);
        }

        /// <summary>
        /// 设置视频制式切换方式
        /// </summary>
        /// <param name="switchType"></param>
        /// <param name="onResult"></param>
        public void SetVideoSouthMode(int switchType, Action<ResultData<int>> onResult)
        {
            _videoSourceRepository?.SetVideoSouthMode(switchType, onResult);
        }

        /// <summary>
        /// 获取视频制式切换方式
        /// </summary>
        public Task<ResultData<int>> GetVideoSouthModeAsync()
        {
            // With no device set, returns an already completed task holding
            // ResultData<int>.Error(-2001) instead of a null task, so callers can await it either
            // way.
            return _videoSourceRepository?.GetVideoSouthModeAsync() ?? Task.FromResult(ResultData<int>.Error(-2001));
        }
    }
}
