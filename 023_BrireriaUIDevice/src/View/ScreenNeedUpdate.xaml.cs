using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class ScreenNeedUpdate : LifecyclePage
{
	public ScreenNeedUpdate()
	{
		InitializeComponent();
		base.DataContext = new ScreenNeedUpdateViewModel();
	}

	/// <summary>
	/// Routes back to the login page; the navigation is marshalled onto the UI thread.
	/// </summary>
	private void Button_Click(object sender, RoutedEventArgs e)
	{
		Application.Current.Dispatcher.Invoke(delegate
		{
			RouterManager.Instance.MainWindowRouter?.NavigateTo(MainRouterName.MainPage, null);
		});
	}
}
