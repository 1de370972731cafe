/*
 * Keeps the in-memory device tree that the UI shows. Group and device nodes are built from
 * DeviceManager data, indexed by two concurrent dictionaries and handed back through
 * TreeViewItemChangeCallback after each change. Init must run first to build DeviceTreeModel.
 * After that, discovery results, group add, remove and merge, drag-and-drop moves and deletions
 * edit the tree in place, renumber sibling OrderIndex values, persist through DeviceManager or
 * DeviceGroupIndexDBAccess, and re-sort with OrderByDeviceTreeModel. Init, the group edits and the
 * moves hold the static _treeLockObj, and discovery updates are marshalled to the UI dispatcher.
 * Login, rename, password change and logout wrap the device's auth repository and report outcomes
 * to AutoLoginHelper and the tracking-point manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.Auth;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using Brireria.Core.Device.DAL.DbAccess;
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Discovery;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace Brireria.Bll.Device
{
    /// <summary>
    /// Singleton service. All tree state sits in instance fields of the one Instance, apart from
    /// the static locks, so every caller works on the same tree.
    /// </summary>
    public class DeviceListService
    {
        /// <summary>
        /// Holds the last callback passed to Init or SearchDevices. The drag-and-drop moves,
        /// ResetScreenSize and AddDeviceModel notify through it, so they reach the UI only after
        /// one of those two has run.
        /// </summary>
        private TreeViewItemChangeCallback _treeViewItemChangeCallback;
        private static DeviceListService _instance;
        /// <summary>
        /// 树操作锁对象，用于保证树操作的并发安全
        /// </summary>
        private static readonly object _treeLockObj = new();
        /// <summary>
        /// 单例锁对象
        /// </summary>
        private static readonly object _instanceLock = new();
        /// <summary>
        /// Group nodes keyed by group Id. Init fills it with every loaded group, whether or not the
        /// group ends up under the root, and AddDeviceGroupModel adds to it; MergeGroup removes
        /// merged groups. A root synthesized by Init is not stored here, which is why FindPidById
        /// compares DeviceTreeModel.Id first.
        /// </summary>
        private readonly ConcurrentDictionary<string, TreeGroupItemModel> _treeGroupDic = new();

        /// <summary>
        /// 设备的字典集合
        /// </summary>
        private readonly ConcurrentDictionary<string, TreeDeviceItemModel> _treeDeviceDic = new();

        /// <summary>
        /// 防抖处理器，用于优化设备树更新调用
        /// </summary>
        private readonly DispatcherDebouncer _debouncer = new(TimeSpan.FromSeconds(3));
        
        /// <summary>
        /// 屏幕尺寸调整防抖处理器
        /// </summary>
        private readonly DispatcherDebouncer _screenSizeUpdateDebouncer = new(TimeSpan.FromMilliseconds(500));

        /// <summary>
        /// 上次更新树的时间
        /// </summary>
        private DateTime _lastUpdateTreeTime = DateTime.UtcNow;

        /// <summary>
        /// Private so that the only instance comes from Instance.
        /// </summary>
        private DeviceListService()
        {
        }

        /// <summary>
        /// 设备树根节点
        /// </summary>
        public TreeGroupItemModel DeviceTreeModel { get; private set; }

        /// <summary>
        /// 搜索的设备树根节点
        /// </summary>
        private TreeGroupItemModel DeviceTreeBySearch { get; set; }

        /// <summary>
        /// 设备列表服务单例
        /// </summary>
        public static DeviceListService Instance
        {
            get
            {
                // Double-checked creation: the unlocked read serves the common case, and the ??=
                // inside the lock ensures two threads that both pass the first check still create
                // only one instance.
                if (_instance != null)
                {
                    return _instance;
                }

                lock (_instanceLock)
                {
                    _instance ??= new DeviceListService();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Rebuilds the tree from scratch. Both dictionaries and DeviceTreeModel are cleared, then
        /// groups and devices of the chosen kind are loaded: virtual ones when isDemoModel is true,
        /// common ones otherwise. The groups are linked under the root by Pid, filled with their
        /// devices and sorted, and the finished root is passed to the callback. The whole rebuild
        /// holds _treeLockObj, so the locked tree edits never see a half-built tree.
        /// </summary>
        public void Init(bool isDemoModel, TreeViewItemChangeCallback treeViewItemChangeCallback)
        {
            _treeViewItemChangeCallback = treeViewItemChangeCallback;
            lock (_treeLockObj)
            {
                _treeDeviceDic.Clear();
                _treeGroupDic.Clear();
                DeviceTreeModel = null;
                var deviceGroupModels =
                DeviceManager.Instance.GetDeviceGroupModels(isDemoModel ? GroupType.VirtualGroup : GroupType.CommonGroup);
                List<DeviceModel> deviceModels = DeviceManager.Instance.InitDeviceModels(
                        [isDemoModel ? DeviceType.VirtualDevice : DeviceType.CommonDevice]);
                // In demo mode every loaded device is marked OnlineLogged, whatever its stored
                // status.
                if (isDemoModel)
                {
                    deviceModels.ToList().ForEach(item=>item.Status = DeviceStatus.OnlineLogged);
                }
                List<TreeDeviceItemModel> treeDeviceItems = [];
                foreach (var deviceModel in deviceModels)
                {
                    // 过滤 IP 为空的设备（数据异常）
                    // 演示设备不受影响
                    if (!isDemoModel && string.IsNullOrWhiteSpace(deviceModel.IpAddress))
                    {
                        NLogHelper.LogInfo($"Init 跳过空IP设备 sn={deviceModel.Sn}, alias={deviceModel.AliasName}");
                        continue;
                    }
                    // Every device starts at level 1; its real level is set below, once its group
                    // is known.
                    TreeDeviceItemModel treeDeviceItem = new(deviceModel, 1);
                    treeDeviceItems.Add(treeDeviceItem);
                    // The dictionary is keyed by Sn; for a repeated Sn, TryAdd keeps the first
                    // item.
                    _treeDeviceDic.TryAdd(deviceModel.Sn, treeDeviceItem);
                }
                // Buckets the device items by parent group Id, so each group below picks up its
                // devices with a single lookup.
                var deviceDict = treeDeviceItems.GroupToDic(item => item.Pid);
                ObservableCollection<TreeGroupItemModel> deviceGroupTreeModelList = [];
                if (deviceGroupModels != null)
                {
                    foreach (var deviceGroupModel in deviceGroupModels)
                    {
                        TreeGroupItemModel treeGroupItemModel = new(deviceGroupModel, []);
                        deviceGroupTreeModelList.Add(treeGroupItemModel);
                        _treeGroupDic.TryAdd(treeGroupItemModel.Id, treeGroupItemModel);
                    }
                }

                // The group with Id "Root" becomes the tree root. If no stored group has that Id,
                // an empty one is created and added to the list, so devices whose Pid is "Root"
                // still find a parent in the loop below.
                DeviceTreeModel = deviceGroupTreeModelList.FirstOrDefault(item => item.Id == "Root");
                if (DeviceTreeModel == null)
                {
                    DeviceTreeModel = new TreeGroupItemModel(new DeviceGroupModel() { Id = "Root" }, []);
                    deviceGroupTreeModelList.Add(DeviceTreeModel);
                }
                // Attaches groups to their parents, starting from the root. A group whose Pid
                // chain never reaches the root stays out of the visible tree, but it is still in
                // _treeGroupDic and still receives its devices below.
                PopulateTreeViewModel(DeviceTreeModel, deviceGroupTreeModelList);
                foreach (var group in deviceGroupTreeModelList)
                {
                    if (deviceDict.TryGetValue(group.Id, out IList<TreeDeviceItemModel>? value))
                    {
                        // A group's devices are added in OrderIndex order, and each device gets a
                        // level one deeper than its group; for example, a group at level 1 gives
                        // device level 2.
                        TreeDeviceItemModel[] devices = value.OrderBy((item) => item.OrderIndex).ToArray();
                        foreach (var device in devices)
                        {
                            device.Level = group.Level + 1;
                        }
                        group.AddAllToChildren(devices);
                    }
                }
                // Final recursive sort: by OrderIndex, then groups before devices, then
                // UpdateTime. The tree handed to the callback therefore shows the persisted order.
                OrderByDeviceTreeModel(DeviceTreeModel);
                treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
            }
        }

        /// <summary>
        /// Depth-first linking: every group whose Pid equals parentNode.Id is added to
        /// parentNode.Children, and the method recurses into it. The IndexOf check skips a group
        /// that is already present, so a group is attached at most once per parent and its subtree
        /// is not walked twice. Null arguments end the recursion quietly.
        /// </summary>
        private static void PopulateTreeViewModel(TreeGroupItemModel parentNode,
            ObservableCollection<TreeGroupItemModel> deviceGroupTreeModelList)
        {
            if (parentNode == null || deviceGroupTreeModelList == null)
            {
                return;
            }

            foreach (var childNode in deviceGroupTreeModelList.Where(item => item.Pid == parentNode.Id))
            {
                if (parentNode.Children.IndexOf(childNode) < 0)
                {
                    parentNode.AddToChildren(childNode);
                    PopulateTreeViewModel(childNode, deviceGroupTreeModelList);
                }
            }
        }

        /// <summary>
        /// 获取是否使用的是udp监听设备的默认端口
        /// </summary>
        /// <returns></returns>
        public bool GetUseDefaultUdpSearchListenerPort()
        {
            return DeviceManager.Instance.GetUseDefaultUdpSearchListenerPort();
        }

        /// <summary>
        /// 重启udp监听
        /// </summary>
        public void RestartUdpListener(int port)
        {
            // Passes the port straight to DeviceManager; no tree state is touched.
            DeviceManager.Instance.RestartUdpListener(port);
        }

        /// <summary>
        /// 根据网段搜素设备
        /// </summary>
        /// <param name="treeViewItemChangeCallback"></param>
        public void SearchDevices(TreeViewItemChangeCallback treeViewItemChangeCallback)
        {
            // The given callback becomes the stored one, so the moves and ResetScreenSize later
            // report to the same receiver.
            _treeViewItemChangeCallback = treeViewItemChangeCallback;
            // Each discovery result arrives through this lambda. Results without an IP are dropped
            // here; the rest go to AddDeviceToTree, which does the tree work on the UI dispatcher.
            DeviceManager.Instance.StartSearch((res =>
            {
                // 跳过 IP 为空的设备（UDP 搜索正常不应该出现）
                if (string.IsNullOrWhiteSpace(res.IpAddress))
                {
                    NLogHelper.LogDebug($"UDP搜索跳过空IP设备 sn={res.Sn}, status={res.Status}");
                    return;
                }
                AddDeviceToTree(res, treeViewItemChangeCallback);
            }));
        }

        /// <summary>
        /// Merges one device report into the tree on the UI dispatcher. An unknown Sn becomes a new
        /// node at the end of its group, but only if its DeviceGroupId resolves through
        /// FindPidById; otherwise the device is neither shown nor stored in _treeDeviceDic. A known
        /// Sn only has its status and resolution refreshed. Then, provided a tree exists,
        /// auto-login is checked and the UI callback is throttled.
        /// </summary>
        private void AddDeviceToTree(DeviceModel res, TreeViewItemChangeCallback? treeViewItemChangeCallback)
        {
            // 在 UI 线程中更新设备树
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                if (!_treeDeviceDic.ContainsKey(res.Sn))
                {
                    TreeDeviceItemModel dataItemModel = new TreeDeviceItemModel(res, 1);
                    var parentGroup = FindPidById(res.DeviceGroupId ?? "");
                    if (parentGroup != null)
                    {
                        dataItemModel.Level = parentGroup.Level + 1;
                        // Appends after the current children: a group already holding 4 items
                        // gives the new device OrderIndex 5.
                        dataItemModel.OrderIndex = parentGroup.Children.Count + 1;
                        NLogHelper.LogDebug($"Drop 新增设备,默认排序:【 {parentGroup.Name}】中 【{res.AliasName}】 level:【{dataItemModel.Level}】 order:【{dataItemModel.OrderIndex}】");
                        parentGroup.AddToChildren(dataItemModel);
                        // The device model is handed to DeviceManager only when its Sn is newly
                        // added to the dictionary.
                        if (_treeDeviceDic.TryAdd(res.Sn, dataItemModel))
                        {
                            DeviceManager.Instance.AddOrUpdateDeviceModel(dataItemModel.DeviceModel);
                        }
                        // Only the parent group is re-sorted, since no other group changed.
                        OrderByDeviceTreeModel(parentGroup);
                    }
                }
                else
                {
                    // For a known device, both the tree item and its DeviceModel get the reported
                    // status, and the resolution text is rebuilt as width*height, for example
                    // 1920*1080.
                    _treeDeviceDic[res.Sn].Status = res.Status;
                    _treeDeviceDic[res.Sn].DeviceModel.Status = res.Status;
                    _treeDeviceDic[res.Sn].Resolution = $"{res.Width}*{res.Height}";
                }

                // Before Init has built a tree there is nothing to refresh, so auto-login and the
                // callback are skipped.
                if (DeviceTreeModel == null)
                {
                    return;
                }

                // 检查设备在线状态并自动登录
                AutoLoginHelper.Instance.CheckAndAutoLogin(res, true);

                // 使用防抖处理优化树更新调用
                try
                {
                    // 如果间隔大于3s
                    if (DateTime.UtcNow.Subtract(_lastUpdateTreeTime).TotalSeconds > 3)
                    {
                        // If more than 3 seconds have passed since the last refresh, the tree is
                        // reported at once and the clock restarts; otherwise the refresh goes
                        // through the 3-second debouncer. Example: after a quiet spell, a result
                        // at t=0 refreshes immediately, while results at t=1 and t=2 are handed to
                        // the debouncer, so a burst of discovery results does not redraw the tree
                        // once per device. _lastUpdateTreeTime starts at construction time, so
                        // results in the first 3 seconds also go to the debouncer.
                        treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                        _lastUpdateTreeTime = DateTime.UtcNow;
                    }
                    else
                    {
                        // The deferred action also resets _lastUpdateTreeTime when it runs, so the
                        // next report is measured from the last actual refresh.
                        _debouncer.Debounce(() =>
                        {
                            treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                            _lastUpdateTreeTime = DateTime.UtcNow;
                        });
                    }
                }
                catch (Exception callbackEx)
                {
                    // Callback failures are logged, not rethrown, so the dispatcher action still
                    // ends normally and later discovery results keep being processed.
                    NLogHelper.LogError(LogModuleType.Device, "DeviceListService.SearchDevices: " + callbackEx.Message, callbackEx);
                }
            });
        }

        /// <summary>
        /// 根据分组 ID 查找分组
        /// </summary>
        public TreeGroupItemModel FindPidById(string deviceGroupId)
        {
            // Returns the group with the given Id. The root is matched by direct comparison,
            // because a synthesized root is not in _treeGroupDic; any other group comes from the
            // dictionary. An empty Id, or a call before Init, gives null. Unlike FindGroupById, it
            // also finds groups not attached under the root. Taking _treeLockObj here works inside
            // the locked tree edits, because a C# lock is re-entrant on the same thread.
            lock (_treeLockObj)
            {
                if (DeviceTreeModel == null || string.IsNullOrEmpty(deviceGroupId))
                {
                    return null;
                }

                if (DeviceTreeModel.Id == deviceGroupId)
                {
                    return DeviceTreeModel;
                }

                // 使用字典查找替代递归遍历，提高性能
                if (_treeGroupDic.TryGetValue(deviceGroupId, out var group))
                {
                    return group;
                }

                return null;
            }
        }

        /// <summary>
        /// 停止搜素
        /// </summary>
        public static void StopSearchDevices()
        {
            DeviceManager.Instance.StopSearch();
        }

        public static void StartSearchByIps(string startIp, string endIp, DeviceDiscoveryListener deviceItemChangeCallback)
        {
            // Ranged search results go only to the given listener; this service does not add them
            // to the tree.
            DeviceManager.Instance.StartSearchByIps(deviceItemChangeCallback, startIp, endIp);
        }

        /// <summary>
        /// 搜索符合条件的设备节点列表
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="deviceItemSearchCallback"></param>
        public void SearchDeviceByText(string searchText, DeviceItemSearchCallback deviceItemSearchCallback)
        {
            // Works on a snapshot of the device dictionary, so concurrent additions or removals do
            // not disturb the enumeration.
            var allDevice = _treeDeviceDic.ToList();

            List<TreeDeviceItemModel> filteredDevice = [];
            // A fresh, throwaway root is built for every search. Results are shown flat under it,
            // without their groups.
            DeviceTreeBySearch = new TreeGroupItemModel(new DeviceGroupModel()
            { Id = "Root" }, []);
            // A device matches when its name, its IP or its Sn (the dictionary key) contains the
            // trimmed text, ignoring case; for example, "192.168" matches every device whose
            // address contains that text.
            foreach (var keyValuePair in allDevice.Where(keyValuePair => keyValuePair.Value.Name.Contains(searchText.Trim(), StringComparison.OrdinalIgnoreCase)
                                                                         || keyValuePair.Value.IpAddress.Contains(searchText.Trim(), StringComparison.OrdinalIgnoreCase)
                                                                         || keyValuePair.Key.Contains(searchText.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                filteredDevice.Add(keyValuePair.Value);
            }

            // An empty search text returns the full DeviceTreeModel instead of the search root.
            if (string.IsNullOrEmpty(searchText))
            {
                deviceItemSearchCallback?.Invoke(DeviceTreeModel);

                return;
            }

            DeviceTreeBySearch.AddAllToChildren(filteredDevice);
            deviceItemSearchCallback?.Invoke(DeviceTreeBySearch);
        }

        /// <summary>
        /// 添加设备分组
        /// </summary>
        /// <param name="deviceGroup"></param>
        /// <param name="name"></param>
        /// <param name="groupType"></param>
        /// <param name="treeViewItemChangeCallback"></param>
        public void AddDeviceGroupModel(TreeGroupItemModel deviceGroup, string name, GroupType groupType, TreeViewItemChangeCallback? treeViewItemChangeCallback)
        {
            // Creates a child group of deviceGroup: one level deeper, expanded, and of the given
            // type. The first AddOrUpdateDeviceGroupModel call decides whether anything is added.
            // The order index is computed only after that call succeeds and is then written with a
            // second call.
            lock (_treeLockObj)
            {
                var groupModel = new DeviceGroupModel();
                groupModel.Name = name;
                groupModel.Pid = deviceGroup.Id;
                groupModel.Level = deviceGroup.Level + 1;
                groupModel.Expand = true;
                groupModel.GroupType = groupType;
                if (DeviceManager.Instance.AddOrUpdateDeviceGroupModel(groupModel))
                {
                    // Places the new group after its existing siblings: with 3 children already
                    // under deviceGroup, OrderIndex becomes 4. The Id filter keeps the new group
                    // itself out of the count.
                    groupModel.OrderIndex = deviceGroup.Children
                        .Where(p => p.Pid == groupModel.Pid && p.Id != groupModel.Id).Count() + 1;

                    NLogHelper.LogDebug($"Drop 新增分组,默认排序:【 {deviceGroup.Name}】中 【{groupModel.Name}】 level:【{groupModel.Level}】 order:【{groupModel.OrderIndex}】");

                    DeviceManager.Instance.AddOrUpdateDeviceGroupModel(groupModel);
                    // The parent is set to expanded and saved, so it is stored as open together
                    // with its new child.
                    deviceGroup.Expand = true;
                    DeviceManager.Instance.AddOrUpdateDeviceGroupModel(deviceGroup.DeviceGroupModel);
                    TreeGroupItemModel newGroupItemModel = new(groupModel, []);
                    if (deviceGroup.Children.IndexOf(newGroupItemModel) < 0)
                    {
                        // The new node is registered in _treeGroupDic, so FindPidById resolves it
                        // when devices are later discovered or dropped into it.
                        _treeGroupDic.TryAdd(groupModel.Id, newGroupItemModel);
                        deviceGroup.AddToChildren(newGroupItemModel);
                    }
                }

                // The whole tree is re-sorted and reported even when the save failed and nothing
                // was added.
                if (DeviceTreeModel != null)
                {
                    OrderByDeviceTreeModel(DeviceTreeModel);
                    treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                }
            }
        }

        /// <summary>
        /// 更新分组
        /// </summary>
        /// <param name="deviceGroup"></param>
        /// <param name="treeViewItemChangeCallback"></param>
        public void UpdateDeviceGroupModel(TreeGroupItemModel deviceGroup,
            TreeViewItemChangeCallback? treeViewItemChangeCallback)
        {
            // Persists whatever the caller already changed on the group's model, then re-sorts and
            // reports the whole tree.
            lock (_treeLockObj)
            {
                DeviceManager.Instance.AddOrUpdateDeviceGroupModel(deviceGroup.DeviceGroupModel);
                if (DeviceTreeModel != null)
                {
                    OrderByDeviceTreeModel(DeviceTreeModel);
                    treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                }
            }
        }

        /// <summary>
        /// 检查分组是否已存在
        /// </summary>
        /// <param name="deviceGroup"></param>
        /// <returns></returns>
        public static bool CheckGroupNameExists(TreeItemModel deviceGroup)
        {
            // Only group nodes are checked against DeviceManager; a device node or null yields
            // false.
            if (deviceGroup is TreeGroupItemModel itemModel)
            {
                return DeviceManager.Instance.CheckGroupNameExists(itemModel.DeviceGroupModel);
            }

            return false;
        }

        /// <summary>
        /// 对树模型进行根据orderX排序
        /// </summary>
        /// <param name="deviceTreeModel"></param>
        private static void OrderByDeviceTreeModel(TreeItemModel? deviceTreeModel)
        {
            // Recursively sorts each Children collection: by OrderIndex, then groups before
            // devices (false sorts before true for !IsGroup), then UpdateTime. Example: a device
            // and a group both at OrderIndex 2 end up with the group first. SetChildren replaces
            // the collection contents with the sorted list before the recursion visits each child.
            // Nodes with null or empty Children end the recursion.
            if (deviceTreeModel?.Children != null)
            {
                List<TreeItemModel> sortedTreeItemModels = deviceTreeModel.Children.OrderBy((item) => item.OrderIndex).ThenBy(item => !item.IsGroup).ThenBy(item => item.UpdateTime).ToList();
                deviceTreeModel.SetChildren(sortedTreeItemModels);
                foreach (var child in deviceTreeModel.Children)
                {
                    OrderByDeviceTreeModel(child);
                }
            }
        }

        /// <summary>
        /// 删除分组
        /// </summary>
        /// <param name="id"></param>
        /// <param name="treeViewItemChangeCallback"></param>
        public void RemoveDeviceGroupModel(string id, TreeViewItemChangeCallback? treeViewItemChangeCallback)
        {
            // Finds the group by walking the visible tree, so a group not attached under the root
            // is not removed. A found group is dissolved by RemoveGroup, after which the tree is
            // re-sorted and reported.
            lock (_treeLockObj)
            {
                var group = FindGroupById(DeviceTreeModel, id);
                if (group != null)
                {
                    RemoveGroup(group); // 传递要删除的组对象
                }

                if (DeviceTreeModel != null)
                {
                    OrderByDeviceTreeModel(DeviceTreeModel);
                    treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                }
            }
        }

        private void RemoveGroupAndSubGroups(TreeItemModel? group)
        {
            var groupObj = FindGroupById(DeviceTreeModel, group?.Pid);
            if (groupObj != null)
            {
                // 递归迁移子分组及其内容到父级
                foreach (var item in group.Children.ToList())
                {
                    if (item is TreeGroupItemModel subGroup)
                    {
                        RemoveGroupAndSubGroups(subGroup); // 递归处理子分组
                        group.Children.Remove(subGroup); // 移除子分组
                        _treeGroupDic.TryRemove(subGroup.Id, out _);
                    }
                }

                var nextList = groupObj.Children
                    .Where(p => p.OrderIndex > group.OrderIndex)
                    .OrderBy(p => p.OrderIndex).ToList();
                if (nextList != null && nextList.Count > 0)
                {
                    var foldCount = group.Children.Count(p => p.IsGroup is false) - 1;
                    foreach (var item in nextList)
                    {
                        item.OrderIndex = item.OrderIndex + foldCount;
                        NLogHelper.LogInfo($"Drop 删除分组，更新项【{groupObj.Name}】中【{item.Name}】 level:【{item.Level}】 order:【{item.OrderIndex}】");
                        UpdateTreeItemModelToDb(item);
                    }

                    UpdateTreeItemModelToDb(nextList);
                }

                int nextOrderIndex = 0;
                foreach (var move in group.Children.ToList())
                {
                    if (move is TreeDeviceItemModel deviceItemModel)
                    {
                        deviceItemModel.Pid = groupObj.Id;
                        deviceItemModel.DeviceModel.DeviceGroupId = groupObj.Id;
                        deviceItemModel.Level = groupObj.Level + 1;
                        deviceItemModel.OrderIndex = group.OrderIndex + nextOrderIndex++;
                        NLogHelper.LogDebug($"Drop 删除分组，更新项【{groupObj.Name}】中【{deviceItemModel.Name}】 level:【{deviceItemModel.Level}】 order:【{deviceItemModel.OrderIndex}】");
                        UpdateTreeItemModelToDb(deviceItemModel);
                        groupObj.AddToChildren(move);
                    }
                }

                if (groupObj != null)
                {
                    OrderByDeviceTreeModel(groupObj);
                }
            }

            groupObj?.Children?.Remove(group);
            DeviceManager.Instance.RemoveDeviceGroupModel(group.Id);
        }

        /// <summary>
        /// Dissolves a group into its parent instead of deleting its contents. Its devices and
        /// subgroups move up one level into the parent, at the deleted group's position, and later
        /// siblings shift to make room. A subgroup whose name already exists in the parent is
        /// merged into that group. Finally the group is detached and deleted through DeviceManager.
        /// If the parent cannot be found nothing moves, but the group record is still removed.
        /// </summary>
        private void RemoveGroup(TreeItemModel? group)
        {
            var groupObj = FindGroupById(DeviceTreeModel, group?.Pid);
            if (groupObj != null)
            {
                // These are the siblings after the deleted group. Their parent does not change, so
                // they are renumbered only in the index table.
                var nextList = groupObj.Children
                    .Where(p => p.OrderIndex > group.OrderIndex)
                    .OrderBy(p => p.OrderIndex).ToList();
                if (nextList != null && nextList.Count > 0)
                {
                    // Later siblings shift by foldCount = children - 1, because the group's own
                    // slot is reused by its first child. Example: the parent holds A(1), G(2),
                    // B(3), and G holds d1 and d2. foldCount is 1, so B becomes 4, d1 takes 2 and
                    // d2 takes 3, giving A1, d1 2, d2 3, B4. An empty G gives foldCount -1, so B
                    // drops to 2.
                    var foldCount = group.Children.Count() - 1;
                    foreach (var item in nextList)
                    {
                        item.OrderIndex = item.OrderIndex + foldCount;
                        NLogHelper.LogDebug($"Drop 删除分组，更新项【{groupObj.Name}】中【{item.Name}】 level:【{item.Level}】 order:【{item.OrderIndex}】");
                    }

                    UpdateTreeItemModelToDb(nextList);
                }

                // nextOrderIndex counts the moved children, so they take consecutive indexes
                // starting at the deleted group's own OrderIndex.
                int nextOrderIndex = 0;
                foreach (var move in group.Children.ToList())
                {
                    if (move is TreeDeviceItemModel deviceItemModel)
                    {
                        // A moved device gets the parent's Id both on the node and in
                        // DeviceGroupId, a level one below the parent, and a full save, so the
                        // tree and the stored model agree on the new parent.
                        deviceItemModel.Pid = groupObj.Id;
                        deviceItemModel.DeviceModel.DeviceGroupId = groupObj.Id;
                        deviceItemModel.Level = groupObj.Level + 1;
                        deviceItemModel.OrderIndex = group.OrderIndex + nextOrderIndex++;
                        NLogHelper.LogDebug($"Drop 删除分组，更新项【{groupObj.Name}】中【{deviceItemModel.Name}】 level:【{deviceItemModel.Level}】 order:【{deviceItemModel.OrderIndex}】");
                        UpdateTreeItemModelToDb(deviceItemModel);
                        groupObj.AddToChildren(move);
                    }
                    else if (move is TreeGroupItemModel treeGroup)
                    {
                        // 检查是否存在同名分组
                        var existingGroup = groupObj.Children.FirstOrDefault(p => p is TreeGroupItemModel 
                            && p.Name == treeGroup.Name && p.Id != treeGroup.Id) as TreeGroupItemModel;
                        
                        // A moved subgroup whose name matches another group already in the parent
                        // is folded into that group by MergeGroup, which moves its children and
                        // deletes its record. nextOrderIndex still advances, so the next moved
                        // child's index skips that slot.
                        if (existingGroup != null)
                        {
                            // 存在同名分组，执行合并操作
                            NLogHelper.LogInfo($"Drop 删除分组时发现同名分组【{treeGroup.Name}】，执行合并操作");
                            
                            // 先更新分组的基本属性
                            treeGroup.Pid = groupObj.Id;
                            treeGroup.DeviceGroupModel.Pid = groupObj.Id;
                            treeGroup.Level = groupObj.Level + 1;
                            
                            var merged = MergeGroup(treeGroup, existingGroup);
                            nextOrderIndex++;
                            if (!merged)
                            {
                                treeGroup.OrderIndex = group.OrderIndex + nextOrderIndex - 1;
                                NLogHelper.LogDebug($"Drop 删除分组，合并失败，更新项【{groupObj.Name}】中【{treeGroup.Name}】 level:【{treeGroup.Level}】 order:【{treeGroup.OrderIndex}】");
                                UpdateTreeItemModelToDb(treeGroup);
                                groupObj.AddToChildren(treeGroup);
                                UpdateChildrenLevelRecursive(treeGroup, treeGroup.Level);
                            }
                        }
                        else
                        {
                            // 不存在同名分组，直接移动
                            treeGroup.Pid = groupObj.Id;
                            // With no name clash, the subgroup moves as a whole. Its own level is
                            // set here, and UpdateChildrenLevelRecursive then pushes level+1 down
                            // through every descendant, saving each one whose level changed.
                            treeGroup.DeviceGroupModel.Pid = groupObj.Id;
                            treeGroup.Level = groupObj.Level + 1;
                            treeGroup.OrderIndex = group.OrderIndex + nextOrderIndex++;
                            NLogHelper.LogDebug($"Drop 删除分组，更新项【{groupObj.Name}】中【{treeGroup.Name}】 level:【{treeGroup.Level}】 order:【{treeGroup.OrderIndex}】");
                            UpdateTreeItemModelToDb(treeGroup);
                            groupObj.AddToChildren(move);
                            // 递归更新子项的Level
                            UpdateChildrenLevelRecursive(treeGroup, treeGroup.Level);
                        }
                    }
                }

                // Only the parent's subtree is re-sorted here; RemoveDeviceGroupModel re-sorts and
                // reports the whole tree afterwards.
                if (groupObj != null)
                {
                    OrderByDeviceTreeModel(groupObj);
                }
            }

            // The group is detached and its record deleted only after its children were moved into
            // the parent, so none of them go with it.
            groupObj?.Children?.Remove(group);
            DeviceManager.Instance.RemoveDeviceGroupModel(group.Id);
        }

        /// <summary>
        /// 根据分组 ID 查找分组
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private static TreeGroupItemModel FindGroupById(TreeGroupItemModel? parentNode, string id)
        {
            // Depth-first search through group nodes only, starting at parentNode; devices are
            // skipped. Returns null when the Id is not reachable from parentNode. The cost grows
            // with the tree size, unlike the dictionary lookup in FindPidById.
            if (parentNode == null) return null;
            if (parentNode.Id == id) return parentNode;

            foreach (var child in parentNode.Children)
            {
                if (child is TreeGroupItemModel groupChild)
                {
                    var foundGroup = FindGroupById(groupChild, id);
                    if (foundGroup != null) return foundGroup;
                }
            }

            return null;
        }

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="autoLogin"></param>
        /// <param name="passWord"></param>
        /// <param name="deviceModel"></param>
        public ConnectResult Connect(bool autoLogin, string passWord, DeviceModel deviceModel, bool isretry = false)
        {
            // Synchronous login. The device action is set to Login only when no other action is
            // recorded, then the auth repository connects as user "admin". Success stores the
            // token, credentials, capability config and firmware version through
            // UpdateDeviceStatusInfo, then requests the real screen resolution. Any other result,
            // including null when the device has no auth repository, clears the stored token.
            // Either way the result goes to AutoLoginHelper and to the login tracking point before
            // it is returned.
            NLogHelper.LogDebug($"登录设备开始:{deviceModel.Sn};自动登录:{autoLogin} ip:{deviceModel.IpAddress}");
            
            // 设备动作检查
            if (DeviceManager.Instance.GetDeviceAction(deviceModel.Sn) == DeviceAction.None)
            {
                DeviceManager.Instance.UpdateDeviceAction(deviceModel.Sn, DeviceAction.Login);
            }

            DeviceControlRepositories deviceControlRepositorys = new(deviceModel);

            ConnectResult connectResult = deviceControlRepositorys.AuthRepository?.Connect(autoLogin, passWord, "admin", isretry);
            if (connectResult is ConnectSuccess)
            {
                NLogHelper.LogDebug($"登录设备成功:{deviceModel.Sn}");
                var connectSuccess = (ConnectSuccess)connectResult;
                DeviceManager.Instance.UpdateDeviceStatusInfo(connectSuccess.Sn,
                       new DeviceUpdateModel(DeviceStatus.OnlineLogged, connectSuccess.Token, connectSuccess.User, connectSuccess.Password, connectSuccess.AutoLogin, connectSuccess.SfConfig, connectSuccess.FirmwareVersion));
                UpdateDeviceScreenInfo(deviceControlRepositorys, deviceModel);
            }
            else
            {
                DeviceManager.Instance.UpdateDeviceStatusInfo(deviceModel.Sn, new DeviceUpdateModel(Token: ""));
                NLogHelper.LogDebug($"登录设备失败:{deviceModel.Sn}");
            }
            
            // 处理登录结果
            AutoLoginHelper.Instance.HandleLoginResult(deviceModel.Sn, connectResult);

            // 发送终端登录埋点
            SendLoginTerminalTrackingPoint(deviceModel, connectResult);

            return connectResult;
        }

        /// <summary>
        /// Same steps as Connect, but the repository call is awaited. The status update, resolution
        /// request, AutoLoginHelper call and tracking run after the await completes.
        /// </summary>
        public async Task<ConnectResult> ConnectAsync(bool autoLogin, string passWord, DeviceModel deviceModel, bool isretry = false)
        {
            NLogHelper.LogDebug($"异步登录设备开始:{deviceModel.Sn};自动登录:{autoLogin} ip:{deviceModel.IpAddress}");
            
            // 设备动作检查
            if (DeviceManager.Instance.GetDeviceAction(deviceModel.Sn) == DeviceAction.None)
            {
                DeviceManager.Instance.UpdateDeviceAction(deviceModel.Sn, DeviceAction.Login);
            }

            DeviceControlRepositories deviceControlRepositorys = new(deviceModel);

            // Starts as null, so a device without an auth repository takes the failure branch and
            // is reported with the null-result reason.
            ConnectResult connectResult =null;
            if (deviceControlRepositorys.AuthRepository is not null)
            {
                connectResult = await deviceControlRepositorys.AuthRepository.ConnectAsync(autoLogin, passWord, "admin", isretry);
            }
            if (connectResult is ConnectSuccess)
            {
                NLogHelper.LogDebug($"异步登录设备成功:{deviceModel.Sn}");
                var connectSuccess = (ConnectSuccess)connectResult;
                DeviceManager.Instance.UpdateDeviceStatusInfo(connectSuccess.Sn,
                       new DeviceUpdateModel(DeviceStatus.OnlineLogged, connectSuccess.Token, connectSuccess.User, connectSuccess.Password, connectSuccess.AutoLogin, connectSuccess.SfConfig, connectSuccess.FirmwareVersion));
                UpdateDeviceScreenInfo(deviceControlRepositorys, deviceModel);
            }
            else
            {
                DeviceManager.Instance.UpdateDeviceStatusInfo(deviceModel.Sn, new DeviceUpdateModel(Token: ""));
                NLogHelper.LogDebug($"异步登录设备失败:{deviceModel.Sn}");
            }
            
            // 处理登录结果
            AutoLoginHelper.Instance.HandleLoginResult(deviceModel.Sn, connectResult);

            // 发送终端登录埋点
            SendLoginTerminalTrackingPoint(deviceModel, connectResult);
            
            return connectResult;
        }

        /// <summary>
        /// 发送终端登录埋点
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        /// <param name="result">连接结果</param>
        private void SendLoginTerminalTrackingPoint(DeviceModel deviceModel, ConnectResult? result)
        {
            // Builds and sends the login tracking point. The whole body is wrapped, so an
            // exception is only logged and never reaches Connect or ConnectAsync, which return
            // their result regardless.
            try
            {
                // 判断是否成功
                bool success = result is ConnectSuccess;
                string reason = GetConnectFailureReason(result);

                // 获取版本信息
                string osVersionVar = string.Empty;
                string appVersionVar = string.Empty;
                string terminalFpgaVersionVar = string.Empty;
                string recieveCardMcuVersionVar = string.Empty;
                string recieveCardFpgaVersionVar = string.Empty;

                // Version fields stay empty unless the login succeeded and reported firmware
                // information; null version strings also become empty.
                if (success && result is ConnectSuccess connectSuccess && connectSuccess.FirmwareVersion != null)
                {
                    osVersionVar = connectSuccess.FirmwareVersion.OsVersion ?? string.Empty;
                    appVersionVar = connectSuccess.FirmwareVersion.SystemVersionName ?? string.Empty;
                    terminalFpgaVersionVar = connectSuccess.FirmwareVersion.FpgaVersion ?? string.Empty;
                    recieveCardMcuVersionVar = connectSuccess.FirmwareVersion.McuVersion ?? string.Empty;
                    recieveCardFpgaVersionVar = connectSuccess.FirmwareVersion.FpgaVersion ?? string.Empty;
                }

                // 构建终端登录类型埋点
                TrackingPointManager.Instance.TryTrackConnectTerminal(
                    Base.TrackingPoint.Models.Enums.ConnectTerminalOperationType.LoginTerminal,
                    () => TrackingPointBuilder.BuildLoginTerminalProperties(
                        terminalConnectType: string.Empty,
                        terminalName: deviceModel.AliasName ?? string.Empty,
                        terminalType: deviceModel.DeviceType == DeviceType.VirtualDevice ? OperationTypeConverter.ToTerminalTypeString(Base.TrackingPoint.Models.Enums.TerminalType.VirtualPlayer) : OperationTypeConverter.ToTerminalTypeString(Base.TrackingPoint.Models.Enums.TerminalType.Tplayer),
                        terminalIp: deviceModel.IpAddress ?? string.Empty,
                        sn: deviceModel.Sn ?? string.Empty,
                        success: success,
                        reason: reason,
                        modelId: deviceModel.ModelId.ToString(),
                        modelVar: deviceModel.ProductName ?? string.Empty,
                        terminalHeightVar: deviceModel.Height.ToString(),
                        terminalWidthVar: deviceModel.Width.ToString(),
                        osVersionVar: osVersionVar,
                        appVersionVar: appVersionVar,
                        terminalFpgaVersionVar: terminalFpgaVersionVar,
                        recieveCardMcuVersionVar: recieveCardMcuVersionVar,
                        recieveCardFpgaVersionVar: recieveCardFpgaVersionVar,
                        heightVar: deviceModel.Height.ToString(),
                        widthVar: deviceModel.Width.ToString()
                    ));
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.TrackingPoint, "发送登录设备埋点失败: Sn=" + deviceModel.Sn, ex);
            }
        }

        /// <summary>
        /// 获取连接失败原因
        /// </summary>
        /// <param name="result">连接结果</param>
        /// <returns>失败原因</returns>
        private string GetConnectFailureReason(ConnectResult? result)
        {
            // Maps the concrete ConnectResult subtype to a display reason. Null gets the
            // unknown-error text, and ExplosionProofLogin includes its waiting time in seconds.
            // OtherFail uses its message, or falls back to its error code when the message is
            // null. Any type not listed gets the generic login-failed text.
            if (result == null)
                return "未知错误";

            return result switch
            {
                PasswordFail => "密码错误",
                Logined => "已被其他人连接",
                LowVersion => "上位机版本低",
                UnSupportRegion => "区域不支持",
                ConnectTcpFail => "TCP连接失败",
                GetVersionFail => "获取版本失败",
                GetSFConfigFail => "获取能力集失败",
                ExplosionProofLogin epl => $"防暴力登录，等待时间：{epl.WaitingTime}秒",
                OtherFail otherFail => otherFail.ErrorMessage ?? $"错误代码：{otherFail.ErrorCode}",
                _ => "登录失败"
            };
        }

        /// <summary>
        /// Runs after a successful login. Only when the capability config marks
        /// RealScreenResolution as true does it request the resolution. The answer arrives in a
        /// callback that passes width and height to ResetScreenSize, using 0 for missing data.
        /// Devices without the flag, or without a screen repository, are only logged.
        /// </summary>
        private void UpdateDeviceScreenInfo(DeviceControlRepositories deviceControlRepositorys, DeviceModel deviceModel)
        {
            if (deviceModel.SFConfig is not null
             && deviceModel.SFConfig.ConfigInfo is not null
             && deviceModel.SFConfig.ConfigInfo.ScreenConfig is not null
             && deviceModel.SFConfig.ConfigInfo.ScreenConfig.RealScreenResolution is true)
            {
                if (deviceControlRepositorys.ScreenControlRepository is null)
                {
                    NLogHelper.LogInfo($"{deviceModel.Sn} ScreenControlRepository is null");
                    return;
                }
                deviceControlRepositorys.ScreenControlRepository.GetRealScreenResolution(result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogInfo($"{deviceModel.Sn}获取分辨率成功:{result.Data?.Width}-{result.Data?.Height}");

                        ResetScreenSize(deviceModel, result.Data?.Width ?? 0, result.Data?.Height ?? 0);
                    }
                    else
                    {
                        NLogHelper.LogWarn($"{deviceModel.Sn}获取分辨率失败");
                    }
                });
            }
            else
            {
                NLogHelper.LogInfo(deviceModel.Sn + "设备不支持获取分辨率");
            }
        }


        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="newDevice"></param>
        /// <param name="alias"></param>
        /// <param name="observer"></param>
        public void Rename(DeviceModel newDevice, string alias, Action<object> observer)
        {
            // Rename is a read-modify-write. The current screen user info is fetched, its alias
            // replaced, its registered address copied field by field into a RegisterAddress, and
            // the combined ScreenInfo sent back. The observer gets the modify result on success,
            // or the fetch's Data, which may be null, when the fetch fails.
            DeviceControlRepositories deviceControlRepositorys = new(newDevice);

            deviceControlRepositorys.AuthRepository?.GetScreenUserInfo((ResultData<ScreenUserInfo> resultData) =>
            {
                if (resultData.IsSuccess)
                {
                    ScreenUserInfo userInfo = resultData.Data ?? new ScreenUserInfo();
                    userInfo.AliasName = alias;
                    RegisterAddress address = new RegisterAddress();
                    address.address = userInfo.UserRegisterAddress.Address;
                    address.city = userInfo.UserRegisterAddress.City;
                    address.country = userInfo.UserRegisterAddress.Country;
                    address.county = userInfo.UserRegisterAddress.County;
                    address.province = userInfo.UserRegisterAddress.Province;
                    var callResult = new brireria.Core.Device.Model.Auth.ScreenInfo(userInfo.AliasName, address);
                    deviceControlRepositorys.AuthRepository?.ModifyScreenUserInfo((ResultData<object> modifyReult) =>
                    {
                        observer(modifyReult);
                    }, callResult);
                }
                else
                {
                    observer(resultData.Data);
                }
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <param name="oldPwd"></param>
        /// <param name="newPwd"></param>
        /// <param name="onEvent"></param>
        public static void ChangePwd(DeviceModel deviceModel, string oldPwd, string newPwd, Action<ResultData<object>> onEvent)
        {
            // Requests the change for the device's current user. Only a successful result stores
            // the new password in DeviceManager; onEvent receives the result in both cases.
            ChangePwdReqData changePwdReq = new ChangePwdReqData(deviceModel.user, oldPwd, newPwd);
            DeviceControlRepositories deviceControlRepositorys = new(deviceModel);
            deviceControlRepositorys.AuthRepository?.ChangePwd((ResultData<object> resultData) =>
            {
                if (resultData.IsSuccess)
                {
                    DeviceManager.Instance.UpdateDeviceStatusInfo(deviceModel.Sn,
                        new DeviceUpdateModel(Password: newPwd));
                }

                onEvent(resultData);
            }, changePwdReq);
        }

        /// <summary>
        /// 更新分组的展开状态
        /// </summary>
        /// <param name="deviceGroup"></param>
        /// <param name="isExpanded"></param>
        public void UpdateGroupExpanded(TreeGroupItemModel deviceGroup, bool isExpanded)
        {
            // Only the flag is saved; the tree is neither re-sorted nor reported.
            deviceGroup.DeviceGroupModel.Expand = isExpanded;
            DeviceManager.Instance.AddOrUpdateDeviceGroupModel(deviceGroup.DeviceGroupModel);
        }

        /// <summary>
        /// 查询设备模型
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public IEnumerable<DeviceModel> QueryDeviceModels(Func<DeviceModel, bool> predicate)
        {
            return DeviceManager.Instance.QueryDeviceModels(predicate);
        }
        /// <summary>
        /// 查找树节点
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public IEnumerable<TreeDeviceItemModel> QueryTreeDevice(Func<TreeDeviceItemModel, bool> predicate)
        {
            // Values is read when this method runs; the predicate itself runs lazily as the caller
            // enumerates.
            return _treeDeviceDic.Values.Where(predicate);
        }

        /// <summary>
        /// 通过设备唯一标识查询设备模型
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public bool QueryDeviceModelsBySn(string sn, out DeviceModel deviceModel)
        {
            return DeviceManager.Instance.QueryDeviceModelsBySn(sn, out deviceModel);
        }

        /// <summary>
        /// 保存设备模型到数据库
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public bool SaveDeviceModelBySn(string sn)
        {
            return DeviceManager.Instance.SaveDeviceModelBySn(sn);
        }

        /// <summary>
        /// 添加或更新设备模型
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public bool AddOrUpdateDeviceModel(DeviceModel? deviceModel)
        {
            return DeviceManager.Instance.AddOrUpdateDeviceModel(deviceModel);
        }

        /// <summary>
        /// 更新设备模型到数据库
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public bool UpdateDeviceModel2DB(DeviceModel? deviceModel)
        {
            // Unlike AddOrUpdateDeviceModel above, a null model is rejected here with false before
            // DeviceManager is called.
            if (deviceModel == null)
            {
                return false;
            }
            return DeviceManager.Instance.AddOrUpdateDeviceModel(deviceModel);
        }

        /// <summary>
        /// 修改密码成功后重新登录设备
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        public void ReLoginDeviceAfterPasswordChange(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                NLogHelper.LogWarn("ReLoginDeviceAfterPasswordChange: deviceModel 为空");
                return;
            }

            // Clearing the token and downgrading OnlineLogged to OnlineNotLogged means the model
            // no longer looks logged in when CheckAndAutoLogin examines it. The call runs with the
            // "changePassword" tag and a callback that only logs the outcome. Exceptions are
            // logged, so the caller's password-change flow continues.
            try
            {
                NLogHelper.LogInfo($"修改密码成功后，开始重新登录设备：{deviceModel.Sn}");
                
                // 1. 清除设备的登录令牌，强制重新登录
                deviceModel.Token = null;

                // 2. 如果设备当前处于在线状态，先将其设置为未登录状态
                if (deviceModel.Status == DeviceStatus.OnlineLogged)
                {
                    deviceModel.Status = DeviceStatus.OnlineNotLogged;
                }
                
                // 3. 触发自动登录流程
                AutoLoginHelper.Instance.CheckAndAutoLogin(deviceModel, false, (loginSuccess) =>
                {
                    if (loginSuccess)
                    {
                        NLogHelper.LogInfo($"修改密码后重新登录设备成功：{deviceModel.Sn}");
                    }
                    else
                    {
                        NLogHelper.LogWarn($"修改密码后重新登录设备失败：{deviceModel.Sn}");
                    }
                    
                }, "changePassword");
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"修改密码后重新登录设备异常：{deviceModel.Sn}，异常：{ex.Message}", ex);
            }
        }

        /// <summary>
        /// 根据设备 ID 删除设备模型
        /// </summary>
        /// <param name="treeDeviceItem"></param>
        /// <returns></returns>
        public bool RemoveDeviceModelBySn(TreeDeviceItemModel treeDeviceItem)
        {
            // Removes the device everywhere: from the dictionary, from DeviceManager and from its
            // parent's Children. It then closes the gap in the parent's order; for example,
            // siblings at 1, 2, 3, 4 with the device at 2 leave the others at 1, 2, 3. If the
            // parent group is not found, the gap is left and only DeviceManager's result is
            // returned.
            _treeDeviceDic.TryRemove(treeDeviceItem.SN, out _);
            var removed = DeviceManager.Instance.RemoveDeviceModelBySn(treeDeviceItem.SN);
            var treeGroupItemModel = FindPidById(treeDeviceItem.Pid);
            treeGroupItemModel?.Children.Remove(treeDeviceItem);
            if (treeGroupItemModel == null)
            {
                return removed;
            }

            var nextList = treeGroupItemModel.Children
                .Where(p => p.OrderIndex > treeDeviceItem.OrderIndex && p.Id != treeDeviceItem.Id)
                .OrderBy(p => p.OrderIndex).ToList();
            if (nextList != null && nextList.Count > 0)
            {
                foreach (var item in nextList)
                {
                    item.OrderIndex = item.OrderIndex - 1;
                    NLogHelper.LogDebug($"Drop 删除设备，更新源【{treeGroupItemModel.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                }
                UpdateTreeItemModelToDb(nextList);
            }
            return removed;
        }

        /// <summary>
        /// 删除分组内树级联离线设备
        /// </summary>
        /// <param name="group"></param>
        public void RemoveOfflineDevicesInGroup(TreeItemModel group)
        {
            // Recurses into subgroups first, so the deepest groups are cleaned before their
            // parents. The loops below then split this group's children: offline devices are
            // collected, and everything else is renumbered in place.
            foreach (var item in group.Children.ToList())
            {
                if (item is TreeGroupItemModel groupModel)
                {
                    RemoveOfflineDevicesInGroup(groupModel);
                }
            }

            List<TreeDeviceItemModel> removeList = [];
            int count = 0;
            // Offline devices are removed only after this loop, because Children cannot change
            // while it is being enumerated. Kept items get in-memory indexes counting from 0,
            // while the index table receives count after the increment. The first kept item is
            // therefore 0 in the tree and 1 in the table.
            foreach (var item in group.Children)
            {
                if (item is TreeDeviceItemModel deviceItem && deviceItem.DeviceModel.Status == DeviceStatus.Offline)
                {
                    removeList.Add(deviceItem);
                }
                else
                {
                    item.OrderIndex = count++;
                    DeviceGroupIndexDBAccess.Instance.AddOrUpdate(new DeviceGroupIndexEntity(item.Id, count));
                }
            }

            // Each collected device is removed from the tree, the device dictionary and
            // DeviceManager. Groups are never removed here, even if left empty.
            foreach (var removeItem in removeList)
            {
                group.Children.Remove(removeItem);
                _treeDeviceDic.TryRemove(removeItem.Id, out _);
                NLogHelper.LogInfo($"删除离线设备，项【{removeItem.Name}】 level:【{removeItem.Level}】 order:【{removeItem.OrderIndex}】");
                DeviceManager.Instance.RemoveDeviceModelBySn(removeItem.SN);
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="deviceDeviceModel"></param>
        public void LoginOut(DeviceModel deviceDeviceModel)
        {
            // Auto-login is switched off and saved before disconnecting, and AutoLoginHelper is
            // told about the logout, so the stored model no longer asks for auto-login.
            NLogHelper.LogDebug($"{deviceDeviceModel?.AliasName} 退出登录后，修改自动登录状态为false");
            deviceDeviceModel.AutoLogin = false;
            UpdateDeviceModel2DB(deviceDeviceModel);
            
            // 更新自动登录状态
            AutoLoginHelper.Instance.UpdateLogoutStatus(deviceDeviceModel.Sn);
            DeviceControlRepositories deviceControlRepositorys = new(deviceDeviceModel);
            deviceControlRepositorys.AuthRepository?.DisConnect();
        }

        /// <summary>
        /// 查找同类型分组最大名称
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetMaxName(GroupType groupType ,string pid = "Root")
        {
            // Proposes the next default group name; top-level groups use one resource prefix and
            // child groups another. It looks at groups of the type with the same Pid whose names
            // start with the prefix. The text left after removing the prefix is parsed as a
            // number, 0 if not numeric, and the largest plus one is appended. Example with prefix
            // P: P1, P3 and Pabc parse to 1, 3 and 0, giving P4. With no match the result is P1.
            string staticName = ResourceDictionaryManager.GetResource("Text_Device_GroupName");
            if (pid != "Root")
            {
                staticName = ResourceDictionaryManager.GetResource("Text_Device_ChildGroup");
            }
            var allGroup = DeviceManager.Instance.GetDeviceGroupModels(groupType);
            if (allGroup is not null)
            {
                var maxGroup = allGroup.Where(p => p.Pid == pid && p.Name.StartsWith(staticName));
                if (maxGroup.Any())
                {
                    var ext = maxGroup.Select(p =>
                    {
                        if (!int.TryParse(p.Name.Replace(staticName, ""), out var groupIndex))
                        {
                            groupIndex = 0;
                        }
                        return groupIndex;
                    }).DefaultIfEmpty(0).Max();
                    return staticName + $"{ext + 1}";
                }

                return staticName + "1";
            }

            return staticName + "1";
        }

        /// <summary>
        /// 查询最大索引
        /// </summary>
        /// <param name="namePrefix"></param>
        public int GetDeviceNameMaxIndex(string namePrefix)
        {
            // Uses the same suffix rule as GetMaxName, but over device names in the tree. It
            // returns the largest number itself, not plus one, or 0 when no name starts with the
            // prefix. Example: prefix D with D2 and D10 returns 10.
            var allItem = _treeDeviceDic.Values.Where(deviceModel => deviceModel.Name.StartsWith(namePrefix)).ToList();
            if (allItem.Count == 0)
            {
                return 0;
            }

            return allItem.Select(deviceModel =>
            {
                if (!int.TryParse(deviceModel.Name.Replace(namePrefix, ""), out var groupIndex))
                {
                    groupIndex = 0;
                }
                return groupIndex;
            }).Max();
        }

        /// <summary>
        /// 将Item拖拽到目标下
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="targetItem"></param>
        public void MoveSourceToGroup(TreeItemModel? sourceItem, TreeGroupItemModel? targetItem)
        {
            // Drops sourceItem into targetItem as its first child. If the source's parent cannot
            // be resolved, nothing happens. Otherwise the source's later siblings close its gap,
            // the source is removed, the target's children are renumbered from 2, and the source
            // takes index 1 at the target's level plus one. Example: a target holding X(1), Y(2)
            // ends with source 1, X 2, Y 3.
            lock (_treeLockObj)
            {
                var sourceGroup = FindPidById(sourceItem.Pid);
                if (sourceGroup != null)
                {
                    // Closing the gap: with siblings A1, S2, B3, C4 and S leaving, B and C become
                    // 2 and 3. The floor of 1 keeps an item already at 1 from dropping to 0.
                    var tempList = sourceGroup.Children.Where(p => p.OrderIndex > sourceItem.OrderIndex && p.Id != sourceItem.Id).OrderBy(p => p.OrderIndex).ToList();
                    if (tempList != null && tempList.Any())
                    {
                        foreach (var item in tempList)
                        {
                            item.OrderIndex = item.OrderIndex - 1 < 1 ? 1 : item.OrderIndex - 1;
                            NLogHelper.LogDebug($"Drop 移动到组内，更新源【{sourceGroup.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(tempList);
                    }

                    //开始移除源
                    NLogHelper.LogDebug($"Drop 移动到组内，移除源【{sourceItem.Name}】");
                    sourceGroup.Children.Remove(sourceItem);

                    //开始插入目标
                    var children = targetItem?.Children.OrderBy(p => p.OrderIndex).ToList();
                    if (children != null && children.Any())
                    {
                        int count = 1;
                        foreach (var item in children)
                        {
                            item.OrderIndex = ++count;
                            NLogHelper.LogDebug($"Drop 移动到组内，更新目标【{targetItem?.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(children);
                    }

                    sourceItem.Level = (targetItem?.Level ?? 0) + 1;
                    sourceItem.Pid = targetItem?.Id ?? "Root";
                    sourceItem.OrderIndex = 1;
                    NLogHelper.LogDebug($"Drop 移动到组内，更新目标【{targetItem?.Name}】中【{sourceItem.Name}】level:【{sourceItem.Level}】;排序:【{sourceItem.OrderIndex}】");
                    UpdateTreeItemModelToDb(sourceItem);
                    
                    // 检查目标容器中是否有同名分组，如果有则执行合并
                    var merged = false;
                    NLogHelper.LogDebug($"Drop MoveSourceToGroup 调用MergeGroupImpl - 源【{sourceItem.Name}】Level:【{sourceItem.Level}】目标【{targetItem.Name}】Level:【{targetItem.Level}】");
                    // MergeGroupImpl folds a dragged group into a same-named group already inside
                    // the target. When that happens, the source node itself is not attached,
                    // because its children now live in the existing group and its record is
                    // deleted. Devices and unmatched groups are attached and the target is
                    // re-sorted.
                    merged = MergeGroupImpl(sourceItem, targetItem, merged);
                    NLogHelper.LogDebug($"Drop MoveSourceToGroup MergeGroupImpl结果 - merged:【{merged}】");

                    if (!merged)
                    {
                        targetItem.AddToChildren(sourceItem);
                        OrderByDeviceTreeModel(targetItem);
                    }

                    // The stored callback from Init or SearchDevices reports the moved tree.
                    if (DeviceTreeModel != null)
                    {
                        _treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                    }
                }
            }
        }

        /// <summary>
        /// 将Item插入到目标下方
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="targetItem"></param>
        public void MoveSourceToGroupAfter(TreeItemModel? sourceItem, TreeItemModel? targetItem)
        {
            // Places sourceItem directly after targetItem, under the target's parent. Source
            // siblings from the source's own index on shift down, and the source is removed.
            // Target siblings after the target move up to start at target+2, and the source takes
            // target+1 with the target's level and Pid.
            lock (_treeLockObj)
            {
                var sourceGroup = FindPidById(sourceItem.Pid);
                var targetGroup = FindPidById(targetItem.Pid);
                if (sourceGroup != null && targetGroup != null)
                {
                    // The >= includes the source itself, which is removed next. Same-parent
                    // example: A1, S2, T3, U4 with S dropped after T. The shift gives S1, T2, U3;
                    // S is removed; U, which follows T(2), becomes 4; S takes 3. Result: A1, T2,
                    // S3, U4.
                    var tempList = sourceGroup.Children.Where(p => p.OrderIndex >= sourceItem.OrderIndex).OrderBy(p => p.OrderIndex).ToList();
                    if (tempList is not null && tempList.Any())
                    {
                        foreach (var item in tempList)
                        {
                            item.OrderIndex = item.OrderIndex - 1 < 1 ? 1 : item.OrderIndex - 1;
                            NLogHelper.LogDebug($"Drop 移动到下，更新源【{sourceGroup.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(tempList);
                    }

                    NLogHelper.LogDebug($"Drop 移动到下，移除源【{sourceItem.Name}】");
                    sourceGroup.Children.Remove(sourceItem);

                    var tempList2 = targetGroup.Children.Where(p => p.OrderIndex > targetItem.OrderIndex).OrderBy(p => p.OrderIndex).ToList();
                    if (tempList2 != null && tempList2.Any())
                    {
                        // count starts at target+1 and is pre-incremented, so the first item after
                        // the target gets target+2, leaving target+1 free for the source.
                        var count = targetItem.OrderIndex + 1 < 1 ? 1 : targetItem.OrderIndex + 1;
                        foreach (var item in tempList2)
                        {
                            item.OrderIndex = ++count;
                            NLogHelper.LogDebug($"Drop 移动到下，更新目标【{targetGroup.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(tempList2);
                    }
                    sourceItem.Level = targetItem.Level;
                    sourceItem.Pid = targetItem.Pid;
                    sourceItem.OrderIndex = targetItem.OrderIndex + 1 < 1 ? 1 : targetItem.OrderIndex + 1;
                    NLogHelper.LogDebug($"Drop 移动到下，更新目标【{targetGroup?.Name}】中【{sourceItem.Name}】level:【{sourceItem.Level}】;排序:【{sourceItem.OrderIndex}】");
                    UpdateTreeItemModelToDb(sourceItem);
                    
                    // 检查目标父分组中是否有同名分组
                    var merged = false;
                    NLogHelper.LogDebug($"Drop MoveSourceToGroupAfter 调用MergeGroupImpl - 源【{sourceItem.Name}】Level:【{sourceItem.Level}】目标父分组【{targetGroup.Name}】Level:【{targetGroup.Level}】");
                    // Merging is tried against the target's parent, since that is where the source
                    // lands.
                    merged = MergeGroupImpl(sourceItem, targetGroup, merged);
                    NLogHelper.LogDebug($"Drop MoveSourceToGroupAfter MergeGroupImpl结果 - merged:【{merged}】");

                    if (!merged)
                    {
                        targetGroup.AddToChildren(sourceItem);
                        OrderByDeviceTreeModel(targetGroup);
                    }

                    if (DeviceTreeModel != null)
                    {
                        _treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                    }
                }
            }
        }

        /// <summary>
        /// 将Item插入到目标上方
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="targetItem"></param>
        public void MoveSourceToGroupBefore(TreeItemModel? sourceItem, TreeItemModel? targetItem)
        {
            // Places sourceItem directly before targetItem under the target's parent, with the
            // same shift, remove and renumber steps as MoveSourceToGroupAfter. The target and its
            // later siblings are renumbered from target-1 onward, pre-incremented, and the source
            // takes target-1, never below 1. Example: target T at 1 with C at 2, source from
            // another group. count starts at 1, T becomes 2 and C becomes 3, and the source takes
            // 1.
            lock (_treeLockObj)
            {
                var sourceGroup = FindPidById(sourceItem.Pid);
                var targetGroup = FindPidById(targetItem.Pid);
                if (sourceGroup != null && targetGroup != null)
                {
                    // Only siblings after the source shift down here, unlike the >= in
                    // MoveSourceToGroupAfter.
                    var tempList = sourceGroup.Children.Where(p => p.OrderIndex > sourceItem.OrderIndex).OrderBy(p => p.OrderIndex).ToList();
                    if (tempList is not null && tempList.Any())
                    {
                        foreach (var item in tempList)
                        {
                            item.OrderIndex = item.OrderIndex - 1 < 1 ? 1 : item.OrderIndex - 1;
                            NLogHelper.LogDebug($"Drop 移动到上，更新源【{sourceGroup.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(tempList);
                    }

                    NLogHelper.LogDebug($"Drop 移动到上，移除源【{sourceItem.Name}】");
                    sourceGroup.Children.Remove(sourceItem);

                    var tempList2 = targetGroup.Children.Where(p => p.OrderIndex >= targetItem.OrderIndex).OrderBy(p => p.OrderIndex).ToList();
                    if (tempList2 != null && tempList2.Any())
                    {
                        var count = targetItem.OrderIndex - 1 < 1 ? 1 : targetItem.OrderIndex - 1;
                        foreach (var item in tempList2)
                        {
                            item.OrderIndex = ++count;
                            NLogHelper.LogDebug($"Drop 移动到上，更新目标【{targetGroup.Name}】中【{item.Name}】level:【{item.Level}】;排序:【{item.OrderIndex}】");
                        }
                        UpdateTreeItemModelToDb(tempList2);
                    }

                    sourceItem.Level = targetItem.Level;
                    sourceItem.Pid = targetItem.Pid;
                    sourceItem.OrderIndex = targetItem.OrderIndex - 1 < 1 ? 1 : targetItem.OrderIndex - 1;
                    NLogHelper.LogDebug($"Drop 移动到上，更新目标【{targetGroup?.Name}】中【{sourceItem.Name}】level:【{sourceItem.Level}】;排序:【{sourceItem.OrderIndex}】");
                    UpdateTreeItemModelToDb(sourceItem);
                    
                    // 检查目标父分组中是否有同名分组
                    var merged = false;
                    NLogHelper.LogDebug($"Drop MoveSourceToGroupBefore 调用MergeGroupImpl - 源【{sourceItem.Name}】Level:【{sourceItem.Level}】目标父分组【{targetGroup.Name}】Level:【{targetGroup.Level}】");
                    merged = MergeGroupImpl(sourceItem, targetGroup, merged);
                    NLogHelper.LogDebug($"Drop MoveSourceToGroupBefore MergeGroupImpl结果 - merged:【{merged}】");

                    if (!merged)
                    {
                        targetGroup.AddToChildren(sourceItem);
                        OrderByDeviceTreeModel(targetGroup);
                    }

                    if (DeviceTreeModel != null)
                    {
                        _treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only when sourceItem is a group. It offers the source to each group child of
        /// targetItem in turn. The || short-circuit stops calling MergeGroup after the first
        /// success, and MergeGroup fails only on a name mismatch, so the first same-named child
        /// wins. For a device source, the merged flag passed in is returned unchanged.
        /// </summary>
        private bool MergeGroupImpl(TreeItemModel sourceItem, TreeGroupItemModel targetItem, bool merged)
        {

            if (sourceItem.IsGroup)
            {
                foreach (var childGroup in targetItem.Children)
                {
                    if (childGroup is TreeGroupItemModel childGroupModel)
                    {
                        merged = merged || MergeGroup((TreeGroupItemModel)sourceItem, childGroupModel);
                    }
                }

                // 合并完成后，更新所有子项的Level
                foreach (var item in sourceItem.Children)
                {
                    // Whether or not a merge happened, each child still listed under the source
                    // gets the source's level plus one and is saved. Nested groups are then
                    // relevelled by UpdateChildrenLevelRecursive.
                    var oldLevel = item.Level;
                    item.Level = (sourceItem?.Level ?? 0) + 1;
                    NLogHelper.LogDebug($"Drop 合并，更新源【{sourceItem?.Name}】中【{item.Name}】level:【{oldLevel}】->【{item.Level}】;排序:【{item.OrderIndex}】");
                    UpdateTreeItemModelToDb(item);
                    // 如果子项是分组，递归更新其子项的Level
                    if (item is TreeGroupItemModel subGroup)
                    {
                        NLogHelper.LogDebug($"Drop MergeGroupImpl 递归更新子分组【{subGroup.Name}】的子项Level，父Level:【{item.Level}】");
                        UpdateChildrenLevelRecursive(subGroup, item.Level);
                    }
                }
            }

            return merged;
        }

        /// <summary>
        /// Folds sourceItem into targetItem when their names are equal. Child groups of the source
        /// with a same-named counterpart in the target are merged recursively. Other child groups,
        /// and all devices, are re-parented to the target, appended after its current children,
        /// relevelled and saved. Finally the source group leaves _treeGroupDic and DeviceManager,
        /// and true is returned. The source node is not detached from its own parent here; the
        /// callers either never attach it or remove its parent.
        /// </summary>
        private bool MergeGroup(TreeGroupItemModel sourceItem, TreeGroupItemModel targetItem)
        {
            NLogHelper.LogDebug($"Drop MergeGroup 开始 - 源分组【{sourceItem.Name}】Id:【{sourceItem.Id}】Level:【{sourceItem.Level}】子项数:【{sourceItem.Children.Count}】");
            NLogHelper.LogDebug($"Drop MergeGroup 开始 - 目标分组【{targetItem.Name}】Id:【{targetItem.Id}】Level:【{targetItem.Level}】子项数:【{targetItem.Children.Count}】");
            
            if (sourceItem.Name != targetItem.Name)
            {
                NLogHelper.LogDebug($"Drop MergeGroup 失败 - 分组名称不匹配，源:【{sourceItem.Name}】目标:【{targetItem.Name}】");
                return false;
            }

            if (sourceItem.Children.Count > 0)
            {
                foreach (var item in sourceItem.Children)
                {
                    if (item is TreeGroupItemModel sourceGroupItem)
                    {
                        // Matching is by name only, so nested groups with equal names are merged
                        // level by level.
                        var findChild = targetItem.Children.FirstOrDefault(p => p is TreeGroupItemModel && p.Name == sourceGroupItem.Name);
                        if (findChild != null)
                        {
                            MergeGroup(sourceGroupItem, (TreeGroupItemModel)findChild);
                        }
                        else
                        {
                            var oldLevel = sourceGroupItem.Level;
                            var oldOrderIndex = sourceGroupItem.OrderIndex;
                            var oldPid = sourceGroupItem.Pid;
                            sourceGroupItem.Pid = targetItem.Id;
                            sourceGroupItem.Level = targetItem.Level + 1;
                            // Appended at the end: a target holding 3 children gives the moved
                            // group OrderIndex 4.
                            sourceGroupItem.OrderIndex = targetItem.Children.Count + 1;
                            NLogHelper.LogDebug($"Drop 合并，更新源【{sourceItem?.Name}】中【{sourceGroupItem.Name}】level:【{oldLevel}】->【{sourceGroupItem.Level}】;排序:【{oldOrderIndex}】->【{sourceGroupItem.OrderIndex}】;Pid:【{oldPid}】->【{sourceGroupItem.Pid}】");
                            
                            // 递归更新子分组的所有子项的Level
                            NLogHelper.LogDebug($"Drop MergeGroup 开始递归更新子分组【{sourceGroupItem.Name}】的子项Level，父Level:【{sourceGroupItem.Level}】");
                            UpdateChildrenLevelRecursive(sourceGroupItem, sourceGroupItem.Level);

                            UpdateTreeItemModelToDb(sourceGroupItem);
   
                            targetItem.AddToChildren(sourceGroupItem);
                            OrderByDeviceTreeModel(targetItem);
                        }
                    }
                    else if (item is TreeDeviceItemModel sourceDeviceItem)
                    {
                        var oldLevel = sourceDeviceItem.Level;
                        var oldOrderIndex = sourceDeviceItem.OrderIndex;
                        var oldPid = sourceDeviceItem.Pid;
                        sourceDeviceItem.Pid = targetItem.Id;
                        sourceDeviceItem.Level = targetItem.Level + 1;
                        sourceDeviceItem.OrderIndex = targetItem.Children.Count + 1;
                        NLogHelper.LogDebug($"Drop 合并，更新源【{sourceItem?.Name}】中【{sourceDeviceItem.Name}】SN:【{sourceDeviceItem.Id}】level:【{oldLevel}】->【{sourceDeviceItem.Level}】;排序:【{oldOrderIndex}】->【{sourceDeviceItem.OrderIndex}】;Pid:【{oldPid}】->【{sourceDeviceItem.Pid}】");
                        UpdateTreeItemModelToDb(sourceDeviceItem);
                        targetItem.AddToChildren(sourceDeviceItem);
                        OrderByDeviceTreeModel(targetItem);
                    }
                }
            }

            // The source's record is removed only after its contents were re-parented and saved
            // under the target.
            _treeGroupDic.TryRemove(sourceItem?.Id, out _);
            DeviceManager.Instance.RemoveDeviceGroupModel(sourceItem.Id);
            NLogHelper.LogDebug($"Drop MergeGroup 完成 - 源分组【{sourceItem.Name}】Id:【{sourceItem.Id}】已删除，目标分组【{targetItem.Name}】当前子项数:【{targetItem.Children.Count}】");
            return true;
        }

        /// <summary>
        /// 递归更新子项的Level
        /// </summary>
        /// <param name="groupItem"></param>
        /// <param name="parentLevel"></param>
        private static void UpdateChildrenLevelRecursive(TreeGroupItemModel groupItem, int parentLevel)
        {
            // Sets every descendant's level to its parent's level plus one, saving only items
            // whose level actually changes. Example: a group moved to level 2 holds a device at 2
            // and a subgroup at 2, and the subgroup holds a device at 3; both children become 3
            // and the nested device 4. Recursion continues into subgroups even when their own
            // level was already correct, so deeper mismatches are still corrected. The counters
            // only feed the closing log line.
            if (groupItem == null) return;

            int updateCount = 0;
            int groupCount = 0;
            int deviceCount = 0;

            NLogHelper.LogDebug($"Drop UpdateChildrenLevelRecursive 开始 - 分组【{groupItem.Name}】Id:【{groupItem.Id}】父Level:【{parentLevel}】子项数:【{groupItem.Children.Count}】");

            foreach (var child in groupItem.Children)
            {
                var oldLevel = child.Level;
                var newLevel = parentLevel + 1;

                if (oldLevel != newLevel)
                {
                    child.Level = newLevel;
                    UpdateTreeItemModelToDb(child);
                    updateCount++;

                    if (child is TreeGroupItemModel)
                    {
                        groupCount++;
                        NLogHelper.LogDebug($"Drop 递归更新Level - 子分组【{child.Name}】Id:【{child.Id}】Level:【{oldLevel}】->【{newLevel}】");
                    }
                    else if (child is TreeDeviceItemModel deviceItem)
                    {
                        deviceCount++;
                        NLogHelper.LogDebug($"Drop 递归更新Level - 设备【{deviceItem.Name}】SN:【{deviceItem.Id}】Level:【{oldLevel}】->【{newLevel}】");
                    }
                }

                // 如果子项也是分组，继续递归更新
                if (child is TreeGroupItemModel subGroup)
                {
                    UpdateChildrenLevelRecursive(subGroup, child.Level);
                }
            }

            if (updateCount > 0)
            {
                NLogHelper.LogDebug($"Drop UpdateChildrenLevelRecursive 完成 - 分组【{groupItem.Name}】更新项数:【{updateCount}】其中分组:【{groupCount}】设备:【{deviceCount}】");
            }
        }

        /// <summary>
        /// 设备模型参数修改，更新到数据库
        /// </summary>
        /// <param name="itemModel"></param>
        private static void UpdateTreeItemModelToDb(TreeItemModel itemModel)
        {
            // Saves a single node through DeviceManager: the full DeviceGroupModel for a group, or
            // the full DeviceModel for a device. Other node types are ignored. The lock is
            // re-entrant, so callers already holding _treeLockObj can use it.
            lock (_treeLockObj)
            {
                if (itemModel is TreeGroupItemModel groupItem)
                {
                    DeviceManager.Instance.AddOrUpdateDeviceGroupModel(groupItem.DeviceGroupModel);
                    return;
                }

                if (itemModel is TreeDeviceItemModel deviceItem)
                {
                    DeviceManager.Instance.AddOrUpdateDeviceModel(deviceItem.DeviceModel);
                }
            }
        }

        /// <summary>
        /// 设备模型参数修改，更新到数据库
        /// </summary>
        /// <param name="itemModels"></param>
        private static void UpdateTreeItemModelToDb(List<TreeItemModel> itemModels)
        {
            // Batch overload that writes only order indexes. Each group contributes (Id,
            // OrderIndex) and each device (Sn, OrderIndex) to DeviceGroupIndexDBAccess, in one
            // list per kind. A changed level or parent is not written here, which is why the moves
            // save the relocated item with the single-item overload.
            lock (_treeLockObj)
            {
                var group = itemModels.Where(itemModels => itemModels is TreeGroupItemModel).Select(p => ((TreeGroupItemModel)p).DeviceGroupModel).ToList();

                var device = itemModels.Where(itemModels => itemModels is TreeDeviceItemModel).Select(p => ((TreeDeviceItemModel)p).DeviceModel).ToList();

                if (group.Any())
                {
                    DeviceGroupIndexDBAccess.Instance.AddOrUpdateList(group.Select(p => new DeviceGroupIndexEntity()
                    {
                        Id = p.Id,
                        OrderIndex = p.OrderIndex
                    }).ToList());
                }

                if (device.Any())
                {
                    DeviceGroupIndexDBAccess.Instance.AddOrUpdateList(device.Select(p => new DeviceGroupIndexEntity()
                    {
                        Id = p.Sn,
                        OrderIndex = p.OrderIndex
                    }).ToList());
                }
            }
        }

        /// <summary>
        /// 强制修改设备模型屏幕大小
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        public void ResetScreenSize(DeviceModel? deviceModel, int screenWidth, int screenHeight)
        {
            // 在锁内只更新基础数据，不做耗时的UI操作
            lock (_treeLockObj)
            {
                // Inside the lock only the model fields and the tree node's resolution text
                // change. The DeviceManager save runs outside the lock. The UI refresh goes to
                // _screenSizeUpdateDebouncer (500 ms), whose action takes the lock again and
                // rechecks that a tree exists before invoking the stored callback.
                deviceModel.ScreenWidth = screenWidth;
                deviceModel.ScreenHeight = screenHeight;
                // 同步更新到树节点
                if (_treeDeviceDic.TryGetValue(deviceModel.Sn, out var treeDeviceItem))
                {
                    treeDeviceItem.DeviceModel.ScreenWidth = screenWidth;
                    treeDeviceItem.DeviceModel.ScreenHeight = screenHeight;
                    treeDeviceItem.Resolution = $"{treeDeviceItem.DeviceModel.Width}*{treeDeviceItem.DeviceModel.Height}";
                    
                    NLogHelper.LogInfo($"设备{deviceModel.Sn}分辨率已更新[{screenWidth}-{screenHeight}]");
                }
            }
            // 保存到数据库
            DeviceManager.Instance.AddOrUpdateDeviceModel(deviceModel);
            
            // 异步更新UI，避免死锁
            if (DeviceTreeModel != null)
            {
                _screenSizeUpdateDebouncer.Debounce(() =>
                {
                    lock (_treeLockObj)
                    {
                        if (DeviceTreeModel != null)
                        {
                            _treeViewItemChangeCallback?.Invoke(DeviceTreeModel);
                        }
                    }
                });
            }
        }

        public void Dispose()
        {
            // 停止自动登录监控
            AutoLoginHelper.Instance.Dispose();
            _debouncer?.Dispose();
        }

        /// <summary>
        /// Both delegates receive a root node: the full DeviceTreeModel, or, for searches, the
        /// temporary search root.
        /// </summary>
        public delegate void TreeViewItemChangeCallback(TreeGroupItemModel treeViewItemModel);
        public delegate void DeviceItemSearchCallback(TreeGroupItemModel treeViewItemModel);

        /// <summary>
        /// 写入一个设备
        /// </summary>
        public void AddDeviceModel(DeviceModel deviceModel)
        {
            // Adds the device to the tree through the same dispatcher path as discovery, using the
            // stored callback, and separately saves the model together with its supported config.
            AddDeviceToTree(deviceModel, _treeViewItemChangeCallback);
            DeviceManager.Instance.AddOrUpdateDeviceModelAndSupportedConfig(deviceModel);
        }

        public bool CheckDeviceIsAutoLoginingAndCallback(string sn, Action<bool> loginCallback, string actionTag)
        {
            // If an auto-login for sn is waiting or in progress, loginCallback is registered under
            // actionTag and true is returned; TryAdd keeps any existing callback with the same
            // tag. Otherwise nothing is registered, and the result says whether the stored device
            // should be auto-logged-in; an unknown sn gives false.
            var info = AutoLoginHelper.Instance.GetDeviceAutoLoginInfo(sn);
            if (info is not null && (info.LoginStatus == DeviceAutoLoginStatus.Waiting || info.LoginStatus == DeviceAutoLoginStatus.LoggingIn))
            {
                NLogHelper.LogInfo(sn + " check device is auto logining 添加成功");
                info.LoginCallbackDic.TryAdd(actionTag, loginCallback);
                return true;
            }
            else
            {
                NLogHelper.LogInfo($"{sn} check device is auto logining and callback {info?.LoginStatus}");
                QueryDeviceModelsBySn(sn, out var deviceModel);
                return deviceModel is not null && AutoLoginHelper.Instance.ShouldAutoLogin(deviceModel, true).shouldLogin;
            }
        }

        /// <summary>
        /// 从语言变更后处理登录状态
        /// </summary>
        public void UpdateLoginStateFromLanguage()
        {
            DeviceManager.Instance.UpdateLoginStateFromLanguage();
        }
    }
}
