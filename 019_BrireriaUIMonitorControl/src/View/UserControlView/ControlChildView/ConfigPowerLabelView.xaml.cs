/*
 * Small window that closes from its close button and can be dragged by pressing the left mouse
 * button over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// ConfigPowerLabelView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigPowerLabelView : Window
    {
        public ConfigPowerLabelView()
        {
            InitializeComponent();
        }

        // 关闭：点击关闭按钮时
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, and this check keeps it from being
            // called otherwise.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
