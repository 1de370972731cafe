/*
 * Page marked with InjectViewModel for MonitorHomeSettingDetailsViewModel; the code-behind only
 * builds the XAML-defined content in its constructor, so behaviour lives in the markup and view
 * model.
 */
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.ViewModel.Home;

namespace Brireria.UI.MonitorControl.View.Home {
    /// <summary>
    /// MonitorHomeSettingDetailsView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(MonitorHomeSettingDetailsViewModel))]
    public partial class MonitorHomeSettingDetailsView : LifecyclePage {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MonitorHomeSettingDetailsView() {
            InitializeComponent();
        }
    }
}
