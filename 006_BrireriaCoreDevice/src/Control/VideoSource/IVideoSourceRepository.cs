/*
 * Declares the operations for reading and changing a device's video-source settings: resolutions,
 * EDID and HDMI configuration, source switching, video mode, policy, zoom and south switching
 * mode. Every method except GetVideoSouthModeAsync reports through a callback that receives a
 * ResultData wrapper around the typed payload, while that one method returns a Task instead. Each
 * setter takes the value to apply and hands back a ResultData of the same type.
 */
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Threading.Tasks;

namespace brireria.Core.Device.Control.VideoSource
{
    public interface IVideoSourceRepository
    {
        void GetSupportedResolution(Action<ResultData<ResolutionResult>> onResult);
        /// <summary>
        /// The current resolution arrives as a ResolutionRatio whose Resolution text is mapped to
        /// the JSON field "value", for example "1920x1080p-60".
        /// </summary>
        void GetResolution(Action<ResultData<ResolutionRatio>> onResult);
        void GetEDIDConfig(Action<ResultData<EDIDConfig>> onResult);
        void GetHDMIConfig(Action<ResultData<VideoSourceConfigData>> onResult);
        void SetHDMIConfig(VideoSourceConfigData config, Action<ResultData<VideoSourceConfigData>> onResult);
        /// <summary>
        /// ResulutionData also maps Resolution to "value", so a text read through GetResolution can
        /// be sent back here unchanged.
        /// </summary>
        void SetResolution(ResulutionData resolutionData, Action<ResultData<ResulutionData>> onResult);
        /// <summary>
        /// CustomResolution selects a preset through a single DataValue number and an interface,
        /// whereas RecCustomResolution in the next method spells out width, height and rate.
        /// </summary>
        void SetCustomResolution(CustomResolution resolutionData, Action<ResultData<CustomResolution>> onResult);
        /// <summary>
        /// ImmediatelySetUp chooses between applying now and applying after a restart, in which
        /// case the device replies with the resolution it will actually use.
        /// </summary>
        void SetRecCustomResolution(RecCustomResolution resolutionData, Action<ResultData<RecCustomResolution>> onResult);
        /// <summary>
        /// The File and ID strings of EDIDConfig only take effect in mode 2, where the user
        /// controls the EDID.
        /// </summary>
        void SetEDIDConfig(EDIDConfig model, Action<ResultData<EDIDConfig>> onResult);
        /// <summary>
        /// One call returns conditions, stitching, zoom, south mode, the current source and the
        /// source list together, instead of issuing the separate getters.
        /// </summary>
        void GetALLVideoSourceInfo(Action<ResultData<AllVideoSourceInfo>> onResult);
        /// <summary>
        /// The reply carries the same CurrentSource shape, with a source type number and an adjust
        /// mode.
        /// </summary>
        void SwitchSource(CurrentSource currentSource, Action<ResultData<CurrentSource>> onResult);

        /// <summary>
        /// 获取视频模式
        /// </summary>
        void GetVideoMode(Action<ResultData<VideoMode>> onResult);
        /// <summary>
        /// 设置视频模式
        /// </summary>
        /// <param name="videoMode"></param>
        /// <param name="onResult"></param>
        void SetVideoMode(VideoMode videoMode, Action<ResultData<VideoMode>> onResult);

        /// <summary>
        /// 获取HDMI1视频条件
        /// </summary>
        void GetVideoPolicy(Action<ResultData<VideoConditions>>onResult);
        /// <summary>
        /// 设置HDMI1视频条件
        /// </summary>
        /// <param name="conditions"></param>
        /// <param name="onResult"></param>
        void SetVideoPolicy(VideoConditions conditions, Action<ResultData<VideoConditions>> onResult);

        /// <summary>
        /// 获取视频缩放状态
        /// </summary>
        /// <param name="onResult"></param>
        void GetVideoZoom(Action<ResultData<int>>onResult);
        /// <summary>
        /// 设置视频缩放状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="onResult"></param>
        void SetVideoZoom(int status, Action<ResultData<int>>onResult);

        /// <summary>
        /// 获取视频南向切换方式
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVideoSouthMode(Action<ResultData<int>>onResult);
        /// <summary>
        /// 设置视频南向切换方式
        /// </summary>
        /// <param name="switchType"></param>
        /// <param name="onResult"></param>
        public void SetVideoSouthMode(int switchType,Action<ResultData<int>> onResult);

        /// <summary>
        /// 获取支持的南向切换方式
        /// </summary>
        /// <returns>
        /// ○ 0: 关闭；
        /// ○ 1: 单源直接播放;
        /// ○ 2：单源监听，自动播放;
        /// </returns>
        public Task<ResultData<int>> GetVideoSouthModeAsync();
    }
}
