using System.Windows;
using System.Windows.Controls;
using Base.MessageCenter;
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
	/// Asks the main page to open the login dialog for the selected device; the message is
	/// published on the UI thread.
	/// </summary>
	private void Button_Click(object sender, RoutedEventArgs e)
	{
		Application.Current.Dispatcher.Invoke(delegate
		{
			MessageCenter.Instance.Publish(this, new MessageEventArgs("ShowLoginWindow", null));
		});
	}
}
