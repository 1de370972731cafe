/*
 * Code-behind for the login form. Emptying the password box hides the error message, and the
 * password box swallows Ctrl+C, Ctrl+X and Shift+Insert.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Device.View;

public partial class LoginContent : UserControl
{
	public LoginContent()
	{
		InitializeComponent();
	}

	private void PwdTextChange(object sender, TextChangedEventArgs e)
	{
		if (string.IsNullOrEmpty(PasswordText.Password))
		{
			ErrorMessage.Visibility = Visibility.Collapsed;
		}
	}

	private void PasswordText_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		// Marking these keys handled in the preview phase stops them before the password box acts
		// on them.
		if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) || (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) || (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
		{
			e.Handled = true;
		}
	}
}
