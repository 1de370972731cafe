/*
 * Dialog window whose DataContext must already be a CloudFlieViewMode when it loads, since every
 * handler casts to it. On load it gives the view model a close callback and then starts loading
 * files from the cloud. The view model closes the dialog with a positive result through that
 * callback, while the close button disposes the view model and closes without setting one.
 */
using Brireria.UI.MonitorControl.ViewModel.LEDScreen;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.LEDScreen
{
    /// <summary>
    /// CloudFlieView.xaml 的交互逻辑
    /// </summary>
    public partial class CloudFlieView : Window
    {
        public CloudFlieView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CloudFlieViewMode).Dispose();
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var viewMode = this.DataContext as CloudFlieViewMode;
            // Assigned before LoadFileByCloud so the view model can already close the dialog
            // during or after that call.
            viewMode.LoadCloseAction = LoadClose;

            viewMode.LoadFileByCloud();
        }

        private void LoadClose()
        {
            // A true DialogResult is what ShowDialog returns to the caller; setting it is valid
            // only when the window was opened with ShowDialog.
            this.DialogResult = true;
            (this.DataContext as CloudFlieViewMode).Dispose();
            this.Close();
        }

        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dependencyObject = e.OriginalSource as DependencyObject;
            // ContainerFromElement walks up from the clicked element to its row; clicks on headers
            // or empty grid space give null and run no command.
            var row = ItemsControl.ContainerFromElement((DataGrid)sender, dependencyObject) as DataGridRow;

            if (row != null)
            {
                (DataContext as CloudFlieViewMode).RowCommand.Execute(row.DataContext);
            }
        }

        private void SearchText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is swallowed in the preview phase, so the search box never receives it.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
