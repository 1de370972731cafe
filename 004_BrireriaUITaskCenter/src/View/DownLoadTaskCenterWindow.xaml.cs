using System;
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.TaskCenter.ViewModel;
using TaskCenterViewModel = Brireria.UI.TaskCenter.ViewModel.DownLoadTaskCenterViewModel;
namespace Brireria.UI.TaskCenter.View
{
    /// <summary>
    /// DownLoadTaskCenterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadTaskCenterWindow : UserControl
    {
        /// <summary>
        /// 关闭请求事件
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// 视图模型
        /// </summary>
        public DownLoadTaskCenterViewModel ViewModel { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DownLoadTaskCenterWindow()
        {
            InitializeComponent();

            // 初始化视图模型
            ViewModel = new DownLoadTaskCenterViewModel();
            // Set after InitializeComponent, so bindings in the XAML resolve against this view
            // model only once the constructor has finished.
            this.DataContext = ViewModel;
        }

        #region 事件处理

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking close raises the CloseRequested event so the host can close this view.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
