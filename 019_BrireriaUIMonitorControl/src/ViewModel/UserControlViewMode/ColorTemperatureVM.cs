/*
 * Backs a color-temperature panel with two slider forms: a simple one with three steps (0, 1, 2)
 * and a normal one in kelvin. ColorTemperature and RollBACKValue hold values in whichever form is
 * shown. At the device boundary, the simple form's steps convert to and from 4700, 6500 and 9300
 * kelvin. GetColorTemp, which is also the error panel's retry, reads the device value.
 * SetColorTemp debounces writes, keeps the last accepted value as a rollback point and restores it
 * on failure, while SimpleVisibility switches forms and resets the slider range.
 */
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using System;
using System.Windows;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class ColorTemperatureVM : UiDeviceSelectedViewModel
    {
        private double _minColorTemperature = 0;
        private double _maxColorTemperature = 10000;
        private double _colorTemperature;
        private bool _controlEnable = true;
        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, so the simple three-step form is
        /// assumed until SimpleVisibility(false) is called.
        /// </summary>
        private Visibility _simpControlVisible;
        private Visibility _nomalControlVisible = Visibility.Collapsed;
        private double _rollBACKValue;

        private ErrorUcvm _errorUCViewMode = new ErrorUcvm();

        private ActionDebouncer<int> _actionDebouncer = new(TimeSpan.FromMilliseconds(400)); // 设置400毫秒的防抖延迟

        public ErrorUcvm ErrorUCViewMode
        {
            get => _errorUCViewMode;
            set => SetProperty(ref _errorUCViewMode, value);
        }
        public double MinColorTemperature
        {
            get => (int)_minColorTemperature;
            set
            {
                // Min, max and rollback values are all stored and returned as whole numbers, with
                // any fraction truncated.
                if (_minColorTemperature != value)
                {
                    SetProperty(ref _minColorTemperature, (int)value);
                }
            }
        }
        public double MaxColorTemperature
        {
            get => (int)_maxColorTemperature;
            set
            {
                if (_maxColorTemperature != value)
                {
                    SetProperty(ref _maxColorTemperature, (int)value);
                }
            }
        }
        public double ColorTemperature
        {
            get => (int)_colorTemperature;
            set
            {
                if (_colorTemperature != value)
                {
                    // Rounded with Math.Round's default to-even rule: 6500.5 becomes 6500 and
                    // 6501.5 becomes 6502.
                    SetProperty(ref _colorTemperature, (int)Math.Round(value));
                }
            }
        }

        public bool ControlEnable
        {
            get => _controlEnable;
            set => SetProperty(ref _controlEnable, value);
        }
        public Visibility SimpControlVisible
        {
            get => _simpControlVisible;
            set => SetProperty(ref _simpControlVisible, value);
        }
        public Visibility NomalControlVisible
        {
            get => _nomalControlVisible;
            set => SetProperty(ref _nomalControlVisible, value);
        }
        public double RollBACKValue
        {
            get => (int)_rollBACKValue;
            set
            {
                if (_rollBACKValue != value)
                {
                    SetProperty(ref _rollBACKValue, (int)value);
                }
            }
        }

        public ColorTemperatureVM() : base(true)
        {
            if (_errorUCViewMode != null)
            {
                _errorUCViewMode.RetryAction = new Action(RetryCommand);
            }
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {

        }

        public void GetColorTemp()
        {
            // The slider stays disabled until a successful read re-enables it; a failed read
            // leaves it disabled.
            ControlEnable = false;
            ErrorUCViewMode.SetWorking();
            // 色温获取
            ColorTemperatureService.Instance.GetColorTemperature(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data != null)
                    {
                        UpdateColorTemperature(true, result.Data.Value);
                        return;
                    }
                }
                UpdateColorTemperature(false);
            });
        }

        public void GetColorTempRange()
        {
            //  色温范围
            ColorTemperatureService.Instance.GetColorTemperatureRange(result =>
            {
                // On a null, failed or empty reply, the current range is kept unchanged.
                if (result != null && result.IsSuccess)
                {
                    ColorTemperatureDataRange data = result.Data;
                    if (data != null)
                    {
                        this.MinColorTemperature = data.MinValue;
                        this.MaxColorTemperature = data.MaxValue;
                    }
                }
            });
        }

        public void SetColorTemp(int colorTemp)
        {
            // Writes are debounced by 400 ms. The completion callback is passed through to
            // SetColorTempImpl, which invokes it after the device replies.
            _actionDebouncer.Debounce(
                (param, resultCallback) =>
                {
                    SetColorTempImpl(param, resultCallback);
                },
                colorTemp
            );
        }

        private void SetColorTempImpl(int colorTemp, Action resultAction = null)
        {
            NLogHelper.LogInfo($"开始处理色温值: {colorTemp}");
            // The UI moves to the requested value first; the rollback value is restored if the
            // device rejects it.
            ColorTemperature = colorTemp;
            ColorTemperatureData colorTime = new ColorTemperatureData();
            // In the simple form the step index is converted to kelvin here, so step 2 is sent as
            // 9300.
            colorTime.Value = GetColorTempData(colorTemp);
            ColorTemperatureService.Instance.SetColorTemperature(colorTime, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    // Stored in UI units, so in the simple form the rollback point is a step
                    // index, not kelvin.
                    _rollBACKValue = colorTemp;
                }
                else
                {
                    ColorTemperature = _rollBACKValue;
                    ResultBox.Instance.ShowResult("色温设置失败", Common.Enum.ResultType.Error);
                }
                // Invoked on success and failure alike, so the debouncer is notified either way.
                resultAction?.Invoke();
            });
        }

        public void SimpleVisibility(bool isShow)
        {
            if (isShow)
            {
                SimpControlVisible = Visibility.Visible;
                // Simple form: the range runs from 0 to 2, one step per preset.
                MinColorTemperature = 0;
                MaxColorTemperature = 2;
                NomalControlVisible = Visibility.Collapsed;
            }
            else
            {
                // The range request is sent before the 2000–10000 defaults are assigned; a device
                // range reply that arrives after these lines replaces them.
                GetColorTempRange();
                SimpControlVisible = Visibility.Collapsed;
                MinColorTemperature = 2000;
                MaxColorTemperature = 10000;
                NomalControlVisible = Visibility.Visible;
            }
        }

        #region Private
        /// <summary>
        /// 重试
        /// </summary>
        private void RetryCommand()
        {
            GetColorTemp();
        }

        /// <summary>
        /// The 6500 default matters only to callers that omit data; the failure path ignores the
        /// value.
        /// </summary>
        private void UpdateColorTemperature(bool isSuccess, int data = 6500)
        {
            if (isSuccess)
            {
                ErrorUCViewMode.SetSuccess();
                // In the simple form the device's kelvin value is mapped to a step, so 9300
                // becomes 2. Any kelvin outside the three presets, such as 5000, shows as step 1.
                if (_simpControlVisible == Visibility.Visible)
                {
                    this.ColorTemperature = ConvertSimpleTempUI(data);
                    this.RollBACKValue = this.ColorTemperature;
                }
                else
                {
                    this.ColorTemperature = data;
                    this.RollBACKValue = data;
                }
                ControlEnable = true;
            }
            else
            {
                // The previous slider value is kept; only the error panel and the disabled slider
                // signal the failure.
                ErrorUCViewMode.SetFail();
                ControlEnable = false;
            }
        }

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
                default:
                    return 1; // 默认值
            }
        }

        private int ConvertUISimpleTemp(int data)
        {
            // Step indexes outside 0–2 are sent as 6500.
            switch (data)
            {
                case 0:
                    return 4700;
                case 1:
                    return 6500;
                case 2:
                    return 9300;
                default:
                    return 6500; // 默认值
            }
        }

       private int GetColorTempData(int colorTemp)
        {
            if (_simpControlVisible == Visibility.Visible)
            {
                return ConvertUISimpleTemp(colorTemp);
            }
            else
            {
                return colorTemp;
            }
        }
        #endregion
    }
}
