/*
 * Sets the supplied ScreenCtrlTimeSettingViewMode as DataContext before InitializeComponent, so
 * this view shares one view model instance with other views built from it.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.Time;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.Time
{
    /// <summary>
    /// FlowDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class FlowDeviceView : UserControl
    {
        public FlowDeviceView(ScreenCtrlTimeSettingViewMode viewMode)
        {
            DataContext = viewMode;
            InitializeComponent();
        }
    }
}
