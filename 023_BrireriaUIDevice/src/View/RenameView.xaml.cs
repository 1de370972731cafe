/*
 * Rename dialog for a device, backed by a RenameViewModel whose Loaded command runs when the
 * window loads.
 */
using System.Windows;
using System.Windows.Input;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class RenameView : MaskWindow
{
	public RenameView(DeviceModel deviceModel)
	{
		InitializeComponent();
		base.DataContext = new RenameViewModel(deviceModel);
		Loaded += (_, _) => (DataContext as RenameViewModel)?.Loaded.Execute(this);
		base.Owner = Application.Current.MainWindow;
		// There is no fallback size here, so a main window must exist.
		base.Width = Application.Current.MainWindow.ActualWidth;
		base.Height = Application.Current.MainWindow.ActualHeight;
		maintext.Focus();
		// Selects the whole of maintext's text so that typing replaces it.
		maintext.Select(0, maintext.Text.Length);
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
	{
		Close();
	}
}
