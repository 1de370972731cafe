/*
 * User control for monitor capture, built on LifecycleUserControl. Its load and unload overrides
 * only call the base class, and its visibility-change handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// MonitorCaptureUC.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCaptureUC : LifecycleUserControl
    {
        public MonitorCaptureUC()
        {
            InitializeComponent();
        }
        protected override void OnUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            base.OnUserControl_Loaded(sender, e);
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        protected override void OnUserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnUserControl_UnLoaded(sender, e);

        }
    }
}
