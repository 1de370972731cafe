/*
 * Mask window that builds its own PowerTimeSetOldVM and passes itself to it. It is owned by the
 * main window and sized to match it. Dragging with the left button moves the window, and both the
 * close button and a click on the grid close it.
 */
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// PowerTimeSetView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerTimeSetOldView : MaskWindow
    {
        public PowerTimeSetOldView()
        {
            InitializeComponent();
            // The view model receives this window instance along with its data.
            this.DataContext = new PowerTimeSetOldVM(this);
            this.Owner = Application.Current.MainWindow;
            // The size is copied once from the main window's ActualWidth and ActualHeight at
            // construction, so Application.Current.MainWindow must already exist. Later resizes of
            // the main window are not followed.
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, and this check ensures that.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void comboBox_Retype_SelectedChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
