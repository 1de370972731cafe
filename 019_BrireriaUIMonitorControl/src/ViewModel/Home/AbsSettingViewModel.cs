/*
 * Tracks the item chosen in the device tree and tells derived panels which devices it covers.
 * Choosing a device stores it and passes it to OnUpdateDeviceModel. Choosing a group collects
 * every device under it, depth first in OrderIndex order, passes that list on, then watches the
 * group's whole subtree. While a group stays selected, a Children replacement or a collection add,
 * remove or reset below it rebuilds the list. Each new selection first removes the previous
 * selection's handlers, so only the current subtree triggers refreshes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.ViewModel;
using Brireria.Bll.Model.Device;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel.Home
{
    public abstract class AbsSettingViewModel : LifecycleViewModelBase, IDeviceChangedViewModel
    {
        /// <summary>
        /// Holds the device from the last device selection; it is cleared when the selection is
        /// null or neither a device nor a group.
        /// </summary>
        protected DeviceModel CurrnetDeviceModel;

        /// <summary>
        /// The device of the current tree selection, as the settings panels read it.
        /// </summary>
        protected DeviceModel DeviceModel => CurrnetDeviceModel;

        /// <summary>
        /// Kept so its subtree handlers can be removed on the next selection, and so the change
        /// handlers can tell whether a group is still selected.
        /// </summary>
        private TreeItemModel _lastSelectedModel;
        public virtual void OnTreeItemModelChanged(TreeItemModel model)
        {
            // Runs before the new selection is stored; a null previous item returns at once inside
            // UnsubscribeNestedChildren.
            UnsubscribeNestedChildren(_lastSelectedModel);
            
            _lastSelectedModel = model;
            if (model is TreeDeviceItemModel dm)
            {
                CurrnetDeviceModel = dm.DeviceModel;
                OnUpdateDeviceModel(CurrnetDeviceModel);
            }
            else if (model is TreeGroupItemModel gm)
            {
                // A group selection leaves CurrnetDeviceModel unchanged and reports the group's
                // devices instead.
                UpdateChildrenDevices(gm);
                // Subscribing after the list is built means later edits to the tree re-run
                // UpdateChildrenDevices.
                SubscribeNestedChildren(gm);
            }
            else
            {
                // Null or any other item kind clears the current device without calling
                // OnUpdateDeviceModel.
                CurrnetDeviceModel = null;
            }
        }

        private void UpdateChildrenDevices(TreeGroupItemModel treeItemModel)
        {
            // A null group still reports, with an empty list, rather than skipping the callback.
            if (treeItemModel == null)
            {
                OnUpdateDeviceModelList(new List<DeviceModel>());
                return;
            }
            var deviceModelList = new List<TreeDeviceItemModel>();
            
            GetAllDeviceModel(treeItemModel, deviceModelList);
            OnUpdateTreeDeviceModelList(deviceModelList);
        }
        
        /// <summary>
        /// Walks the subtree depth first, sorting each level by OrderIndex. For children device A
        /// (OrderIndex 2) and group G (OrderIndex 1) holding device B, the result is B then A.
        /// Items that are neither kind are skipped.
        /// </summary>
        private void GetAllDeviceModel(TreeGroupItemModel treeItemModel, List<TreeDeviceItemModel> deviceModelList)
        {
            if (treeItemModel?.Children == null)
            {
                return;
            }
            foreach (var item in treeItemModel.Children.OrderBy(x => x.OrderIndex).ToList())
            {
                if (item is TreeDeviceItemModel i)
                {
                    deviceModelList.Add(i);
                }
                else if (item is TreeGroupItemModel g)
                {
                    GetAllDeviceModel(g, deviceModelList);
                }
            }
        }
        
        /// <summary>
        /// Overriding this lets a panel see the tree items themselves; the default maps them to
        /// their DeviceModel values and hands that list on.
        /// </summary>
        protected virtual void OnUpdateTreeDeviceModelList(List<TreeDeviceItemModel> treeDeviceModelList)
        {
            OnUpdateDeviceModelList(treeDeviceModelList?.Select(x => x.DeviceModel).ToList());
        }

        /// <summary>
        /// Both hooks are empty here, for derived panels to override.
        /// </summary>
        protected virtual void OnUpdateDeviceModelList(List<DeviceModel> deviceModelList)
        {
        }

        protected virtual void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
        }
        
        private void SubscribeNestedChildren(TreeItemModel node)
        {
            if (node == null)
                return;

            // Removing before adding keeps one handler per node even when the same node is
            // subscribed again.
            node.PropertyChanged -= OnSelectGroupPropertyChanged;
            node.PropertyChanged += OnSelectGroupPropertyChanged;
            node.Children.CollectionChanged -= OnChildrenCollectionChanged;
            node.Children.CollectionChanged += OnChildrenCollectionChanged;

            foreach (var child in node.Children)
            {
                SubscribeNestedChildren(child);
            }
        }
        
        private void UnsubscribeNestedChildren(TreeItemModel node)
        {
            if (node == null)
                return;

            node.PropertyChanged -= OnSelectGroupPropertyChanged;
            node.Children.CollectionChanged -= OnChildrenCollectionChanged;
            
            foreach (var child in node.Children)
            {
                UnsubscribeNestedChildren(child);
            }
        }
        
        private void OnSelectGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is TreeGroupItemModel treeGroupItemModel)
            {
                // Only a replaced Children collection matters: handlers are attached to the
                // current collection, and the device list is rebuilt if a group is still selected.
                if (e.PropertyName == nameof(TreeGroupItemModel.Children))
                {
                    if (treeGroupItemModel.Children != null)
                    {
                        UnsubscribeNestedChildren(treeGroupItemModel);
                    }
                    if (treeGroupItemModel.Children != null)
                    {
                        SubscribeNestedChildren(treeGroupItemModel);
                    }
                    if (_lastSelectedModel is TreeGroupItemModel selectedGroup)
                    {
                        UpdateChildrenDevices(selectedGroup);
                    }
                }
            }
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only events raised by a TreeItemModel collection are handled.
            if (sender is not ObservableCollection<TreeItemModel>)
            {
                return;
            }

            bool changed = false;
            
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e != null && e.NewItems != null)
                        {
                            foreach (TreeItemModel item in e.NewItems)
                            {
                                // New items may bring their own subtrees, which are subscribed as
                                // well.
                                SubscribeNestedChildren(item);
                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug("OnChildrenCollectionChanged, but e.NewItems is null");
                        }
                        changed = true;
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e != null && e.OldItems != null)
                        {
                            foreach (TreeItemModel item in e.OldItems)
                            {
                                // Removed nodes lose their handlers so they stop triggering
                                // refreshes.
                                UnsubscribeNestedChildren(item);
                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug("OnChildrenCollectionChanged, but e.OldItems is null");
                        }
                        changed = true;
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        // Reset walks whatever the collection holds once the reset has happened.
                        foreach (var item in (ObservableCollection<TreeItemModel>)sender)
                        {
                            UnsubscribeNestedChildren(item);
                        }
                        changed = true;
                        break;
                    }
            }

            if (changed) 
            {
                // The list is rebuilt from the selected group, not from the changed node, so an
                // edit anywhere below it yields the full ordered list.
                if (_lastSelectedModel is TreeGroupItemModel treeGroupItemModel)
                {
                    UpdateChildrenDevices(treeGroupItemModel);
                }
            }
        }
    }
}
