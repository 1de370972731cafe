/*
 * Notice window owned by the application's main window, matched to its size and closed by its
 * button.
 */
using System.Windows;

namespace Brireria.UI.MonitorControl.View.CloudServer
{
    /// <summary>
    /// NoticeNotMineAccountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeNotMineAccountWindow : Window
    {
        public NoticeNotMineAccountWindow()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            // With no main window, the size falls back to 1080 by 1920.
            Width = Application.Current.MainWindow?.ActualWidth ?? 1080;
            Height = Application.Current.MainWindow?.ActualHeight ?? 1920;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
