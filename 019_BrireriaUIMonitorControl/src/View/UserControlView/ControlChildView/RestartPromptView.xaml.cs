/*
 * Window code-behind that closes from its close button and can be dragged while the left mouse
 * button is held down on the area wired to Window_MouseLeftButtonDown.
 */
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// RestartPromptView.xaml 的交互逻辑
    /// </summary>
    public partial class RestartPromptView : Window
    {
        public RestartPromptView()
        {
            this.InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
