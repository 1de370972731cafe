/*
 * Keeps a caption of the selected device group and its device count up to date as the device tree
 * changes, and passes each tree selection on to a list of child view models. When a group is
 * selected, the previous group's subtree is detached and the new group's whole subtree is hooked
 * for property and collection events. Every add, remove or reset in any child collection, and
 * every visibility or name change on a group, recounts the devices recursively and rewrites
 * AllCountFormat. The static helpers walk the tree by recursion: one flattens the visible devices
 * in display order, and one totals the devices by status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Base.MessageCenter;
using Brireria.Bll.Model.Device;
using BLL.Program;
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.FrameRouter.Service;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.Home;

namespace Brireria.UI.MonitorControl.ViewModel.Group;

public class GroupMonitorHomeSettingViewModel : UiDeviceSelectedViewModel, IRouterViewModelLifecycle
{
    /// <summary>
    /// 当前是否是高权限登录，是否为管理员
    /// </summary>
    public bool IsHighLevelLogin { get => CommonAppConfig.IsHighLevelLogin; }
    private string _allCountFormat;
    private TreeGroupItemModel _selectGroup;
    /// <summary>
    /// Replaced whole, not merged, by InitializeAllViewModels. On each selection, every entry that
    /// implements IDeviceChangedViewModel is told about the new tree item; other entries are
    /// skipped.
    /// </summary>
    private List<ViewModelBase> _viewModelList = new();

    /// <summary>
    /// 初始化
    /// </summary>
    public GroupMonitorHomeSettingViewModel() : base(true)
    {
        // When this message arrives, the handler raises a change for IsHighLevelLogin, so bindings
        // read CommonAppConfig again.
        MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage", OnIsHighLevelLoginMessage,
                    false, DispatcherPriority.DataBind);
    }

    /// <summary>
    /// The caption is the group name followed by its total device count in full-width parentheses.
    /// For example, a group "Lobby" with three devices anywhere below it gives "Lobby（3）".
    /// </summary>
    public string AllCountFormat { get => _allCountFormat; set => SetProperty(ref _allCountFormat, value); }

    public void InitializeAllViewModels(List<ViewModelBase> viewModelList)
    {
        _viewModelList = viewModelList;
    }

    #region 生命周期
    public void OnNavigatedTo(Dictionary<string, object> parameter = null)
    { }

    public void OnPageShow()
    { 
    }

    public void OnPageHide()
    { }

    public bool CanNavigatedAway()
    {
        return true;
    }

    public void OnNavigatedAway()
    {
    }

    #endregion
    #region 设备选中变化
    protected override void OnTreeItemSelectChanged(TreeItemModel treeItemModel)
    {
        // Child view models are notified on the UI dispatcher at Background priority. The device
        // program list cache is cleared only after every child has been notified.
        TaskAsyncHelper.ToUiDispatcher(() =>
        {
            foreach (var item in _viewModelList)
            {
                if (item is IDeviceChangedViewModel deviceChangedViewModel)
                    deviceChangedViewModel.OnTreeItemModelChanged(treeItemModel);
            }
            DeviceProgramManager.Instance.ClearDeviceProgramListCache();
        }, true, DispatcherPriority.Background);
        // Only a group selection moves the listeners and the caption. Selecting a device leaves
        // the previous group, its subscriptions and its caption in place.
        if (treeItemModel is TreeGroupItemModel groupModel)
        {
            NLogHelper.LogInfo(LogModuleType.UiNormal, $"选中分组 {groupModel.Name}");
            // The old subtree is detached before the field is reassigned. Every handler recounts
            // _selectGroup, so listeners left on the old tree would recount the new group whenever
            // the old tree changed.
            UnsubscribeNestedChildren(_selectGroup);
            _selectGroup = groupModel;
            SubscribeNestedChildren(_selectGroup);
            GroupModelOnGetCount();
        }
    }
    #endregion

    private void GroupModelOnGetCount()
    {
        if (_selectGroup == null)
        {
            NLogHelper.LogInfo(LogModuleType.UiNormal, "分组为空");
            return;
        }
        // Only the total is shown. The offline, alert and online counts are computed but go into
        // no property.
        var (deviceCount, deviceOfflineCount, deviceInfectedCount, deviceOnlineCount) = CalculateDeviceStats(_selectGroup);
        AllCountFormat = $"{_selectGroup.Name}（{deviceCount}）";
    }
    private void SubscribeNestedChildren(TreeItemModel node)
    {
        if (node == null) return;

        // 监听节点本身属性（如名称）
        node.PropertyChanged -= OnSelectGroupPropertyChanged;
        // Removing the handler before adding it keeps exactly one handler per node, even when a
        // node is reached twice, for example when an Add event reports a node that is already
        // subscribed.
        node.PropertyChanged += OnSelectGroupPropertyChanged;

        // 监听直接子节点集合变化
        node.Children.CollectionChanged -= OnChildrenCollectionChanged;
        node.Children.CollectionChanged += OnChildrenCollectionChanged;

        // 递归订阅子节点的子集合
        foreach (var child in node.Children)
        {
            // The recursion hooks every level, so a device added to a nested subgroup still
            // triggers a recount of the selected group.
            SubscribeNestedChildren(child);  // 递归调用
        }
    }

    /// <summary>
    /// 递归取消订阅子节点嵌套集合（彻底解除）
    /// </summary>
    private void UnsubscribeNestedChildren(TreeItemModel node)
    {
        if (node == null) return;

        // 取消节点属性监听
        node.PropertyChanged -= OnSelectGroupPropertyChanged;

        // 取消子节点集合监听
        node.Children.CollectionChanged -= OnChildrenCollectionChanged;

        // 递归取消所有子节点的监听
        foreach (var child in node.Children)
        {
            UnsubscribeNestedChildren(child);
        }
    }

    /// <summary>
    /// Raised for any node in the subtree, not only the selected group. Only a change of Children
    /// triggers a resubscribe; a change of IsVisible or Name triggers a recount.
    /// </summary>
    private void OnSelectGroupPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not TreeGroupItemModel selectGroup)
            return;
        if (e.PropertyName == nameof(TreeGroupItemModel.Children))
        {
            if (selectGroup.Children != null)
            {
                // Detaching and then reattaching the whole subtree leaves one handler on each node
                // of the current Children collection.
                UnsubscribeNestedChildren(selectGroup);
            }
            if (selectGroup.Children != null)
            {
                SubscribeNestedChildren(selectGroup);
            }
        }
        else if (e.PropertyName == nameof(TreeGroupItemModel.IsVisible))
        {
            GroupModelOnGetCount();
        }
        else if (e.PropertyName == nameof(TreeGroupItemModel.Name))
        {
            NLogHelper.LogDebug("分组名称变更" + selectGroup.Name);
            GroupModelOnGetCount();
        }
    }

    private void OnChildrenCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender is not ObservableCollection<TreeItemModel> collection)
            return;
        switch (e.Action)
        {
            // New nodes may bring their own subtrees, so each one is hooked recursively.
            case NotifyCollectionChangedAction.Add:
                NLogHelper.LogInfo(LogModuleType.UiNormal, "新增节点时，递归订阅其所有子节点的Children集合");
                if (e.NewItems != null)
                {
                    foreach (TreeItemModel item in e.NewItems)
                    {
                        SubscribeNestedChildren(item);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                NLogHelper.LogInfo(LogModuleType.UiNormal, "移除节点时，递归取消其所有子节点的监听");
                if (e.OldItems != null)
                {
                    foreach (TreeItemModel item in e.OldItems)
                    {
                        UnsubscribeNestedChildren(item);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Reset:
                NLogHelper.LogInfo(LogModuleType.UiNormal, "清空集合时，递归取消所有子节点的监听");
                // A Reset event carries no OldItems, so this case walks whatever the collection
                // holds when the event is handled.
                foreach (TreeItemModel item in collection)
                {
                    UnsubscribeNestedChildren(item);
                }
                break;

            default:
                NLogHelper.LogInfo(LogModuleType.UiNormal, $"分组其他操作类型 {e.Action}");
                break;
        }
        // The caption is recounted after every action, including Move and Replace, which only log
        // here.
        GroupModelOnGetCount();
    }

    /// <summary>
    /// 根据设备分组获取所有设备
    /// </summary>
    /// <param name="groupItem"></param>
    /// <returns></returns>
    public static List<DeviceModel> GetDevicesFromGroup(TreeGroupItemModel groupItem)
    {
        List<DeviceModel> result = new List<DeviceModel>();
        // The children are sorted on a copied list, so the tree's own order stays as it is.
        List<TreeItemModel> treeItemModels = groupItem.Children.ToList();
        treeItemModels.Sort((x, y) => x.OrderIndex.CompareTo(y.OrderIndex));
        foreach (var item in treeItemModels)
        {
            // Hidden devices are skipped, but a subgroup is descended into whatever its IsVisible.
            // For example, children [device A (OrderIndex 2), subgroup S (1) holding device B]
            // give [B, A].
            if (item is TreeDeviceItemModel device && device.IsVisible)
            {
                result.Add(device.DeviceModel);
            }
            else if (item is TreeGroupItemModel subGroup)
            {
                result.AddRange(GetDevicesFromGroup(subGroup));
            }
        }
        return result;
    }


    /// <summary>
    /// 递归计算组成员数量统计
    /// </summary>
    /// <param name="treeItem">当前节点</param>
    /// <returns>(总数量，离线数量，危险数量，在线数量)</returns>
    protected static (int DeviceCount, int DeviceOfflineCount, int DeviceInfectedCount, int DeviceOnlineCount) CalculateDeviceStats(TreeItemModel? treeItem)
    {
        // A null node counts as zero in every field, so a null child adds nothing to its parent's
        // sums.
        if (treeItem == null)
            return (0, 0, 0, 0);

        // 初始化统计变量
        int totalCount = 0;
        int offlineCount = 0;
        int dangerCount = 0;
        int onlineCount = 0;

        // 处理分组节点，递归统计子节点
        if (treeItem.IsGroup)
        {
            // Groups add up their children's tuples. For example, a group with an OnlineLogged
            // device, an Offline device and a subgroup holding one Alert device gives (3, 1, 1,
            // 1).
            foreach (var child in treeItem.Children)
            {
                var (childTotal, childOffline, childDanger, childOnline) = CalculateDeviceStats(child);
                totalCount += childTotal;
                offlineCount += childOffline;
                dangerCount += childDanger;
                onlineCount += childOnline;
            }
        }
        else
        {
            // 累加当前节点数量（设备节点直接计算）
            totalCount++; // 设备本身占1个数量
                          // 根据状态累加统计（只计会占数量的状态，比如禁用状态的不占数量）
            onlineCount = treeItem.Status == DeviceStatus.OnlineLogged ? 1 : 0;
            // At most one of the three status counts is 1 for a device. A device in any other
            // status adds to the total only.
            offlineCount = treeItem.Status == DeviceStatus.Offline ? 1 : 0;
            dangerCount = treeItem.Status == DeviceStatus.Alert ? 1 : 0;
        }

        return (totalCount, offlineCount, dangerCount, onlineCount);
    }

    private void OnIsHighLevelLoginMessage(object? sender, MessageEventArgs e)
    {
        // IsHighLevelLogin has no backing field, so the change is raised by hand.
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsHighLevelLogin)));
    }
}
