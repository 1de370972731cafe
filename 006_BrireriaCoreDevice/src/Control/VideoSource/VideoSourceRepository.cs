using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.VideoSource
{
    /// <summary>
    /// Reads and changes a device's video output and input settings through the player's gateway;
    /// every callback call hands the gateway result on unchanged.
    /// </summary>
    public class VideoSourceRepository : BaseRepository, IVideoSourceRepository
    {
        public VideoSourceRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void GetSupportedResolution(Action<ResultData<ResolutionResult>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<ResolutionResult>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetSupportedResolution);
        }

        public void GetResolution(Action<ResultData<ResolutionRatio>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<ResolutionRatio>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetResolution);
        }

        public void GetEDIDConfig(Action<ResultData<EDIDConfig>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<EDIDConfig>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetEDIDConfig);
        }

        public void GetHDMIConfig(Action<ResultData<VideoSourceConfigData>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<VideoSourceConfigData>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetHDMIConfig);
        }

        public void SetHDMIConfig(VideoSourceConfigData config, Action<ResultData<VideoSourceConfigData>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<VideoSourceConfigData>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetHDMIConfig, null, config);
        }

        public void SetResolution(ResulutionData resolutionData, Action<ResultData<ResulutionData>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<ResulutionData>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetResolution, null, resolutionData);
        }

        public void SetCustomResolution(CustomResolution resolutionData, Action<ResultData<CustomResolution>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<CustomResolution>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetCustomResolution, null, resolutionData);
        }

        public void SetRecCustomResolution(RecCustomResolution resolutionData, Action<ResultData<RecCustomResolution>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<RecCustomResolution>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetRecCustomResolution, null, resolutionData);
        }

        public void SetEDIDConfig(EDIDConfig model, Action<ResultData<EDIDConfig>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<EDIDConfig>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetEDIDConfig, null, model);
        }

        public void GetALLVideoSourceInfo(Action<ResultData<AllVideoSourceInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<AllVideoSourceInfo>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetVideoType);
        }

        public void SwitchSource(CurrentSource currentSource, Action<ResultData<CurrentSource>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<CurrentSource>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SwitchSource, null, currentSource);
        }

        public void GetVideoMode(Action<ResultData<VideoMode>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<VideoMode>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetVideoMode);
        }

        public void SetVideoMode(VideoMode videoMode, Action<ResultData<VideoMode>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<VideoMode>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetVideoMode, null, videoMode);
        }

        public void GetVideoPolicy(Action<ResultData<VideoConditions>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<VideoConditions>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetVideoPolicy);
        }

        public void SetVideoPolicy(VideoConditions conditions, Action<ResultData<VideoConditions>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<VideoConditions>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetVideoPolicy, null, conditions);
        }

        /// <summary>
        /// The zoom status travels as a bare integer both ways.
        /// </summary>
        public void GetVideoZoom(Action<ResultData<int>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<int>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetVideoZoom);
        }

        public void SetVideoZoom(int status, Action<ResultData<int>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<int>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetVideoZoom, null, status);
        }

        /// <summary>
        /// The south mode travels as a bare integer both ways.
        /// </summary>
        public void GetVideoSouthMode(Action<ResultData<int>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<int>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.GetVideoSouthMode);
        }

        public void SetVideoSouthMode(int switchType, Action<ResultData<int>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<int>(result => onResult?.Invoke(result), DeviceModel, GatewayRequestUrl.SetVideoSouthMode, null, switchType);
        }

        public Task<ResultData<int>> GetVideoSouthModeAsync()
        {
            return GatewayProtocol.Instance.GetTask<int>(DeviceModel, GatewayRequestUrl.GetVideoSouthMode);
        }
    }
}
