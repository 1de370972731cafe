/*
 * Code-behind for a dialog whose PartialUpdateViewModel, when that is the DataContext, is
 * initialized once the window has loaded. Dragging with the left button moves the window. Publish
 * closes it with DialogResult true, while the close button leaves the result unset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Program.View.PartialUpdate
{
    /// <summary>
    /// PartialUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class PartialUpdateView : Window
    {
        public PartialUpdateView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModel.PartialUpdate.PartialUpdateViewModel viewModel)
            {
                viewModel.Init();
            }
        }

        private void PublishButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult needs the window to have been opened with ShowDialog, and it
            // makes ShowDialog return true.
            this.DialogResult = true;
            this.Close();
        }

        
    }
}
