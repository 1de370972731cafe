/*
 * Hosts an interactive SSH terminal for the selected device. ConnectToDevice runs when the control
 * loads or when the view model reports a device change. It opens a session as admin on port 1212
 * and passes the shell stream to Connect, which wires a stream notifier, the view model and the
 * terminal control together. Each resize recomputes how many characters fit and passes that grid
 * to the view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Toolsmenu.View.SSHResource;
using Brireria.UI.Toolsmenu.View.SSHResource.Data;
using Brireria.UI.Toolsmenu.View.SSHResource.Helper;
using Brireria.UI.Toolsmenu.ViewModel;
using Renci.SshNet;

namespace  Brireria.UI.Toolsmenu.View;

public partial class UC_SSHShell
{
    private readonly SSHShellViewModel viewModel;
    /// <summary>
    /// Only one notifier is live at a time, because Connect stops the previous one before replacing
    /// it.
    /// </summary>
    private IWindowStreamNotifier notifier;
    public Connection Connection { get; set; }

    public string sshPassword;
    public Action<string> action;

    public UC_SSHShell()
    {
        InitializeComponent();
        viewModel = new SSHShellViewModel();
        DataContext = viewModel;
        IsVisibleChanged += this_IsVisibleChanged;
        SizeChanged += this_SizeChanged;
    }
    // 监听 ViewModel 中的设备变更事件
    private void ViewModel_DeviceChanged(object sender, EventArgs e)
    {
        // The IsLoaded check stops a device change raised while the control is out of the visual
        // tree from opening a connection.
        if (DataContext is SSHShellViewModel viewModel && viewModel.CurrentDeviceModel != null && IsLoaded)
        {
            // 设备发生变更时，连接到新设备
            NLogHelper.LogDebug($"设备改变触发SSH连接: {viewModel.CurrentDeviceModel.AliasName}");
            ConnectToDevice(viewModel.CurrentDeviceModel);
        }
    }
    private void ViewModel_Error(object? sender, ErrorEventArgs e)
    {
        NLogHelper.LogError("SSHShellViewModel_Error"+ e.Message);
    }
    private void this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Detaches itself on the first visibility change and does nothing else.
        IsVisibleChanged -= this_IsVisibleChanged;
    }
    private void this_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ChangeSizeAndCharNumber();
    }
    public void Connect(ShellStream stream, ConnectionSettings settings)
    {
        // Stopping the old notifier first keeps a previous session from still feeding
        // terminalControl.
        notifier?.Stop();
        notifier = new ShellStreamNotifier(terminalControl, stream); //基于当前会话 创建监听
        viewModel.Connect(notifier, stream, settings);
        notifier.Start();
        terminalControl.Terminal = viewModel.Terminal;
        ChangeSizeAndCharNumber();
    }
    private void OnKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Focus that lands on the user control itself is passed on to the terminal so that typed
        // keys reach the shell.
        if (e.NewFocus == this)
        {
            terminalControl.Focus();
            Keyboard.Focus(terminalControl);
        }
    }
    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // 组件加载完成后添加监听
        if (DataContext is SSHShellViewModel viewModel)
        {
            // 先取消订阅，再重新订阅（确保只订阅一次）
            viewModel.Error -= ViewModel_Error;
            // Loaded can fire again when the control is re-added to the tree. Removing each
            // handler before adding it leaves a single handler per event.
            viewModel.Error += ViewModel_Error;
            viewModel.DeviceChanged -= ViewModel_DeviceChanged;
            viewModel.DeviceChanged += ViewModel_DeviceChanged;
            
            // 如果已经有选中的设备，立即连接
            if (viewModel.CurrentDeviceModel != null)
            {
                // Connects at once to a device that was selected before the control loaded. Later
                // selections arrive through DeviceChanged.
                ConnectToDevice(viewModel.CurrentDeviceModel);
            }
        }
    }

    private async Task ConnectToDevice(DeviceModel? deviceModel)
    {
        // Only a device with status OnlineLogged is connected. A null device or any other status
        // is just logged.
        if (deviceModel != null && deviceModel.Status == DeviceStatus.OnlineLogged)
        {
            NLogHelper.LogDebug($"开始连接设备: {deviceModel.AliasName}");
            try
            {
                // The root is disabled while the connection is being made. If an exception is
                // thrown, the catch block re-enables it.
                root.IsEnabled = false;
                var connectionSettings = new ConnectionSettings();
                connectionSettings.ServerAddress = deviceModel.IpAddress;
                connectionSettings.ServerPort = 1212;
                connectionSettings.Username = "admin";
                // Devices on the rk356x and rk3328 platforms use a fixed password, and all other
                // devices use the password stored on the device model.
                connectionSettings.Password =
                    deviceModel.Platform == "rk356x" || deviceModel.Platform == "rk3328"
                        ? "<DEVICE_SSH_PASSWORD>"
                        : deviceModel.Password;
                // 连接SSH，存入一个全局变量。
                var res = new SSHHelper();
                Connection = await res.MakeConnectionAsync(connectionSettings, 160, 40);
                Connect(Connection.Stream, Connection.Settings);
                root.IsEnabled = true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("SSHShell_Loaded"+ ex.Message);
                root.IsEnabled = true;
            }
        }
        else
        {
            NLogHelper.LogInfo("设备未选择或设备未登录");
        }
    }
    private void ChangeSizeAndCharNumber()
    {
        // Leaves a margin of 50 pixels in width and 25 in height, and falls back to 100 when the
        // root is too small, as when ActualWidth is still 0 before layout.
        terminalControl.Width = root.ActualWidth - 50 > 0 ? root.ActualWidth - 50 : 100;
        terminalControl.Height = root.ActualHeight - 25 > 0 ? root.ActualHeight - 25 : 100;
        // 17是padding的数值，7.14666是字体的宽度，15.22333是字体的高度。要将字体的实际值应用到Data(length, height)。 
        var newCharLength = (int)((terminalControl.Width - 17) / 7.14666);
        var newCharHeight = (int)(terminalControl.Height / 15.22333); 
        viewModel.ChangeSize(newCharLength, newCharHeight);
        
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // 移除事件监听
        if (DataContext is SSHShellViewModel viewModel)
        {
            // Mirrors the subscriptions in UserControl_Loaded, so the view model stops calling
            // this control once it leaves the tree.
            viewModel.Error -= ViewModel_Error;
            viewModel.DeviceChanged -= ViewModel_DeviceChanged;
        }
    }
}
