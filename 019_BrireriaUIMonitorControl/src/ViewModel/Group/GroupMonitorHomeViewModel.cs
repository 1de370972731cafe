/*
 * Tracks the device tree item selected on the group monitor home page and exposes IsDeviceNull,
 * which is true when no device lies anywhere under the selection. Each selection first detaches
 * the previously selected subtree, then hooks the new one if it is a group, and then forwards the
 * item to HomeProgramViewModel. Collection changes anywhere in the hooked subtree keep the hooks
 * in step and re-evaluate IsDeviceNull. Loading registers the settings and details routes on the
 * settings router, and unloading detaches the last subtree.
 */
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.View.Group;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.Bll.Model.Device;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Brireria.UI.MonitorControl.ViewModel.Group
{
    /// <summary>
    /// 批量制作设置
    /// </summary>
    public class GroupMonitorHomeViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Assigned from outside this class. Each selection, whether a group, a device or null, is
        /// forwarded to it as IDeviceChangedViewModel, and nothing is forwarded while it is null.
        /// </summary>
        public MonitorHomeProgramViewModel HomeProgramViewModel { get; set; }

        /// <summary>
        /// 缓存上一次的设备项（确保只解除对应父节点的监听，避免误操作）
        /// </summary>
        private TreeItemModel _lastSelectedModel;
        public GroupMonitorHomeViewModel() : base(true)
        {

        }

        #region 设备选中状态变更
        /// <summary>
        /// 设备选择变更
        /// </summary>
        /// <param name="model"></param>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            // Detach must come before the field is overwritten, or the old subtree would keep
            // updating IsDeviceNull. A null previous item is ignored.
            UnsubscribeNestedChildren(_lastSelectedModel); 
            _lastSelectedModel = model;
            UpdateIsDeviceNull(model);

            // Only a group gets tree listeners. After a device is selected, no node is hooked
            // until the next group selection.
            if (model is TreeGroupItemModel)
            {
                SubscribeNestedChildren(model);
            }
            ((IDeviceChangedViewModel?)HomeProgramViewModel)?.OnTreeItemModelChanged(model);
        }

        private bool _isDeviceNull;
        public bool IsDeviceNull { get => _isDeviceNull; set => SetProperty(ref _isDeviceNull, value); }

        /// <summary>
        /// 更新isDeviceNull
        /// </summary>
        /// <param name="model"></param>
        private void UpdateIsDeviceNull(TreeItemModel? model)
        {
            // IsDeviceNull is true when the search finds no device, for example for null, an empty
            // group, or a group that holds only empty subgroups.
            IsDeviceNull = !HasDeviceInChildren(model);
        }

        /// <summary>
        /// 递归检查分组下是否有设备
        /// </summary>
        /// <param name="model">当前分组/设备节点</param>
        /// <returns>true：有设备，false：无设备</returns>
        private bool HasDeviceInChildren(TreeItemModel? model)
        {
            // Any node whose Children is null or empty gives false. For example, group → subgroup
            // → device gives true only through the recursive branch.
            if (model?.Children == null || model.Children.Count == 0)
            {
                return false;
            }

            // Direct children are checked first, so a group that holds a device returns without
            // descending into its subgroups.
            if (model.Children.Any(child => !child.IsGroup))
            {
                return true;
            }

            foreach (var child in model.Children)
            {
                if (child.IsGroup && HasDeviceInChildren(child))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
        #region 设备子节点增加删除监听
        /// <summary>
        /// 树状结构监听,监听新旧节点
        /// </summary>
        /// <param name="node"></param>
        private void SubscribeNestedChildren(TreeItemModel node)
        {
            if (node == null) return;

            // 监听节点本身属性（如名称）
            node.PropertyChanged -= OnSelectGroupPropertyChanged;
            // The remove-then-add pair keeps each node with one handler even if it is subscribed
            // twice.
            node.PropertyChanged += OnSelectGroupPropertyChanged;

            // 监听直接子节点集合变化
            node.Children.CollectionChanged -= OnChildrenCollectionChanged;
            node.Children.CollectionChanged += OnChildrenCollectionChanged;

            // 递归订阅子节点的子集合
            foreach (var child in node.Children)
            {
                SubscribeNestedChildren(child);  // 递归调用
            }
        }

        /// <summary>
        /// 取消树状结构监听
        /// </summary>
        /// <param name="node"></param>
        private void UnsubscribeNestedChildren(TreeItemModel node)
        {
            if (node == null) return;

            node.PropertyChanged -= OnSelectGroupPropertyChanged;

            node.Children.CollectionChanged -= OnChildrenCollectionChanged;

            // 递归取消所有子节点的监听
            foreach (var child in node.Children)
            {
                UnsubscribeNestedChildren(child);
            }
        }

        /// <summary>
        /// Only a replacement of Children is handled here, by rehooking the group's subtree. Other
        /// property changes are ignored.
        /// </summary>
        private void OnSelectGroupPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is not TreeGroupItemModel selectGroup)
                return;
            if (e.PropertyName == nameof(TreeGroupItemModel.Children))
            {
                if (selectGroup.Children != null)
                {
                    UnsubscribeNestedChildren(selectGroup);
                }
                if (selectGroup.Children != null)
                {
                    SubscribeNestedChildren(selectGroup);
                }
            }
        }

        private void OnChildrenCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is not ObservableCollection<TreeItemModel> collection)
                return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemModel item in e.NewItems)
                        {
                            SubscribeNestedChildren(item);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemModel item in e.OldItems)
                        {
                            UnsubscribeNestedChildren(item);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset event gives no OldItems, so the items still present in the
                    // collection are detached.
                    foreach (TreeItemModel item in collection)
                    {
                        UnsubscribeNestedChildren(item);
                    }
                    break;
            }
            // IsDeviceNull is re-evaluated after each change, so adding the first device to an
            // empty selected group turns it false.
            if (_lastSelectedModel != null) UpdateIsDeviceNull(_lastSelectedModel);

        }
        #endregion
        #region 便捷处理
        /// <summary>
        /// 初始化加载
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Both routes are registered before SetHomeRoute names one of them. If the router is
            // null, none of these calls runs.
            RouterManager.Instance.GroupMonitorHomeSettingRouter?.RegisterRoute(GroupMonitorHomeSettingNavigationRouterName.GroupMonitorHomeSetting, typeof(GroupMonitorHomeSettingView));
            RouterManager.Instance.GroupMonitorHomeSettingRouter?.RegisterRoute(GroupMonitorHomeSettingNavigationRouterName.GroupMonitorHomeSettingDetails, typeof(GroupMonitorHomeSettingDetailsView));
            RouterManager.Instance.GroupMonitorHomeSettingRouter?.SetHomeRoute(GroupMonitorHomeSettingNavigationRouterName.GroupMonitorHomeSetting, false);
        }
        public override void OnUnLoad()
        {
            // Listeners are detached before base unloading, and the field is cleared so a later
            // selection does not detach a stale tree.
            UnsubscribeNestedChildren(_lastSelectedModel);
            _lastSelectedModel = null;
            base.OnUnLoad();
        }
        #endregion
    }
}
