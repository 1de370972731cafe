/*
 * Hosts the monitor section: when loaded it binds the monitor router to the page's content frame
 * with a HighLoginAuthService, and when unloaded it resets that router.
 */
using Brireria.Base.FrameRouter.Service;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.Models;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View
{
    /// <summary>
    /// MainControlPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainControlPage : LifecyclePage
    {
        public MainControlPage()
        {
            InitializeComponent();                      
        }

        protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
        {
            // 绑定导航栏
            RouterManager.Instance.InitMonitorRouter(MainControlContentFrame, new HighLoginAuthService());
            // Router setup runs before the base Loaded logic; on unload the order is reversed,
            // with base first and the router reset last.
            base.OnPage_Loaded(sender,e);         
        }

        protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnPage_UnLoaded(sender,e);
            RouterManager.Instance.ResetMonitorRouter();
        }
    }
}
