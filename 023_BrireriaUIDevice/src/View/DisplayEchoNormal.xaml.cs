/*
 * Hosts a display-echo view with a freshly created DisplayEchoViewModel as its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class DisplayEchoNormal : UserControl
{
	public DisplayEchoNormal()
	{
		InitializeComponent();
		DisplayEchoViewModel displayEchoViewModel = new DisplayEchoViewModel();
		DataContext = displayEchoViewModel;
	}
}
