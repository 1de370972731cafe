/*
 * Lifecycle page whose code-behind only loads its XAML components.
 */
using System.Windows;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class ScreenOffLinePage : LifecyclePage
{
	public ScreenOffLinePage()
	{
		InitializeComponent();
	}
}
