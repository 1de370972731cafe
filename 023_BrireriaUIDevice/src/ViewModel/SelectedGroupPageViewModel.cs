using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using brireria.Core.Device;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// Page model for a selected group: brightness and volume (0 to 100) are sent to every logged
    /// in device under the group, subgroups included.
    /// </summary>
    public class SelectedGroupPageViewModel : UiDeviceSelectedViewModel
    {
        private int _brightnessValue = 100;
        private int _volumeValue = 100;

        public int BrightnessValue
        {
            get => _brightnessValue;
            set => SetProperty(ref _brightnessValue, value);
        }

        public int VolumeValue
        {
            get => _volumeValue;
            set => SetProperty(ref _volumeValue, value);
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
        }

        public void SetDeviceListBrightnessValue()
        {
            foreach (var device in GetGroupDevices(SelectedTreeItemModel))
            {
                new DeviceControlRepositories(device).BrightnessRepository.SetScreenBrightness(new BrightValue(BrightnessValue),
                    result => NLogHelper.LogInfo($"分组亮度设置 {device.Sn} {result?.IsSuccess}"));
            }
        }

        public void SetDeviceListVolumeValue()
        {
            foreach (var device in GetGroupDevices(SelectedTreeItemModel))
            {
                new DeviceControlRepositories(device).PlayControlRepository.SetVolume(new Volume(VolumeValue),
                    result => NLogHelper.LogInfo($"分组音量设置 {device.Sn} {result?.IsSuccess}"));
            }
        }

        private static IEnumerable<DeviceModel> GetGroupDevices(TreeItemModel item)
        {
            if (item is TreeDeviceItemModel deviceItem)
            {
                return deviceItem.DeviceModel?.Status == DeviceStatus.OnlineLogged ? new[] { deviceItem.DeviceModel } : Enumerable.Empty<DeviceModel>();
            }
            return item?.Children?.ToList().SelectMany(GetGroupDevices) ?? Enumerable.Empty<DeviceModel>();
        }
    }
}
