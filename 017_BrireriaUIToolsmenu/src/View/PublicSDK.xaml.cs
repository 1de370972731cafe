/*
 * Window code-behind that closes on request, can be dragged by its border, and enables the confirm
 * button only while the IP control's text parses as an IP address.
 */
using System.Net;
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Toolsmenu.ViewModel;


namespace  Brireria.UI.Toolsmenu.View;

public partial class PublicSDK 
{
    private SysLogSettingViewModel currentViewModel;
    public PublicSDK()
    {
        InitializeComponent();
        currentViewModel = DataContext as SysLogSettingViewModel;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloseWindow(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }
    
    /// <summary>
    /// The string argument is the entered text; any IPv4 or IPv6 form that IPAddress.TryParse
    /// accepts enables the button, and text such as "abc" disables it.
    /// </summary>
    private void IpAddressControl_IPValidated(object sender, string e)
    {
        if (IPAddress.TryParse(e, out _))
        {
            ConfirmButton.IsEnabled = true;
        }
        else
        {
            ConfirmButton.IsEnabled = false;
        }
    }
}
