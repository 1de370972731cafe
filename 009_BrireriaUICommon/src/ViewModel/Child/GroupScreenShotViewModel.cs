/*
 * Shows screenshots for every device under the group selected in the device tree, and keeps that
 * device list current while the tree under the group changes. On selection it walks the group's
 * subtree and attaches PropertyChanged and Children.CollectionChanged handlers to every node. It
 * then rebuilds the inherited device list from all nested devices, ordered by OrderIndex at each
 * level, and requests screenshots. Any later add, remove or reset in a watched Children collection
 * rebuilds the whole list the same way. _selectGroup is the shared state: the handlers on the old
 * group must be removed before the field is replaced, and they are removed again on unload.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;

namespace Brireria.UI.Common.ViewModel.Child
{
    public class GroupScreenShotViewModel : ScreenShotViewModel
    {
        public GroupScreenShotViewModel() : base(false) { }

        /// <summary>
        /// The group whose subtree is watched. It is only replaced when a group is selected, so
        /// selecting a device or null keeps both the previous group and its handlers.
        /// </summary>
        private TreeGroupItemModel? _selectGroup;

        /// <summary>
        /// The base call runs first. After it, the old group's subtree is unsubscribed before the
        /// new one is subscribed, so a switch never leaves handlers on two groups. The list is
        /// filled only after the new handlers are in place.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            NLogHelper.LogInfo(LogModuleType.ScreenShot,
                $"开始切换截图 {GetHashCode()}");
            base.OnTreeItemSelectChanged(model);
            if (model is TreeGroupItemModel selectedGroup)
            {
                NLogHelper.LogInfo(LogModuleType.ScreenShot, "选中分组 " + selectedGroup.Name);
                UnsubscribeNestedChildren(_selectGroup);
                _selectGroup = selectedGroup;
                SubscribeNestedChildren(_selectGroup);
                // Runs on every group selection, even when the same group is selected again, so a
                // reselect also rebuilds the list and requests screenshots again.
                GroupModelOnGetScreenShot();
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.ScreenShot,
                    $"其他类型，理论不应该出现 {model} {GetHashCode()}");
            }
            NLogHelper.LogInfo(LogModuleType.ScreenShot,
                $"完成截图切换 {GetHashCode()}");
        }

        /// <summary>
        ///响应分组设备界面获取截屏的能力
        /// </summary>
        private void GroupModelOnGetScreenShot()
        {
            // Nothing is loaded before a group has been selected. This also covers a collection
            // event that arrives before any selection.
            if (_selectGroup == null)
            {
                NLogHelper.LogInfo(LogModuleType.ScreenShot, $"分组为空");
                return;
            }
            // The steps run in a set order: Clear, then append the devices, then UpdatePageInfo,
            // then OnGetScreenShot. Paging is therefore computed from the new device list before
            // screenshots are requested for it.
            Clear();
            //获取分组下的所有设备
            _deviceModels.AddRange(GetDevicesFromGroup(_selectGroup));
            UpdatePageInfo();
            OnGetScreenShot();
        }

        public override void OnUnLoad()
        {
            // The flag is lowered before the base unload runs.
            IsOnLoaded = false;
            base.OnUnLoad();
            NLogHelper.LogInfo(LogModuleType.ScreenShot, $"{GetHashCode()} OnUnLoad");
            // Only the handlers are removed. _selectGroup keeps its reference, so a later
            // collection event from that tree no longer reaches this instance.
            UnsubscribeNestedChildren(_selectGroup);
        }

        /// <summary>
        /// Removing each handler just before adding it makes this idempotent. Subscribing a node
        /// that is already watched, for example when Add and Children notifications overlap, still
        /// leaves exactly one handler per event.
        /// </summary>
        private void SubscribeNestedChildren(TreeItemModel? node)
        {
            if (node == null) return;

            node.PropertyChanged -= OnSelectGroupPropertyChanged;
            node.PropertyChanged += OnSelectGroupPropertyChanged;

            node.Children.CollectionChanged -= OnChildrenCollectionChanged;
            node.Children.CollectionChanged += OnChildrenCollectionChanged;

            // 递归订阅所有子节点的Children集合
            foreach (var child in node.Children)
            {
                SubscribeNestedChildren(child);
            }
        }

        private void UnsubscribeNestedChildren(TreeItemModel? node)
        {
            if (node == null) return;

            node.PropertyChanged -= OnSelectGroupPropertyChanged;
            node.Children.CollectionChanged -= OnChildrenCollectionChanged;

            // 递归取消所有子节点的订阅
            foreach (var child in node.Children)
            {
                UnsubscribeNestedChildren(child);
            }
        }

        /// <summary>
        /// Reacts only when a group node reports that its Children property changed. The node is
        /// then unsubscribed and subscribed again, so the handlers follow whatever Children now
        /// holds.
        /// </summary>
        private void OnSelectGroupPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is TreeGroupItemModel selectGroup)
            {
                if (e.PropertyName == "Children")
                {
                    if (selectGroup.Children != null)
                    {
                        UnsubscribeNestedChildren(selectGroup); // 取消旧Children的订阅
                    }

                    if (selectGroup.Children != null)
                    {
                        SubscribeNestedChildren(selectGroup); // 订阅新Children的订阅
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are attached to nested Children collections, so the sender can be any level of
        /// the subtree, not just the selected group.
        /// </summary>
        private void OnChildrenCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is not ObservableCollection<TreeItemModel> collection)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // 新增节点时，递归订阅其所有子节点的Children集合
                    NLogHelper.LogInfo(LogModuleType.ScreenShot, "新增节点时，递归订阅其所有子节点的Children集合");
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemModel treeItemModel in e.NewItems)
                        {
                            SubscribeNestedChildren(treeItemModel);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // 移除节点时，递归取消其所有子节点的订阅
                    NLogHelper.LogInfo(LogModuleType.ScreenShot, "移除节点时，递归取消其所有子节点的监听");
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemModel treeItemModel in e.OldItems)
                        {
                            UnsubscribeNestedChildren(treeItemModel);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // 清空集合时，取消所有子节点的订阅
                    NLogHelper.LogInfo(LogModuleType.ScreenShot, "清空集合时，递归取消所有子节点的监听");
                    foreach (var oldItem in collection)
                    {
                        if (oldItem is TreeItemModel treeItemModel)
                        {
                            UnsubscribeNestedChildren(treeItemModel);
                        }
                    }
                    break;

                // Move and Replace only log here. The items they bring in are not subscribed by
                // this switch.
                default:
                    NLogHelper.LogInfo(LogModuleType.ScreenShot, $"分组其他操作类型 {e.Action}");
                    break;
            }
            // This runs for every action, so even a nested change rebuilds the whole device list
            // from _selectGroup and requests screenshots again.
            GroupModelOnGetScreenShot();
        }

        /// <summary>
        /// 从分组中获取设备
        /// </summary>
        public static List<DeviceModel> GetDevicesFromGroup(TreeGroupItemModel groupItem)
        {
            // Depth-first collection. For example, a group holding device D1 (OrderIndex 1) and
            // subgroup G (OrderIndex 0) that contains device D2 yields [D2, D1]. The input is not
            // changed, because the sort works on a copy of Children. Nodes that are neither
            // devices nor groups are skipped.
            var devices = new List<DeviceModel>();
            // 将分组的Children转换为列表以便操作
            var childrenList = groupItem.Children.ToList();

            // 对分组内的子节点排序
            childrenList.Sort((x, y) => x.OrderIndex.CompareTo(y.OrderIndex));

            foreach (var child in childrenList)
            {
                if (child is TreeDeviceItemModel treeDeviceItemModel)
                {
                    // 如果是设备，添加到结果列表
                    devices.Add(treeDeviceItemModel.DeviceModel);
                }
                else if (child is TreeGroupItemModel treeGroupItemModel)
                {
                    // 如果是分组，递归获取子分组中的设备
                    devices.AddRange(GetDevicesFromGroup(treeGroupItemModel));
                }
            }

            return devices;
        }
    }
}
