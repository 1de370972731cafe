/*
 * A user control that creates its own TaskCenterViewModel, exposes it through the ViewModel
 * property and uses it as DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.TaskCenter.ViewModel;
namespace Brireria.UI.TaskCenter.View
{
    /// <summary>
    /// TaskCenterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TaskCenterWindow : UserControl
    {
        /// <summary>
        /// 关闭请求事件
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// 视图模型
        /// </summary>
        public TaskCenterViewModel ViewModel { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TaskCenterWindow()
        {
            InitializeComponent();

            // 初始化视图模型
            ViewModel = new TaskCenterViewModel();
            // DataContext is assigned after InitializeComponent, so the XAML bindings resolve
            // against this view model once it is set.
            this.DataContext = ViewModel;
        }
    }
}
