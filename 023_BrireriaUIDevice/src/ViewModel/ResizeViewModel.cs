using System;
using System.Windows.Input;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using brireria.Core.Device.Model.Device;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// Sets the screen size the app uses for a device; "do not remind" stores the serial so the
    /// prompt after login is skipped for it.
    /// </summary>
    public class ResizeViewModel : ViewModelBase
    {
        private readonly DeviceModel _deviceModel;
        private readonly Action _close;
        private int _screenWidth;
        private int _screenHeight;
        private bool _isNotRemind;

        public ResizeViewModel(DeviceModel deviceModel, Action close)
        {
            _deviceModel = deviceModel;
            _close = close;
            _screenWidth = deviceModel?.Width ?? 0;
            _screenHeight = deviceModel?.Height ?? 0;
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, arg => true);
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

        public bool IsNotRemind
        {
            get => _isNotRemind;
            set => SetProperty(ref _isNotRemind, value);
        }

        public ICommand ConfirmCmd { get; }

        private void OnConfirm(object obj)
        {
            if (_deviceModel == null || ScreenWidth <= 0 || ScreenHeight <= 0)
            {
                return;
            }
            if (IsNotRemind)
            {
                var preference = SharePreference.GetInstance("EvtavoSharePreference.json");
                preference.SetValue("IsNotRemindDeviceResize", preference.GetValue("IsNotRemindDeviceResize") + "," + _deviceModel.Sn);
            }
            DeviceListService.Instance.ResetScreenSize(_deviceModel, ScreenWidth, ScreenHeight);
            _close?.Invoke();
        }
    }
}
