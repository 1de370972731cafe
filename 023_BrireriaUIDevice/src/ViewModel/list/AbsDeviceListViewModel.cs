/*
 * Base view model for a device tree list, which subclasses extend with group creation, name
 * checks, context menus and device adding. A tree from a search or discovery result enters through
 * SearchDevicesHandle and becomes the filter source in _searchTreeViewItems.
 * UpdateTreeViewItemsToView then marks nodes visible or hidden with FilterTreeViewItems, publishes
 * the tree as TreeViewItems, sets HasTreeViewItems and recounts devices per status through
 * CalculateDeviceStats. Each count setter broadcasts its value through MessageCenter. Selection
 * goes through OnItemSelected, which stores the item and its status in static fields shared by
 * every instance; in async work mode it also saves the item id, so SearchDevicesHandle can select
 * that item again after a later refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Log;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.Models;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Device.ViewModel.List
{
    public abstract class AbsDeviceListViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// FilterTreeViewItems compares a filter value with a device status by casting both to int,
        /// so the position of Offline in this enum is the number that DeviceStatus values are
        /// matched against; reordering the members changes which devices pass.
        /// </summary>
        public enum DeviceFilterType
        {
            Offline,
            Other,
            All
        }

        /// <summary>
        /// The same singleton that OnDeviceDeleteCommand reaches through
        /// DeviceListService.Instance, so both paths act on one service.
        /// </summary>
        protected readonly DeviceListService _deviceListService = DeviceListService.Instance;
        /// <summary>
        /// Built with a zero delay; SearchDevicesDebounced sends every refresh caused by a
        /// SearchText change through it.
        /// </summary>
        private readonly ActionDebouncer<object> _searchTextChangedDebouncer = new ActionDebouncer<object>(TimeSpan.Zero);
        private TreeGroupItemModel _treeViewItems;
        private bool _hasTreeViewItems;
        /// <summary>
        /// The tree that filtering works on: FilterTreeViewItems changes IsVisible on its nodes in
        /// place, and UpdateTreeViewItemsToView copies it into TreeViewItems only when it is not
        /// null.
        /// </summary>
        protected TreeGroupItemModel _searchTreeViewItems;
        private string _searchText;
        /// <summary>
        /// Static, so every instance of every subclass shares one selection; CalculateDeviceStats
        /// matches devices against it by serial number.
        /// </summary>
        protected static TreeItemModel _selectedDevice;
        /// <summary>
        /// The last known status of the selected device; CalculateDeviceStats publishes a change
        /// message when a device's status differs from this value, then stores the new status.
        /// </summary>
        protected static DeviceStatus? _selectedDeviceStatue;

        private int _allCount = 0;
        private int _onlineLoggedCount = 0;
        private int _onlineNotLoggedCount = 0;
        private int _offlineCount = 0;
        private ContextMenu _deviceContextItems;

        /// <summary>
        /// Starts at All, so before any filter is chosen only the search text decides which devices
        /// are visible.
        /// </summary>
        private DeviceFilterType _currentFilterType = DeviceFilterType.All;
        public ICommand RenameCommand { get; }

        public AbsDeviceListViewModel() : base(false)
        {
            DeviceDropHandler = new DeviceDropHandler();
            // Each command's can-execute check returns true, so the buttons are never disabled;
            // the handlers themselves ignore arguments of the wrong type.
            AddSubGroupCommand = new DelegateCommand<object>(OnAddSubGroupCommand, (args) => { return true; });
            UninstallGroupCommand = new DelegateCommand<object>(OnUninstallGroupCommand, (args) => { return true; });
            LeftClickCommand = new DelegateCommand<object>(LeftClick, (args) => { return true; });
            RightClickCommand = new DelegateCommand<object>(RightClick, (args) => { return true; });
            DeviceDeleteCommand = new DelegateCommand<TreeDeviceItemModel>(OnDeviceDeleteCommand, (args) => { return true; });
            RenameCommand = new DelegateCommand<object>(OnRenameCommand, (args) => { return true; });
        }

        public DelegateCommand<TreeDeviceItemModel> DeviceDeleteCommand
        {
            get; 
        }

        public DeviceDropHandler DeviceDropHandler { get; }

        public TreeGroupItemModel TreeViewItems
        {
            get { return _treeViewItems; }
            set
            {
                SetProperty(ref _treeViewItems, value);
            }
        }

        public bool HasTreeViewItems
        {
            get { return _hasTreeViewItems; }
            set
            {
                SetProperty(ref _hasTreeViewItems, value);
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The refresh is scheduled only when the text actually changes, at Background
                // priority, and runs through the debouncer.
                if (SetProperty(ref _searchText, value))
                {
                    TaskAsyncHelper.ToUiDispatcher(() =>
                    {
                        SearchDevicesDebounced();
                    }, true, DispatcherPriority.Background);
                }
            }
        }

        public int AllCount
        {
            get => _allCount;
            set
            {
                // SetProperty's result is not checked, so the count is broadcast on every
                // assignment, even when the value is unchanged.
                SetProperty(ref _allCount, value);
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    // Listeners get the new total under the key DeviceStateChanged_AllCount; the
                    // three setters below follow the same pattern, each with its own key.
                    MessageCenter.Instance.Publish(this,
                        new MessageEventArgs("DeviceStateChanged_AllCount", value), DispatcherPriority.DataBind);
                });
            }
        }
        public int OnlineLoggedCount
        {
            get => _onlineLoggedCount;
            set
            {
                SetProperty(ref _onlineLoggedCount, value);
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    MessageCenter.Instance.Publish(this,
                        new MessageEventArgs("DeviceStateChanged_OnlineLoggedCount", value), DispatcherPriority.DataBind);
                });
            }
        }

        public int OnlineNotLoggedCount
        {
            get => _onlineNotLoggedCount;
            set
            {
                SetProperty(ref _onlineNotLoggedCount, value);
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    MessageCenter.Instance.Publish(this,
                        new MessageEventArgs("DeviceStateChanged_OnlineNotLoggedCount", value), DispatcherPriority.DataBind);
                });
            }
        }

        public int OfflineCount
        {
            get => _offlineCount;
            set
            {
                SetProperty(ref _offlineCount, value);
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    MessageCenter.Instance.Publish(this,
                        new MessageEventArgs("DeviceStateChanged_OfflineCount", value), DispatcherPriority.DataBind);
                });
            }
        }

        public ContextMenu DeviceContextItems
        {
            get { return _deviceContextItems; }
            set
            {
                SetProperty(ref _deviceContextItems, value);
            }
        }

        #region Command

        public ICommand AddSubGroupCommand { get; }

        public ICommand UninstallGroupCommand { get; }

        public ICommand LeftClickCommand { get; }
        public DelegateCommand<object> RightClickCommand { get; set; }
        #endregion

        #region Method

        public void AddGroup()
        {
            /* 添加组 */
            SearchText = "";
            // Clearing SearchText first starts a refresh with empty search text, and under empty
            // search text FilterTreeViewItems marks every group visible.
            OnAddGroup();
        }

        private void OnAddSubGroupCommand(object obj)
        {
            /* 右键添加子组*/
            if(obj is TreeGroupItemModel group)
            {
                /* 搜索栏重置 */
                SearchText = "";
                /* 在拿到具体组之后进行添加子组操作*/
                NLogHelper.LogInfo("添加子组");
                OnAddSubGroup(group);
            }
        }
        protected abstract void OnAddGroup();
        protected abstract void OnAddSubGroup(TreeGroupItemModel group);

        private void OnUninstallGroupCommand(object obj)
        {
            NLogHelper.LogInfo("开始解散组");
            // The group is dissolved only inside ConfirmCallback, so closing the dialog without
            // confirming leaves the tree as it is; a non-group argument does nothing even after
            // confirming.
            DialogWindow dialogWindow = new DialogWindow(true);
            DialogBoxViewModel dialogModel = (DialogBoxViewModel)dialogWindow.DataContext;
            dialogModel.SetDialogType(DialogType.Warning);
            dialogModel.Content = ResourceDictionaryManager.GetResource("Device_DissolveGroup");
            dialogModel.ContentTip = ResourceDictionaryManager.GetResource("Device_DissolveGroupInfo");
            dialogModel.TipsVisibility = System.Windows.Visibility.Visible;
            dialogModel.RightButtomText = ResourceDictionaryManager.GetResource("Confirm");
            dialogModel.ConfirmCallback = () => {
                NLogHelper.LogInfo("解散组");
                if (obj is TreeGroupItemModel treeGroupItemModel)
                {
                    OnUninstallGroup(treeGroupItemModel);
                }
            };
            dialogWindow.Show();
            
        }

        protected void OnUninstallGroup(TreeGroupItemModel group)
        {
            // The service returns the updated tree, which is assigned straight to TreeViewItems
            // and recounted; it does not go through FilterTreeViewItems or _searchTreeViewItems.
            _deviceListService.RemoveDeviceGroupModel(group.Id, (res) =>
            {
                TreeViewItems = res;
                (int allCount, int onlineLoggedCount, int onlineNotLoggedCount, int offlineCount) = CalculateDeviceStats(res);
                AllCount = allCount;
                OnlineLoggedCount = onlineLoggedCount;
                OnlineNotLoggedCount = onlineNotLoggedCount;
                OfflineCount = offlineCount;
            });
        }

        protected void AddGroup(TreeGroupItemModel group, string name, brireria.Core.Device.Model.Device.GroupType groupType)
        {
            _deviceListService.AddDeviceGroupModel(group, name, groupType, (res) =>
            {
                // The new group is found by its parent id and the name just given, then put into
                // edit mode while every other group in the current tree leaves it.
                var deviceGroup = FindGroupByName(res, group.Id, name);
                if (deviceGroup != null)
                {
                    var selectRenameGroup = deviceGroup;
                    SetIsEditingRecursive(TreeViewItems, false);
                    SetEditingMode(selectRenameGroup, true);

                }
                // The tree replacement and recount run on the UI dispatcher. When
                // _searchTreeViewItems is set, UpdateTreeViewItemsToView then replaces
                // TreeViewItems with that tree, and the counts are computed again from res.
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    /* 处理事件 */
                    TreeViewItems = res;
                    UpdateTreeViewItemsToView();
                    (int allCount, int onlineLoggedCount, int onlineNotLoggedCount, int offlineCount) = CalculateDeviceStats(res);
                    AllCount = allCount;
                    OnlineLoggedCount = onlineLoggedCount;
                    OnlineNotLoggedCount = onlineNotLoggedCount;
                    OfflineCount = offlineCount;
                });
            });

        }

        protected TreeGroupItemModel FindGroupByName(TreeItemModel root, string pid, string groupName)
        {
            // 检查当前节点是否是目标父组
            if (root is TreeGroupItemModel parentGroup && parentGroup.Name == groupName && parentGroup.Pid == pid)
            {
                return parentGroup;
            }

            // 递归搜索子节点
            foreach (var child in root.Children)
            {
                var foundGroup = FindGroupByName(child, pid, groupName);
                if (foundGroup != null)
                {
                    return foundGroup;
                }
            }

            return null; // 如果没有找到
        }

        /// <summary>
        /// 将group对象设置为编辑模式
        /// </summary>
        /// <param name="group"></param>
        /// <param name="isEditing"></param>
        public void SetEditingMode(TreeGroupItemModel group, bool isEditing)
        {
            // Sets the flag on this group only; callers clear other groups first with
            // SetIsEditingRecursive.
            group.IsEditing = isEditing;
        }

        public bool CheckGroupNameExists(TreeItemModel deviceGroup)
        {
            // The subclass decides what counts as a clash.
            return OnCheckGroupNameExists(deviceGroup);
        }

        protected abstract bool OnCheckGroupNameExists(TreeItemModel deviceGroup);

        private void LeftClick(object parameter)
        {
            // Any rename in progress ends on every left click, including a click on blank space or
            // on the item that is already selected.
            SetIsEditingRecursive(TreeViewItems, false);
            if (parameter is TreeItemModel treeItem)
            {
                NLogHelper.LogInfo($"触发选中{treeItem.Id}");
                // Clicking the item that is already selected does not select it again or publish
                // another message.
                if (SelectedTreeItemModel == treeItem) return;
                OnItemSelected(treeItem);
            }
            else
            {
                NLogHelper.LogInfo("触发选中事件【空白】");
                // A parameter that is not a tree item, such as a click on empty space, clears the
                // selection.
                OnItemSelected(null);
            }
        }

        protected void OnItemSelected(TreeItemModel item)
        {
            // The static fields are set first, so the next CalculateDeviceStats compares device
            // statuses against this item.
            _selectedDevice = item;
            _selectedDeviceStatue = item?.Status;
            NLogHelper.LogDebug($"选中的设备:{item?.Name}" + $"选中的设备状态:{item?.Status.ToString()}");
            OnSelectDeviceTreeItem(item);

            //发送选中消息
            MessageCenter.Instance.Publish(this, new MessageEventArgs("SelectDeviceTreeItem", item),
                DispatcherPriority.ContextIdle);
            // The id is saved only in async work mode. A null item saves an empty string, which
            // SearchDevicesHandle treats as having nothing to select again.
            if (CommonAppConfig.AppCurrentWorkModel == AppWorkModel.Async)
            {
                //添加选中项缓存
                SharePreference.GetInstance("EvtavoSharePreference.json").SetValue("TreeItemModelSelected", item?.Id ?? "");
            }
        }

        protected void SetIsEditingRecursive(TreeItemModel item, bool isEditing)
        {
            // The root is included when it is a group; devices are not changed, but their children
            // are still visited.
            if(item is TreeGroupItemModel groupItem)
            {
                groupItem.IsEditing = isEditing;
            }
            // 递归地设置子组的 IsEditing 状态
            foreach (var child in item.Children)
            {
                SetIsEditingRecursive(child, isEditing);
            }
        }

        protected abstract void CreateDeviceContextMenu(TreeDeviceItemModel itemModel);
        private void RightClick(object obj)
        {
            // Only device nodes get a context menu here; a right click on a group does nothing in
            // this method.
            if (obj is TreeDeviceItemModel itemModel)
            {
                CreateDeviceContextMenu(itemModel);
            }
        }

        private void OnDeviceDeleteCommand(TreeDeviceItemModel device)
        {
            DialogWindow dialogWindow = new DialogWindow(true);
            DialogBoxViewModel dialogVM = (DialogBoxViewModel)dialogWindow.DataContext;
            dialogVM.SetDialogType(DialogType.Warning);
            dialogVM.Content = ResourceDictionaryManager.GetResource("Device_RightItemDeleteTipTitle");
            dialogVM.ContentTip = ResourceDictionaryManager.GetResource("Device_RightItemDeleteTipContent");
            dialogVM.TipsVisibility = System.Windows.Visibility.Visible;
            dialogVM.RightButtomText = ResourceDictionaryManager.GetResource("Device_RightItemDeleteButton");
            // Shows the extra checkbox; when it is checked, confirming also removes offline
            // devices from the whole DeviceTreeModel, not only from the deleted device's group.
            dialogVM.IsShowMuti = true;
            dialogVM.ConfirmCallback = () => {
                if (dialogVM.IsCheckMuti)
                {
                    DeviceListService.Instance.RemoveDeviceModelBySn(device);
                    DeviceListService.Instance.RemoveOfflineDevicesInGroup(DeviceListService.Instance.DeviceTreeModel);
                }
                else
                {
                    DeviceListService.Instance.RemoveDeviceModelBySn(device);
                }

                // The refresh happens after removal so the counts used by FirstSelectOnlineDevice
                // match the new tree.
                UpdateTreeViewItemsToView();
                // Devices are compared by SN. If the deleted device was selected, the first online
                // device is chosen instead, or the selection is cleared when there is none.
                if (device.SN == SelectedTreeItemModel?.SN)
                {
                    if (!FirstSelectOnlineDevice())
                    {
                        OnItemSelected(null);
                    }
                }
            };
            dialogWindow.Show();
        }
        
        #endregion

        #region method

        protected static (int AllCount, int OnlineLoggedCount, int OnlineNotLoggedCount, int OfflineCount) CalculateDeviceStats(TreeItemModel treeItem)
        {
            // A null tree counts as empty and gives (0, 0, 0, 0).
            if (treeItem == null)
            {
                return (0, 0, 0, 0);
            }
            int AllCount = 0;
            int OnlineLoggedCount = 0;
            int OnlineNotLoggedCount = 0;
            int OfflineCount = 0;

            // A group adds up its children and is not counted itself. Example: a group holding an
            // Offline device, an OnlineLogged device and a subgroup with one OnlineNotLogged
            // device gives (3, 1, 1, 1). IsVisible is never read, so hidden devices are counted
            // too.
            if (treeItem.IsGroup)
            {
                foreach (var child in treeItem.Children)
                {
                    var stats = CalculateDeviceStats(child);
                    AllCount += stats.AllCount;
                    OnlineLoggedCount += stats.OnlineLoggedCount;
                    OnlineNotLoggedCount += stats.OnlineNotLoggedCount;
                    OfflineCount += stats.OfflineCount;
                }
            }
            else
            {
                // A device adds 1 to AllCount and 1 to at most one status bucket; a device with
                // any other status appears only in AllCount.
                AllCount++;
                OfflineCount = treeItem.Status == DeviceStatus.Offline ? 1 : 0;
                OnlineLoggedCount = treeItem.Status == DeviceStatus.OnlineLogged ? 1 : 0;
                OnlineNotLoggedCount = treeItem.Status == DeviceStatus.OnlineNotLogged ? 1 : 0;
                // Side effect of counting: when the selected device is reached and its status
                // differs from the stored one, DeviceStateChanged is published with a null sender
                // and the stored status is updated, so one change is reported only once.
                if (treeItem is TreeDeviceItemModel device && _selectedDevice is TreeDeviceItemModel selectedDevice &&
                    device.DeviceModel.Sn == selectedDevice.DeviceModel.Sn)
                {
                    if (device.DeviceModel.Status != _selectedDeviceStatue)
                    {
                        NLogHelper.LogDebug($"{device.SN}选中的设备状态发生变化，更新设备状态{device.DeviceModel.Status}");
                        //仍然是同一个设备选择，但选中设备的状态产生了改变
                        MessageCenter.Instance.Publish(null, new MessageEventArgs("DeviceStateChanged",treeItem),DispatcherPriority.DataBind);
                        _selectedDeviceStatue = device.DeviceModel.Status;
                    }
                }
            }

            return (AllCount, OnlineLoggedCount, OnlineNotLoggedCount, OfflineCount);
        }

        protected void SearchDevicesHandle(TreeGroupItemModel res)
        {
            // The children are copied to a list before dispatching, and that list is what
            // SetChildren receives on the UI thread. A null result or null children list leaves
            // the view untouched.
            var childList = res?.Children?.ToList() ?? new List<TreeItemModel>();
            //搜索完成了，相当于一次完整的连接，需要重新刷新所有的数据
            NLogHelper.LogDebug(LogModuleType.UiDevice, "device discover handle");
            if (res != null && res.Children != null)
            {
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    NLogHelper.LogDebug(LogModuleType.UiDevice, "device discover handle update tree");
                    res.SetChildren(childList);
                    _searchTreeViewItems = res;
                    UpdateTreeViewItemsToView();
                    //选中上次选中的设备
                    string value = SharePreference.GetInstance("EvtavoSharePreference.json").GetValue("TreeItemModelSelected");
                    if (string.IsNullOrEmpty(value) == false)
                    {
                        // The saved item is selected only when it is not already the selection,
                        // which avoids publishing a duplicate selection message.
                        if (SelectedTreeItemModel == null || SelectedTreeItemModel.Id != value)
                        {
                            //自动选中上次选中设备
                            SelectedTreeViewItems(_searchTreeViewItems, value);
                        }
                    }
                }, false, DispatcherPriority.Normal);
            }
        }
        protected void UpdateTreeViewItemsToView()
        {
            if (_searchTreeViewItems != null)
            {
                // Filtering changes IsVisible on the source tree in place using the current filter
                // and search text; the tree object is then published as it is.
                FilterTreeViewItems(_searchTreeViewItems, CurrentFilterType, _searchText);
                TreeViewItems = _searchTreeViewItems;
                if (TreeViewItems != null)
                {
                    // Only top-level children are checked, so the empty-state flag depends on
                    // whether any top-level group or device is visible.
                    if (TreeViewItems.Children.Any(x => x.IsVisible))
                    {
                        HasTreeViewItems = true;
                    }
                    else
                    {
                        HasTreeViewItems = false;
                    }
                }
            }
            // 计算统计图
            (int allCount, int onlineLoggedCount, int onlineNotLoggedCount, int offlineCount) = CalculateDeviceStats(TreeViewItems);
            AllCount = allCount;
            OnlineLoggedCount = onlineLoggedCount;
            OnlineNotLoggedCount = onlineNotLoggedCount;
            OfflineCount = offlineCount;
        }

        public DeviceFilterType CurrentFilterType
        {
            get { return _currentFilterType; }
            set
            {
                // Setting the filter to its current value does not refresh anything.
                if (SetProperty(ref _currentFilterType, value))
                {
                    UpdateTreeViewItemsToView(); // 通知树刷新,并更新计算统计数量
                }
            }
        }
        protected void FilterTreeViewItems(TreeGroupItemModel item, DeviceFilterType deviceFilterType = DeviceFilterType.All,string searchText="")
        {
            if (item == null) return;

            // A subgroup is filtered before its own visibility is decided, because that decision
            // reads the visibility of its children.
            foreach (var child in item.Children)
            {
                if (child.IsGroup)
                {
                    FilterTreeViewItems((TreeGroupItemModel)child, deviceFilterType, searchText);
                    // With no search text, a group stays visible even when the status filter has
                    // hidden every device in it.
                    if (string.IsNullOrEmpty(searchText))
                    {
                        child.IsVisible = true;
                    }
                    else if (((TreeGroupItemModel)child).Children.All(c => !c.IsVisible))
                    {
                        child.IsVisible = false;
                    }
                    else
                    {
                        child.IsVisible = true;
                    }
                }
                else
                {
                    // 根据搜索值，并不是具体的DeviceModel的信息进行过滤
                    if ((string.IsNullOrEmpty(searchText) || 
                        child.Name.Contains(searchText, StringComparison.OrdinalIgnoreCase) ||
                        child.IpAddress.Contains(searchText, StringComparison.OrdinalIgnoreCase) ||
                        child.SN.Contains(searchText, StringComparison.OrdinalIgnoreCase)
                        ) && 
                        ((deviceFilterType == DeviceFilterType.All) ||
                        (deviceFilterType == DeviceFilterType.Other && child.Status != DeviceStatus.Offline) ||
                        (deviceFilterType != DeviceFilterType.Other && (int)child.Status == (int)deviceFilterType)))
                    {
                        child.IsVisible = true;
                    }
                    else
                    {
                        child.IsVisible = false;
                    }
                }
            }
        }
        protected void SelectedTreeViewItems(TreeGroupItemModel item,string id)
        {
            // Returns without selecting anything when the tree, its children or the id is missing.
            if (item == null) return;
            if(item.Children == null) return;
            if (string.IsNullOrEmpty(id)) return;
            
            foreach (var child in item.Children)
            {
                // Groups can match by Id as well as devices.
                if (child.Id == id)
                {
                    NLogHelper.LogDebug("找到选中的设备:" + child.Id);
                    OnItemSelected(child);
                    // Break ends the scan of the current level only; after a match inside a
                    // subgroup, the parent level's loop keeps going through the remaining
                    // siblings.
                    break;
                }
                else
                {
                    //递归寻找
                    if (child.IsGroup)
                    {
                        SelectedTreeViewItems((TreeGroupItemModel)child, id);
                    }
                }
            }
        }
        protected TopMenuItem CreateTopMenuItem(string header, ICommand command, object commandParameter,
                                                string iconSourceKey, string foregroundKey)
        {
            // A Width of NaN lets WPF size the item to its content. The style, font and icon come
            // from the shared resource dictionary.
            var menuItem = new TopMenuItem()
            {
                Header = header,
                Command = command,
                CommandParameter = commandParameter,
                IconSource = ResourceDictionaryManager.GetResourceObj<ImageSource>(iconSourceKey),
                Style = ResourceDictionaryManager.GetResourceObj<Style>("ImgTextMenuItemStyle"),
                FontFamily = ResourceDictionaryManager.GetResourceObj<FontFamily>("RegularFamily"),
                FontSize = 14,
                FontWeight = FontWeights.Regular,
                Width = double.NaN,
                Margin = new Thickness(0, 2, 0, 2)
            };
            // With a null foregroundKey, the foreground comes from the style.
            if (foregroundKey != null)
            {
                menuItem.Foreground = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>(foregroundKey);
            }
            return menuItem;
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            // Every tree selection change is forwarded to LogService, so the device log follows
            // the selected item.
            LogService.Instance.SetDeviceModel(model);
        }

        public void SearchDevices(string searchText)
        {
            // Writes the field and skips the SearchText setter, so no property-change notice is
            // raised and the debouncer is bypassed; the refresh runs at once.
            _searchText = searchText;
            UpdateTreeViewItemsToView();// 通知树刷新,并更新计算统计数量
        }
        
        /// <summary>
        /// 添加输入防抖
        /// </summary>
        private void SearchDevicesDebounced()
        {
            // The first callback argument is ignored. requestBack is called after the refresh so
            // the debouncer knows the work has finished.
            _searchTextChangedDebouncer.Debounce((_, requestBack) =>
            {
                //执行UI数据更新
                UpdateTreeViewItemsToView();
                requestBack?.Invoke();
            });
        }
        public void AddDeviceAction()
        {
            // What adding a device does is left to the subclass.
            OnAddDeviceAction();
        }

        #endregion

        #region 重命名的操作
        void OnRenameCommand(object obj)
        {
            if(obj is TreeGroupItemModel group)
            {
                // Every other group leaves edit mode first, so within TreeViewItems only the group
                // that was clicked is being renamed.
                SetIsEditingRecursive(TreeViewItems, false);
                SetEditingMode(group, true);
            }
        }
        #endregion

        #region 添加设备

        protected abstract void OnAddDeviceAction();

        #endregion


        #region 首次启动软件的时候需要获取第一个在线的设备作为默认选中的设备

        /// <summary>
        /// 首次选中在线的设备
        /// </summary>
        /// <returns></returns>
        protected bool FirstSelectOnlineDevice()
        {
            // The counts come from the last recount. Because this check comes first, the
            // OnlineNotLogged fallback is tried only when at least one OnlineLogged device has
            // been counted.
            if (OnlineLoggedCount <= 0)
            {
                return false;
            }

            // 优先选中第一个已登录的在线设备
            var deviceState = DeviceStatus.OnlineLogged;
            // Logged-in devices are tried first; the whole tree is then searched a second time for
            // OnlineNotLogged devices.
            if (SelectFirstOnlineDevice(TreeViewItems, deviceState) == false)
            {
                deviceState = DeviceStatus.OnlineNotLogged;
                return SelectFirstOnlineDevice(TreeViewItems, deviceState);
            }
            return true;
        }
        /// <summary>
        /// 选中首个处于指定状态的设备
        /// </summary>
        private bool SelectFirstOnlineDevice(TreeItemModel treeItemModel,
            DeviceStatus deviceState = DeviceStatus.OnlineLogged)
        {
            // 遍历所有子节点
            if (treeItemModel.Children != null)
            {
                //检查节点一：Device设备
                foreach (var device in treeItemModel.Children)
                {
                    // Children are visited in order, and a subgroup is searched fully before its
                    // later siblings, so the first matching device in depth-first order is
                    // selected. Only DeviceModel.Status is checked, never visibility, so a device
                    // hidden by the filter can be selected.
                    if (device is TreeDeviceItemModel treeDeviceItemModel)
                    {
                        if (treeDeviceItemModel.DeviceModel.Status == deviceState)
                        {
                            //选中的设备是第一个在线的设备
                            OnItemSelected(device);
                            return true;
                        }

                        continue;
                    }

                    //检查节点二：分组，递归查找
                    if (device is TreeGroupItemModel treeGroupItemModel)
                    {
                        if (SelectFirstOnlineDevice(treeGroupItemModel, deviceState))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
