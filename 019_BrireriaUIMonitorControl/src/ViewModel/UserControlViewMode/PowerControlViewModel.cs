/*
 * Backs the power-control settings page for the current device; the mode, open, close and
 * time-policy commands are handed to a shared PowerCommonViewModel, which is built with SetEnable
 * so it can set this page's Enable flag. A readback runs LoadPowerData and then
 * GetSwitchCustomVideoSourceMode. It is guarded by _isLoading, and the outcome is reported either
 * through LoadType or through an error toast. Restart goes through a confirmation dialog before
 * RebootService is called, and on success the device is marked offline and a restarting message is
 * published. OnApply sends nothing and returns true.
 */
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class PowerControlViewModel : AbsSettingControlViewModel
    {
        /// <summary>
        /// Holds PowerConfig, PowerButtonModels and the label policies that LoadPowerData fills,
        /// and is exposed to the view through PowerCommonViewModel.
        /// </summary>
        private readonly PowerCommonViewModel _powerCommonViewModel;

        public PowerCommonViewModel PowerCommonViewModel => _powerCommonViewModel;

        public PowerControlViewModel()
        {
            // Passing SetEnable gives the shared model a way to change this page's Enable flag.
            _powerCommonViewModel = new PowerCommonViewModel(SetEnable);
        }

        /// <summary>
        /// Recomputed from IsMFNSupport at the start of each readback.
        /// </summary>
        private bool _isMFNExsit;

        public bool IsMFNExsit
        {
            get { return _isMFNExsit; }
            set { SetProperty(ref _isMFNExsit, value); }
        }

        /// <summary>
        /// Starts at Success; ReadbackPower moves it to Loading and then to Success or Error.
        /// </summary>
        private LoadType _loadType = LoadType.Success;

        public LoadType LoadType
        {
            get { return _loadType; }
            set { SetProperty(ref _loadType, value); }
        }

        private bool _enable = true;
        /// <summary>
        /// PowerModuleStatus goes false when there is no power config, or when it offers neither
        /// relay nor function power.
        /// </summary>
        private bool _powerModuleStatus;
        private bool _isPowerLabelEnable;

        public bool PowerModuleStatus
        {
            get { return _powerModuleStatus; }
            set { SetProperty(ref _powerModuleStatus, value); }
        }

        public bool IsPowerLabelEnable
        {
            get { return _isPowerLabelEnable; }
            set { SetProperty(ref _isPowerLabelEnable, value); }
        }

        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        /// <summary>
        /// Each of these getters builds a new DelegateCommand on every read.
        /// </summary>
        public ICommand ModeSwitch
        {
            get { return new DelegateCommand<string>(_powerCommonViewModel.OnModeSwitch); }
        }

        public ICommand TimeingOpera
        {
            get { return new DelegateCommand<object>(OnTimeingOpera); }
        }

        public ICommand OpenCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(_powerCommonViewModel.OnOpenCommand); }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(_powerCommonViewModel.OnCloseCommand); }
        }

        public ICommand TimePolicyCheckCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(_powerCommonViewModel.OnTimePolicyCheckCommand); }
        }

        public ICommand TimePolicyConfigCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(_powerCommonViewModel.OnTimePolicyConfigCommand); }
        }

        public ICommand RestartCommand
        {
            get { return new DelegateCommand<object>(SendRestart, (arg) => true); }
        }

        public ICommand RestartTimeCommand
        {
            get { return new DelegateCommand<object>(SendTimeRestart, (arg) => true); }
        }

        public ICommand RetryCommand
        {
            get { return new DelegateCommand<object>(Retry, (arg) => true); }
        }

        /// <summary>
        /// Passing true makes the page show Loading even if it last showed Success.
        /// </summary>
        private void Retry(object obj)
        {
            ReadbackPower(true);
        }

        public void SetEnable(bool enable)
        {
            Enable = enable;
        }

        /// <summary>
        /// Besides returning the localized title, this starts GetRelayPowerInfo on the shared model
        /// without waiting for its result.
        /// </summary>
        public override string GetTitle()
        {
            _powerCommonViewModel.GetRelayPowerInfo();
            return ResourceDictionaryManager.GetResource("PowerControlText")!;
        }

        /// <summary>
        /// The parent's Apply button is hidden first, since OnApply sends nothing. The readback
        /// runs only when CurrnetDeviceModel is set.
        /// </summary>
        protected override void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo
            {
                IsShowApplyBtn = false
            });
            if (CurrnetDeviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorControl, "deviceModel is null", "OnUpdateDeviceModel");
                return;
            }

            // The default argument is true, so a device change always shows Loading and then
            // Success or Error.
            ReadbackPower();
        }

        /// <summary>
        /// This is the background readback: LoadType is only touched if it was Error, and other
        /// failures show a toast.
        /// </summary>
        public override Task<bool> OnReadBack()
        {
            return ReadbackPower(false);
        }

        public override Task<bool> OnApply()
        {
            return Task.FromResult(true);
        }

        private bool _isLoading;

        /// <summary>
        /// Example: OnReadBack runs while LoadType is Success. No Loading is shown, and if
        /// LoadPowerData fails, LoadType stays Success and a three-second error toast appears. If
        /// LoadType was Error, it is set to Loading first, so the result is written into LoadType
        /// instead.
        /// </summary>
        public async Task<bool> ReadbackPower(bool isUpdateLoadType = true)
        {
            // After a failure, even a background readback puts the page back into Loading, so the
            // error view is replaced.
            if (isUpdateLoadType || _loadType == LoadType.Error)
            {
                LoadType = LoadType.Loading;
            }

            // An overlapping call returns false at once. A Loading state it set above is later
            // settled by the running call, because that call also checks for Loading.
            if (_isLoading)
            {
                return false;
            }

            _isLoading = true;
            IsMFNExsit = IsMFNSupport();
            var readbackPowerResult = await LoadPowerData();
            // The video-source mode is queried only after the power data loads, and its result
            // becomes the overall result.
            if (readbackPowerResult)
            {
                readbackPowerResult = await GetSwitchCustomVideoSourceMode();
            }

            // The flag is cleared before LoadType changes, so a retry triggered by the new state
            // is not dropped.
            _isLoading = false;
            // Interactive loads, and any readback that finds the page showing Loading, report
            // through LoadType. Other background readbacks leave LoadType alone and show an error
            // toast on failure.
            if (isUpdateLoadType || _loadType == LoadType.Loading)
            {
                LoadType = readbackPowerResult ? LoadType.Success : LoadType.Error;
            }
            else
            {
                if (!readbackPowerResult)
                {
                    ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackFailed")!, ResourceDictionaryManager.GetResource("PowerControlText")), ResultType.Error, 3);
                }
            }

            return readbackPowerResult;
        }

        /// <summary>
        /// Returns true only when the device has an SF config whose PowerManager reports either
        /// FunctionPowerManager or FunctionPower; a null device or config gives false.
        /// </summary>
        private bool IsMFNSupport()
        {
            return CurrnetDeviceModel?.SFConfig is { } sfConfig
                   && sfConfig.ConfigInfo.PowerManager is var powerManager
                   && (powerManager.FunctionPowerManager || powerManager.FunctionPower);
        }

        /// <summary>
        /// Reads the config synchronously, then awaits GetMode, relay info, function info and label
        /// policies in that order, each as the config allows. The first failing step logs and
        /// returns false, and the later steps do not run.
        /// </summary>
        public async Task<bool> LoadPowerData()
        {
            // The module is assumed present until the config check below says otherwise.
            PowerModuleStatus = true;
            _powerCommonViewModel.PowerConfig = PowerService.Instance.GetPowerConfig();
            if (_powerCommonViewModel.PowerConfig == null
                || (!_powerCommonViewModel.PowerConfig.RelayPower && !_powerCommonViewModel.PowerConfig.FunctionPower))
            {
                PowerModuleStatus = false;
                // A missing power module is not a failure: the readback goes on and the page shows
                // Success.
                return true;
            }

            IsPowerLabelEnable = _powerCommonViewModel.PowerConfig.LabelEnable;
            SetEnable(true);
            // Cleared before GetMode so that no buttons from an earlier readback remain.
            _powerCommonViewModel.PowerButtonModels.Clear();
            if (!await _powerCommonViewModel.GetMode())
            {
                NLogHelper.LogError("LoadPowerData GetMode Failed！");
                return false;
            }

            if (_powerCommonViewModel.PowerConfig.RelayPower)
            {
                if (!await _powerCommonViewModel.GetRelayPowerInfo())
                {
                    NLogHelper.LogError("LoadPowerData GetRelayPowerInfo Failed！");
                    return false;
                }
            }
            else
            {
                NLogHelper.LogInfo("LoadPowerData GetRelayPowerInfo RelayPower is not support");
            }

            if (_powerCommonViewModel.PowerConfig.FunctionPower)
            {
                if (!await _powerCommonViewModel.GetFunPowerInfo())
                {
                    NLogHelper.LogError("LoadPowerData GetFunPowerInfo Failed！");
                    return false;
                }
            }
            else
            {
                NLogHelper.LogInfo("LoadPowerData GetFunPowerInfo FunctionPower is not support");
            }

            // Label policies are fetched through a temporary PowerTimeSetVM and copied into a new
            // collection on the shared model. The button flags are then derived from that
            // collection.
            if (IsPowerLabelEnable)
            {
                var powerTimeSetVM = new PowerTimeSetVM(null);
                var powerPolicyInfoResult = await powerTimeSetVM.GetPowerPolicyInfo();
                if (!powerPolicyInfoResult)
                {
                    NLogHelper.LogError("LoadPowerData GetPowerPolicyInfo Failed！");
                    return false;
                }

                _powerCommonViewModel.PowerLabelPolicyModel =
                    new ObservableCollection<PowerLabelPolicyModel>(powerTimeSetVM.AllPowerLabelPolicyList.ToList());
                InitPowerButtonPowerPolicyStatus(_powerCommonViewModel.PowerLabelPolicyModel, _powerCommonViewModel.PowerButtonModels);
            }

            return true;
        }

        /// <summary>
        /// Each button is matched to the first policy whose Type equals its PowerName; buttons with
        /// no name or no match get TimePolicyEnable false. Example: a button named X with policies
        /// [X disabled, X enabled] takes the first one, so its flag is false.
        /// </summary>
        private void InitPowerButtonPowerPolicyStatus(ObservableCollection<PowerLabelPolicyModel> powerTimingPolicyList,
            ObservableCollection<PowerButtonModel> powerButtonModels)
        {
            if (powerTimingPolicyList == null || powerButtonModels == null)
            {
                return;
            }

            foreach (var buttonModel in powerButtonModels)
            {
                if (string.IsNullOrEmpty(buttonModel.PowerName))
                {
                    buttonModel.TimePolicyEnable = false;
                    continue;
                }

                var powerLabelPolicyModel = powerTimingPolicyList.FirstOrDefault((p) => p.Type == buttonModel.PowerName);
                buttonModel.TimePolicyEnable = powerLabelPolicyModel?.Enable ?? false;
            }
        }

        /// <summary>
        /// Shows a modal confirmation, and the parameterless SendRestart runs only as the dialog's
        /// confirm callback. If the window's DataContext is not a DialogBoxViewModel, nothing is
        /// shown.
        /// </summary>
        private void SendRestart(object obj)
        {
            var dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel vm)
            {
                vm.SetDialogType(DialogType.Confirm);
                vm.Content = ResourceDictionaryManager.GetResource("Control_ReStatrWarning")!;
                vm.ContentTip = ResourceDictionaryManager.GetResource("Control_ReStatrWarningTip")!;
                vm.TipsVisibility = Visibility.Visible;
                vm.ConfirmCallback = SendRestart;
                dialogWindow.ShowDialog();
            }
        }

        private void SendRestart()
        {
            // The Sn and device type are captured before the asynchronous reboot, so the callback
            // acts on the device that was restarted even if the current device changes meanwhile.
            var snTemp = CurrnetDeviceModel?.Sn;
            var deviceType = CurrnetDeviceModel?.DeviceType;
            RebootService.Instance.Reboot(async (result) =>                                               //成功后需要断开连接存放到离线设备中去，修改成离线状态
            {
                // A null result counts as failure.
                if (result != null && result.IsSuccess)
                {
                    if (deviceType != DeviceType.Large_Size_Monitor)    //大电视机除外  大电视不断开连接
                    {
                        // After a successful reboot it waits three seconds; if the Sn was empty,
                        // no status change or message follows.
                        await Task.Delay(3000);
                        if (!string.IsNullOrEmpty(snTemp))
                        {
                            DeviceManager.Instance.UpdateDeviceStatusInfo(snTemp!, new DeviceUpdateModel(DeviceStatus.Offline), false);//将设备修改为离线状态
                            MessageCenter.Instance.Publish(this, new MessageEventArgs(MessageHub.Restarting, snTemp));
                        }
                    }
                }
                else
                {
                    ResultBox.Instance.ShowResult("重启失败", ResultType.Error, 3);
                }
            });
        }

        /// <summary>
        /// Loads the scheduled-restart data into the dialog before showing it modally; nothing is
        /// read from the dialog afterwards.
        /// </summary>
        private void SendTimeRestart(object obj)
        {
            var restartTimeSetView = new RestartTimeSetView();
            var vm = restartTimeSetView.DataContext as RestartTimeSetVM;
            vm.LoadData();
            restartTimeSetView.ShowDialog();
        }

        /// <summary>
        /// 获取监视器当前功能设置下的延时开机时间
        /// </summary>
        public Task<bool> GetFunDelayTime()
        {
            // Turns PowerService's callback into a task. The task completes true after DelayTime
            // on the shared model is set from result.Data, and false on a null or unsuccessful
            // result. It finishes only when the callback runs.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            PowerService.Instance.GetFunDelayTime((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    _powerCommonViewModel.DelayTime = result.Data;
                    tcs.SetResult(true);
                    return;
                }

                tcs.SetResult(false);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Gives the shared button list to the timing dialog. After the modal closes, timing mode
        /// is switched on only if the dialog reports success.
        /// </summary>
        private void OnTimeingOpera(object obj)
        {
            var mainView = new PowerTimeSetOldView();
            var mainVm = (mainView.DataContext as PowerTimeSetOldVM)!;
            mainVm.PowerTypeList = _powerCommonViewModel.PowerButtonModels;
            mainView.ShowDialog();

            if (mainVm.IsSetSucceed)
            {
                _powerCommonViewModel.IsTimingMode = true;
            }
        }

        public ICommand PeripheralSettingCommand
        {
            get
            {
                // Opens the home-settings details page on the external-devices view with tab 0; if
                // the router is not set, nothing happens.
                return new DelegateCommand<object>((res) =>
                {
                    var param = new Dictionary<string, object>
                    {
                        { "ViewType", MonitorHomeSettingDetailsViewType.ExternalDevces },
                        { "DisplayTab", 0 }
                    };

                    RouterManager.Instance.MonitorHomeSettingRouter?.NavigateTo(MonitorHomeSettingNavigationRouterName.MonitorHomeSettingDetails, param);
                }, arg => true);
            }
        }

        private bool _isdaptiveMode;
        public bool IsAdaptiveMode
        {
            get { return _isdaptiveMode; }
            set { SetProperty(ref _isdaptiveMode, value); }
        }

        /// <summary>
        /// When the config lacks custom video-source mode switching, it sets IsAdaptiveMode false
        /// and returns true without querying the device.
        /// </summary>
        private async Task<bool> GetSwitchCustomVideoSourceMode()
        {
            NLogHelper.LogDebug(LogModuleType.MonitorControl, "GetSwitchCustomVideoSourceMode start");
            bool isSupport = CurrnetDeviceModel?.SFConfig?.ConfigInfo.Resolution.CustomVideoSourceModeSwitching ?? false;
            if (!isSupport)
            {
                IsAdaptiveMode = false;
                return true;
            }

            var customSwitchResult = await VideoSourceService.Instance.GetVideoSouthModeAsync();

            // Adaptive when Data equals 2. Data is read even when IsSuccess is false, and
            // IsSuccess becomes the result.
            IsAdaptiveMode = customSwitchResult.Data == 2;

            return customSwitchResult.IsSuccess;
        }
    }
}
