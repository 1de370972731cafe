/*
 * Window that sizes itself to the application's main window and closes on either the close button
 * or a mouse press on its grid.
 */
using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Brireria.UI.MonitorControl.View
{
    /// <summary>
    /// AddCustomServer.xaml 的交互逻辑
    /// </summary>
    public partial class AddCustomServer :MaskWindow
    {
        public AddCustomServer()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Falls back to Constant's default size when there is no main window; an existing main
            // window that is not laid out yet reports an ActualWidth of 0.
            this.Width = Application.Current.MainWindow?.ActualWidth ?? Constant.WindowDefaultLength;
            this.Height = Application.Current.MainWindow?.ActualHeight ?? Constant.WindowDefaultHeitht;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button press on this grid closes the window, the same as the close button.
            this.Close();
        }
    }
}
