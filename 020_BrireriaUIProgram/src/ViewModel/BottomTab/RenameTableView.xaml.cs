/*
 * Code-behind for the rename window: it sets a RenameTableViewModel for the given media entry as
 * DataContext and closes on the close button.
 */
using System.Windows;
using System.Windows.Media.Effects;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    /// <summary>
    /// RenameTableView.xaml 的交互逻辑
    /// </summary>
    public partial class RenameTableView : Window
    {
        public RenameTableView(WidgetMediaStore deviceModel)
        {
            InitializeComponent();
            DataContext = new RenameTableViewModel(deviceModel);
            Owner = Application.Current.MainWindow;
            // The window is owned by the main window and sized to the main window's current
            // rendered width and height.
            Width = Application.Current.MainWindow!.ActualWidth;
            Height = Application.Current.MainWindow!.ActualHeight;           
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
