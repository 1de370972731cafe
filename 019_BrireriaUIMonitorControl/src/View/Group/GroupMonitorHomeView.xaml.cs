/*
 * Host page that creates its own GroupMonitorHomeViewModel and, while loaded, wires the settings
 * router to PageFrame and passes the embedded HomeProgramView's view model to the page view model.
 * Unloading undoes both steps in reverse order.
 */
using System.Windows;
using Brireria.Base.FrameRouter.Service;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.Group;

namespace Brireria.UI.MonitorControl.View.Group;

/// <summary>
/// GroupMonitorHomeView.xaml 的交互逻辑
/// </summary>
public partial class GroupMonitorHomeView : LifecyclePage {
    /// <summary>
    /// 构造函数
    /// </summary>
    public GroupMonitorHomeView() {
        InitializeComponent();
        
        // 在构造函数中设置 DataContext
        DataContext = new GroupMonitorHomeViewModel();
    }


    #region ViewModel传递

    protected override void OnPage_Loaded(object sender, RoutedEventArgs e) {
        // The router is set up for PageFrame before the base load handling runs.
        RouterManager.Instance.InitGroupMonitorHomeSettingRouter(PageFrame, null);
        
        base.OnPage_Loaded(sender, e);

        // 传递ViewModel
        if (DataContext is GroupMonitorHomeViewModel viewModel) {
            // Only a MonitorHomeProgramViewModel is passed on; any other DataContext leaves the
            // previous reference unchanged.
            if (HomeProgramView.DataContext is MonitorHomeProgramViewModel homeProgramViewModel) {
                viewModel.HomeProgramViewModel = homeProgramViewModel;
            }
        }
    }

    protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e) {
        // 卸载时清理 ViewModel 引用
        if (DataContext is GroupMonitorHomeViewModel viewModel) {
            // Clearing the reference here means the page view model no longer holds the child view
            // model after unload.
            viewModel.HomeProgramViewModel = null;
        }
        
        base.OnPage_UnLoaded(sender, e);
        RouterManager.Instance.ResetGroupMonitorHomeSettingRouter();
    }

    #endregion
}
