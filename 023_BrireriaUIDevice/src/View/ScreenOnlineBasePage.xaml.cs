/*
 * Uses MainBasePageFrame as the frame of the main base page router. On load, it sets up the
 * router, registers the main function page and debug tools routes, and makes the main function
 * page home. On unload, it detaches the router.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Toolsmenu.View;

namespace Brireria.UI.Device.View;

public partial class ScreenOnlineBasePage : LifecyclePage
{
	public ScreenOnlineBasePage()
	{
		InitializeComponent();
	}

	private void PageFrame_OnNavigating(object sender, NavigatingCancelEventArgs e)
	{
		// Cancelling refresh navigations keeps the frame from reloading its current page.
		if (e.NavigationMode == NavigationMode.Refresh)
		{
			e.Cancel = true;
		}
	}

	protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
	{
		base.OnPage_Loaded(sender, e);
		// The router has to be created before routes can be registered. If it is not, the
		// null-conditional calls skip registration.
		RouterManager.Instance.InitMainBasePageRouter(MainBasePageFrame, null);
		RouterManager.Instance.MainBasePageRouter?.RegisterRoute(MainBasePageRouterName.MainFunctionPage, typeof(ScreenControls), Base.FrameRouter.Navigation.RouterPageStartType.New);
		RouterManager.Instance.MainBasePageRouter?.RegisterRoute(MainBasePageRouterName.DebugToolsPage, typeof(DebugTools), Base.FrameRouter.Navigation.RouterPageStartType.New);
		RouterManager.Instance.MainBasePageRouter?.SetHomeRoute(MainBasePageRouterName.MainFunctionPage, false);
	}

	protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e)
	{
		base.OnPage_UnLoaded(sender, e);
		RouterManager.Instance.MainBasePageRouter.Detached();
	}
}
