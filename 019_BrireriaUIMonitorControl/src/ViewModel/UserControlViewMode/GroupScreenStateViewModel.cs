using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Application = System.Windows.Application;
using Brireria.Base.Log;
using Brireria.UI.Common.View;
using Brireria.UI.Common.Enum;
using Brireria.UI.MonitorControl.Helpers;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows.Threading;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.Brightness;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.CommonModel;
using static brireria.Core.Device.Control.CommonModel.CommonEnum;
using brireria.Core.Device.Control.ColorTemperature;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Control.ScreenStatus;
using static Brireria.UI.Common.View.ResultBox;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class GroupScreenStateViewModel : GroupViewModelBase
    {

        #region 亮度

        private float _brightnessValueBack = 0;
        private float _brightnessValue = 0;
        private bool _manualBriEnable = true;
        private string _brightnessModelStr = AdjustModel.MANUALLY.ToString();
        private readonly ActionDebouncer<float> _brightDebouncer = new(TimeSpan.FromMilliseconds(400));
        private readonly ActionDebouncer<float> _colorTempDebouncer = new(TimeSpan.FromMilliseconds(400));

        public override string GetTitle()
        {
            return ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
        }

        public override Task<bool> OnReadBack()
        {
            NLogHelper.LogInfo(LogModuleType.Common, "OnReadBack " + CurrnetDeviceModel?.Sn);
            return Task.FromResult(true);
        }

        protected override void OnUpdateDeviceModelList(List<brireria.Core.Device.Model.Device.DeviceModel> deviceModelList)
        {
            OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo()
            {
                IsShowApplyBtn = false,
                IsShowReadBackBtn = false
            });

            _deviceModels = deviceModelList;
            LoadData();
        }

        public void LoadData()
        {
            ScreenStateAutoState = false;
            NormalChecked = true;
            _brightnessValueBack = 50;
            BrightnessValue = 50;
            ManualBriEnable = true;
            BrightnessModelStr = AdjustModel.MANUALLY.ToString();
            _colorTemperatureBack = 1;
            ColorTemperature = 1;
            _audioValueBack = 50;
            AudioValue = 50;
        }

        public float BrightnessValue
        {
            get => (int)_brightnessValue;
            set => SetProperty(ref _brightnessValue, (int)value);
        }

        /// <summary>
        /// UI控制是否使能
        /// </summary>
        public bool ManualBriEnable
        {
            get => _manualBriEnable;
            set => SetProperty(ref _manualBriEnable, value);
        }

        /// <summary>
        /// 当前亮度模式
        /// </summary>
        public string BrightnessModelStr
        {
            get => _brightnessModelStr;
            set
            {
                SetProperty(ref _brightnessModelStr, value);
                ManualBriEnable = value == AdjustModel.MANUALLY.ToString();
            }
        }

        /// <summary>
        /// 亮度模式选择指令
        /// </summary>
        public ICommand BrightnessModelSelectCommand => new DelegateCommand<object>(OnBrightnessModelSelectAction, _ => true);
        private async void OnBrightnessModelSelectAction(object obj)
        {
            if (obj is not string modeStr)
            {
                NLogHelper.LogError($"obj is not string modeStr:{obj}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(ResourceDefine.Control_Brightness_mode_Set_fail), ResultType.Error, 3, null);
                return;
            }

            // 创建亮度模式信息对象
            var modeInfo = new BrightnessMode();
            if (Enum.TryParse<AdjustModel>(modeStr, out var adjustModel))
            {
                modeInfo.AdjustModel = adjustModel;
                switch (adjustModel)
                {
                    case AdjustModel.MANUALLY:
                        {
                            if (await OnSetBrightnessModel(modeInfo))
                            {
                                BrightnessModelStr = modeStr;
                            }
                        }
                        break;
                    case AdjustModel.AUTO:
                        OnAutoBright();
                        break;
                    case AdjustModel.TIMES:
                        OnTimeBright();
                        break;
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(ResourceDefine.Control_Brightness_mode_Set_fail), ResultType.Error, 3, null);
            }
        }

        private async Task<bool> OnSetBrightnessModel(BrightnessMode info)
        {

            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetBrightnessDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_Light);
            return await BatchOperation<BrightnessMode>(SetSingleBrightnessModel, info, title, areaName);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleBrightnessModel(DeviceModel deviceModel, BrightnessMode info)
        {
            var code = await DeviceControlRepositories.Instance.SetScreenStateMode(deviceModel, info);
            return (deviceModel, code);
        }

        #endregion 亮度

        #region 时间亮度

        public ICommand SetTimeBrightnessCommand => new DelegateCommand<object>(res => { OnTimeBright(); }, _ => true);
        private void OnTimeBright()
        {
            NLogHelper.LogInfo("配置定时亮度");
            TimeBrightnessSetView dialog = new TimeBrightnessSetView();
            var viewModel = new GroupTimeBrightnessSetViewModel();
            dialog.DataContext = viewModel;
            viewModel.CloseAction = dialog.Confirm;

            viewModel.ConfirmAction = async (screenStatusSolution) =>
            {
                if (screenStatusSolution != null)
                {
                    if (await OnSetTimeBright(screenStatusSolution))
                    {
                        BrightnessModelStr = AdjustModel.TIMES.ToString();
                    }
                }
                else
                {
                    var modeInfo = new BrightnessMode { AdjustModel = AdjustModel.MANUALLY };
                    await OnSetBrightnessModel(modeInfo);
                }
            };
            dialog.ShowDialog();
        }
        private async Task<bool> OnSetTimeBright(TimesBrightSolution info)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetBrightnessDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_Light);
            return await BatchOperation(SetSingleTimeBright, info, title, areaName);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleTimeBright(DeviceModel deviceModel, TimesBrightSolution info)
        {
            var code = await DeviceControlRepositories.Instance.SetTimesBrightSolution(deviceModel, info);
            return (deviceModel, code);
        }
        #endregion 时间亮度

        #region 自动亮度

        public ICommand SetAutoBrightnessCommand => new DelegateCommand<object>(res => { OnAutoBright(); }, _ => true);
        private void OnAutoBright()
        {
            NLogHelper.LogInfo("配置自动亮度");
            BrightnessMappingTableView dialog = new BrightnessMappingTableView();
            var viewModel = new GroupBrightnessMappingTableViewModel();
            dialog.DataContext = viewModel;
            viewModel.CloseAction = dialog.Confirm;

            viewModel.ConfirmAction = async (autoBrightSolution, brightnessAcquicent) =>
            {
                if (autoBrightSolution.SegmentList.Count > 0)
                {
                    if (await OnSetAutoBright(autoBrightSolution, brightnessAcquicent))
                    {
                        BrightnessModelStr = AdjustModel.AUTO.ToString();
                    }
                }
                else
                {
                    var modeInfo = new BrightnessMode { AdjustModel = AdjustModel.MANUALLY };
                    await OnSetBrightnessModel(modeInfo);
                }
            };
            dialog.ShowDialog();
        }
        private async Task<bool> OnSetAutoBright(AutoBrightSolution autoBrightSolution, BrightnessAcquicent brightnessAcquicent)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetBrightnessDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_Light);
            return await BatchOperation(SetSingleAutoBright, (autoBrightSolution, brightnessAcquicent), title, areaName);
        }

        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleAutoBright(DeviceModel deviceModel, (AutoBrightSolution autoBrightSolution, BrightnessAcquicent brightnessAcquicent) info)
        {
            var code = await DeviceControlRepositories.Instance.SetAutomaticSolution(deviceModel, info.autoBrightSolution);
            // As on a single device, the acquisition settings follow once the mapping is set.
            if (code == 0)
            {
                code = await DeviceControlRepositories.Instance.SetBrightnessAcquicent(deviceModel, info.brightnessAcquicent);
            }
            return (deviceModel, code);
        }

        #endregion 自动亮度

        #region 手动亮度

        public ICommand ValueChangeCommand => new DelegateCommand<object>((res) => { SetBrightnessValue(_brightnessValue); }, _ => true);
        public void SetBrightnessValue(float brightnessValue)
        {
            NLogHelper.LogInfo($"配置手动亮度:{brightnessValue}");

            _brightDebouncer.Debounce(async (req, callback) =>
            {
                if (await OnSetBrightness(new BrightValue(req)))
                {
                    _brightnessValueBack = req;
                }
                else
                {
                    BrightnessValue = _brightnessValueBack;
                }
                 callback.Invoke();
            }, brightnessValue, true);
        }
        private async Task<bool> OnSetBrightness(BrightValue info)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetBrightnessDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_Light);
            return await BatchOperation(SetSingleBrightness, info, title, areaName);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleBrightness(DeviceModel deviceModel, BrightValue info)
        {
            var code = await DeviceControlRepositories.Instance.SetBrightValue(deviceModel, info);
            return (deviceModel, code);
        }
        #endregion 手动亮度

        #region 色温

        private double _colorTemperatureBack = 0;
        private double _colorTemperature = 0;

        public double ColorTemperature
        {
            get => (int)_colorTemperature;
            set => SetProperty(ref _colorTemperature, (int)value, false);
        }

        public void SetColorTemperatureValue(int colorTemp)
        {
            NLogHelper.LogInfo($"色温值变化: {colorTemp}");
            _colorTempDebouncer.Debounce(async (param, resultCallback) =>
            {
                await SetColorTemperature(param);
                resultCallback.Invoke();
            }, colorTemp, false);
        }

        private async Task SetColorTemperature(double colorTemperature)
        {
            NLogHelper.LogInfo($"开始处理色温值: {colorTemperature}");
            ColorTemperature = colorTemperature;
            var info = new ColorTemperatureData
            {
                Value = ConvertUISimpleTemp((int)_colorTemperature),
            };
            
            if (await OnSetColorTemperature(info))
            {
                _colorTemperatureBack = colorTemperature;
            }
            else
            {
                ColorTemperature = _colorTemperatureBack;
            }
        }

        private async Task<bool> OnSetColorTemperature(ColorTemperatureData colorTemperatureData)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetColorTemperatureDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ColorTemperature);
            return await BatchOperation(SetSingleColorTemperature, colorTemperatureData, title, areaName, req => req?.ConfigInfo.ColorTemperature ?? false);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleColorTemperature(DeviceModel deviceModel, ColorTemperatureData colorTemperatureData)
        {
#if DEBUG
            NLogHelper.LogDebug($"设置色温值:{colorTemperatureData.Value}");
#endif
            var code = await DeviceControlRepositories.Instance.SetColorTemperature(deviceModel, colorTemperatureData);
            return (deviceModel, code);
        }
        private int ConvertUISimpleTemp(int data)
        {
            return data switch
            {
                0 => 4700,
                1 => 6500,
                2 => 9300,
                _ => 6500
            };
        }

        #endregion 色温

        #region 背光

        private bool _blackChecked = true;
        private bool _normalChecked = true;

        public bool BlackChecked
        {
            get => _blackChecked;
            set => SetProperty(ref _blackChecked, value);
        }

        public bool NormalChecked
        {
            get => _normalChecked;
            set => SetProperty(ref _normalChecked, value);
        }
        public ICommand BlackCommand => new DelegateCommand<object>(async (res) =>
        {
            var statusData = new ScreenStatusData();
            if (NormalChecked == true)
            {
                statusData.Status = StatusModel.OPEN.ToString().ToUpper();

            }
            else
            {
                statusData.Status = StatusModel.CLOSE.ToString().ToUpper();
            }
            await OnSetScreenState(statusData);

        }, _ => true);
        private async Task OnSetScreenState(ScreenStatusData statusData)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetScreenStateDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
            await BatchOperation(SetSingleScreenState, statusData, title, areaName);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleScreenState(DeviceModel deviceModel, ScreenStatusData statusData)
        {
            var code = await DeviceControlRepositories.Instance.SetScreenStatus(deviceModel, statusData);
            return (deviceModel, code);
        }

        #endregion 背光

        #region 驱动自动背光

        private bool _screenStateAutoState;
        public bool ScreenStateAutoState
        {
            get => _screenStateAutoState;
            set => SetProperty(ref _screenStateAutoState, value);
        }

        public ICommand SelectedAutoScreenState => new DelegateCommand<object>(async (result) =>
        {
            var mode = new ScreenStatusMode();
            if (ScreenStateAutoState.Equals(true))
            {
                mode.AdjustModel = AdjustModel.MANUALLY;
            }
            else
            {
                mode.AdjustModel = AdjustModel.AUTO;
            }

            // 设置成功后，更新值
            if (await OnSetScreenStateMode(mode))
            {
                ScreenStateAutoState = !ScreenStateAutoState;
            }
        }, _ => true);
         private async Task<bool> OnSetScreenStateMode(ScreenStatusMode mode)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetScreenStateDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
            return await BatchOperation<ScreenStatusMode>(SetSingleScreenStateMode, mode, title, areaName);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleScreenStateMode(DeviceModel deviceModel, ScreenStatusMode mode)
        {
            var code = await DeviceControlRepositories.Instance.SetScreenStateMode(deviceModel, mode);
            return (deviceModel, code);
        }
        #endregion 驱动自动背光

        #region 自动背光设置

        public ICommand AutoScreenSetCommand => new DelegateCommand<object>((res) =>
        {
            ScreenStateTimeSetView dialog = new ScreenStateTimeSetView();
            var viewModel = new GroupScreenStateTimeSetViewModel();
            dialog.DataContext = viewModel;
            viewModel.CloseAction = dialog.Close;            
            viewModel.ConfirmAction = async(screenStatusSolution) =>
            {
                if (screenStatusSolution != null)
                {
                    if (await OnSetTimingScreenState(screenStatusSolution))
                    {
                        ScreenStateAutoState = true;
                    }
                }
                else
                {
                    var modeInfo = new ScreenStatusMode { AdjustModel = AdjustModel.MANUALLY };
                    await OnSetScreenStateMode(modeInfo);
                }
            };

            dialog.ShowDialog();
        }, _ => true);

        private async Task<bool> OnSetTimingScreenState(ScreenStatusSolution brightSolution)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetScreenStateDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
            return await BatchOperation(OnSetSingleTimingScreenState, brightSolution, title, areaName);
        }

        private static async Task<(DeviceModel deviceModel, int errorCode)> OnSetSingleTimingScreenState(DeviceModel deviceModel, ScreenStatusSolution brightSolution)
        {
            var code = await DeviceControlRepositories.Instance.SetScreenStateSolution(deviceModel, brightSolution);
            return (deviceModel, code);
        }

        #endregion 自动背光设置

        #region 音量

        public double AudioValue
        {
            get => (int)_audioValue;
            set => SetProperty(ref _audioValue, (int)value);
        }

        public ICommand AudioChangeCommand => new DelegateCommand<object>(OnValueChangeCommand, _ => true);

        private double _audioValueBack = 0;
        private double _audioValue = 0;
        public void OnValueChangeCommand(object obj)
        {
            NLogHelper.LogDebug($"设置音量:{AudioValue}");
            _setVolumnValueDebouncer.Debounce(SetAudioValue, (int)AudioValue, true);
        }

        private readonly ActionDebouncer<int> _setVolumnValueDebouncer = new(TimeSpan.FromMilliseconds(400));

        private async void SetAudioValue(int audioValue, Action? action)
        {           
            AudioValue = audioValue;
            if (await OnSetVolume(audioValue))
            {
                _audioValueBack = _audioValue;
            }
            else
            {
                AudioValue = _audioValueBack;
            }
            action?.Invoke();
        }
        private async Task<bool> OnSetVolume(int volumeNum)
        {
            string areaName = ResourceDictionaryManager.GetResource(ResourceDefine.Control_SetVolumeDetail);
            string title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_Volume);
            return await BatchOperation(SetSingleVolume, volumeNum, title, areaName, req => req?.ConfigInfo.Voice ?? false);
        }
        private static async Task<(DeviceModel deviceModel, int errorCode)> SetSingleVolume(DeviceModel deviceModel, int volumeNum)
        {
            var code = await DeviceControlRepositories.Instance.SetVolume(deviceModel, volumeNum);
            return (deviceModel, code);
        }
        #endregion 音量
    }
}
