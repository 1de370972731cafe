/*
 * Reads and writes the device volume through PlayControlService for a volume slider. GetAudio
 * disables the control, puts the error panel into its working state and requests the volume. The
 * read callback goes through UpdateAudioValue, which sets both the shown value and the fallback
 * value, and enables the control only on success. Slider changes arrive through ValueChangeCommand
 * and go to SetAudio, which hands the value to a debouncer built with a 400 ms span that calls
 * SetAudioValue. If a write fails, the slider returns to the last value the device confirmed.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class AudioViewVM : UiDeviceSelectedViewModel
    {
        private bool _controlEnable = true;
        private double _audioValue;
        /// <summary>
        /// Last volume the device confirmed, either read back or successfully set; SetAudioValue
        /// copies it into AudioValue when a write fails.
        /// </summary>
        private double _rollBACKValue;
        private ErrorUcvm _errorUCViewMode = new ErrorUcvm();
        private ICommand _valueChangeCommand;
        /// <summary>
        /// Built with a 400 ms span and an initial value of 0; SetAudio passes it SetAudioValue
        /// together with the requested volume.
        /// </summary>
        private ActionDebouncer<int> _setVolumnValueDebouncer = new ActionDebouncer<int>(TimeSpan.FromMilliseconds(400), 0);

        public double AudioValue
        {
            // Both accessors truncate to int, so a slider value of 42.7 is stored and returned as
            // 42.
            get => (int)_audioValue;

            set => SetProperty(ref _audioValue, (int)value);
        }
        public bool ControlEnable
        {
            get => _controlEnable;
            set => SetProperty(ref _controlEnable, value);
        }

        public ErrorUcvm ErrorUCViewMode
        {
            get => _errorUCViewMode;

            set => SetProperty(ref _errorUCViewMode, value);
        }

        public double RollBACKValue
        {
            get => (int)_rollBACKValue;

            set => SetProperty(ref _rollBACKValue, (int)value);
        }
        public ICommand ValueChangeCommand => _valueChangeCommand ?? (_valueChangeCommand = new DelegateCommand<object>(
                                          BrightnessValueChanged,
                                          (arg) => true));


        public AudioViewVM() : base(true)
        {
            if (_errorUCViewMode != null)
            {
                // The error panel's retry re-runs GetAudio, which repeats the disable,
                // working-state and read sequence.
                _errorUCViewMode.RetryAction = RetryCommand;
            }
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {

        }

        public void GetAudio()
        {
            ControlEnable = false;
            ErrorUCViewMode.SetWorking();
            GetAudioValue();
        }
        public void SetAudio(int audioValue)
        {
            _setVolumnValueDebouncer.Debounce(SetAudioValue, audioValue, true);
        }
        /// <summary>
        /// Both branches set AudioValue and RollBACKValue to the same number, so a failed read
        /// still shows 50 but leaves the slider disabled.
        /// </summary>
        private void UpdateAudioValue(bool isSuccess, int value = 50)
        {
            if (isSuccess)
            {
                ErrorUCViewMode.SetSuccess();
                AudioValue = value;
                RollBACKValue = value;
                ControlEnable = true;
            }
            else
            {
                ErrorUCViewMode.SetFail();
                AudioValue = value;
                ControlEnable = false;
                RollBACKValue = value;
            }
        }
        private void GetAudioValue()
        {
            PlayControlService.Instance.GetVolume(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // Ratio is truncated to int before it is shown, so 37.9 is displayed as 37.
                    UpdateAudioValue(true, (int)result.Data.Ratio);
                }
                else
                {
                    UpdateAudioValue(false, 50);
                }
            });
        }
        /// <summary>
        /// AudioValue is updated before the request is sent, so the slider shows the new value at
        /// once; the callback first invokes the action supplied by the debouncer and then decides
        /// whether to keep that value or revert it.
        /// </summary>
        private void SetAudioValue(int audioValue, Action action)
        {
            AudioValue = audioValue;
            PlayControlService.Instance.SetVolume(audioValue, result =>
            {
                action?.Invoke();
                string message = ResourceDictionaryManager.GetResource("Volume_SetFail");
                if (result != null)
                {
                    if (result.IsSuccess)
                    {
                        // On success the confirmed value is written to the backing field directly,
                        // so RollBACKValue raises no change notification here.
                        _rollBACKValue = _audioValue;
                        return;
                    }
                    else if (result.Code == 37)
                    {
                        message = ResourceDictionaryManager.GetResource("Lora_SyncTip");
                    }
                }
                // Worked example: the confirmed value is 30, the user drags to 60 and the device
                // rejects the write, so AudioValue goes back to 30 and an error box appears.
                AudioValue = _rollBACKValue;
                ResultBox.Instance.ShowResult(message, ResultType.Error);
            });
        }
        private void RetryCommand()
        {
            GetAudio();
        }
        private void BrightnessValueChanged(object obj)
        {
            // The command parameter is ignored, and the volume sent is the current AudioValue.
            SetAudio((int)AudioValue);
        }
    }
}
