/*
 * Handles the Wi-Fi list's row selection, its connect context menu and its right-click menu of
 * edit, disconnect and forget. Shared state is WifiConfigInfo (the current access point),
 * WifiList, the remembered selectedWifi name, and the Connect/Disconnect button visibilities. The
 * access point's State picks the path. A connected network only swaps the buttons. A configured
 * network reconnects through NetWorkService at once. Other networks connect directly when open, or
 * through the WifiLogin window when secured, behind a warning dialog when IsSpecificConnection(2)
 * is true. Every NetWorkService call reports back through a callback that only writes a log entry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using brireria.Core.Device.Control.NetWork;
using Brireria.UI.Common.Enum;
using Brireria.UI.MonitorControl.View.UserControlView;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// VPlayer详情设置的ViewModel
    /// </summary>
    public partial class NetworkControlVM : AbsSettingControlViewModel
    {
        /// <summary>
        /// wifi选中改变命令
        /// </summary>
        private void OnDataGridSelectionChanged(object obj)
        {
            // Nothing is toggled or connected when there is no current access point or the list is
            // empty. The check does not confirm that WifiConfigInfo is still one of WifiList's
            // rows.
            if (WifiConfigInfo == null || WifiList.Count <= 0)
            {
                return;
            }

            // A connected network needs no call. Only the Disconnect button is shown, and the
            // method ends.
            if (WifiConfigInfo.State == AccessPointState.Connected)
            {
                DisConnectVisibleValue = Visibility.Visible;
                ConnectVisibleValue = Visibility.Collapsed;
            }
            else if (WifiConfigInfo.State == AccessPointState.Configured)
            {
                // A configured network is connected directly with its name, an empty string, false
                // and its Security value. No dialog or login window is shown on this path.
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                    // The callback reads the WifiConfigInfo property when it runs, not when the
                    // call was made, so it may log a different or null selection; hence the ?. in
                    // both log lines. A null result counts as failure.
                    NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, String.Empty, false, WifiConfigInfo.Security, result =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                            return;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                        }
                    });
                }
            }
            else
            {
                // This covers every State other than Connected and Configured. The Security text
                // decides between a direct connect and the login window.
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    // The "NONE" match is a case-sensitive substring test, so any Security text
                    // containing it takes the direct open-network path.
                    if (WifiConfigInfo.Security.Contains("NONE"))
                    {
                        // When IsSpecificConnection(2) is true, the connect runs only from the
                        // dialog's first callback. The second callback only logs a cancel, leaving
                        // the buttons already set above.
                        if (IsSpecificConnection(2) is true)
                        {
                            ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                                    NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, String.Empty, false, WifiConfigInfo.Security, result =>
                                    {
                                        if (result != null && result.IsSuccess)
                                        {
                                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                            return;
                                        }
                                        else
                                        {
                                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                                        }
                                    });
                                }, () =>
                                {
                                    NLogHelper.LogDebug($"用户取消登录");
                                });
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                            NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, String.Empty, false, WifiConfigInfo.Security, result =>
                            {
                                if (result != null && result.IsSuccess)
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                    return;
                                }
                                else
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                                }
                            });
                        }
                    }
                    else
                    {
                        // Secured networks follow the same gating, but the confirmed action opens
                        // the login window instead of calling TryConnect.
                        if (IsSpecificConnection(2) is true)
                        {
                            ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                                {
                                    WIFILogin();
                                }, () =>
                                {
                                    NLogHelper.LogDebug($"用户取消登录");
                                });
                        }
                        else
                        {
                            WIFILogin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中链接WIFI或断开WIFI命令
        /// </summary>
        public ICommand DataGridContextMenuCommand => new DelegateCommand<object>(OnDataGridContextMenuCommand, arg => true);

        /// <summary>
        /// 链接或断开Wifi
        /// </summary>
        /// <param name="obj"></param>
        private void OnDataGridContextMenuCommand(object obj)
        {
            // The same state branching as the selection handler applies. In the open-network
            // branch, however, this path passes String.Empty as TryConnect's fourth argument
            // instead of WifiConfigInfo.Security.
            if (WifiConfigInfo == null || WifiList.Count <= 0)
            {
                return;
            }

            if (WifiConfigInfo.State == AccessPointState.Connected)
            {
                DisConnectVisibleValue = Visibility.Visible;
                ConnectVisibleValue = Visibility.Collapsed;
            }
            else if (WifiConfigInfo.State == AccessPointState.Configured)
            {
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                    // In this path the saved network's Security string is passed through. The
                    // selection-change path passes the same arguments.
                    NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, String.Empty, false, WifiConfigInfo.Security, result =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                            return;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                        }
                    });
                }
            }
            else
            {
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    if (WifiConfigInfo.Security.Contains("NONE"))
                    {
                        if (IsSpecificConnection(2) is true)
                        {
                            ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】开始");
                                    // The confirm action runs after the dialog closes, when the
                                    // selection may have changed, so the name is read with ?.
                                    // here.
                                    NetWorkService.Instance.TryConnect(WifiConfigInfo?.Name, String.Empty, false, String.Empty, result =>
                                    {
                                        if (result != null && result.IsSuccess)
                                        {
                                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                            return;
                                        }
                                        else
                                        {
                                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                                        }
                                    });
                                }, () =>
                                {
                                    NLogHelper.LogDebug($"用户取消登录");
                                });
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                            // Unlike the selection handler's open-network call, the fourth
                            // argument here is String.Empty.
                            NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, String.Empty, false, String.Empty, result =>
                            {
                                if (result != null && result.IsSuccess)
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                    return;
                                }
                                else
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                                }
                            });
                        }
                    }
                    else
                    {
                        if (IsSpecificConnection(2) is true)
                        {
                            ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                                {
                                    WIFILogin();
                                }, () =>
                                {
                                    NLogHelper.LogDebug($"用户取消登录");
                                });
                        }
                        else
                        {
                            WIFILogin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// WIFI登录
        /// </summary>
        private void WIFILogin()
        {
            // Even when called directly, the window never opens for a null or already connected
            // access point; that case only logs.
            if (WifiConfigInfo != null && WifiConfigInfo.State != AccessPointState.Connected)
            {
                // The name is captured once, so the start and end actions below target the row
                // that was selected when the window opened, even if the selection moves meanwhile.
                var name = WifiConfigInfo.Name;

                NLogHelper.LogDebug($"用户确认登录");
                // The login window takes the main window's current actual size and has it as
                // Owner. Together with CenterOwner below, this places the window over the main
                // window.
                WifiLogin wind = new WifiLogin
                {
                    Owner = Application.Current.MainWindow,
                    ResizeMode = ResizeMode.CanResize,
                    Width = Application.Current.MainWindow.ActualWidth,
                    Height = Application.Current.MainWindow.ActualHeight,
                };

                // The cast requires WifiLogin's DataContext to be a WifiLoginViewModel; any other
                // type throws InvalidCastException.
                var wifiLoginViewModel = (WifiLoginViewModel)wind.DataContext;
                wifiLoginViewModel.UpdateScreenInfo(WifiConfigInfo);
                // The row is looked up by name each time the action runs, so a rebuilt WifiList
                // still gets its matching row flagged. If no row has that name, nothing changes.
                wifiLoginViewModel.StartConnAction = () =>
                {
                    var wifi = WifiList.FirstOrDefault(r => { return name.Equals(r.Name); });
                    if (wifi != null)
                    {
                        wifi.ConnectingVisibility = true;
                    }
                };

                // End clears the flag that start set, on whichever row currently carries the
                // captured name.
                wifiLoginViewModel.EndConnAction = () =>
                {
                    var wifi = WifiList.FirstOrDefault(r => { return name.Equals(r.Name); });
                    if (wifi != null)
                    {
                        wifi.ConnectingVisibility = false;
                    }
                };

                wind.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog is modal and returns only when the login window closes.
                wind.ShowDialog();
            }
            else
            {
                NLogHelper.LogDebug("WIFI未选中或已连接");
            }
        }

        /// <summary>
        /// wifi右键命令
        /// </summary>
        public ICommand MenuItemSelectedCommand => new DelegateCommand<object>(OnMenuItemSelectedCommand, arg => true);

        /// <summary>
        /// 右键菜单处理方法
        /// 0-修改 1-断开 2-忘记
        /// </summary>
        /// <param name="arg"></param>
        public void OnMenuItemSelectedCommand(object arg)
        {
            // When nothing is current, the selection is rebuilt from the remembered selectedWifi
            // name. Without a remembered name or any rows, the command is ignored.
            if (WifiConfigInfo == null)
            {
                if (WifiList.Count > 0)
                {
                    if (selectedWifi != null)
                    {
                        foreach (var wifi in WifiList)
                        {
                            // The loop does not break, so with duplicate names the last match
                            // wins. With no match, WifiConfigInfo stays null and the method
                            // returns just below.
                            if (wifi.Name == selectedWifi)
                            {
                                WifiConfigInfo = wifi;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            if (WifiConfigInfo != null)
            {
                // The name is stored so a later menu call can restore the selection after
                // WifiConfigInfo has been cleared.
                selectedWifi = WifiConfigInfo.Name;
            }
            else
            {
                return;
            }

            // arg must be a string holding an integer. A non-string throws InvalidCastException,
            // and non-numeric text throws FormatException. For example, "1" disconnects, while "7"
            // reaches default and only logs.
            switch (int.Parse((string)arg))
            {
                case 0://0-修改
                    // Editing is refused while the network is Connected or Connecting; the menu
                    // click then does nothing.
                    if (WifiConfigInfo.State == AccessPointState.Connected
                        || WifiConfigInfo.State == AccessPointState.Connecting)
                    {
                        return;
                    }
                    // Unlike WIFILogin, this edit path always asks for confirmation first. It also
                    // sets no start or end actions, so the row's ConnectingVisibility is not
                    // toggled while connecting.
                    ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                        {
                            NLogHelper.LogDebug($"用户确认登录");
                            WifiLogin wind = new WifiLogin
                            {
                                Owner = Application.Current.MainWindow,
                                ResizeMode = ResizeMode.CanResize,
                                Width = Application.Current.MainWindow.ActualWidth,
                                Height = Application.Current.MainWindow.ActualHeight,
                            };
                            var wifiLoginViewModel = (WifiLoginViewModel)wind.DataContext;
                            wifiLoginViewModel.UpdateScreenInfo(WifiConfigInfo);

                            wind.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            wind.ShowDialog();
                        }, () =>
                        {
                            NLogHelper.LogDebug($"用户取消登录");
                        });
                    break;
                case 1://1-断开
                    NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】开始");
                    // Disconnect is keyed by the network name. On failure, the log includes
                    // result?.Code, which is empty when the result itself is null.
                    NetWorkService.Instance.Disconnect(WifiConfigInfo.Name, result =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】成功");
                            return;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】失败【{result?.Code}】");
                        }
                    });
                    break;

                case 2://2-忘记
                    // Forget is keyed by DeviceModel.Id rather than by the selected network's
                    // name. The log entries describe the outcome as forgetting the password.
                    NetWorkService.Instance.Forget(DeviceModel.Id, result =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            NLogHelper.LogDebug("忘记密码成功");
                            return;
                        }

                        NLogHelper.LogDebug("忘记密码失败");
                    });
                    break;
                // Any number other than 0, 1 or 2 is only logged and changes nothing.
                default:
                    NLogHelper.LogDebug($"未知命令");
                    break;
            }
        }

        /// <summary>
        /// wifi连接命令
        /// </summary>
        public ICommand MenuItemConnectedCommand => new DelegateCommand<object>(OnMenuItemConnectedCommand, arg => true);
    }
}
