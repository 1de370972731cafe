/*
 * Shows a device-resize dialog as a mask window over the main window, backed by a ResizeViewModel
 * that gets this window's Close method as a callback. Keyboard handling links the fields in order:
 * Tab or Return in the width field moves to the height field. In the height field, Tab moves to
 * the reminder checkbox and Return runs the view model's ConfirmCmd. Closing by button or by a
 * mouse-down on the grid hands activation back to the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class DeviceReSizeView : MaskWindow
{
	public DeviceReSizeView(DeviceModel deviceModel)
	{
		InitializeComponent();
		DataContext = new ResizeViewModel(deviceModel, Close);
		Owner = Application.Current.MainWindow;
		// If there is no main window, the size falls back to 1366 by 768.
		Width = Application.Current.MainWindow?.ActualWidth ?? 1366.0;
		Height = Application.Current.MainWindow?.ActualHeight ?? 768.0;
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void DeviceReSizeView_OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return && DataContext is ResizeViewModel resizeViewModel)
		{
			resizeViewModel.ConfirmCmd?.Execute(this);
		}
	}

	private void DeviceReSizeView_OnLoaded(object sender, RoutedEventArgs e)
	{
		ScreenWidthControl.KeyDown += ScreenWidthControlOnKeyDown;
		ScreenHeightControl.KeyDown += ScreenHeightControlOnKeyDown;
	}

	private void ScreenWidthControlOnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Tab || e.Key == Key.Return)
		{
			ScreenHeightControl.Focus();
		}
	}

	private void ScreenHeightControlOnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return && DataContext is ResizeViewModel resizeViewModel)
		{
			resizeViewModel.ConfirmCmd?.Execute(this);
		}
		else if (e.Key == Key.Tab)
		{
			NotRemindCheckBox.Focus();
		}
	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		try
		{
			Application.Current.MainWindow?.Activate();
		}
		catch (Exception ex)
		{
			// A failure to activate the main window is logged and does not escape OnClosed.
			NLogHelper.LogError("DeviceReSizeView.OnClosed error:", ex);
		}
	}

	private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
	{
		Close();
	}
}
