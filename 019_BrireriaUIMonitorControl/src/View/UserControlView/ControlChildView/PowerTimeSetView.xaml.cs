/*
 * Focus window that builds its own PowerTimeSetVM with itself as the argument. It is owned by and
 * sized to the main window, and it centres itself over that owner once it has loaded. Left-button
 * drag moves it, and the close button or a click on the grid closes it.
 */
using Brireria.UI.Common.Component.Windows;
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
    public partial class PowerTimeSetView : FocusWindow
    {
        public PowerTimeSetView()
        {
            InitializeComponent();
            this.DataContext = new PowerTimeSetVM(this);
            this.Owner = Application.Current.MainWindow;
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
            // The position is set in Loaded, after the window has been laid out, and not in the
            // constructor.
            this.Loaded += (s, e) =>
            {
                if (this.Owner != null)
                {
                    // 计算相对于拥有者窗口的位置
                    this.Left = this.Owner.Left + this.Owner.Width / 2 - this.Width / 2;
                    // Worked example: an owner at Top 50 with Height 800 and a window of height
                    // 800 gives Top = 50 + 400 - 400 = 50. Because the window has the owner's
                    // size, it lands exactly on top of the owner.
                    this.Top = this.Owner.Top + this.Owner.Height / 2 - this.Height / 2;
                }
                else
                {
                    // With no owner, the window falls back to being centred on the screen.
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            };
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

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
