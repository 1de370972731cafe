/*
 * Code-behind for the group time synchronization view. Any key press in the time span picker calls
 * Uc_StopEvent on the view model. When a text box loses focus, its text is checked against a
 * pattern, and IsLoraGroupIdError is set to the result.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// GroupTimeSynchronizationView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(GroupTimeSynchronizationViewModel))]
    public partial class GroupTimeSynchronizationView : UserControl
    {
        public GroupTimeSynchronizationView()
        {
            InitializeComponent();

        }
        /// <summary>
        /// This runs for every key, because the key itself is not checked.
        /// </summary>
        private void TimeSpanPicker_KeyDown(object sender, KeyEventArgs e)
        {
            ((GroupTimeSynchronizationViewModel)DataContext).Uc_StopEvent();
        }

        private void HintInputTextBoxWithDel_LostFocus(object sender, RoutedEventArgs e)
        {
            // The pattern allows 1 to 64 ASCII letters or digits, so "abc-1" or empty text sets
            // the error flag to true; the one-second timeout makes a slow match throw.
            if (sender is TextBox viewModel)
            {
                (DataContext as GroupTimeSynchronizationViewModel)!.IsLoraGroupIdError =
                    !Regex.IsMatch(viewModel.Text, @"^[a-zA-Z0-9]{1,64}$", RegexOptions.None, TimeSpan.FromSeconds(1));
            }
        }
    }
}
