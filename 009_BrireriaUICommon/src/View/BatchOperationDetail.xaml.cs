using System.Collections.ObjectModel;
using System.Windows;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// BatchOperationDetail.xaml 的交互逻辑
    /// </summary>
    public partial class BatchOperationDetail : Window
    {
        public string WindowTitle { get; set; }

        public ObservableCollection<DeviceOperation> DeviceOperations { get; set; }

        public BatchOperationDetail(string title, ObservableCollection<DeviceOperation> deviceOperations)
        {
            InitializeComponent();
            // The properties are plain auto-properties with no change notification, so they are
            // set before DataContext, when the bindings read them.
            DeviceOperations = deviceOperations;
            WindowTitle = title;
            this.DataContext = this;
            // The main window is the owner, so CenterOwner centres this window on it.
            this.Owner = System.Windows.Application.Current.MainWindow;
            // 设置窗口在父窗口中居中
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
