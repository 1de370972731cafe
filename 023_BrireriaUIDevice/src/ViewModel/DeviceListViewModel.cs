/*
 * Drives the device tree and its right-click menus. On load it clears the tree selection,
 * initialises the device list service with a search callback, may show a notice about the UDP
 * listener port, and then starts a device search. Unloading stops the search. Each device's menu
 * depends on its connection status, and the menu items are bound to commands that open modal
 * dialogs, navigate to the debug tools page, log the device out or open a login window. The most
 * recent login window is kept in a field so that CloseWindow can close it later. New groups get
 * names generated by the service.
 */
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View;
using Brireria.UI.Device.ViewModel.List;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Device.ViewModel
{
    public class DeviceListViewModel : AbsDeviceListViewModel
    {
        /// <summary>
        /// Every command's can-execute delegate returns true, so the menu items are always enabled.
        /// Any refusal, such as an unsupported device, happens inside the handlers.
        /// </summary>
        public DeviceListViewModel()
        {

            DeviceReSizeCommand = new DelegateCommand<DeviceModel>(OnDeviceReSizeCommand, (args) => { return true; });

            DeviceRenameCommand = new DelegateCommand<DeviceModel>(OnDeviceRenameCommand, (args) => { return true; });

            DeviceChangePwdCommand = new DelegateCommand<DeviceModel>(OnDeviceChangePwdCommand, (args) => { return true; });

            DeviceLoginOutCommand = new DelegateCommand<DeviceModel>(OnDeviceLoginOutCommand, (args) => { return true; });

            DeviceLogDownLoadCommand = new DelegateCommand<DeviceModel>(OnDeviceLogDownLoadCommand, (args) => { return true; });

            DeviceLoginInCommand = new DelegateCommand<DeviceModel>(OnDeviceLoginInCommand, (args) => { return true; });


            // The subscription is on a static config event. Each language change asks the service
            // singleton to refresh login state.
            Config.CommonAppConfig.AppLanguageChanged += AppLanguageChanged;

        }

        private void AppLanguageChanged(object sender, Config.LanguageType e)
        {
            Brireria.Bll.Device.DeviceListService.Instance.UpdateLoginStateFromLanguage();
        }

        /// <summary>
        /// The order matters: Init registers SearchDevicesHandle first, and UdpSearch then finishes
        /// by calling SearchDevices with that same handler.
        /// </summary>
        public override void OnLoaded()
        {
            OnSelectDeviceTreeItem(null);
            _deviceListService.Init(false, SearchDevicesHandle);
            UdpSearch();
        }
        private void UdpSearch()
        {
            // If the service reports that the default UDP listener port is not in use, a modal
            // notice with a load button appears. Because ShowDialog blocks, StartSearch runs only
            // after the dialog closes, whether or not the listener was restarted. If the dialog's
            // DataContext is not a DialogBoxViewModel, no dialog appears and the search starts at
            // once.
            if (!_deviceListService.GetUseDefaultUdpSearchListenerPort())
            {
                DialogWindow dialog = new DialogWindow(true);
                var dc = dialog.DataContext as DialogBoxViewModel;
                if (dc != null)
                {
                    dc.SetDialogType(DialogType.Notice, "");

                    dc.Content = ResourceDictionaryManager.GetResource("UdpPortTip");
                    dc.RightButtonIsVisible = Visibility.Hidden;
                    dc.LoadButtonIsVisible = Visibility.Visible;
                    dc.LoadFunc = async () =>
                    {
                        // LoadFunc waits 3000 ms before probing port 16600. If the port is still
                        // in use it returns false and leaves the listener alone. Otherwise it
                        // restarts the listener on 16600 and returns true.
                        await Task.Delay(3000);
                        if(NetworkHelper.IsUdpPortInUse(16600))
                        {
                            return false;
                        }
                        _deviceListService.RestartUdpListener(16600);
                        return true;
                    };
                    dialog.ShowDialog();
                }

            }
           
            StartSearch();
        }
        /// <summary>
        /// This is public and is also used as the CloseAction of the add-by-IP dialog, so closing
        /// that dialog starts a new search.
        /// </summary>
        public void StartSearch()
        {
            _deviceListService.SearchDevices(SearchDevicesHandle) ;
        }
        /// <summary>
        /// This calls the service's static StopSearchDevices rather than going through the instance
        /// field that OnLoaded used.
        /// </summary>
        public override void OnUnLoad()
        {
            DeviceListService.StopSearchDevices();
        }
        #region Command
        /// <summary>
        /// Each property is get-only, so only the constructor assigns the command a menu item binds
        /// to.
        /// </summary>
        public DelegateCommand<DeviceModel> DeviceReSizeCommand { get; }
        public DelegateCommand<DeviceModel> DeviceRenameCommand { get; }
        public DelegateCommand<DeviceModel> DeviceChangePwdCommand { get; }
        public DelegateCommand<DeviceModel> DeviceLoginOutCommand { get; }
        public DelegateCommand<DeviceModel> DeviceLogDownLoadCommand { get; }
        public DelegateCommand<DeviceModel> DeviceSysLogDownLoadCommand { get; }
        public DelegateCommand<DeviceModel> DeviceLoginInCommand { get; }
        #endregion
        protected override bool OnCheckGroupNameExists(TreeItemModel deviceGroup)
        {
            return DeviceListService.CheckGroupNameExists(deviceGroup);
        }
        #region Event
        /// <summary>
        /// The menu depends on status. OnlineNotLogged gets a single Login item. Offline gets
        /// Delete. OnlineLogged gets resize, rename, change password, debug log, a separator and
        /// logout. Any other status gets a styled menu with no items. Each call replaces
        /// DeviceContextItems.
        /// </summary>
        protected override void CreateDeviceContextMenu(TreeDeviceItemModel itemModelDeviceModel)
        {
            if (itemModelDeviceModel.DeviceModel.Status != brireria.Core.Device.Model.Device.DeviceStatus.OnlineNotLogged)
            {
                ContextMenu menu = new ContextMenu()
                {
                    Style = ResourceDictionaryManager.GetResourceObj<Style>("DefaultContextMenu"),
                    BorderBrush = ResourceDictionaryManager.GetResourceObj<Brush>("DefaultBorderBrush")
                };

                if (itemModelDeviceModel.DeviceModel.Status == brireria.Core.Device.Model.Device.DeviceStatus.Offline)
                {
                    // Delete passes the whole tree item as the command parameter, while the other
                    // items pass its DeviceModel.
                    TopMenuItem deviceDeleteItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_RightItemDelete"), DeviceDeleteCommand, itemModelDeviceModel, "RightItemDeleteDrawingImage", "TextColor1");
                    menu.Items.Add(deviceDeleteItem);
                }
                else if (itemModelDeviceModel.DeviceModel.Status == brireria.Core.Device.Model.Device.DeviceStatus.OnlineLogged)
                {
                    TopMenuItem deviceResizeItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_ResetScreenWidth"), DeviceReSizeCommand, itemModelDeviceModel.DeviceModel, "RightItemResizeDrawingImage", "TextColor1");
                    menu.Items.Add(deviceResizeItem);

                    TopMenuItem deviceRenameItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_Rename"), DeviceRenameCommand, itemModelDeviceModel.DeviceModel, "RightItemEditDrawingImage", "TextColor1");
                    menu.Items.Add(deviceRenameItem);

                    TopMenuItem changePwdItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_ChangePwdTitle"), DeviceChangePwdCommand, itemModelDeviceModel.DeviceModel,
                        "RightItemChangePwdDrawingImage", "TextColor1");
                    menu.Items.Add(changePwdItem);

                    TopMenuItem deviceLogItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Debugging_showdebuglog"),
                        DeviceLogDownLoadCommand,
                        itemModelDeviceModel.DeviceModel,
                        "RightItemDownLoadDrawingImage", "TextColor1");
                    menu.Items.Add(deviceLogItem);

                    // The -30 left margin shifts the separator 30 units to the left of its normal
                    // position.
                    Separator s1 = new Separator()
                    {
                        Background = ResourceDictionaryManager.GetResourceObj<Brush>("DefaultBorderBrush"),
                        Margin = new Thickness(-30, 4, 0, 4)
                    };
                    menu.Items.Add(s1);

                    TopMenuItem logoutItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Device_RightItemLoginOut"), DeviceLoginOutCommand, itemModelDeviceModel.DeviceModel, "RightItemLoginOutDrawingImage", "TextColor1");
                    menu.Items.Add(logoutItem);
                }
                DeviceContextItems = menu;
            }
            else
            {
                ContextMenu menu = new ContextMenu()
                {
                    Style = ResourceDictionaryManager.GetResourceObj<Style>("DefaultContextMenu"),
                    BorderBrush = ResourceDictionaryManager.GetResourceObj<Brush>("DefaultBorderBrush")
                };
                TopMenuItem loginItem = CreateTopMenuItem(ResourceDictionaryManager.GetResource("Text_Device_Login"), DeviceLoginInCommand, itemModelDeviceModel.DeviceModel, "LoginDrawingImage", "TextColor1");
                // The lone login item gets a minimum width of 100 so the one-item menu does not
                // collapse to the width of its text.
                loginItem.MinWidth = 100;
                menu.Items.Add(loginItem);
                DeviceContextItems = menu;
            }
        }
        /// <summary>
        /// Confirming the modal add-by-IP dialog hands the entered addresses to
        /// DeviceManager.AddSearchIps. Closing it restarts the search through StartSearch.
        /// </summary>
        protected override void OnAddDeviceAction()
        {
            SearchDeviceByIp sdbi = new SearchDeviceByIp();
            SearchDeviceByIpViewModel dc = sdbi.DataContext as SearchDeviceByIpViewModel;
            if (dc != null)
            {
                dc.CloseAction = StartSearch;
                dc.ConfirmAction = DeviceManager.Instance.AddSearchIps;
            }
            sdbi.ShowDialog();
        }

        /// <summary>
        /// The support check applies only to a non-null device: an unsupported one gets an error
        /// result with a duration argument of 3 and stops here, while a null device skips the
        /// check. The handler does not download anything itself; it navigates to the debug tools
        /// page.
        /// </summary>
        private void OnDeviceLogDownLoadCommand(DeviceModel device)
        {
            NLogHelper.LogDebug("调试窗口,右键启动日志下载,设备:"+device?.AliasName);
            if (device != null && !device.IsSupport())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("DebugTool_NotSupport"), ResultType.Error, 3);
                return;
            }
           
            ShowDebugWindow();
        }

        public void ShowDebugWindow()
        {
            NLogHelper.LogDebug("调试窗口,右键启动获取窗口");
            // The null-conditional call means nothing happens if the main page router has not been
            // set.
            RouterManager.Instance.MainBasePageRouter?.NavigateTo(MainBasePageRouterName.DebugToolsPage);
        }



        /// <summary>
        /// Rename uses the same support gate as log download and resize, then opens a modal
        /// RenameView built from the device.
        /// </summary>
        private void OnDeviceRenameCommand(DeviceModel device)
        {
            if (device != null && !device.IsSupport())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("DebugTool_NotSupport"), ResultType.Error, 3);
                return;
            }
            RenameView sdbi = new RenameView(device);
            sdbi.ShowDialog();
        }

        private void OnDeviceReSizeCommand(DeviceModel device)
        {
            if (device != null && !device.IsSupport())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("DebugTool_NotSupport"), ResultType.Error, 3);
                return;
            }
            DeviceReSizeView sdbi = new DeviceReSizeView(device);
            sdbi.ShowDialog();
        }
                    
        /// <summary>
        /// The direct cast requires the dialog's DataContext to be a DialogBoxViewModel. The
        /// warning dialog is shown modeless with Show, so this method returns before the user
        /// answers. Only the confirm button triggers the logout and then publishes
        /// "MainRouterMessage" at DataBind priority.
        /// </summary>
        private void OnDeviceLoginOutCommand(DeviceModel device)
        {
            DialogWindow dialog = new DialogWindow(true);
            var dc = (DialogBoxViewModel)dialog.DataContext;
            dc.SetDialogType(DialogType.Warning, "");
            dc.Content = ResourceDictionaryManager.GetResource("Device_RightItemLoginOutTipTitle");
            dc.ContentTip = ResourceDictionaryManager.GetResource("Device_RightItemLoginOutTipContent");
            dc.TipsVisibility = Visibility.Visible;
            dc.RightButtomText = ResourceDictionaryManager.GetResource("Device_RightItemLoginOutButton");
            dc.ConfirmCallback = () =>
            {
                DeviceListService.Instance.LoginOut(device);
                MessageCenter.Instance.Publish(this, new MessageEventArgs("MainRouterMessage", ""), DispatcherPriority.DataBind);
            };
           
            dialog.Show();

        }

        /// <summary>
        /// If any open window holds a ScreenControls whose view model has monitoring or real-time
        /// debugging checked, the command returns without feedback. Otherwise it opens a modeless
        /// LoginPage owned by the main window, titled with the device's alias.
        /// </summary>
        private void OnDeviceLoginInCommand(DeviceModel device)
        {
            var screenOnlinePageViewModel = GetScreenOnlinePageViewModel();
            if (screenOnlinePageViewModel != null)
            {
                if (screenOnlinePageViewModel.MonitoringBtnCheck || screenOnlinePageViewModel.RealTimeDebuggingCheck)
                {
                    return;
                }
            }
            // Each call creates a new window and overwrites _win, so only the latest login window
            // is tracked.
            _win = new LoginPage();
            _win.UpdateDeviceName(device.AliasName);
            _win.Owner = System.Windows.Application.Current.MainWindow;
            _win.Show();
        }

        /// <summary>
        /// This holds the most recent login window opened by OnDeviceLoginInCommand, until
        /// CloseWindow closes it and clears the field.
        /// </summary>
        private LoginPage _win;

        /// <summary>
        /// Windows are scanned in the order of Application.Current.Windows, and the first
        /// ScreenControls with a ScreenOnlinePageViewModel context wins. Only the first
        /// ScreenControls in each window is examined. If its DataContext has another type, the scan
        /// moves on to the next window.
        /// </summary>
        private ScreenOnlinePageViewModel GetScreenOnlinePageViewModel()
        {
            foreach (Window window in Application.Current.Windows)
            {
                var screenOnlinePage = FindVisualChild<ScreenControls>(window);
                if (screenOnlinePage != null)
                {
                    var dataContext = screenOnlinePage.DataContext as ScreenOnlinePageViewModel;
                    if (dataContext != null)
                    {
                        return dataContext;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// This is a depth-first, pre-order search that tests each child before descending into it.
        /// For example, with Window → Grid → [Border → ScreenControls, Panel], the ScreenControls
        /// under Border is returned before Panel is visited. The parent itself is never tested.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    return typedChild;
                }
                var result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Calling this when no login window is open, or calling it a second time, does nothing
        /// because _win is null.
        /// </summary>
        public void CloseWindow()
        {
            if (_win != null)
            {
                _win.Close();
                _win = null;
            }
        }



        /// <summary>
        /// Unlike rename and resize, a null device returns here silently and no dialog opens. An
        /// unsupported device gets the same error result as the other commands.
        /// </summary>
        private void OnDeviceChangePwdCommand(DeviceModel device)
        {
            if (device == null)
            {
                return;
            }
            if (!device.IsSupport())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("DebugTool_NotSupport"), ResultType.Error, 3);
                return;
            }
            ChangePasswordView changePwdView = new ChangePasswordView(device);

            changePwdView.ShowDialog();
        }
        /// <summary>
        /// The name comes from GetMaxName for a common group under the "Root" parent id. It is
        /// logged and then added at the top level of TreeViewItems.
        /// </summary>
        protected override void OnAddGroup()
        {
            string groupName = DeviceListService.GetMaxName(GroupType.CommonGroup, "Root");
            NLogHelper.LogInfo("添加分组，名称：" + groupName);
            AddGroup(TreeViewItems, groupName, GroupType.CommonGroup);
        }

        /// <summary>
        /// A subgroup's name is generated with the parent group's Id in place of "Root", so names
        /// are computed per parent.
        /// </summary>
        protected override void OnAddSubGroup(TreeGroupItemModel group)
        {
            string groupName = DeviceListService.GetMaxName(GroupType.CommonGroup, group.Id);
            AddGroup(group, groupName, GroupType.CommonGroup);
        }
        #endregion
    }
}
