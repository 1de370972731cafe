/*
 * Page marked with InjectViewModel for GroupMonitorHomeSettingDetailsViewModel; its code-behind
 * only builds the XAML-defined content in the constructor, so any behaviour lives in the markup
 * and the view model.
 */
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.ViewModel.Group;

namespace Brireria.UI.MonitorControl.View.Group {
    /// <summary>
    /// GroupMonitorHomeSettingDetailsView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(GroupMonitorHomeSettingDetailsViewModel))]
    public partial class GroupMonitorHomeSettingDetailsView : LifecyclePage {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GroupMonitorHomeSettingDetailsView() {
            InitializeComponent();
        }
    }
}
