/*
 * Intercepts clicks on screen-mode radio buttons so that a mode change happens only after
 * BlackScreenViewVM approves it; the view then checks the button and runs ModeCommand.
 */
using Brireria.Base.Log;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// BlackScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class BlackScreenView : UserControl
    {
        public BlackScreenView()
        {
            InitializeComponent();
        }

        private async void ScreenRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the radio button from checking itself, so its visual
            // state changes only after the asynchronous check returns true.
            e.Handled = true;
            object context = this.DataContext;
            if (context is BlackScreenViewVM vm)
            {
                try
                {
                    // SwitchScreenModel is handed over as a callback; if the check throws, the
                    // error is logged and the button stays as it was.
                    if (await vm.JudgingScreenTimeModel(SwitchScreenModel))
                    {
                        if(sender is RadioButton button)
                        {                            
                            button.IsChecked = true;
                            vm.ModeCommand.Execute(null);
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Callback for the view model: it forces the time-screen radio button on and runs
        /// ModeCommand, the same two steps as an approved click.
        /// </summary>
        private void SwitchScreenModel()
        {
            timeScreenStateRedioButton.IsChecked = true;
            if (this.DataContext is BlackScreenViewVM vm)
            {
                vm.ModeCommand.Execute(null);
            }

        }
    }
}
