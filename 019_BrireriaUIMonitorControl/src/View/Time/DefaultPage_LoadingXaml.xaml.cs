/*
 * Binds the supplied time-setting view model as DataContext before loading the XAML, so bindings
 * resolve against the caller's instance.
 */
using Brireria.UI.MonitorControl.ViewModel.Time;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.Time
{
    /// <summary>
    /// DefaultPage_LoadingXaml.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingDefaultPage : UserControl
    {
        public LoadingDefaultPage(ScreenCtrlTimeSettingViewMode viewMode)
        {
            DataContext = viewMode;
            InitializeComponent();
        }
    }
}
