/*
 * Handles input source radio button clicks in two steps. The click is marked handled, and then the
 * view model's JudgingAutoModel is awaited. The clicked button is checked and the mode selection
 * command runs only if that returns true. SwitchInputSource is passed to JudgingAutoModel as a
 * callback. It checks the time radio button and runs the same command.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Log;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// InputSourceView.xaml 的交互逻辑
    /// </summary>
    public partial class InputSourceView : UserControl
    {
        public InputSourceView()
        {
            InitializeComponent();
        }

        private async void RadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marking the event handled before the await keeps the button from checking itself
                // while the view model decides.
                e.Handled = true;
                if (this.DataContext is InputSourceViewVM inputSourceView &&
                    await inputSourceView.JudgingAutoModel(SwitchInputSource))
                {
                    if (sender is RadioButton rdb)
                    {
                        rdb.IsChecked = true;
                        inputSourceView.InputSourceInfo.InputSourceModeSelectCommand.Execute(null);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures in the await or the command are logged and swallowed, so the event
                // handler does not throw.
                NLogHelper.LogError(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// JudgingAutoModel decides whether and when this callback runs.
        /// </summary>
        private void SwitchInputSource()
        {
            timeInputSourceRadioButton.IsChecked = true;
            if (this.DataContext is InputSourceViewVM viewModel)
            {
                viewModel.InputSourceInfo.InputSourceModeSelectCommand.Execute(null);
            }
        }
    }
}
