/*
 * Turns input on a brightness panel into calls on the BrightUCVM found in DataContext. A numeric
 * box commits its value on Enter or when it loses focus, and a slider commits its value on mouse
 * release; both go through SetBrightnessValue. The auto and timed mode radio buttons block their
 * default click and ask the view model to confirm the switch asynchronously. Only after that
 * confirmation do they check the button and run BrightnessModelSelectCommand with "AUTO" or
 * "TIMES". SwitchAutoModel and SwitchTimeModel make the same switch when the view model calls them
 * back.
 */
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Log;
using Brireria.UI.Common.Component.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// 亮度界面的交互逻辑
    /// </summary>
    public partial class BrightUC : UserControl
    {
        public BrightUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 按下回车调整亮度
        /// </summary>
        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The lost-focus handler never reads its event args, so passing null lets Enter
                // commit the typed value through the same path.
                Numer_LostFocus(sender, null);
            }
        }

        /// <summary>
        /// 控件失去焦点
        /// </summary>
        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is BrightUCVM vm && sender is NumericControl acu)
            {
                // The explicit int cast truncates toward zero, so a typed 45.7 is sent as
                // brightness 45.
                vm.SetBrightnessValue((int)acu.Value);
            }
        }

        /// <summary>
        /// 调整亮度
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is BrightUCVM vm && sender is Slider slider)
            {
                // Runs on mouse release rather than on every value change, so dragging sends one
                // value; a slider value of 62.9 is sent as 62.
                vm.SetBrightnessValue((int)slider.Value);
            }
        }

        private async void AutoRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled before any await stops the radio button from checking
            // itself; it becomes checked below only once the view model confirms the switch.
            e.Handled = true;
            if (this.DataContext is BrightUCVM vm)
            {
                try
                {
                    // SwitchAutoModel is handed over as a callback that makes the same switch; a
                    // false result leaves the button and mode unchanged.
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
                    // An async void handler has no caller to observe failures, so exceptions from
                    // the confirmation are logged here instead of reaching the dispatcher.
                    NLogHelper.LogError(ex.Message + ex.StackTrace);
                    e.Handled = true;
                }
            }
        }

        private async void TimesAutoRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (this.DataContext is BrightUCVM vm)
            {
                try
                {
                    // Same flow as the auto button, using the timed-mode confirmation and the
                    // "TIMES" mode string.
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

        private void SwitchAutoModel()
        {
            // Setting IsChecked in code raises no mouse events, so this does not re-enter the
            // PreviewMouseDown handlers.
            this.autoRadioButton.IsChecked = true;
            if (this.DataContext is BrightUCVM vm)
            {
                vm.BrightnessModelSelectCommand.Execute("AUTO");
            }
        }

        private void SwitchTimeModel()
        {
            this.timeRadioButton.IsChecked = true;
            if (this.DataContext is BrightUCVM vm)
            {
                vm.BrightnessModelSelectCommand.Execute("TIMES");
            }
        }
    }
}
