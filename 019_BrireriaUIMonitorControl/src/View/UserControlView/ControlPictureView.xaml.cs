/*
 * Forwards input on the monitor control panel to the ControlPictureViewModel in DataContext.
 * Brightness and color temperature each pair a numeric box with a slider. Enter moves focus to the
 * slider so the box loses focus and its lost-focus handler commits the value, while releasing the
 * slider commits directly. Brightness values are truncated before SetBrightnessValue, and color
 * temperature values are rounded before SetColorTemperatureValue. The auto and timed radio buttons
 * and the screen-state check box block their default toggle and run a command only once the view
 * model confirms; the Switch methods serve as callbacks for the same change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using Brireria.UI.Common.Component.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    using Brireria.Base.Log;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// 右侧显示器控制的交互逻辑。
    /// </summary>
    [InjectViewModel(typeof(ControlPictureViewModel))]
    public partial class ControlPictureView : LifecycleUserControl
    {
        #region 构造函数

        public ControlPictureView()
        {
            InitializeComponent();
        }

        #endregion 构造函数


        private void BriNumer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter does not commit the value itself; taking focus away from the box makes it lose
            // focus, so the typed value is applied through the lost-focus path.
            if (e.Key == Key.Enter)
            {
                // 模拟失去焦点
                briSlider.Focus();
            }
        }

        private void BriSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Focusing first also pulls focus from the brightness box. The direct cast below
            // requires DataContext to be a non-null ControlPictureViewModel, unlike the pattern
            // checks in the other handlers.
            briSlider.Focus();
            ((ControlPictureViewModel)this.DataContext).SetBrightnessValue((int)briSlider.Value);
        }

        private void BriNumer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ControlPictureViewModel vm && sender is NumericControl acu)
            {
                // The int cast truncates, so a typed 45.9 is sent as brightness 45.
                vm.SetBrightnessValue((int)acu.Value);
            }
        }

        /// <summary>
        /// 按下回车调整色温
        /// </summary>
        private void ColorNumer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // 模拟失去焦点
                ColorTemperatureSlider.Focus();
            }
        }
        /// <summary>
        /// 调整色温
        /// </summary>
        private void ColorSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is ControlPictureViewModel vm && sender is Slider slider)
            {
                // Math.Round with zero digits rounds halves to even, so 6499.6 becomes 6500,
                // 6500.5 becomes 6500, and 6501.5 becomes 6502.
                vm.SetColorTemperatureValue((int)Math.Round(slider.Value, 0));
            }
            ColorTemperatureSlider.Focus();
        }

        /// <summary>
        /// 控件失去焦点
        /// </summary>
        private void ColorNumer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is NumericControl numerBox)
            {
                if (this.DataContext is ControlPictureViewModel vm)
                {
                    // Typed values get the same rounding as the slider, so both inputs send the
                    // same integer for the same number.
                    vm.SetColorTemperatureValue((int)Math.Round(numerBox.Value, 0));
                }
            }
        }

        private async void AutoRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Blocking the press before any await keeps the button unchecked until the view model
            // confirms the auto mode.
            e.Handled = true;
            if (this.DataContext is ControlPictureViewModel vm)
            {
                try
                {
                    // A false result leaves both the button and the brightness mode unchanged.
                    if (await vm.JudgingAutoModel(SwitchAutoModel))
                    {
                        if (sender is RadioButton radioButton)
                        {
                            radioButton.IsChecked = true;
                            vm.BrightnessModelSelectCommand.Execute("AUTO");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the async confirmation are logged here, because async void
                    // has no caller to receive them.
                    NLogHelper.LogError(ex.Message + ex.StackTrace);
                    e.Handled = true;
                }
            }
        }

        private void SwitchAutoModel()
        {
            // A programmatic check raises no mouse events, so the PreviewMouseDown handlers are
            // not re-entered.
            this.autoRadioButton.IsChecked = true;
            if (this.DataContext is ControlPictureViewModel vm)
            {
                vm.BrightnessModelSelectCommand.Execute("AUTO");
            }
        }

        private void SwitchTimeModel()
        {
            this.timeRadioButton.IsChecked = true;
            if (this.DataContext is ControlPictureViewModel vm)
            {
                vm.BrightnessModelSelectCommand.Execute("TIMES");
            }
        }

        private void SwitchScreenModel()
        {
            if (this.DataContext is ControlPictureViewModel vm)
            {
                // Given to JudgingScreenTimeModel as the callback that runs the same command the
                // screen handler runs after confirmation.
                vm.ScreenStateModelSelectCommand.Execute(null);
            }
        }

        private async void TimesAutoRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (this.DataContext is ControlPictureViewModel vm)
            {
                try
                {
                    // Same flow as the auto button, with the timed confirmation and the "TIMES"
                    // mode string.
                    if (await vm.JudgingTimeModel(SwitchTimeModel))
                    {
                        if (sender is RadioButton autoRadioButton)
                        {
                            autoRadioButton.IsChecked = true;
                            vm.BrightnessModelSelectCommand.Execute("TIMES");
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(ex.Message + ex.StackTrace);
                }
            }
        }

        private async void ScreenRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With the default toggle blocked, this handler never changes IsChecked itself; only
            // the command runs.
            e.Handled = true;
            if (this.DataContext is ControlPictureViewModel vm)
            {
                // Only a CheckBox sender is handled; any other control is ignored.
                if (sender is CheckBox timeScreenStateRedioButton)
                {
                    try
                    {
                        // An already checked box runs the command at once without asking; an
                        // unchecked or indeterminate (null) box goes through
                        // JudgingScreenTimeModel first.
                        if (timeScreenStateRedioButton.IsChecked == true)
                        {
                            vm.ScreenStateModelSelectCommand.Execute(null);
                        }
                        else
                        {
                            if (await vm.JudgingScreenTimeModel(SwitchScreenModel))
                            {
                                vm.ScreenStateModelSelectCommand.Execute(null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError(ex.Message + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// 输入值的时候回车聚焦
        /// </summary>
        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The lost-focus handler ignores its event args, so Enter reuses it with null.
                Numer_LostFocus(sender, null);
            }
        }

        /// <summary>
        /// 音量数字输入值
        /// </summary>
        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ControlPictureViewModel vm && sender is NumericControl)
            {
                // The box's value is not read here; the view model is only told, with a null
                // argument, that a value changed.
                vm.OnValueChangeCommand(null);
            }
        }

        /// <summary>
        /// 音量数字滑动值
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is ControlPictureViewModel vm && sender is Slider)
            {
                // As with the box, the slider's value is not read; release only triggers the
                // change notification.
                vm.OnValueChangeCommand(null);
            }
        }
    }
}
