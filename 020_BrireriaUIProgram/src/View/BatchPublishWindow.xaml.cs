using System.Windows;
using System.Windows.Controls;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Program.ViewModel;

namespace Brireria.UI.Program.View
{
    /// <summary>
    /// BatchPublishWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPublishWindow : Window
    {
        private readonly BatchPublishWindowVM _viewModel;

        public BatchPublishWindow(DeviceModel deviceModel, object dataModel)
        {
            InitializeComponent();
            _viewModel = new BatchPublishWindowVM(deviceModel, dataModel);
            DataContext = _viewModel;
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.SearchDevices(SearchTextBox.Text);
        }
    }
}
