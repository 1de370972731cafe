/*
 * Login dialog shown as a mask window sized to the main window, or 1366 by 768 when there is none.
 * It wraps a login content control whose LoginPageViewModel drives the form. Once the window
 * loads, the view model gets the window's Close as its CloseAction, so the content's DataContext
 * must already be a LoginPageViewModel by then.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class LoginPage : MaskWindow
{
	public LoginPage()
	{
		InitializeComponent();
		Owner = Application.Current.MainWindow;
		Width = Application.Current.MainWindow?.ActualWidth ?? 1366.0;
		Height = Application.Current.MainWindow?.ActualHeight ?? 768.0;
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		if (loginContent.DataContext is LoginPageViewModel loginPageViewModel)
		{
			loginPageViewModel.CloseAction = base.Close;
		}
	}

	private void Window_MouseDown(object sender, MouseButtonEventArgs e)
	{
		if (e.LeftButton == MouseButtonState.Pressed)
		{
			DragMove();
		}
	}

	private void Login_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	public void UpdateDeviceName(string deviceName)
	{
		if (loginContent.DataContext is LoginPageViewModel loginPageViewModel)
		{
			// Formats the device name into the Text_Device_PleaseInput2 resource string to build
			// the prompt.
			loginPageViewModel.DeviceNameTips = string.Format(ResourceDictionaryManager.GetResource("Text_Device_PleaseInput2"), deviceName);
		}
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
