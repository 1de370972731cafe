/*
 * Home page of the monitor section: on load it attaches the home-settings router to PageFrame,
 * runs the base lifecycle, then links the embedded program view's view model into the page view
 * model. On unload it undoes those steps and clears the device program cache.
 */
using BLL.Program;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.Service;
using Brireria.Base.Utils.Models;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.View.Home;
using Brireria.UI.MonitorControl.ViewModel;
using System.Data.Common;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Brireria.UI.MonitorControl.ViewModel.Home;

namespace Brireria.UI.MonitorControl.View
{
    [InjectViewModel(typeof(MonitorHomeViewModel))]
    public partial class MonitorHomeView : LifecyclePage
    {
        public MonitorHomeView()
        {
            InitializeComponent();      
        }

        protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
        {
            RouterManager.Instance.InitMonitorHomeSettingRouter(PageFrame,null);
            base.OnPage_Loaded(sender,e);
            // Both pattern checks must pass; if either DataContext is missing or of another type,
            // the link is silently skipped and HomeProgramViewModel keeps whatever value it had.
            if(this.DataContext is MonitorHomeViewModel vm && HomeProgramView.DataContext is MonitorHomeProgramViewModel pr)
            {
                vm.HomeProgramViewModel = pr;
            }          
        }

        protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MonitorHomeViewModel vm)
            {
                // Clearing the link before the base unload drops the page view model's reference
                // to the child view model.
                vm.HomeProgramViewModel = null;
            }
            // Empties the device program list cache held by the DeviceProgramManager singleton, so
            // a later visit does not reuse it.
            NormalSingleton<DeviceProgramManager>.Instance.ClearDeviceProgramListCache();
            base.OnPage_UnLoaded(sender, e);
            RouterManager.Instance.ResetMonitorHomeSettingRouter();
        }
    }
}
