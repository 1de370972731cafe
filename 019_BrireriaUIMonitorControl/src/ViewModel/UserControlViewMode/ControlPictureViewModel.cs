/*
 * Drives the screen-control page for the selected device: brightness value and mode, colour
 * temperature, black-screen mode and on/off state, volume, and an adaptive video-source flag. Most
 * reads call a device service with a callback, wrap it in a TaskCompletionSource and race it
 * against a timeout, then write bindable properties and mark the section through a LoadType or an
 * ErrorUcvm. Slider edits for brightness, colour temperature and volume pass through 400 ms
 * debouncers before the set request goes out. A failed reply restores the last value the device
 * confirmed, and a successful one is published on MessageCenter as a pair of device serial and
 * whole-number value. OnUpdateDeviceModel must run for a device before the page shows its data,
 * because it registers the message and WebSocket subscriptions and starts AllReadBack, which
 * OnReadBack also uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Network;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.TrackingPoint.Models;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Log;
using Brireria.Bll.Device.Monitor;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.ScreenSource;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.ViewModel.Home;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

/// <summary>
/// Uses CurrnetDeviceModel, SetProperty, OnUpdateParentHandle and OnUnLoad from
/// AbsSettingControlViewModel. Device requests go through singleton services such as
/// BrightnessService.Instance, and every reply arrives in a callback rather than as a returned
/// value.
/// </summary>
public class ControlPictureViewModel: AbsSettingControlViewModel
{
    #region Feild

    /// <summary>
    /// Brightness shown on the slider, stored as a whole number by BrightnessValue. The
    /// parameterless SetBrightnessValue sends this field as it stands.
    /// </summary>
    private float _brightnessValue;
    /// <summary>
    /// True only while the brightness mode text is MANUALLY. Only the BrightnessModelStr setter
    /// assigns it.
    /// </summary>
    private bool _manualBriEnable = true;
    /// <summary>
    /// Held as text so it can be compared with CommonEnum.AdjustModel names. It stays MANUALLY
    /// until the device reports a mode or SetBriMode parses a new one.
    /// </summary>
    private string _brightnessModelStr = CommonEnum.AdjustModel.MANUALLY.ToString();
    /// <summary>
    /// Set in OnUpdateDeviceModel from the device's SupportPeriod flag, and collapsed when the
    /// device config is missing.
    /// </summary>
    private System.Windows.Visibility _brightnessModelAutoVisibility ;
    private bool _briControlEnable = true;
    /// <summary>
    /// Last brightness the device confirmed or returned on read-back. A failed set restores
    /// BrightnessValue to this value.
    /// </summary>
    private float _rollBACKbrightValue;
    /// <summary>
    /// Status holder for the brightness section. UpdateBrightnessValue switches it between success
    /// and fail.
    /// </summary>
    private ErrorUcvm _briErrorViewMode = new ErrorUcvm();
    private bool _isShowControlColorTemperatureView = true;
    /// <summary>
    /// Last confirmed colour temperature in UI units: a step of 0 to 2 in simple mode, the raw
    /// value in full mode. SetColorTemperatureValue sends nothing when the new value equals it.
    /// </summary>
    private float _rollBACKColorTValue;
    private float _colorTemperature;
    private double _minColorTemperature;
    /// <summary>
    /// Starting upper bound of the slider. SimpleVisibility resets it to 2 or 10000, and in full
    /// mode GetColorTempRange may replace it with the device range.
    /// </summary>
    private double _maxColorTemperature = 10000;
    /// <summary>
    /// Acts as state as well as layout: GetColorTempData, UpdateColorTemperature and
    /// GetColorTempRange test whether this is Visible to decide between step values and raw values.
    /// </summary>
    private System.Windows.Visibility _simpControlVisible;
    private System.Windows.Visibility _nomalControlVisible = System.Windows.Visibility.Collapsed;
    private ErrorUcvm _colorTempErrorViewMode = new ErrorUcvm();
    private ErrorUcvm _screenErrorViewMode = new ErrorUcvm();
    /// <summary>
    /// True when the device reports AUTO black-screen mode. SetScreenInfo reads it to choose the
    /// opposite mode to request.
    /// </summary>
    private bool _screenStateAutoState;
    private bool _screenStateManualEnable = true;
    /// <summary>
    /// Both radio flags start true. The first read of the screen state, whether it succeeds or
    /// fails, sets them to opposite values.
    /// </summary>
    private bool _blackChecked = true;
    private bool _normalChecked = true;
    /// <summary>
    /// GetBlackScreenState turns this off before a read, and only a successful UpdateBlackValue
    /// turns it back on.
    /// </summary>
    private bool _blackControlEnable = true;
    private bool _screenControlStateEnable = true;
    /// <summary>
    /// These command fields are filled on their first get and then reused. The read-back and audio
    /// commands further down build a new command object on every get.
    /// </summary>
    private ICommand? _brightnessModelSelectCommand;
    private ICommand? _valueChangeCommand;
    private ICommand? _modeCommand;
    private ICommand? _blackCommand;
    /// <summary>
    /// Each dialog's view and view model from its most recent opening. Each Show... method replaces
    /// the pair with new instances.
    /// </summary>
    private TimeBrightnessSetView _timeBrightnessView;
    private TimeBrightnessSetVM _timeBrightnessVM ;
    private ICommand? _timeBrightnessSetCommand;
    private ICommand? _autoBrightnessSetCommand;
    private ScreenStateTimeSetView _autoScreenStatusView;
    private ScreenStateTimeSetVM _autoScreenStatusVM;
    private ICommand? _autoScreenSetCommand;
    private BrightnessMappingTableView _environmentBrightView;
    private BrightnessMappingTableVM _environmentBrightVM;
    
    /// <summary>
    /// Brightness and colour temperature each get their own 400 ms debouncer. Each one is given a
    /// processing method that receives the value plus a callback, and that method runs the callback
    /// once the device has replied.
    /// </summary>
    private readonly ActionDebouncer<float> _brightDebouncer = new ActionDebouncer<float>(TimeSpan.FromMilliseconds(400), 0.0f);
    private readonly ActionDebouncer<float> _colorTempDebouncer = new ActionDebouncer<float>(TimeSpan.FromMilliseconds(400), 0.0f);
    #endregion

    #region property

    public float BrightnessValue
    {
        // The getter returns the whole part and the setter stores (int)value. The inequality test
        // runs on the raw float, so assigning 42.7 while 42 is stored writes 42.
        get => (int)_brightnessValue;
        set
        {
            if (_brightnessValue!=value)
            { 
                SetProperty(ref _brightnessValue, (int)value);
            }
        }
    }

    public bool ManualBriEnable
    {
        get => _manualBriEnable;
        set => SetProperty(ref _manualBriEnable, value);
    }

    public System.Windows.Visibility BrightnessModelAutoVisibility
    {
        get => _brightnessModelAutoVisibility;
        set => SetProperty(ref _brightnessModelAutoVisibility, value);
    }

    public string BrightnessModelStr
    {
        get => _brightnessModelStr;
        set
        {
            // Logs the old and new mode with the device serial before the value changes.
            NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 更新BrightnessModelStr：{_brightnessModelStr} => {value}");
            SetProperty(ref _brightnessModelStr, value);
            // The manual slider stays enabled only for the exact text MANUALLY. AUTO, or any other
            // mode name, disables it.
            ManualBriEnable = value==CommonEnum.AdjustModel.MANUALLY.ToString();
        }
    }

    public bool BriControlEnable
    {
        get => _briControlEnable;
        set => SetProperty(ref _briControlEnable, value);
    }

    public ErrorUcvm BriErrorViewMode
    {
        get => _briErrorViewMode;
        set => SetProperty(ref _briErrorViewMode, value);
    }

    public float RollBACKBrightValue
    {
        // CheckSetScreenBrightnessResult writes the field directly and can leave a fraction in it,
        // but this getter still returns the whole part.
        get => (int)_rollBACKbrightValue;
        set
        {
            if (_rollBACKbrightValue!=value)
            {
                SetProperty(ref _rollBACKbrightValue, (int)value);
            }
        }
    }

    public ICommand BrightnessModelSelectCommand
    {
        get
        {
            // The command parameter's text is handed to SetBriMode, which parses it as a
            // CommonEnum.AdjustModel name.
            return _brightnessModelSelectCommand ?? (_brightnessModelSelectCommand = new DelegateCommand<object>(async res =>
                    {
                        await OnBrightnessModelSelectAction(res);
                    },
                    arg => true));
        }
    }

    private async Task OnBrightnessModelSelectAction(object obj)
    {
        // A null parameter is ignored and shows no message. Any other value goes through ToString
        // and is then parsed.
        if (obj == null)
        {
            return;
        }
        await SetBriMode(obj.ToString() ?? string.Empty);
    }

    public ICommand ValueChangeCommand
    {
        get
        {
            // Ignores the parameter and sends the brightness already bound into _brightnessValue.
            return _valueChangeCommand ?? (_valueChangeCommand = new DelegateCommand<object>(BrightnessValueChanged,
                    arg => true));
        }
    }


    private void BrightnessValueChanged(object obj)
    {
        SetBrightnessValue();
    }
    public bool IsShowControlColorTemperatureView
    {
        get => _isShowControlColorTemperatureView;
        set
        {
            SetProperty(ref _isShowControlColorTemperatureView, value);
        }
    }
    public float ColorTemperature
    {
        // The value is truncated on both read and write, so 6499.9 is stored and shown as 6499.
        get => (int) _colorTemperature;
        set
        {
            SetProperty(ref _colorTemperature, (int) value, false);
        }
    }
    public double MinColorTemperature
    {
        // Both bounds are truncated like the value. The setters compare the raw double before
        // storing the truncated value.
        get => (int) _minColorTemperature;
        set
        {
            if (_minColorTemperature!=value) 
            {
          
                SetProperty(ref _minColorTemperature, (int) value);
            }
        }
    }

    public double MaxColorTemperature
    {
        get => (int) _maxColorTemperature;
        set
        {
            if (_maxColorTemperature!=value) 
            {
           
                SetProperty(ref _maxColorTemperature, (int) value);
            }
        }
    }

    
    public System.Windows.Visibility SimpControlVisible
    {
        get => _simpControlVisible;
        set
        {
            SetProperty(ref _simpControlVisible, value);
        }
    }

    public System.Windows.Visibility NomalControlVisible
    {
        get => _nomalControlVisible;
        set
        {
            SetProperty(ref _nomalControlVisible, value);
        }
    }


    public ErrorUcvm ColorTempErrorViewMode
    {
        get => _colorTempErrorViewMode;
        set =>SetProperty(ref _colorTempErrorViewMode, value);
    }

    public ErrorUcvm ScreenErrorViewMode
    {
        get => _screenErrorViewMode;
        set => SetProperty(ref _screenErrorViewMode, value);
    }

    public bool ScreenStateAutoState
    {
        get => _screenStateAutoState;
        set => SetProperty(ref _screenStateAutoState, value);
    }

    public bool ScreenStateManualEnable
    {
        get => _screenStateManualEnable;
        set
        {
            // A change to the manual flag is copied to ScreenControlStateEnable, so the two stay
            // equal whenever this setter is used.
            SetProperty(ref _screenStateManualEnable, value);
            ScreenControlStateEnable = value;
        }
    }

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

    public bool BlackControlEnable
    {
        get => _blackControlEnable;
        set => SetProperty(ref _blackControlEnable, value);
    }

    public bool ScreenControlStateEnable
    {
        get => _screenControlStateEnable;
        set => SetProperty(ref _screenControlStateEnable, value);
    }

    public ICommand ScreenStateModelSelectCommand
    {
        get {
            // Ignores the parameter. SetScreenInfo requests whichever mode is opposite to the
            // current ScreenStateAutoState.
            return _modeCommand ?? (_modeCommand = new DelegateCommand<object>(
                async result => {
                    await SetScreenInfo();
                }, arg => true));
        }
    }
    public ICommand BlackCommand
    {
        get {
            // Sends the current NormalChecked value as the screen on/off state, without reading
            // the parameter.
            return _blackCommand ?? (_blackCommand = new DelegateCommand<object>(SetBlackValueCommand, arg => true));
        }
    }
    public ICommand TimeBrightnessSetCommand
    {
        get {
            return _timeBrightnessSetCommand ?? (_timeBrightnessSetCommand = new DelegateCommand<object>(OnTimeBrightCommand, arg => true));
        }
    }
    public ICommand AutoBrightnessSetCommand
    {
        get {
            return _autoBrightnessSetCommand ?? (_autoBrightnessSetCommand = new DelegateCommand<object>(EnvironmentBrightnessCommand, arg => true));
        }
    }
    
    public ICommand AutoScreenSetCommand
    {
        get {
            return _autoScreenSetCommand ?? (_autoScreenSetCommand = new DelegateCommand<object>(AutoScreentCommand, arg => true));
        }
    }

    #endregion

    #region funciton
    
    public override string GetTitle()
    {
        // The page title comes from the resource dictionary under Control_ScreenControl.
        return ResourceDictionaryManager.GetResource("Control_ScreenControl");
    }

    public override async Task<bool> OnReadBack()
    {
        NLogHelper.LogInfo(LogModuleType.Debug, $"OnReadBack {CurrnetDeviceModel?.Sn}");
        
        // Quiet mode: a section that last ended in Error shows its loading indicator again, and
        // every other section reports failures only as a toast. The result is true only when all
        // five reads succeed.
        return await AllReadBack(false);
    }

    protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        // The apply button is hidden on every device change, because OnApply only returns false
        // and each control here sends its own request when changed.
        OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo()
        {
            IsShowApplyBtn = false,
        });
        
        if (deviceModel != null)
        {
            NLogHelper.LogInfo(LogModuleType.Debug, $"OnDeviceModelChanged {deviceModel.Sn}");
            
            // The WebSocket source-switch subscription is keyed by serial, topic and this
            // instance's guid, and the message subscriptions by topic and handler. Each one is
            // removed before it is added again.
            UnSubscribeSourceSwitch(deviceModel.Sn);
            SubscribeSourceSwitch(deviceModel.Sn);
            
            UnSubscribeDeviceValueChanged();
            SubscribeDeviceValueChanged();
        
            // ?? binds tighter than ?:, so a null config reads as false and collapses the auto
            // option.
            BrightnessModelAutoVisibility = deviceModel.SFConfig?.ConfigInfo.BrightConfig.SupportPeriod ?? false ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // This call is not awaited, so the device change returns at once. With the default
            // argument, every section shows Loading until its own replies arrive.
            AllReadBack();
        }
    }

    public override Task<bool> OnApply()
    {
        // There is nothing to apply in bulk here, so this always reports false.
        return Task.FromResult(false);
    }



    #region ReadBack

    /// <summary>
    /// One LoadType per section drives that section's loading, success or error indicator.
    /// </summary>
    private LoadType  _screenStateLoadType;
    public LoadType ScreenStateLoadType
    {
        get => _screenStateLoadType;
        set => SetProperty(ref _screenStateLoadType, value);
    }
    
    public ICommand ScreenStateReadBackCommand
    {
        get
        {
            // A new command is built on each get. The returned task is discarded, so a failure
            // shows only through ScreenStateLoadType.
            return new DelegateCommand<object>(
                res =>
                {
                    ScreenStateReadBackAsync();
                }, arg => true);
        }
    }
    
    /// <summary>
    /// 获取黑屏状态的模式与状态
    /// </summary>
    /// <returns></returns>
    private async Task<bool> ScreenStateReadBackAsync(bool isUpdateLoadType = true)
    {
        // When isUpdateLoadType is true, the section indicator tracks the read. When it is false,
        // the indicator stays untouched and a failure appears as a toast.
        if (isUpdateLoadType)
        {
            ScreenStateLoadType = LoadType.Loading;
        }

        // Mode and on/off state are requested at the same time. Each task already turns a
        // 30-second timeout into false.
        var task1 = GetBlackScreenState();
        var task2 = GetBlackScreenValue();
        var taskResults = await Task.WhenAll(new List<Task<bool>>(2) { task1, task2 });
        // One false among the results marks the whole section as failed.
        var isFail = taskResults.Any(r => !r);

        if (isUpdateLoadType)
        {
            ScreenStateLoadType = isFail ? LoadType.Error : LoadType.Success;
        }
        else
        {
            if (isFail)
            {
                // The toast names the section through the formatted Common_ReadBackFailed
                // resource.
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackFailed"), ResourceDictionaryManager.GetResource("Control_ScreenControl")), ResultType.Error);
            }
        }

        return !isFail;
    }
    
    private LoadType  _lightLoadType;
    public LoadType LightLoadType
    {
        get => _lightLoadType;
        set => SetProperty(ref _lightLoadType, value);
    }
    
    public ICommand LightReadBackCommand
    {
        get
        {
            // Same pattern as the screen-state command: a new command on each get and a discarded
            // task.
            return new DelegateCommand<object>(
                res =>
                {
                    LightReadBackAsync();
                }, arg => true);
        }
    }

    /// <summary>
    /// 获取亮度模式与具体值
    /// </summary>
    /// <returns></returns>
    private async Task<bool> LightReadBackAsync(bool isUpdateLoadType = true)
    {
        if (isUpdateLoadType)
        {
            LightLoadType = LoadType.Loading;
        }
        
        // GetBrightModel is started first, so its disabling of the brightness controls runs before
        // GetBrightValue can enable them again.
        var task1 = GetBrightModel();
        var task2 = GetBrightValue();
        var taskResults = await Task.WhenAll(new List<Task<bool>>(2) { task1, task2 });
        // The brightness section fails if either the mode read or the value read returns false.
        var isFail = taskResults.Any(r => !r);
        
        if (isUpdateLoadType)
        {
            LightLoadType = isFail ? LoadType.Error : LoadType.Success;
        }
        else
        {
            if (isFail)
            {
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackFailed"), ResourceDictionaryManager.GetResource("Control_Light")), ResultType.Error);
            }
        }
        
        return !isFail;
    }
    
    private LoadType  _colorTemperatureLoadType;
    public LoadType ColorTemperatureLoadType
    {
        get => _colorTemperatureLoadType;
        set => SetProperty(ref _colorTemperatureLoadType, value);
    }
    
    public ICommand ColorTemperatureReadBackCommand
    {
        get
        {
            // Builds a fresh command on each get and starts the colour temperature read without
            // awaiting it.
            return new DelegateCommand<object>(
                res =>
                {
                    ColorTemperatureReadBackAsync();
                }, arg => true);
        }
    }
    
    /// <summary>
    /// 获取色温值
    /// </summary>
    private async Task<bool> ColorTemperatureReadBackAsync(bool isUpdateLoadType = true)
    {
        if (isUpdateLoadType)
        {
            ColorTemperatureLoadType = LoadType.Loading;
        }
        
        // When the device has no colour temperature support, this returns true without any
        // request, so a hidden section counts as success.
        var res = await GetColorTemperatureData();
        
        if (isUpdateLoadType)
        {
            ColorTemperatureLoadType = res ? LoadType.Success : LoadType.Error;
        }
        else
        {
            if (!res)
            {
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackFailed"), ResourceDictionaryManager.GetResource("Control_ColorTemperature")), ResultType.Error);
            }
        }
        
        return res;
    }
    
    private LoadType  _volumeLoadType;
    public LoadType VolumeLoadType
    {
        get => _volumeLoadType;
        set => SetProperty(ref _volumeLoadType, value);
    }
    
    public ICommand VolumeReadBackCommand
    {
        get
        {
            // Builds a fresh command on each get and starts the volume read without awaiting it.
            return new DelegateCommand<object>(
                res =>
                {
                    VolumeReadBackAsync();
                }, arg => true);
        }
    }
    
    /// <summary>
    /// 获取音量值
    /// </summary>
    private async Task<bool> VolumeReadBackAsync(bool isUpdateLoadType = true)
    {
        if (isUpdateLoadType)
        {
            VolumeLoadType = LoadType.Loading;
        }
        
        // When the device has no voice support, this returns true without a request, so the
        // section counts as successful.
        var res = await GetAudioValue();

        if (isUpdateLoadType)
        {
            VolumeLoadType = res ? LoadType.Success : LoadType.Error;
        }
        else
        {
            if (!res)
            {
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackFailed"), ResourceDictionaryManager.GetResource("PlayControl_BaseAudioValue")), ResultType.Error);
            }
        }

        return res;
    }
    
    public async Task<bool> AllReadBack(bool isUpdateLoadType = true)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 回读全部声音与画面");
        
        // All five reads run at the same time. Example with isUpdateLoadType false: if
        // LightLoadType was Error, the light read gets true and shows Loading again, while a
        // section left at Success keeps its indicator and only toasts on failure.
        var allRes = await Task.WhenAll(new List<Task<bool>>  
        {
            ScreenStateReadBackAsync(isUpdateLoadType || ScreenStateLoadType == LoadType.Error),
            LightReadBackAsync(isUpdateLoadType || LightLoadType == LoadType.Error), 
            ColorTemperatureReadBackAsync(isUpdateLoadType || ColorTemperatureLoadType == LoadType.Error), 
            VolumeReadBackAsync(isUpdateLoadType || VolumeLoadType == LoadType.Error), 
            GetSwitchCustomVideoSourceMode()
        });

        // Any false makes the total false. An exception stored by one read's TrySetException is
        // rethrown by WhenAll instead.
        return !allRes.Any(r=>!r);
    }

    #endregion

    /// <summary>
    /// 亮度模式切换
    /// </summary>
    /// <param name="modeStr"></param>
    public async Task SetBriMode(string modeStr)
    {
        BrightnessMode mode = new BrightnessMode();

        // Enum.TryParse here is case-sensitive and also accepts numeric text. A string it cannot
        // parse produces the mode-set failure message and no request.
        if (Enum.TryParse(modeStr, out CommonEnum.AdjustModel result))
        {
            // The displayed mode changes before the device answers. SetBrightnessModel only shows
            // a message when the request fails.
            BrightnessModelStr = modeStr;
            mode.AdjustModel = result;
            await SetBrightnessModel(mode);
        }
        else
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_Brightness_mode_Set_fail"), ResultType.Error);
        }
        
    }

    public async Task<bool> JudgingAutoModel(Action confirmAction)
    {
        // Waits at most 2 seconds for the environment-brightness table. A non-empty SegmentList
        // gives true. Otherwise the result is false and the table editor opens with confirmAction
        // as its confirm handler. With no reply in time, WaitAsync ends in a cancellation
        // exception that reaches the caller.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        try
        {
            // Each service callback sets the source exactly once, through one of the two branches.
            var tcs = new TaskCompletionSource<bool>();
            BrightnessService.Instance.GetAutoAdjustSolution(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null && result.Data.SegmentList.Count > 0)
                {
                    tcs.SetResult(true);
                }
                else
                {
                    tcs.SetResult(false);
                    // The editor dialog is opened from inside the service callback, right after
                    // the source has been set to false.
                    ShowEnvironmentBrightnessView(confirmAction);
                }
            });
            return await tcs.Task.WaitAsync(cts.Token);
        }
        finally
        {
            cts.Dispose();
        }
      
    }
    
    public async Task<bool> JudgingTimeModel(Action confirmAction)
    {
        // Same 2-second pattern as JudgingAutoModel, but checks for at least one time-based
        // brightness condition and opens the timed-brightness dialog when there is none.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        try
        {
            var tcs = new TaskCompletionSource<bool>();
            BrightnessService.Instance.GetTimesAdjustSolution(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null && result.Data.Conditions.Count > 0)
                {
                    tcs.SetResult(true);
                }
                else
                {
                    tcs.SetResult(false);
                    ShowOnTimeBrightView(confirmAction);
                }
            });
            return await tcs.Task.WaitAsync(cts.Token);
        }
        finally
        {
            cts.Dispose();
        }
    }
    
    public async Task<bool> JudgingScreenTimeModel(Action confirmAction)
    {
        // Same pattern for timed screen on/off. A null result, a failed result, or an empty
        // Conditions list all lead to false and open the screen timing dialog.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        try
        {
            var tcs = new TaskCompletionSource<bool>();
            ScreenStatusService.Instance.GetTimingScreenState(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // Data is already known to be non-null here, so only the Conditions count
                    // decides between the two outcomes.
                    if (result.Data?.Conditions.Count > 0)
                    {
                        tcs.SetResult(true);
                        return;
                    }
                }
                tcs.SetResult(false);
                ShowAutoScreentView(confirmAction);
            });
            return await tcs.Task.WaitAsync(cts.Token);
        }
        finally
        {
            cts.Dispose();
        }
    }
    #region 亮度设置

    /// <summary>
    /// 调整亮度
    /// </summary>
    public void SetBrightnessValue()
    {
        // Sends the stored slider value, which is already a whole number.
        SetBrightnessValue(_brightnessValue);
    }

    public void SetBrightnessValue(float brightnessValue)
    {
        // The third argument is false only for a brightness of exactly 0. The debouncer later
        // calls ProcessNextBrightnessCommand with the value.
        _brightDebouncer.Debounce(ProcessNextBrightnessCommand, brightnessValue, brightnessValue != 0.0f);
    }
    private void ProcessNextBrightnessCommand(float brightnessValue, Action? callback = null)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"开始处理亮度值: {brightnessValue}");
        // The slider shows the value being sent before the device replies. A failed reply moves it
        // back.
        BrightnessValue = brightnessValue;
        BrightnessService.Instance.SetScreenBrightness(new BrightValue(brightnessValue), result =>
        {
            // The result is handled first, and the debouncer's callback runs only after that, once
            // the reply has arrived.
            CheckSetScreenBrightnessResult(result, brightnessValue);
            callback?.Invoke();
        });
    }
    
    private void CheckSetScreenBrightnessResult(ResultData<BrightValue>? result, float nextBrightnessValue)
    {
        // A null result skips every branch and falls through to the generic failure message at the
        // end.
        if (result != null)
        {
            if (result.IsSuccess)
            {
                // Written straight to the field without notification. The next failure rolls back
                // to this value.
                _rollBACKbrightValue = nextBrightnessValue;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                NLogHelper.LogDebug($"亮度设置成功: {nextBrightnessValue}");
                // The published value is truncated to an int, so 72.9 is sent out as 72, keyed by
                // the device serial.
                var data = new KeyValuePair<string,int>(CurrnetDeviceModel?.Sn, (int)nextBrightnessValue);
                MessageCenter.Instance.Publish("DEVICE_BRIGHTNESS_CHANGED", new MessageEventArgs("DEVICE_BRIGHTNESS_CHANGED", data));
                return;
            }else if(result.Code == 37)
            {
                BrightnessValue = _rollBACKbrightValue;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Lora_SyncTip"), ResultType.Error);
                NLogHelper.LogError($"亮度设置失败 Lora_SyncTip: {nextBrightnessValue}");
                return;
            }else if (result.Code == 17)
            {
                BrightnessValue = _rollBACKbrightValue;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenShotText_HDRTooltip"), ResultType.Error);
                NLogHelper.LogError($"亮度设置失败 ScreenShotText_HDRTooltip: {nextBrightnessValue}");
                return;
            }
        }
        
        // Every other failure lands here. Example: with 60 confirmed and 80 sent, a reply with
        // code 5 moves the slider back to 60.
        BrightnessValue = _rollBACKbrightValue;
        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_Brightness_Set_fail"), ResultType.Error);
        NLogHelper.LogError($"亮度设置失败: {nextBrightnessValue}");
    }
    
    #endregion

    #region 色温
    public async Task<bool> GetColorTemperatureData()
    {
        // The section's visibility follows the device config flag. Without a config the section is
        // hidden and the method succeeds without contacting the device.
        IsShowControlColorTemperatureView = CurrnetDeviceModel?.SFConfig?.ConfigInfo.ColorTemperature??false;

        if (!IsShowControlColorTemperatureView)
        {
            return true;
        }
        // The full slider is used only when the config exists and CscParameters.ColorTemperature
        // is true. A missing config or a false flag selects simple mode.
        if(DeviceInfoVerify())
        {
            if (CurrnetDeviceModel?.SFConfig?.ConfigInfo.CscParameters?.ColorTemperature == true)
            {
                SimpleVisibility(false);
            }
            else
            {
                SimpleVisibility(true);
            }
        }
        else
        {
            SimpleVisibility(true);
        }
        
        // SimpleVisibility has to run first, because the range callback and UpdateColorTemperature
        // both branch on _simpControlVisible.
        return await GetColorTempRange();
      
    }

    /// <summary>
    /// 表达是否成功
    /// </summary>
    /// <returns></returns>
    public async Task<bool> GetColorTempRange()
    {
        // Chains two requests, the range and then the current value through GetColorTemp. The bool
        // is true only if both succeed within their time limits.
        var tcs = new TaskCompletionSource<bool>();
        ColorTemperatureService.Instance.GetColorTemperatureRange(result =>
        {
            try
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        // The device range replaces the range set by SimpleVisibility just before
                        // it only in full mode. In simple mode the slider keeps spanning 0 to 2,
                        // because the stored value is a step.
                        if (_simpControlVisible != System.Windows.Visibility.Visible)
                        {
                            // In full mode the device range replaces the 0 to 10000 bounds set by
                            // SimpleVisibility.
                            MinColorTemperature = data.MinValue;
                            MaxColorTemperature = data.MaxValue;
                        }

                        // GetColorTemp has its own 30-second limit. A faulted task gives false,
                        // and otherwise its bool is passed through.
                        GetColorTemp().ContinueWith(getColorTempTask =>
                        {
                            if (getColorTempTask.IsFaulted)
                            {
                                tcs.TrySetResult(false);
                                return;
                            }
                            
                            tcs.TrySetResult(getColorTempTask.Result);
                        });
                    }
                    else
                    {
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

        });
        
        // On timeout this returns false. A callback that arrives later still updates the bounds
        // and value, but the caller already has false.
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        // Awaiting the finished source rethrows any exception stored by TrySetException.
        return await tcs.Task; 
    }
    
    
    public async Task<bool> GetColorTemp()
    {
        var tcs = new TaskCompletionSource<bool>();
        ColorTemperatureService.Instance.GetColorTemperature (result =>
        {
            try
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // A successful read passes the raw device value, and UpdateColorTemperature
                    // converts it when simple mode is active.
                    UpdateColorTemperature(true, result.Data.Value);
                    tcs.TrySetResult(true);
                }
                else
                {
                    // On failure only the section's status changes, and the slider keeps its
                    // current value.
                    UpdateColorTemperature(false);
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });
        
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        return await tcs.Task;
    }
    

    public void SetColorTemperatureValue(int colorTemp)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"开始处理色温值: {ColorTemperature} => {colorTemp};记录的色温值:{_rollBACKColorTValue}");
        
        // The slider shows the value at once. A request is queued only when it differs from the
        // last confirmed value. Example: in simple mode with step 1 confirmed, choosing step 1
        // again sends nothing.
        ColorTemperature = colorTemp;
        if (_rollBACKColorTValue != colorTemp)
        {
            // Colour temperature always passes false as the debouncer's third argument.
            _colorTempDebouncer.Debounce(SetColorTemperatureImpl, colorTemp, false);
        }
    }

    private void SetColorTemperatureImpl(float colorTemperature, Action? action)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"开始处理色温值: {colorTemperature}");
        // The value sent is read from the current field through GetColorTempData, which turns a
        // simple-mode step back into a device value (step 2 becomes 9300). The colorTemperature
        // argument only becomes the new rollback value.
        ColorTemperatureData data = new ColorTemperatureData {Value = GetColorTempData()};
        
        ColorTemperatureService.Instance.SetColorTemperature(data, result =>
        {
            if (result != null && result.IsSuccess)
            {
                _rollBACKColorTValue = colorTemperature;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                // The published value is the device value that was sent, not the UI step. Example:
                // step 0 is published as 4700.
                var resData = new KeyValuePair<string,int>(CurrnetDeviceModel?.Sn, data.Value);
                MessageCenter.Instance.Publish("DEVICE_COLORTEMPERATURE_CHANGED",new MessageEventArgs("DEVICE_COLORTEMPERATURE_CHANGED", resData));
            }
            else
            {
                // On a failed or null reply, the slider goes back to the last confirmed value in
                // UI units.
                ColorTemperature = _rollBACKColorTValue;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
            }
            // The debouncer callback runs after either branch.
            action?.Invoke();
        });
    }

    #endregion
    #region 黑屏控制

    /// <summary>
    /// 表达状态成功不成功
    /// </summary>
    /// <returns></returns>
    public async Task<bool> GetBlackScreenState()
    {
        // The black-screen controls stay disabled and the status shows working until
        // UpdateBlackValue succeeds.
        BlackControlEnable = false;
        ScreenErrorViewMode.SetWorking();
        return await GetBlackScreenModel();
    }

    private async Task<bool> GetBrightModel()
    {
        // Brightness controls are disabled here and are enabled again only by a successful
        // GetBrightValue. The mode read alone never enables them.
        BriControlEnable = false;
        var tcs = new TaskCompletionSource<bool>();
        BrightnessService.Instance.GetModel(result =>
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 获取亮度模式;msg:{result?.Message}");
            try
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        UpdateBrightModel(true, data);
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        UpdateBrightModel(false);
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    UpdateBrightModel(false);
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });
        
        // Same 30-second race as the other reads: a timeout returns false without cancelling the
        // request.
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        return await tcs.Task; 
    }

    private void UpdateBrightModel(bool isSuccess,BrightnessMode? mode = null)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 更新亮度模式：{BrightnessModelStr}=>{mode?.AdjustModel} ;isSuccess:{isSuccess}");
        
        // On failure the mode text keeps its old value, and only the log line records the attempt.
        if (isSuccess)
        {
            BrightnessModelStr = mode?.AdjustModel.ToString()??String.Empty;
        }
       
    }

    private async Task<bool> GetBrightValue()
    {
        var tcs = new TaskCompletionSource<bool>();
        BrightnessService.Instance.GetScreenBrightness(result =>
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 获取亮度，msg:{result?.Message}");
            try
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        // Ratio is the brightness value the device returned, and it goes through
                        // the same truncating setters as user input.
                        UpdateBrightnessValue(true, data.Ratio);
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        UpdateBrightnessValue(false);
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    UpdateBrightnessValue(false);
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });

        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        return await tcs.Task;
    }
    
    /// <summary>
    /// The default of 50 is used on failure: the slider shows 50, stays disabled, and 50 becomes
    /// the rollback value. Example: a null reply leaves BrightnessValue at 50 with BriControlEnable
    /// false.
    /// </summary>
    private void UpdateBrightnessValue(bool isSuccess, float value = (float) 50)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 更新亮度：{BrightnessValue} => {value} ;isSuccess:{isSuccess}");
        
        if (isSuccess)
        {
            BriErrorViewMode.SetSuccess();
            BrightnessValue = value;
            BriControlEnable = true;
            RollBACKBrightValue = value;
        }
        else
        {
            BriErrorViewMode.SetFail();
            BrightnessValue = value;
            BriControlEnable = false;
            RollBACKBrightValue = value;
        }
    }
    
    private async Task SetBrightnessModel(BrightnessMode model )
    {
        // The mode request is sent without waiting for its reply. The callback only shows a
        // success or failure message.
        BrightnessService.Instance.SetModel(model, result =>
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 设置亮度模式：{model?.AdjustModel} ;msg:{result?.Message}");
            
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    return;
                }
                else if(result.Code == 37)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Lora_SyncTip"), ResultType.Error);
                    return;
                }
            }
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Brightness_SetMode_Fail"), ResultType.Error);
        });

        // For MANUALLY, the brightness is read right after the request is sent, not from inside
        // the request's callback.
        if (model.AdjustModel == CommonEnum.AdjustModel.MANUALLY)
        {
            NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 设置亮度模式，手动模式主动获取亮度");
            await GetBrightValue();
        }
    }
    
    /// <summary>
    /// 更新色温值
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="data"></param>
    private void UpdateColorTemperature(bool isSuccess, int data = 6500)
    {
        NLogHelper.LogInfo(LogModuleType.UI, $"{CurrnetDeviceModel?.Sn} 更新色温：{ColorTemperature} => {data} ;isSuccess:{isSuccess}");
        
        // The default of 6500 only matters on success, and every success call passes a value. On
        // failure only the status changes.
        if (isSuccess)
        {
            ColorTempErrorViewMode.SetSuccess();
            //服务器返回4700 ，6500 ，9300  服务器更详细，UI只展示3中 所以需要转换一下
            //将服务器值转为UI 值
            
            if (_simpControlVisible == System.Windows.Visibility.Visible)
            {
                // In simple mode the device value becomes a step, and the rollback value is kept
                // as that step. Example: 9300 becomes 2.
                ColorTemperature = ConvertSimpleTempUI(data);
                _rollBACKColorTValue = ColorTemperature;
            }
            else
            {
                ColorTemperature = data;
                _rollBACKColorTValue = ColorTemperature;
            }
        }
        else
        {
            ColorTempErrorViewMode.SetFail();
        }
    }

    #region 色温转换，适配详细色温与简单色温所需要的转换方法

    /// <summary>
    /// Any value other than the three listed becomes step 1. Example: 5000 shows as the middle step
    /// and is sent back as 6500.
    /// </summary>
    private int ConvertSimpleTempUI(int data)
    {
        switch (data)
        {
            case 4700:return 0;
            case 6500:return 1;
            case 9300:return 2;
            default:return 1;
        }
    }
    
    /// <summary>
    /// A step outside 0 to 2 is sent as 6500.
    /// </summary>
    private int ConvertUISimpleTemp(int data)
    {
        switch (data)
        {
            case 0:return 4700;
            case 1:return 6500;
            case 2:return 9300;
            default:return 6500;
        }
    }
    
    /// <summary>
    /// Reads the backing field, which already holds a whole number. In simple mode it is treated as
    /// a step and converted before sending.
    /// </summary>
    private int GetColorTempData()
    {
        if (_simpControlVisible == System.Windows.Visibility.Visible)
        {
            return ConvertUISimpleTemp((int)_colorTemperature);
        }
        else
        {
            return (int)_colorTemperature;
        }
    }

    #endregion
    
    private void SimpleVisibility(bool isShow)
    {
        // Sets both the mode and the slider bounds: 0 to 2 for the three steps, 0 to 10000 for the
        // full slider. In full mode GetColorTempRange may then narrow those bounds.
        if (isShow)
        {
            SimpControlVisible = System.Windows.Visibility.Visible;
            MinColorTemperature = 0;
            MaxColorTemperature = 2;  
            NomalControlVisible = System.Windows.Visibility.Collapsed;
        }
        else
        {
            SimpControlVisible = System.Windows.Visibility.Collapsed;
            MinColorTemperature = 0;
            MaxColorTemperature = 10000;  
            NomalControlVisible = System.Windows.Visibility.Visible;
        }
    }
    
    private bool DeviceInfoVerify()
    {
        // True when both the device config and its ConfigInfo are present.
        if (CurrnetDeviceModel?.SFConfig !=null && CurrnetDeviceModel.SFConfig.ConfigInfo!=null)
        {
            return true;
        }
        return false;
    }
    #endregion
    #region 黑屏控制
    private void SetBlackValueCommand(object obj)
    {
        // The parameter is ignored. The state to send comes from NormalChecked.
        SetBlackScreenValue();
    }
    
    #region 黑屏状态控制

    private async Task<bool> GetBlackScreenModel()
    {
        var tcs = new TaskCompletionSource<bool>();
        // Same callback and 30-second timeout pattern as the brightness reads, applied to the
        // black-screen mode.
        ScreenStatusService.Instance.GetModel(result =>
        {
            try
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        UpdateBlackScreenModel(true,data.AdjustModel);
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        UpdateBlackScreenModel(false);
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    UpdateBlackScreenModel(false);
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });

        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        return await tcs.Task;
    }

    private void UpdateBlackScreenModel(bool isSuccess,CommonEnum.AdjustModel mode = CommonEnum.AdjustModel.MANUALLY)
    {
        if (isSuccess)
        {
            // MANUALLY also enables the manual controls. AUTO only sets the auto flag and leaves
            // ScreenStateManualEnable as it was. Any other mode clears the auto flag.
            switch (mode)
            {
                case CommonEnum.AdjustModel.MANUALLY:
                    ScreenStateManualEnable = true;
                    ScreenStateAutoState = false;
                    break;
                case CommonEnum.AdjustModel.AUTO:
                    ScreenStateAutoState = true;
                    break;
                default:
                    ScreenStateAutoState = false;
                    break;
            }
        }
        else
        {
            // A failed mode read only marks the screen section as failed, and the mode flags keep
            // their values.
            ScreenErrorViewMode.SetFail();
        }
    }
    #endregion

    #region 黑屏值控制

    private async Task<bool> GetBlackScreenValue()
    {
        var tcs = new TaskCompletionSource<bool>();
        // Reads whether the screen is on, using the same timeout pattern.
        ScreenStatusService.Instance.GetScreenState(result =>
        {
            try
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        UpdateBlackValue(true,data.Status);
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        UpdateBlackValue(false);
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    UpdateBlackValue(false);
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });
        
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            return false;
        }
        
        return await tcs.Task;
    }
    
    private void UpdateBlackValue(bool isSuccess,string value = "")
    {
        if (isSuccess)
        {
            ScreenErrorViewMode.SetSuccess();
            // On success, Normal is checked only for the exact uppercase text OPEN. Any other
            // text, such as CLOSE, checks Black.
            NormalChecked = value == CommonEnum.StatusModel.OPEN.ToString().ToUpper() ? true : false;
            BlackChecked = !NormalChecked;
            BlackControlEnable = true;
        }
        else
        {
            ScreenErrorViewMode.SetFail();
            // Every failure call here passes the default empty string, so BlackChecked becomes
            // false and NormalChecked true, with the control disabled.
            BlackChecked = value == CommonEnum.StatusModel.OPEN.ToString().ToUpper() ? true : false;
            NormalChecked = !BlackChecked;
            BlackControlEnable = false;
        }
    }
    #endregion

    private async Task SetScreenInfo()
    {
        ScreenStatusMode mode = new ScreenStatusMode();

        // A toggle: if the device is in auto mode now, MANUALLY is requested, and otherwise AUTO.
        if (ScreenStateAutoState)
        {
            mode.AdjustModel = CommonEnum.AdjustModel.MANUALLY;
        }
        else
        {
            mode.AdjustModel = CommonEnum.AdjustModel.AUTO;
        }
        await SetBlackScreenModel(mode);
    }
    
    private async Task SetBlackScreenModel(ScreenStatusMode model)
    {
        ScreenStatusService.Instance.SetModel(model, result =>
        {
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    // The auto flag changes only after the device accepts the new mode.
                    ScreenStateAutoState = model.AdjustModel == CommonEnum.AdjustModel.AUTO;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
            }
        });
        
        // For MANUALLY, the on/off state is read right after the request is sent, not from its
        // callback.
        if (model.AdjustModel == CommonEnum.AdjustModel.MANUALLY)
        {
            await  GetBlackScreenValue();
        }
    }

    private void SetBlackScreenValue()
    {
        ScreenStatusData data = new ScreenStatusData();
        // OPEN and CLOSE are uppercased to match the text UpdateBlackValue compares against.
        if (NormalChecked)
        {
            data.Status = CommonEnum.StatusModel.OPEN.ToString().ToUpper();
        }
        else
        {
            data.Status = CommonEnum.StatusModel.CLOSE.ToString().ToUpper();
        }
        ScreenStatusService.Instance.SetScreenState(data, result =>
        {
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
            }
        });
    }
    #endregion
    #endregion
    #region 定时功能
    
    private void OnTimeBrightCommand(object obj)
    {
        // Opened from the command without a confirm action, so the view keeps its own
        // ConfirmAction.
        ShowOnTimeBrightView();
    }

    private void ShowOnTimeBrightView(Action? confirmAction = null)
    {
        // A new dialog and view model are built on every call. A non-null confirmAction replaces
        // the view's ConfirmAction, and the view model loads its data before ShowDialog.
        _timeBrightnessView = new TimeBrightnessSetView();
        if (confirmAction != null)
        {
            _timeBrightnessView.ConfirmAction = confirmAction;
        }
        _timeBrightnessVM = (TimeBrightnessSetVM)_timeBrightnessView.DataContext;
        _timeBrightnessVM.LoadData();
        _timeBrightnessView.ShowDialog();
    }
    private void EnvironmentBrightnessCommand(object obj)
    {
        ShowEnvironmentBrightnessView();
    }

    private void ShowEnvironmentBrightnessView(Action? confirmAction = null)
    {
        // Same sequence for the environment-brightness table dialog.
        _environmentBrightView = new BrightnessMappingTableView();
        if (confirmAction != null)
        {
            _environmentBrightView.ConfirmAction = confirmAction;
        }
        _environmentBrightVM = (BrightnessMappingTableVM)_environmentBrightView.DataContext;
        _environmentBrightVM.LoadData();
        _environmentBrightView.ShowDialog();
    }

    private void AutoScreentCommand(object obj)
    {
        // Confirming the screen timing dialog opened from here only sets the local auto flag, and
        // sends no mode request.
        ShowAutoScreentView(()=>
        {
            ScreenStateAutoState = true;
        });
    }

    private void ShowAutoScreentView(Action? confirmAction = null)
    {
        // Same sequence for the screen timing dialog.
        _autoScreenStatusView = new ScreenStateTimeSetView();
        if (confirmAction != null)
        {
            _autoScreenStatusView.ConfirmAction = confirmAction;
        }
        _autoScreenStatusVM = (ScreenStateTimeSetVM)_autoScreenStatusView.DataContext;
        _autoScreenStatusVM.LoadData();
        _autoScreenStatusView.ShowDialog();
    }
    #endregion
    
    #region 音频
    
    /// <summary>
    /// Holds the volume support flag, the shown volume and the last confirmed volume. A failed set
    /// restores the shown volume from the confirmed one.
    /// </summary>
    private bool _isSupportVolume;
    private double _audioValue;
    private double _audioValueBack;
    public bool IsSupportVolume
    {
        get => _isSupportVolume;
        set => SetProperty(ref _isSupportVolume, value);
    }
    
    public double AudioValue
    {
        // Both volume values are truncated to whole numbers on read and write.
        get => (int)_audioValue;
        set => SetProperty(ref _audioValue, (int)value);
    }
    public double AudioValueBack
    {
        get => (int)_audioValueBack;
        set => SetProperty(ref _audioValueBack, (int)value);
    }
    public ICommand AudioChangeCommand
    {
        get
        {
            // A new command is built on each get. Its parameter is ignored in favour of the bound
            // AudioValue.
            return new DelegateCommand<object>(OnValueChangeCommand,
                arg => true);
        }
    }

    public void OnValueChangeCommand(object obj)
    {
        NLogHelper.LogDebug($"设置音量:{AudioValue}");
        // Sends the current whole-number volume through its own 400 ms debouncer with the third
        // argument set to true.
        _setVolumnValueDebouncer.Debounce(SetAudioValue, (int)AudioValue, true);
    }
    
    /// <summary>
    /// Declared after its first use in the source, but as an instance field initializer it is set
    /// before any method can run.
    /// </summary>
    private readonly ActionDebouncer<int> _setVolumnValueDebouncer = new ActionDebouncer<int>(TimeSpan.FromMilliseconds(400), -1);

    private async Task<bool> GetAudioValue()
    {
        // Without voice support, the section counts as successful and no request is made.
        IsSupportVolume = CurrnetDeviceModel?.SFConfig?.ConfigInfo.Voice ?? false;
        NLogHelper.LogDebug($"{CurrnetDeviceModel?.Sn}是否支持音量:{IsSupportVolume}");
        if (IsSupportVolume == false)
        {
            return true;
        }
       
        var tcs = new TaskCompletionSource<bool>();
        PlayControlService.Instance.GetVolume( result =>
        {
            try
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        NLogHelper.LogDebug($"获取音量成功:{data.Ratio}");
                        // Both values are set from the read, so later rollbacks start from the
                        // device's volume.
                        AudioValue = AudioValueBack = (int)data.Ratio;
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        NLogHelper.LogDebug($"获取音量失败:");
                        // On failure the shown volume drops to 0 while AudioValueBack keeps its
                        // earlier value.
                        AudioValue = 0;
                        tcs.TrySetResult(false);
                    }
                }
                else
                {
                    NLogHelper.LogDebug($"获取音量失败:");
                    AudioValue = 0;
                    tcs.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });
        
        // Same 30-second race as the other reads.
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        
        var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
        
        if (completedTask == timeoutTask)
        {
            ColorTempErrorViewMode.SetFail();
            return false;
        }
        
        return await tcs.Task;
    }

    private void SetAudioValue(int audioValue, Action? action)
    {
        AudioValue = audioValue;
        PlayControlService.Instance.SetVolume(audioValue, result =>
        {
            // The debouncer callback runs first, before the reply is checked.
            action?.Invoke();
            string message = ResourceDictionaryManager.GetResource("Volume_SetFail");
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    // The confirmed volume is written to the field directly, without notification.
                    _audioValueBack = _audioValue;
                    var data = new KeyValuePair<string, int>(CurrnetDeviceModel?.Sn, (int)_audioValue);
                    MessageCenter.Instance.Publish("DEVICE_AUDIO_CHANGED", new MessageEventArgs("DEVICE_AUDIO_CHANGED", data));
                    return;
                }
                else if (result.Code == 37)
                {
                    // Result code 37 swaps the failure message for the one stored under
                    // Lora_SyncTip.
                    message = ResourceDictionaryManager.GetResource("Lora_SyncTip");
                }
            }

            // Every failure restores the last confirmed volume. Example: with 30 confirmed, a
            // failed attempt to set 45 shows 30 again.
            AudioValue = _audioValueBack;
            ResultBox.Instance.ShowResult(message, ResultType.Error);
        });
    }
    
    #endregion
    #region 同步数据
    private void SubscribeDeviceValueChanged()
    {
        // Listens on topics ending in _SCREENSHOT, which carry the same serial-and-value pair that
        // this page publishes.
        MessageCenter.Instance.Subscribe("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT", DeviceBrightnessChanged,
            false);
        MessageCenter.Instance.Subscribe("DEVICE_AUDIO_CHANGED_SCREENSHOT", DeviceAudioChanged, false);
        MessageCenter.Instance.Subscribe("DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT", DeviceColortemperatureChanged, false);
    }

    private void UnSubscribeDeviceValueChanged()
    {
        MessageCenter.Instance.Unsubscribe("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT", DeviceBrightnessChanged);
        MessageCenter.Instance.Unsubscribe("DEVICE_AUDIO_CHANGED_SCREENSHOT", DeviceAudioChanged);
        MessageCenter.Instance.Unsubscribe("DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT", DeviceColortemperatureChanged);
    }

    private void DeviceBrightnessChanged(object data, MessageEventArgs message)
    {
        // Payloads of any other type, or for another device serial, are ignored.
        if (message.Data is KeyValuePair<string, int> messageData)
        {
            if (messageData.Key == CurrnetDeviceModel?.Sn)
            {
                // Updates only the shown brightness. The rollback value stays unchanged.
                BrightnessValue = messageData.Value;
            }
        }
    }
    
    private void DeviceAudioChanged(object data, MessageEventArgs message)
    {
        if (message.Data is KeyValuePair<string, int> messageData)
        {
            if (messageData.Key == CurrnetDeviceModel?.Sn)
            {
                AudioValue = messageData.Value;
            }
        }
    }
    
    private void DeviceColortemperatureChanged(object data, MessageEventArgs message)
    {
        if (message.Data is KeyValuePair<string, int> messageData)
        {
            if (messageData.Key == CurrnetDeviceModel?.Sn)
            {
                // Goes through the same path as a read, so in simple mode the incoming value is
                // turned into a step and becomes the rollback value.
                UpdateColorTemperature(true,messageData.Value);
            }
        }
    }
    #endregion
    
    public override void OnUnLoad()
    {
        base.OnUnLoad();
        // Removes only the source-switch subscription for the current device.
        if (CurrnetDeviceModel != null)
        {
            UnSubscribeSourceSwitch(CurrnetDeviceModel.Sn);
        }
    }
    
    /// <summary>
    /// 用于取消订阅使用
    /// </summary>
    private readonly string _currentGuid = Guid.NewGuid().ToString();
    
    /// <summary>
    /// 取消订阅无源切换变更消息
    /// </summary>
    /// <param name="sn"></param>
    private void UnSubscribeSourceSwitch(string sn)
    {
        // Removal is keyed by serial, topic and this instance's guid, so other subscribers to the
        // same device and topic are not affected.
        BatchDeviceWebSocketService.Instance.UnSubscribeForDevice(sn,MessageTopic.source_switch_step,_currentGuid);
    }

    /// <summary>
    /// 订阅无源切换变更
    /// </summary>
    /// <param name="sn"></param>
    private void SubscribeSourceSwitch(string sn)
    {
        BatchDeviceWebSocketService.Instance.SubscribeForDevice(sn, MessageTopic.source_switch_step, false,
            (topic,resultSn, result) =>
            {
                // The handler checks the topic name and serial itself before it decodes anything.
                if (topic== MessageTopic.source_switch_step.ToString() && resultSn.Equals(sn))
                {
                    // The payload bytes are UTF-8 JSON. A message that yields no data object is
                    // ignored.
                    var dataStr = Encoding.UTF8.GetString(result.Span);
                    var data = iJsonConvert.DeserializeObject<WSMessage<WSSourceSwitchStep>>(dataStr)?.data;
                    // Only the AfterSwitch step with an internal source has an effect here, and
                    // that effect is checking Normal.
                    if (data != null && data.Step == SourceSwitchStep.AfterSwitch)
                    {
                        if (data.Data != null && data.Data.IsInternalSource == true)
                        {
                            NormalChecked = true;
                        }
                    }
                }
            },_currentGuid);
    }

    #region 适配模式
    
    private bool _isdaptiveMode = false;

    public bool IsAdaptiveMode
    {
        get => _isdaptiveMode; 
        set => SetProperty(ref _isdaptiveMode , value);
    }

    private async Task<bool> GetSwitchCustomVideoSourceMode()
    {
        NLogHelper.LogDebug(LogModuleType.Debug, $"GetSwitchCustomVideoSourceMode start");
        // Devices whose config does not enable custom video-source mode switching get false and
        // count as successful, with no request.
        if(CurrnetDeviceModel?.SFConfig?.ConfigInfo.Resolution.CustomVideoSourceModeSwitching != true)
        {
            IsAdaptiveMode = false;
            return true;
        }
        var res = await VideoSourceService.Instance.GetVideoSouthModeAsync();
        // Adaptive mode is on only when the returned Data equals 2. It is set from Data even when
        // IsSuccess is false.
        IsAdaptiveMode = res.Data == 2;
        return res.IsSuccess;
    }
    #endregion
}
