/*
 * Borderless-style window that closes from its close button and can be dragged by pressing the
 * left button on any area that does not handle the press itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Config;

namespace Brireria.UI.MonitorControl.View.LEDScreen
{
    /// <summary>
    /// LoadFileView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadFileView : Window
    {
        public LoadFileView()
        {
            InitializeComponent();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so the
            // state is checked first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
