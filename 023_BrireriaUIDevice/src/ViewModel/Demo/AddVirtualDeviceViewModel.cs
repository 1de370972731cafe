using System;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Device;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Device.ViewModel.Demo
{
    /// <summary>
    /// Adds a virtual device to the demo list, or edits the one it was given.
    /// </summary>
    public class AddVirtualDeviceViewModel : ViewModelBase
    {
        private DeviceModel _deviceModel;
        private string _deviceName = string.Empty;
        private int _screenWidth = 1920;
        private int _screenHeight = 1080;

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        public int ScreenWidth
        {
            get => _screenWidth;
            set => SetProperty(ref _screenWidth, value);
        }

        public int ScreenHeight
        {
            get => _screenHeight;
            set => SetProperty(ref _screenHeight, value);
        }

        /// <summary>
        /// Null means add mode; otherwise the fields start from the given device.
        /// </summary>
        public void SetDeviceModel(DeviceModel deviceModel)
        {
            _deviceModel = deviceModel;
            if (deviceModel != null)
            {
                DeviceName = deviceModel.AliasName;
                ScreenWidth = deviceModel.Width;
                ScreenHeight = deviceModel.Height;
            }
        }

        /// <summary>
        /// Returns false, keeping the window open, when the name is blank or a size is not positive.
        /// </summary>
        public bool OnConfirm()
        {
            if (string.IsNullOrWhiteSpace(DeviceName) || ScreenWidth <= 0 || ScreenHeight <= 0)
            {
                return false;
            }
            if (_deviceModel == null)
            {
                DeviceListService.Instance.AddDeviceModel(new DeviceModel
                {
                    Sn = "V" + Guid.NewGuid().ToString("N"),
                    AliasName = DeviceName.Trim(),
                    DeviceType = DeviceType.VirtualDevice,
                    Status = DeviceStatus.OnlineLogged,
                    ScreenWidth = ScreenWidth,
                    ScreenHeight = ScreenHeight
                });
                return true;
            }
            _deviceModel.AliasName = DeviceName.Trim();
            DeviceListService.Instance.ResetScreenSize(_deviceModel, ScreenWidth, ScreenHeight);
            return true;
        }
    }
}
