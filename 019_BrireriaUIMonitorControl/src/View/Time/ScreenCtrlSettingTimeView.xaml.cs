/*
 * Lifecycle user control whose view model is attached through the InjectViewModel attribute rather
 * than set here. Every handler casts DataContext to ScreenCtrlTimeSettingViewMode, so it relies on
 * that injection. Key presses in the time picker notify the view model, and two group ID text
 * boxes set error flags on it when they lose focus.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.Time;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.Time
{
    /// <summary>
    /// ScreenCtrlSettingTimeView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(ScreenCtrlTimeSettingViewMode))]
    public partial class ScreenCtrlSettingTimeView : LifecycleUserControl
    {
        public delegate void StopEventHandler();
        public ScreenCtrlSettingTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any key, whatever it is, calls Uc_StopEvent.
        /// </summary>
        private void TimeSpanPicker_KeyDown(object sender, KeyEventArgs e)
        {
            ((ScreenCtrlTimeSettingViewMode)DataContext).Uc_StopEvent();
        }





        private void HintInputTextBoxWithDel_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            // The ID must be 1 to 64 ASCII letters or digits: "Ab12" clears the error flag, while
            // "" or "a-b" sets it. The one-second timeout makes Regex throw instead of running
            // longer.
            if (textBox != null)
            {
                (DataContext as ScreenCtrlTimeSettingViewMode).IsLoraSGroupIdError = !System.Text.RegularExpressions.Regex.IsMatch(textBox.Text, "^[a-zA-Z0-9]{1,64}$", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
            }
        }


        private void HintInputTextBoxWithDelLoraP_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            // Same rule and timeout as above, applied to the other group ID flag.
            if (textBox != null)
            {
                (DataContext as ScreenCtrlTimeSettingViewMode).IsLoraPGroupIdError = !System.Text.RegularExpressions.Regex.IsMatch(textBox.Text, "^[a-zA-Z0-9]{1,64}$", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
            }
        }
    }
}
