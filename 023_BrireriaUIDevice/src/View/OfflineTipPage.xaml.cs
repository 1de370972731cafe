/*
 * Tip dialog shown as a mask window that is owned by the main window and sized to it, or 1366 by
 * 768 when no main window exists. Its close button just closes it.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class OfflineTipPage : MaskWindow
{
	public OfflineTipPage()
	{
		InitializeComponent();
		Owner = Application.Current.MainWindow;
		Width = Application.Current.MainWindow?.ActualWidth ?? 1366.0;
		Height = Application.Current.MainWindow?.ActualHeight ?? 768.0;
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
