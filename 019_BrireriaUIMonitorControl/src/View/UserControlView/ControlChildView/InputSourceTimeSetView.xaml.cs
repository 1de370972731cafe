using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// InputSourceTimeSetView.xaml 的交互逻辑
    /// </summary>
    public partial class InputSourceTimeSetView : Brireria.UI.Common.ViewModel.MaskWindow
    {
        public System.Action? ConfirmAction;

        public InputSourceTimeSetView()
        {
            InitializeComponent();
            var viewModel = new InputSourceTimeSetVM();
            viewModel.OnCloseWindowAction = Confirm;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }

        /// <summary>
        /// ConfirmAction runs only when isAnyData is true; the window closes either way.
        /// </summary>
        public void Confirm(bool isAnyData)
        {
            if (isAnyData)
            {
                ConfirmAction?.Invoke();
            }
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
