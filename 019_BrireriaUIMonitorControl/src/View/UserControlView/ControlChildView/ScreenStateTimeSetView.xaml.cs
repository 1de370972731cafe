/*
 * Dialog that creates its own ScreenStateTimeSetVM, sizes itself to the main window, and closes
 * from its close button, a press on its grid or its view model. Close(true) runs ConfirmAction
 * before closing, so the opener can react to entered data while the window is still open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// ScreenStateTimeSetView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenStateTimeSetView
    {
        /// <summary>
        /// Optional callback that only Close(true) runs; it may be null.
        /// </summary>
        public Action ConfirmAction { get; set; }
        public ScreenStateTimeSetView()
        {
            InitializeComponent();
            // The view model gets this window's Close as its CloseAction, so the view model can
            // shut the dialog itself.
            ScreenStateTimeSetVM vm = new ScreenStateTimeSetVM
            {
                CloseAction = this.Close
            };
            this.DataContext = vm;
            Owner = Application.Current.MainWindow;
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }

        /// <summary>
        /// 点击关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Close(bool isAnyData)
        {
            if (isAnyData)
            {
                ConfirmAction?.Invoke();
            }
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
