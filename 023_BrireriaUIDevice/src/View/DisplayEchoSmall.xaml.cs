/*
 * Small variant of the display-echo view. It creates its own DisplayEchoViewModel and exposes a
 * bindable HideSmallDisplayViewCommand dependency property, which defaults to null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.Device.View;

public partial class DisplayEchoSmall : UserControl
{
	public static readonly DependencyProperty HideSmallDisplayViewCommandProperty = DependencyProperty.Register("HideSmallDisplayViewCommand", typeof(ICommand), typeof(DisplayEchoSmall), new PropertyMetadata(null));

	public DisplayEchoSmall()
	{
		InitializeComponent();
		DataContext = new DisplayEchoViewModel();
	}

	public ICommand HideSmallDisplayViewCommand
	{
		get
		{
			return (ICommand)GetValue(HideSmallDisplayViewCommandProperty);
		}
		set
		{
			SetValue(HideSmallDisplayViewCommandProperty, value);
		}
	}
}
