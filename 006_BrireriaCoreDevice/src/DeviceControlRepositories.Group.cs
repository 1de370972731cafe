using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device
{
    /// <summary>
    /// 分组控制：对任一设备发出一次设置，返回错误码（0 成功，无回复为 -1）
    /// </summary>
    public partial class DeviceControlRepositories
    {
        public static DeviceControlRepositories Instance { get; } = new DeviceControlRepositories(null);

        public Task<int> SetScreenStateMode(DeviceModel deviceModel, BrightnessMode mode) =>
            Send<BrightnessMode>(r => new DeviceControlRepositories(deviceModel).BrightnessRepository.SetModel(mode, r));

        public Task<int> SetTimesBrightSolution(DeviceModel deviceModel, TimesBrightSolution solution) =>
            Send<TimesBrightSolution>(r => new DeviceControlRepositories(deviceModel).BrightnessRepository.SetTimesAdjustSolution(solution, r));

        public Task<int> SetAutomaticSolution(DeviceModel deviceModel, AutoBrightSolution solution) =>
            Send<AutoBrightSolution>(r => new DeviceControlRepositories(deviceModel).BrightnessRepository.SetAutoAdjustSolution(solution, r));

        public Task<int> SetBrightnessAcquicent(DeviceModel deviceModel, BrightnessAcquicent acquicent) =>
            Send<BrightnessAcquicent>(r => new DeviceControlRepositories(deviceModel).BrightnessRepository.SetBrightnessAcquicent(acquicent, r));

        public Task<int> SetBrightValue(DeviceModel deviceModel, BrightValue brightValue) =>
            Send<BrightValue>(r => new DeviceControlRepositories(deviceModel).BrightnessRepository.SetScreenBrightness(brightValue, r));

        public Task<int> SetColorTemperature(DeviceModel deviceModel, ColorTemperatureData data) =>
            Send<ColorTemperatureData>(r => new DeviceControlRepositories(deviceModel).ColorTemperatureRepository.SetColorTemperature(data, r));

        public Task<int> SetScreenStatus(DeviceModel deviceModel, ScreenStatusData data) =>
            Send<ScreenStatusData>(r => new DeviceControlRepositories(deviceModel).ScreenStatusRepository.SetScreenState(data, r));

        public Task<int> SetScreenStateMode(DeviceModel deviceModel, ScreenStatusMode mode) =>
            Send<ScreenStatusMode>(r => new DeviceControlRepositories(deviceModel).ScreenStatusRepository.SetModel(mode, r));

        public Task<int> SetScreenStateSolution(DeviceModel deviceModel, ScreenStatusSolution solution) =>
            Send<object>(r => new DeviceControlRepositories(deviceModel).ScreenStatusRepository.SetTimingScreenState(solution, r));

        public Task<int> SetVolume(DeviceModel deviceModel, int volumeNum) =>
            Send<Volume>(r => new DeviceControlRepositories(deviceModel).PlayControlRepository.SetVolume(new Volume { Ratio = volumeNum }, r));

        public Task<int> Reboot(DeviceModel deviceModel, RebootData rebootData) =>
            Send<object>(r => new DeviceControlRepositories(deviceModel).RebootRepository.Reboot(rebootData, r));

        public Task<int> SetRebootSolution(DeviceModel deviceModel, RebootData rebootData) =>
            Send<RebootData>(r => new DeviceControlRepositories(deviceModel).RebootRepository.SetRebootSolution(rebootData, r));

        private static Task<int> Send<T>(Action<Action<ResultData<T>>> request)
        {
            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            request(result => tcs.TrySetResult(result?.Code ?? -1));
            return tcs.Task;
        }
    }
}
