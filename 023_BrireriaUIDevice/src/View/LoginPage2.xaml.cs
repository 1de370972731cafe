/*
 * Login page built on LifecyclePage; its code-behind only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Base.FrameRouter.Service;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class LoginPage2 : LifecyclePage
{
	private LoginPage2ViewModel _viewModel;

	public LoginPage2()
	{
		InitializeComponent();
	}
}
