/*
 * Dialog window that sits over the application's main window at the same size. It closes from its
 * close button or a press on its grid, and it can be dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// RestartTimeSetView.xaml 的交互逻辑
    /// </summary>
    public partial class RestartTimeSetView
    {
        public RestartTimeSetView()
        {
            InitializeComponent();
            // The owner is set to the main window. The size is copied once from the main window's
            // ActualWidth and ActualHeight, so later resizes of the main window are not followed.
            Owner = Application.Current.MainWindow;
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
