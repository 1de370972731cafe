/*
 * A view model for one device's screenshot page. When a device is chosen in the tree, it resets
 * the device list to that device and refreshes the page info and screenshot. It then reads
 * brightness, plus volume and video-source mode when the device config allows them, and caps the
 * two callback-based reads at 30 seconds each. One slider writes either volume or brightness, and
 * a color-temperature selector writes color temperature; every write goes through a 400 ms
 * debouncer. On success the confirmed value is stored and a "_SCREENSHOT" message carrying the
 * device serial is published; on failure the control goes back to the last confirmed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Base.MessageCenter;
using Brireria.Base.Log;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Bll.Device.Control;
using brireria.Core.Device.Model.Device;
using Help = Brireria.Base.Utils.Helper.ResourceDictionaryManager;
using Brireria.Bll.Model.Device;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Protocol;


namespace Brireria.UI.Common.ViewModel.Child 
{
    public class SingleScreenShotViewModel : ScreenShotViewModel
    {

        public SingleScreenShotViewModel():base(true)
        {
        }
        /// <summary>
        /// The base handler runs first, then adaptive mode is cleared. For a device item, the
        /// device is added to _deviceModels right after Clear(). This is the only place in this
        /// class that adds to _deviceModels, and the setters read _deviceModels[0] when they
        /// publish. Because the method is async void, the caller does not wait for the device
        /// reads, and the final log line runs only after they finish or time out.
        /// </summary>
        protected override async void OnTreeItemSelectChanged(TreeItemModel model)
        {
            NLogHelper.LogInfo(LogModuleType.Home, $"开始切换截图 {GetHashCode()}");
            base.OnTreeItemSelectChanged(model);
            IsAdaptiveMode = false;

            if (model is TreeDeviceItemModel item )
            {    
                NLogHelper.LogInfo(LogModuleType.Home, $"选中设备 {item.DeviceModel.Sn} {GetHashCode()}");

                Clear();
                _deviceModels.Add(item.DeviceModel);
                

                // Page info and the screenshot request start before the device values are read, so
                // the screenshot does not wait on the 30-second reads.
                UpdatePageInfo();
                OnGetScreenShot();
                await LoadSingleDeviceInfo(item.DeviceModel);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Home, $"其他类型，理论不应该出现 {model} {GetHashCode()}");
            }
            NLogHelper.LogInfo(LogModuleType.Home, $"完成截图切换 {GetHashCode()}");
        }

        /// <summary>
        /// IsOnLoaded is cleared before base unloading. The handlers are then unsubscribed, so
        /// incoming device-change messages stop updating the stored values.
        /// </summary>
        public override void OnUnLoad()
        {
            IsOnLoaded = false;
            base.OnUnLoad();
            NLogHelper.LogInfo(LogModuleType.Home, $"{GetHashCode()} OnUnLoad");
            UnSubscribeDeviceValueChanged();
        }

        /// <summary>
        /// Returns an empty array without subscribing when SFConfig is null. Otherwise it
        /// resubscribes and runs the reads concurrently. Results come back in the order the tasks
        /// were added: brightness first, then audio, then video-source mode. For example, with
        /// Voice true and CustomVideoSourceModeSwitching false, the result is [brightness, audio].
        /// </summary>
        private async Task<bool[]> LoadSingleDeviceInfo(DeviceModel deviceModel)
        {
            if (deviceModel.SFConfig == null)
            {
                NLogHelper.LogInfo(LogModuleType.Device, "LoadSingleDeviceInfo " + deviceModel.Sn + " SFConfig is null");
                return Array.Empty<bool>();
            }
            // Unsubscribing before subscribing keeps repeated selections from stacking handler
            // registrations.
            UnSubscribeDeviceValueChanged();
            SubscribeDeviceValueChanged();

            // This flag is set to false just before the checks below, so the color-temperature
            // read is never added to the task list in this method.
            IsSupportColorTemperature = false;
            IsSupportAudio = deviceModel.SFConfig.ConfigInfo.Voice;

            var tasks = new List<Task<bool>>();

            tasks.Add(GetBrightnessValue());

            if (IsSupportColorTemperature) tasks.Add(GetColorTemperatureValue());
            if (IsSupportAudio) tasks.Add(GetAudioValue());
            if (deviceModel.SFConfig.ConfigInfo.Resolution.CustomVideoSourceModeSwitching) tasks.Add(GetSwitchCustomVideoSourceMode());

            return await Task.WhenAll(tasks);
        }


        #region 滑块
        /// <summary>
        /// One slider value is shared by volume and brightness. IsSetVolume decides which setting
        /// it writes. Failed writes reset the slider to the last confirmed value.
        /// </summary>
        private int _sliderValue = 50;
        public int SliderValue
        {
            get => _sliderValue;
            set => SetProperty(ref _sliderValue, value);
        }

        public bool IsSetVolume { get; set; }

        /// <summary>
        /// Sends the current SliderValue to the debounced volume setter or brightness setter,
        /// depending on IsSetVolume.
        /// </summary>
        public void SetSliderValue()
        {
            if (IsSetVolume)
            {
                SetVolume();
            }
            else
            {
                SetBrightness();
            }
        }
        #endregion

        #region 色温 


        private bool _isSupportColorTemperature;
        public bool IsSupportColorTemperature
        {
            get => _isSupportColorTemperature;
            set => SetProperty(ref _isSupportColorTemperature, value);
        }


        private bool _isColorTemperature;

        public bool IsColorTemperature
        {
            get => _isColorTemperature;
            set => SetProperty(ref _isColorTemperature, value);
        }


        private float _colorTemperature;

        /// <summary>
        /// The getter and setter both truncate to int, so the value holds a UI index such as 0, 1
        /// or 2. For example, setting 1.7 stores 1.
        /// </summary>
        public float ColorTemperature
        {
            get => (int)_colorTemperature;
            set => SetProperty(ref _colorTemperature, (int)value);
        }
        /// <summary>
        /// Debouncer for color-temperature writes with a 400 ms window. Each implementation it
        /// calls gets an Action, which it invokes once the device reply has been handled.
        /// </summary>
        private readonly ActionDebouncer<float> _colorTempDebouncer = new ActionDebouncer<float>(TimeSpan.FromMilliseconds(400), 0);


        /// <summary>
        /// The last confirmed color-temperature index, defaulting to 1. A failed write uses it to
        /// restore ColorTemperature.
        /// </summary>
        public float ColorTemperatureValue { get; set; } = 1;

        
        /// <summary>
        /// Bridges the callback API to a Task through a TaskCompletionSource and races it against a
        /// 30-second delay. On timeout it returns false, but a late callback can still overwrite
        /// ColorTemperatureValue. TrySetResult lets that late completion happen without throwing.
        /// An exception inside the callback faults the task, and awaiting it rethrows.
        /// </summary>
        private async Task<bool> GetColorTemperatureValue()
        {
            var tcs = new TaskCompletionSource<bool>();
            NLogHelper.LogInfo(LogModuleType.Home, $"GetColorTemperatureValue start");
            ColorTemperatureService.Instance.GetColorTemperature(result =>
            {
                try
                {
                    NLogHelper.LogInfo(LogModuleType.Home, $"GetColorTemperatureValue end {result?.Message}");
                    if (result != null && result.IsSuccess)
                    {
                        var tempData = result.Data;
                        if (tempData != null)
                        {
                            ColorTemperatureValue = ConvertSimpleTempUI(tempData.Value);
                            tcs.TrySetResult(true);
                            return;
                        }
                    }
                    // A failed read or missing data resets the stored index to 1 and completes
                    // with false.
                    ColorTemperatureValue = 1;
                    tcs.TrySetResult(false);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.Home, $"GetColorTemperatureValue ex ", ex);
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
        public void SetColorTemperatureValue()
        {
            _colorTempDebouncer.Debounce(SetColorTemperatureImpl, ColorTemperature);
        }
        /// <summary>
        /// The device value is computed from the current _colorTemperature field, not from the
        /// parameter. For example, a field value of 2 sends 9300. The parameter is what gets logged
        /// and stored as ColorTemperatureValue on success. The action runs after either outcome.
        /// </summary>
        private void SetColorTemperatureImpl(float colorTemperature,Action action)
        {
            NLogHelper.LogInfo($"开始处理色温值: {colorTemperature}");

            var data = new ColorTemperatureData
            {
                Value = ConvertUISimpleTemp((int)_colorTemperature)
            };
            ColorTemperatureService.Instance.SetColorTemperature(data, result =>
            {
                NLogHelper.LogInfo(LogModuleType.Home, $"SetColorTemperatureImpl end {result?.Message}");
                if (result != null && result.IsSuccess)
                {
                    ColorTemperatureValue = colorTemperature;
                    View.ResultBox.Instance.ShowResult(Help.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    // The published payload is the device serial paired with the raw device value
                    // (for example 9300), not the UI index. DeviceColortemperatureChanged converts
                    // such values back to an index.
                    MessageCenter.Instance.Publish("DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT", new MessageEventArgs("DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT", new KeyValuePair<string, int>(_deviceModels[0].Sn, data.Value)));
                }
                else
                {
                    // On failure or a null result, the selector goes back to the last confirmed
                    // index.
                    ColorTemperature = ColorTemperatureValue;
                    View.ResultBox.Instance.ShowResult(Help.GetResource("Debug_SetFailedTip"), ResultType.Error);
                }
                action?.Invoke();
            });
        }


        /// <summary>
        /// Maps device values to UI indices: 4700 becomes 0, 6500 becomes 1 and 9300 becomes 2. Any
        /// other value, such as 5000, falls back to 1.
        /// </summary>
        private int ConvertSimpleTempUI(int data)
        {
            switch (data)
            {
                case 4700:
                    return 0;
                case 6500:
                    return 1;
                case 9300:
                    return 2;
            }
            return 1;
        }
        /// <summary>
        /// The inverse of ConvertSimpleTempUI. An unknown index, such as 3, falls back to 6500.
        /// </summary>
        private int ConvertUISimpleTemp(int data)
        {
            switch (data)
            {
                case 0:
                    return 4700;
                case 1:
                    return 6500;
                case 2:
                    return 9300;
            }
            return 6500;
        }
        #endregion

        #region 音量 


        private bool _isSupportAudio;
        public bool IsSupportAudio
        {
            get => _isSupportAudio;
            set => SetProperty(ref _isSupportAudio, value);
        }

        /// <summary>
        /// The last confirmed volume, defaulting to 50. Failed writes restore the slider from it.
        /// </summary>
        public float AudioValue { get; set; } = 50;

        /// <summary>
        /// Uses the same callback-to-Task bridge and 30-second timeout as GetColorTemperatureValue.
        /// A failure or missing data resets the volume to 50.
        /// </summary>
        private async Task<bool> GetAudioValue()
        {
            var tcs = new TaskCompletionSource<bool>();
            NLogHelper.LogInfo(LogModuleType.Home, $"GetAudioValue start");
            PlayControlService.Instance.GetVolume(result =>
            {
                try
                {
                    NLogHelper.LogInfo(LogModuleType.Home, $"GetAudioValue end {result?.Message}");
                    if (result != null && result.IsSuccess)
                    {
                        var data = result.Data;
                        if (data != null)
                        {
                            NLogHelper.LogInfo($"获取音量成功:{data.Ratio}");

                            AudioValue = (float)data.Ratio;
                            tcs.TrySetResult(true);
                            return;
                        }
                    }
                    NLogHelper.LogInfo($"获取音量失败:");
                    AudioValue = 50;
                    tcs.TrySetResult(false);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.Home, $"GetAudioValue ex ", ex);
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
        /// Debouncer for volume writes with a 400 ms window. SetVolume passes the int SliderValue
        /// through it as a float.
        /// </summary>
        private readonly ActionDebouncer<float> _setVolumnValueDebouncer = new ActionDebouncer<float>(TimeSpan.FromMilliseconds(400), 0);

        private void SetVolume()
        {
            _setVolumnValueDebouncer.Debounce(SetAudioValue, SliderValue);
        }
        /// <summary>
        /// The action is invoked before the result is examined, whereas the brightness path invokes
        /// it afterwards. Code 37 shows the Lora_SyncTip message. A null result or any other
        /// failure shows the Brightness_SetMode_Fail resource, and the slider is reset to the
        /// truncated AudioValue.
        /// </summary>
        private void SetAudioValue(float audioValue, Action action)
        {
            NLogHelper.LogInfo(LogModuleType.Home, $"SetAudioValue start");
            PlayControlService.Instance.SetVolume(audioValue, result =>
            {
                NLogHelper.LogInfo(LogModuleType.Home, $"SetAudioValue end {result?.Message}");
                action?.Invoke();
                string text = Help.GetResource("Brightness_SetMode_Fail");
                if (result != null)
                {
                    if (result.IsSuccess)
                    {
                        AudioValue = audioValue;
                        View.ResultBox.Instance.ShowResult(Help.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                        // Publishes the serial with the volume truncated to int, for example 62.0
                        // becomes 62.
                        MessageCenter.Instance.Publish("DEVICE_AUDIO_CHANGED_SCREENSHOT", new MessageEventArgs("DEVICE_AUDIO_CHANGED_SCREENSHOT", new KeyValuePair<string, int>(_deviceModels[0].Sn, (int)audioValue)));
                        return;
                    }
                    if (result.Code == 37)
                    {
                        text = Help.GetResource("Lora_SyncTip");
                    }
                }
                SliderValue = (int)AudioValue;
                View.ResultBox.Instance.ShowResult(text, ResultType.Error);
            });
        }

        #endregion

        #region  亮度 

        /// <summary>
        /// The last confirmed brightness, defaulting to 50. Failed writes restore the slider from
        /// it.
        /// </summary>
        public float BrightnessValue { get; set; } = 50;

        /// <summary>
        /// Uses the same callback-to-Task bridge and 30-second timeout as the other reads. A
        /// failure or missing data resets the brightness to 50.
        /// </summary>
        private async Task<bool> GetBrightnessValue()
        {
            var tcs = new TaskCompletionSource<bool>();
            NLogHelper.LogInfo(LogModuleType.Home, $"GetBrightnessValue start");
            BrightnessService.Instance.GetScreenBrightness(result =>
            {
                try
                {
                    NLogHelper.LogInfo(LogModuleType.Home, $"GetBrightnessValue end {result?.Message}");
                    if (result != null && result.IsSuccess)
                    {
                        var data = result.Data;
                        if (data != null)
                        {
                            BrightnessValue = data.Ratio;
                            tcs.TrySetResult(true);
                            return; // 成功情况
                        }
                    }
                    BrightnessValue = 50;
                    tcs.TrySetResult(false);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.Home, $"GetBrightnessValue ex ", ex);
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
        /// Debouncer for brightness writes with a 400 ms window. It feeds SliderValue into
        /// ProcessNextBrightnessCommand.
        /// </summary>
        private readonly ActionDebouncer<float> _brightDebouncer = new ActionDebouncer<float>(TimeSpan.FromMilliseconds(400), 0);
        private void SetBrightness()
        {
            _brightDebouncer.Debounce(ProcessNextBrightnessCommand, SliderValue);
        }

        private void ProcessNextBrightnessCommand(float brightnessValue, Action callback = null)
        {
            NLogHelper.LogInfo($"开始处理亮度值: {brightnessValue}");
            // The callback is invoked only after the result has been checked and the slider rolled
            // back if needed.
            BrightnessService.Instance.SetScreenBrightness(new BrightValue(brightnessValue), result =>
            {
                CheckSetScreenBrightnessResult(result, brightnessValue);
                callback?.Invoke();
            });
        }
        /// <summary>
        /// On success it stores the value, shows success and publishes the serial with the value
        /// truncated to int. Codes 37 and 17 each show their own message. A null result or any
        /// other code shows the generic failure message. Every failure path resets SliderValue to
        /// the truncated BrightnessValue, for example 42.6 becomes 42.
        /// </summary>
        private void CheckSetScreenBrightnessResult(ResultData<BrightValue> result, float nextBrightnessValue)
        {
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    BrightnessValue = nextBrightnessValue;
                    View.ResultBox.Instance.ShowResult(Help.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    NLogHelper.LogInfo(LogModuleType.Home, $"亮度设置成功: {nextBrightnessValue}");
                    MessageCenter.Instance.Publish("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT", new MessageEventArgs("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT", new KeyValuePair<string, int>(_deviceModels[0].Sn, (int)nextBrightnessValue)));
                    return;
                }
                if (result.Code == 37)
                {
                    SliderValue = (int)BrightnessValue;
                    View.ResultBox.Instance.ShowResult(Help.GetResource("Lora_SyncTip"), ResultType.Error);
                    NLogHelper.LogInfo(LogModuleType.Home, $"亮度设置失败 Lora_SyncTip: {nextBrightnessValue}");
                    return;
                }
                if (result.Code == 17)
                {
                    SliderValue = (int)BrightnessValue;
                    View.ResultBox.Instance.ShowResult(Help.GetResource("ScreenShotText_HDRTooltip"), ResultType.Error);
                    NLogHelper.LogInfo(LogModuleType.Home, $"亮度设置失败 ScreenShotText_HDRTooltip: {nextBrightnessValue}");
                    return;
                }
            }
            SliderValue = (int)BrightnessValue;
            View.ResultBox.Instance.ShowResult(Help.GetResource("Control_Brightness_Set_fail"), ResultType.Error);
            NLogHelper.LogInfo(LogModuleType.Home, $"亮度设置失败: {nextBrightnessValue}");
        }

        #endregion


        /// <summary>
        /// 监测模式
        /// </summary>
        public bool IsAdaptiveMode { get; set; }

        /// <summary>
        /// Unlike the other reads, this awaits directly and has no 30-second cap. IsAdaptiveMode is
        /// set from Data whether or not the call succeeded, and only the value 2 sets it true. The
        /// returned flag is IsSuccess.
        /// </summary>
        private async Task<bool> GetSwitchCustomVideoSourceMode()
        {
            NLogHelper.LogInfo(LogModuleType.Home, $"GetSwitchCustomVideoSourceMode start");
            var result = await VideoSourceService.Instance.GetVideoSouthModeAsync();
            IsAdaptiveMode = result.Data == 2;
            return result.IsSuccess;
        }

        #region Subscribe
        /// <summary>
        /// These topics lack the "_SCREENSHOT" suffix that this class publishes under, so the
        /// class's own publications do not reach these handlers through these subscriptions.
        /// </summary>
        private void SubscribeDeviceValueChanged()
        {
            MessageCenter.Instance.Subscribe("DEVICE_BRIGHTNESS_CHANGED", DeviceBrightnessChanged);
            MessageCenter.Instance.Subscribe("DEVICE_AUDIO_CHANGED", DeviceAudioChanged);
            MessageCenter.Instance.Subscribe("DEVICE_COLORTEMPERATURE_CHANGED", DeviceColortemperatureChanged);
        }

        private void UnSubscribeDeviceValueChanged()
        {
            MessageCenter.Instance.Unsubscribe("DEVICE_BRIGHTNESS_CHANGED", DeviceBrightnessChanged);
            MessageCenter.Instance.Unsubscribe("DEVICE_AUDIO_CHANGED", DeviceAudioChanged);
            MessageCenter.Instance.Unsubscribe("DEVICE_COLORTEMPERATURE_CHANGED", DeviceColortemperatureChanged);
        }

        /// <summary>
        /// The message is ignored unless its payload is a string-to-int pair whose key matches the
        /// serial of a device in _deviceModels. Only the stored BrightnessValue changes;
        /// SliderValue is left as is.
        /// </summary>
        private void DeviceBrightnessChanged(object data, MessageEventArgs message)
        {
            if (message.Data is KeyValuePair<string, int> kv)
            {
                var d =  _deviceModels.FirstOrDefault(x => x.Sn == kv.Key);
                if(d != null)
                {
                    BrightnessValue = kv.Value;
                }
            }
        }

        /// <summary>
        /// Uses the same payload and serial check as DeviceBrightnessChanged, and updates only the
        /// stored AudioValue.
        /// </summary>
        private void DeviceAudioChanged(object data, MessageEventArgs message)
        {
            if (message.Data is KeyValuePair<string, int> kv)
            {
                var d = _deviceModels.FirstOrDefault(x => x.Sn == kv.Key);
                if (d != null)
                {
                    AudioValue = kv.Value;
                }
            }
        }

        /// <summary>
        /// The payload carries a raw device value, which is converted to a UI index before it is
        /// stored. For example, 4700 becomes 0 and an unknown value becomes 1.
        /// </summary>
        private void DeviceColortemperatureChanged(object data, MessageEventArgs message)
        {
            if (message.Data is KeyValuePair<string, int> kv)
            {
                var d = _deviceModels.FirstOrDefault(x => x.Sn == kv.Key);
                if (d != null)
                {
                    ColorTemperatureValue = ConvertSimpleTempUI(kv.Value);
                }
            }
        }

        #endregion
    }
}
