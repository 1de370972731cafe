/*
 * Builds a checkable copy of the shared device tree, keeping only the devices that can take the
 * given play list or schedule, and publishes that data to every checked device. The constructor
 * converts the tree, attaches a handler to each device node, then checks the device it was given;
 * that handler keeps SelectedNodes and SelectedNodesCount in step with the checkboxes. TreeNode
 * holds the tri-state logic. Checking a group pushes true or false down to its visible
 * descendants, and each change climbs back up to recompute the group states. Searching hides nodes
 * that do not match and recomputes group states from the visible children only. The three
 * converters turn a count, an expansion flag and a bool into values the window can display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Schedule;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Publish;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using NodeModel = Brireria.Bll.Model.Device.TreeItemModel;

namespace Brireria.UI.Program.ViewModel
{
    /// <summary>
    /// Window model for batch publishing. It holds the filtered device tree, the summary fields
    /// shown for the data being published, and the commands that close the window.
    /// </summary>
    public class BatchPublishWindowVM : ViewModelBase
    {
        #region Property

        /// <summary>
        /// Root of the converted tree; it stays null when DeviceListService has no tree, and every
        /// tree walk below returns early in that case.
        /// </summary>
        private TreeNode _treeViewItems;
        /// <summary>
        /// 设备树集合
        /// </summary>
        public TreeNode TreeViewItems
        {
            get => _treeViewItems;
            set => SetProperty(ref _treeViewItems, value);
        }

        /// <summary>
        /// Filled only through UpdateSelectedNodes. It can hold group nodes if callers pass them
        /// in, so publishing filters on DeviceModel.
        /// </summary>
        private ObservableCollection<TreeNode> _selectedNodes = new ObservableCollection<TreeNode>();

        private object _dataModel;
        /// <summary>
        /// 发布的数据模型
        /// </summary>
        public object DataModel
        {
            get => _dataModel;
            set => SetProperty(ref _dataModel, value);
        }

        /// <summary>
        /// 选中的节点集合
        /// </summary>
        public ObservableCollection<TreeNode> SelectedNodes
        {
            get => _selectedNodes;
            set => SetProperty(ref _selectedNodes, value);
        }

        /// <summary>
        /// Counts only nodes that carry a DeviceModel, so it can differ from SelectedNodes.Count.
        /// </summary>
        private int _selectedNodesCount;
        /// <summary>
        /// 选中的节点数量
        /// </summary>
        public int SelectedNodesCount
        {
            get => _selectedNodesCount;
            set => SetProperty(ref _selectedNodesCount, value);
        }

        private string _name = "";
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private double _width;
        /// <summary>
        /// Newtonsoft.Json writes Width and Height under the lowercase names when this object is
        /// serialized.
        /// </summary>
        [JsonProperty("width")]
        public double Width
        {
            set => SetProperty(ref _width, value);
            get => _width;
        }

        private double _height;
        [JsonProperty("height")]
        public double Height
        {
            set => SetProperty(ref _height, value);
            get => _height;
        }

        /// <summary>
        /// Filled from the resource key BatchPublish_Page for play lists and BatchPublish_Program
        /// for schedules.
        /// </summary>
        private string _staticCountName = "";
        /// <summary>
        /// 节目包-页数，流媒体-频道数
        /// </summary>
        public string StaticCountName
        {
            get => _staticCountName;
            set => SetProperty(ref _staticCountName, value);
        }

        /// <summary>
        /// For a play list this is its scene count; for a schedule it is the play list count that
        /// ScheduleListService reports for the schedule's Uuid.
        /// </summary>
        private long _pageCount;
        /// <summary>
        /// 页数
        /// </summary>
        public long PageCount
        {
            get => _pageCount;
            set => SetProperty(ref _pageCount, value);
        }

        /// <summary>
        /// Visible for play lists and Collapsed for schedules. For any other data model it keeps
        /// default(Visibility), which is Visible.
        /// </summary>
        Visibility _isDurationVisible;

        public Visibility IsDurationVisible
        {
            set => SetProperty(ref _isDurationVisible, value);
            get => _isDurationVisible;
        }

        private long _totalDuration;
        /// <summary>
        /// 时长
        /// </summary>
        public long TotalDuration
        {
            set => SetProperty(ref _totalDuration, value);
            get => _totalDuration;
        }

        #endregion

        /// <summary>
        /// Read by IsSupportPublishDeviceModel while the tree is being built, so the constructor
        /// sets it before anything else.
        /// </summary>
        private bool _isJtProgram = false;

        public BatchPublishWindowVM(
            DeviceModel deviceModel,
            object dataModel)
        {
            _isJtProgram = dataModel is JtPlayListData;

            var deviceTreeModel = DeviceListService.Instance.DeviceTreeModel;
            // With no device tree the constructor stops here, so TreeViewItems and DataModel stay
            // null and publishing only logs an error.
            if (deviceTreeModel == null)
                return;

            TreeViewItems = ConvertToUITree(deviceTreeModel);

            // The subscription must come before SetDeviceSelected; otherwise checking the initial
            // device would not reach UpdateSelectedNodes and it would not be counted.
            SubscribeDeviceNodePropertyChanged(TreeViewItems);

            SetDeviceSelected(deviceModel);

            DataModel = dataModel;
            
            InitWindow(DataModel);
        }

        /// <summary>
        /// Detaches the handler from every device node when the view model is finalized.
        /// </summary>
        ~BatchPublishWindowVM()
        {
            UnsubscribeDeviceNodePropertyChanged(TreeViewItems);
        }

        /// <summary>
        /// Walks the children of the given node rather than the node itself. Only nodes with a
        /// DeviceModel get the handler, so group checkbox changes never reach UpdateSelectedNodes
        /// directly.
        /// </summary>
        private void SubscribeDeviceNodePropertyChanged(TreeNode treeNode)
        {
            if (treeNode == null) return;
            foreach (var child in treeNode.Children)
            {
                if (child.DeviceModel != null)
                {
                    child.PropertyChanged += Node_PropertyChanged;
                }
                SubscribeDeviceNodePropertyChanged(child); // 递归处理子节点
            }
        }

        private void UnsubscribeDeviceNodePropertyChanged(TreeNode treeNode)
        {
            if (treeNode == null) return;
            foreach (var child in treeNode.Children)
            {
                if (child.DeviceModel != null)
                {
                    child.PropertyChanged -= Node_PropertyChanged;
                }
                UnsubscribeDeviceNodePropertyChanged(child); // 递归取消订阅
            }
        }

        /// <summary>
        /// The root takes the model's name and has no parent; all its descendants are added through
        /// the filtering in AddChildrenToTreeNode.
        /// </summary>
        private TreeNode ConvertToUITree(TreeGroupItemModel rootModel)
        {
            var rootNode = new TreeNode(rootModel.Name);
            AddChildrenToTreeNode(rootNode, rootModel.Children);
            return rootNode;
        }

        /// <summary>
        /// Rule 2 keeps a device only when _isJtProgram matches GetIsSupportProtocolDebugging().
        /// For example, a JT play list skips a device that does not support protocol debugging, and
        /// any other data skips one that does.
        /// </summary>
        private bool IsSupportPublishDeviceModel(DeviceModel deviceModel)
        {
            // 1. 批量发布只能发布在线终端
            if (deviceModel.Status != DeviceStatus.OnlineLogged) return false;

            // 2. 节目列表支持JT设备
            if (_isJtProgram && !deviceModel.GetIsSupportProtocolDebugging()
                || !_isJtProgram && deviceModel.GetIsSupportProtocolDebugging())
                return false;

            // 3. 节目列表不支持自有协议设备
            return deviceModel.IsSupport();
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        /// <param name="dataModel"></param>
        private void InitWindow(object dataModel)
        {
            // A null model leaves the summary properties at their defaults.
            if (dataModel == null)
            {
                return;
            }

            if (dataModel is PlayListData playListData)
            {
                Name = playListData.Name;
                Width = playListData.Width;
                Height = playListData.Height;
                StaticCountName = ResourceDictionaryManager.GetResource("BatchPublish_Page");
                PageCount = playListData.SceneItems.Count;
                TotalDuration = playListData.TotalDuration;
                IsDurationVisible = Visibility.Visible;
            }
            else if (dataModel is ScheduleData scheduleData)
            {
                Name = scheduleData.Name;
                Width = scheduleData.Width;
                Height = scheduleData.Height;
                StaticCountName = ResourceDictionaryManager.GetResource("BatchPublish_Program");
                // Schedules do not set TotalDuration, and its value is hidden through
                // IsDurationVisible.
                PageCount = ScheduleListService.Instance.GetPlayListCountByUuid(scheduleData.Uuid);
                IsDurationVisible = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Depth-first walk. A group's subtree is finished before the group is attached, and the
        /// group is attached only if at least one publishable device survived beneath it.
        /// </summary>
        private void AddChildrenToTreeNode(TreeNode parentNode, ObservableCollection<NodeModel> children)
        {
            foreach (var child in children)
            {
                if (child is TreeGroupItemModel groupModel)
                {
                    var groupNode = new TreeNode(groupModel.Name, parentNode);
                    AddChildrenToTreeNode(groupNode, groupModel.Children);
                    // For example, a group whose two devices are both offline ends up with no
                    // children and is dropped from the window tree.
                    if (groupNode.Children.Any())
                        parentNode.Children.Add(groupNode); // 递归处理子集
                }
                else if (child is TreeDeviceItemModel itemModel
                && IsSupportPublishDeviceModel(itemModel.DeviceModel))
                {
                    parentNode.Children.Add(new TreeNode(itemModel.Name, parentNode) 
                        { DeviceModel = itemModel.DeviceModel });
                }
            }
        }

        /// <summary>
        /// 更新选中节点集合
        /// </summary>
        /// <param name="node"></param>
        /// <param name="isChecked"></param>
        public void UpdateSelectedNodes(TreeNode node, bool isChecked)
        {
            // The IsChecked setter raises an event only on a real change, so a device leaf reports
            // true once and later false once. This keeps the count and the list paired for device
            // nodes.
            if (isChecked)
            {
                SelectedNodes.Add(node);
                if (node.DeviceModel != null)
                    SelectedNodesCount++;
            }
            else
            {
                SelectedNodes.Remove(node);
                if (node.DeviceModel != null)
                    SelectedNodesCount--;
            }
        }

        /// <summary>
        /// 设置设备选中状态
        /// </summary>
        /// <param name="deviceModel"></param>
        private void SetDeviceSelected(DeviceModel deviceModel)
        {
            if (TreeViewItems == null)
            {
                return;
            }

            foreach (var node in TreeViewItems.Children)
            {
                SetDeviceSelectedRecursive(node, deviceModel);
            }
        }

        private void SetDeviceSelectedRecursive(TreeNode node, DeviceModel deviceModel)
        {
            // Devices are matched by Sn, and every node with that Sn is checked. Setting IsChecked
            // on a leaf also recomputes its ancestor groups.
            if (node.DeviceModel != null && node.DeviceModel.Sn == deviceModel.Sn)
            {
                node.IsChecked = true;
            }

            foreach (var child in node.Children)
            {
                SetDeviceSelectedRecursive(child, deviceModel);
            }
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 检查是否是 IsChecked 属性变化
            if (e.PropertyName == nameof(TreeNode.IsChecked))
            {
                if (sender is not TreeNode node)
                {
                    return;
                }
                // A half-checked (null) value counts as unchecked and removes the node.
                UpdateSelectedNodes(node, node.IsChecked == true);//二元运算法表达式：node.IsChecked == true
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // The command is created once on first access and reused after that.
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand<object>(OnCancelCommand);
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// 发布
        /// </summary>
        public ICommand PublishCommand
        {
            get
            {
                if (publishCommand == null)
                {
                    publishCommand = new DelegateCommand<object>(OnPublishCommand);
                }
                return publishCommand;
            }
        }
        private ICommand cancelCommand;
        private ICommand publishCommand;

        /// <summary>
        /// Expects the window itself as the command parameter; any other object is ignored.
        /// DialogResult is set before Close so the caller sees false.
        /// </summary>
        private void OnCancelCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var win = obj as Window;
            if (win != null)
            {
                win.DialogResult = false;
                win.Close();
            }
        }

        private void OnPublishCommand(object obj)
        {
            if (DataModel == null)
            {
                NLogHelper.LogError($"Invalid DataModel == null");
                return;
            }

            // All publishes started by one click share this id, which is passed to
            // Publish.StartPublish for each device.
            var batchPublishUuid = Guid.NewGuid().ToString();

            NLogHelper.LogDebug($"批量发布开始，批次ID：{batchPublishUuid}");

            bool isPublish = false;
            // Devices are published in the order they were checked, and group nodes are skipped.
            foreach (var SelectedNode in SelectedNodes.Where(n => n.DeviceModel != null))
            {
                if (DataModel is PlayListData playListData)
                {
                    NLogHelper.LogDebug($"节目发布更新关联关系Sn={SelectedNode.DeviceModel.Sn},Uuid={playListData.Uuid}");
                    // Only play lists record the program relation, against the device Sn and the
                    // play list Uuid, before the publish starts. Schedules go straight to
                    // publishing.
                    DeviceManager.Instance.UpdateDeviceRelatedPrograms(SelectedNode.DeviceModel.Sn, playListData.Uuid, 0);
                }

                Publish.StartPublish(SelectedNode.DeviceModel, DataModel, batchPublishUuid);

                isPublish = true;
            }

            // If no device node is selected, nothing is published and the window stays open.
            if (!isPublish)
                return;

            var win = obj as Window;
            if (win != null)
            {
                win.DialogResult = true;
                win.Close();
            }
        }

        /// <summary>
        /// 搜索设备
        /// </summary>
        public void SearchDevices(string searchText)
        {
            if (TreeViewItems == null) return;

            // 恢复所有节点可见性和状态
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Clearing the search shows every node again, then recomputes each group from all
                // of its children.
                SetAllNodesVisibility(TreeViewItems, true);
                RefreshNodeCheckedState(TreeViewItems); // 刷新勾选状态
                return;
            }

            // 隐藏所有节点，准备重新显示匹配结果
            SetAllNodesVisibility(TreeViewItems, false);
            // After everything has been hidden, only matching devices and the groups above them
            // become visible again.
            FindMatchedDevices(TreeViewItems.Children, searchText);
            // Group states are recomputed from visible children only, so a group shows what the
            // user can currently see.
            RefreshGroupNodeCheckedStateForFiltered(TreeViewItems); // 重新计算组勾选状态
        }

        /// <summary>
        /// 批量设置所有节点可见性
        /// </summary>
        private void SetAllNodesVisibility(TreeNode node, bool isVisible)
        {
            if (node == null) return;
            node.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            foreach (var child in node.Children)
            {
                SetAllNodesVisibility(child, isVisible);
            }
        }

        /// <summary>
        /// 递归查找并标记匹配节点
        /// </summary>
        private void FindMatchedDevices(IEnumerable<TreeNode> items, string searchText)
        {
            foreach (var item in items)
            {
                // 设备节点：名称匹配时显示并确保父组可见
                if (item.DeviceModel != null
                    && item.Name.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    // Group names are never matched. For example, searching "lob" reveals a device
                    // named "Lobby-1" together with every group above it up to the root.
                    item.EnsureNodeVisibility();// 确保设备节点及其祖先链可见
                }
                else if (item.Children.Count > 0)
                {
                    FindMatchedDevices(item.Children, searchText); // 继续查找子节点
                }
            }
        }

        /// <summary>
        /// 刷新节点勾选状态（无过滤）
        /// </summary>
        private void RefreshNodeCheckedState(TreeNode node)
        {
            // Leaves are skipped, and child groups are handled before their parent (post-order),
            // so each parent reads states that are already up to date.
            if (node == null || node.Children.Count == 0) return;

            // 递归刷新所有子组
            foreach (var child in node.Children)
            {
                RefreshNodeCheckedState(child);
            }

            // 计算当前组的状态
            var (hasChecked, hasUnchecked) = node.CheckChildrenState();
            // Writes the state without pushing it to children or triggering parent updates; the
            // walk itself covers every group. For example, children true and false give null.
            node.SetCheckedStateWithoutUpdate(node.CalculateGroupState(hasChecked, hasUnchecked));
        }

        /// <summary>
        /// 刷新节点勾选状态（针对过滤后的可见节点）
        /// </summary>
        private void RefreshGroupNodeCheckedStateForFiltered(TreeNode node)
        {
            if (node == null || node.Children.Count == 0) return;

            // 递归刷新所有子组
            foreach (var child in node.Children)
            {
                RefreshGroupNodeCheckedStateForFiltered(child);
            }

            // 计算当前组的状态（仅可见子节点）
            var (hasChecked, hasUnchecked) = node.CheckChildrenState(true);
            // When a group has no visible children, both flags are false and the group keeps its
            // current state instead of dropping to unchecked.
            bool? targetState = hasChecked || hasUnchecked 
                ? node.CalculateGroupState(hasChecked, hasUnchecked)
                : node.GetCheckedStateValue(); // 全不可见时保持当前状态
            if (node.GetCheckedStateValue() != targetState)
            {
                node.SetCheckedStateWithoutUpdate(targetState);
            }
        }
    }


    /// <summary>
    /// Any non-int value, as well as zero or a negative count, gives false.
    /// </summary>
    public class CountToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int count)
            {
                return count > 0;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A false value gives the image keyed BatchPublish_ArrorDownDrawingImage and true gives
    /// BatchPublish_ArrorRightDrawingImage; a non-bool value gives null.
    /// </summary>
    public class ExpandCollapseIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool isExpanded)
            {
                if (!isExpanded)
                {
                    return ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("BatchPublish_ArrorDownDrawingImage");
                }
                return ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("BatchPublish_ArrorRightDrawingImage");
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects a bool value: true gives Visible and false gives Collapsed.
    /// </summary>
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 支持三态勾选的树节点
    /// </summary>
    public class TreeNode : ViewModelBase
    {
        // 公共属性
        public DeviceModel DeviceModel { get; set; }
        public string Name { get; }
        /// <summary>
        /// A handler attached in the constructor means any add or remove here recomputes this
        /// node's parent.
        /// </summary>
        public ObservableCollection<TreeNode> Children { get; } = new ObservableCollection<TreeNode>();

        // 私有字段
        private readonly TreeNode _parent;
        /// <summary>
        /// True while this node writes its own or its descendants' states. Children check it
        /// through IsUpdating and skip recomputing this node during that time.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Starts as false; null means half-checked.
        /// </summary>
        private bool? _isChecked = false;
        private bool _expand;
        /// <summary>
        /// Starts as default(Visibility), which is Visible.
        /// </summary>
        private Visibility _visibility;

        // 构造函数
        public TreeNode(string name, TreeNode parent = null)
        {
            Name = name;
            _parent = parent;
            // Adding a child to this node triggers UpdateParentState, which re-aggregates this
            // node's siblings into the parent. While the tree is built every node is false, so no
            // state changes.
            Children.CollectionChanged += (s, e) => UpdateParentState();
        }

        #region Property

        /// <summary>
        /// 可见性
        /// </summary>
        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        /// <summary>
        /// 勾选状态（true：选中；false：未选中；null:半选中）
        /// </summary>
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // The comparison also covers null, so setting the same tri-state value again does
                // nothing and raises no event.
                if (_isChecked == value) return;
                _isChecked = value;
                if (!_isUpdating)
                {
                    // Children are updated first. UpdateChildrenState may replace this node's
                    // value with the aggregate of its visible children, and only then is the
                    // result passed up to the parent.
                    UpdateChildrenState();
                    UpdateParentState();
                }
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// 树节点更新状态
        /// </summary>
        internal bool IsUpdating => _isUpdating;

        /// <summary>
        /// 获取当前勾选状态值
        /// </summary>
        internal bool? GetCheckedStateValue()
        {
            return _isChecked;
        }

        /// <summary>
        /// 设置勾选状态但不触发更新（避免递归）
        /// </summary>
        internal void SetCheckedStateWithoutUpdate(bool? value)
        {
            // Stores the value and raises the change event without touching children or parents;
            // callers recompute the surrounding groups themselves.
            if (_isChecked == value) return;

            _isUpdating = true;
            _isChecked = value;
            _isUpdating = false;
            RaisePropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// 设置勾选状态并仅触发父节点更新（用于组节点的递归处理）
        /// </summary>
        internal void SetCheckedStateWithParentUpdate(bool? value)
        {
            // The change climbs one level per call. The parent's own update comes back through
            // this method, so it keeps going up to the root or until it reaches an updating
            // ancestor.
            if (_isChecked == value) return;

            _isUpdating = true;
            _isChecked = value;
            _isUpdating = false;
            RaisePropertyChanged(nameof(IsChecked));
            UpdateParentState(); // 仅更新父级状态，不处理子节点
        }

        /// <summary>
        /// 检查子节点勾选状态
        /// </summary>
        public (bool hasChecked, bool hasUnchecked) CheckChildrenState(bool onlyVisible = false)
        {
            // A half-checked child sets both flags. With onlyVisible, hidden children are ignored.
            // For example, a visible true child and a hidden false child give (true, false).
            bool hasChecked = false;
            bool hasUnchecked = false;

            foreach (var child in Children)
            {
                if (!onlyVisible || child.Visibility == Visibility.Visible)
                {
                    if (child.IsChecked == true) hasChecked = true;
                    else if (child.IsChecked == false) hasUnchecked = true;
                    else
                    {
                        hasChecked = true;
                        hasUnchecked = true;
                    }
                }
            }
            return (hasChecked, hasUnchecked);
        }

        /// <summary>
        /// 计算组节点勾选状态
        /// </summary>
        public bool? CalculateGroupState(bool hasChecked, bool hasUnchecked)
        {
            // (true, true) gives null, (true, false) gives true, and any case without a checked
            // child gives false, including a node with no children.
            if (hasChecked && hasUnchecked) return null;
            return hasChecked ? true : false;
        }

        /// <summary>
        /// 设备树的展开（true）还是收起（false）事件状态
        /// </summary>
        public bool Expand
        {
            get => _expand;
            set => SetProperty(ref _expand, value);
        }
        #endregion

        /// <summary>
        /// 确保当前节点及其所有祖先节点均可见。
        /// </summary>
        public void EnsureNodeVisibility()
        {
            // Climbs through _parent until it reaches the root, which has no parent.
            Visibility = Visibility.Visible;
            if (_parent == null)
                return;
            _parent.EnsureNodeVisibility();
        }

        /// <summary>
        /// 更新子节点
        /// </summary>
        private void UpdateChildrenState()
        {
            // A half-checked value is never pushed down; only true or false spreads to children.
            if (IsChecked == null) return;

            _isUpdating = true;

            // 1. 将设备集合中的状态设置为和父节点相同

            bool targetState = IsChecked == true;
            // While this flag is set, the children's own upward updates stop at this node, so this
            // node is not recomputed halfway through.
            UpdateChildrenStateRecursive(Children, targetState);

            // 2. 父节点勾选状态设置为可见自己的状态
            if (HasInvisibleChildren(Children))
            {
                // Once the value has been pushed down, a node with hidden direct children takes
                // the aggregate of its visible ones instead. For example, checking a group whose
                // children are all hidden by a search turns it back to false.
                var (hasChecked, hasUnchecked) = CheckChildrenState(true);
                var state = CalculateGroupState(hasChecked, hasUnchecked);
                if (_isChecked != state)
                {
                    _isChecked = state;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
            _isUpdating = false;
        }

        /// <summary>
        /// 判断父节点是否有不可见的子节点
        /// </summary>
        /// <param name="children"></param>
        /// <returns></returns>
        private bool HasInvisibleChildren(ObservableCollection<TreeNode> children)
        {
            // Hidden and Collapsed both count as invisible. Only direct children are inspected.
            return children.Any(child => child.Visibility != Visibility.Visible);
        }
        /// <summary>
        /// 遍历树形结构，为所有可见节点设置选中状态
        /// </summary>
        private void UpdateChildrenStateRecursive(ObservableCollection<TreeNode> children, bool targetState)
        {
            // A visible leaf is set directly. A visible group has only its visible direct children
            // set, and its own state is then derived when they report upward. A hidden group is
            // searched for visible descendants.
            foreach (var child in children)
            {
                // 可见节点直接设置选中状态
                if (child.Visibility == Visibility.Visible)
                {
                    //更新设备集里的勾选状态
                    if (child.Children.Count == 0)
                        child.IsChecked = targetState;
                    else
                        UpdateDirectVisibleChildren(child, targetState);
                }
                // 隐藏但有子节点的情况
                else if (child.Children.Count > 0)
                {
                    UpdateVisibleChildrenRecursive(child, targetState);
                }
            }
        }

        /// <summary>
        /// 更新直接子节点选中状态
        /// </summary>
        private void UpdateDirectVisibleChildren(TreeNode node, bool isChecked)
        {
            // Hidden children of a visible group keep their current state. Each visible child that
            // is set pushes the value further down through its own setter.
            foreach (var child in node.Children)
            {
                if (child.Visibility == Visibility.Visible)
                    child.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// 递归更新末级可见节点状态
        /// </summary>
        private void UpdateVisibleChildrenRecursive(TreeNode node, bool isChecked)
        {
            // Descends only through hidden nodes that have children; hidden leaves are never
            // changed.
            foreach (var child in node.Children)
            {
                if (child.Visibility == Visibility.Visible)
                    child.IsChecked = isChecked;
                else if (child.Children.Count > 0)
                    UpdateVisibleChildrenRecursive(child, isChecked);
            }
        }

        /// <summary>
        /// Recomputes the parent from all of its children. It stops at the root, or when the parent
        /// is itself pushing state down and will settle its own value afterwards.
        /// </summary>
        private void UpdateParentState()
        {
            if (_parent == null || _parent.IsUpdating) return;

            bool hasChecked = false;
            bool hasUnchecked = false;

            foreach (var child in _parent.Children)
            {
                // 处理组节点
                if (child.Children.Count > 0)
                {
                    // A group with hidden children that is not mid-update first has its own state
                    // corrected to the aggregate of its visible children, without propagation, and
                    // is then counted with that corrected state.
                    if (HasInvisibleChildren(child.Children) && !child.IsUpdating)
                    {
                        var (childHasChecked, childHasUnchecked) = child.CheckChildrenState(true);
                        bool? state = child.CalculateGroupState(childHasChecked, childHasUnchecked);
                        if (child.GetCheckedStateValue() != state)
                        {
                            // 设置组节点状态但不触发其父节点更新
                            child.SetCheckedStateWithoutUpdate(state);
                        }

                        var childState = child.GetCheckedStateValue();
                        if (childState == null)
                        {
                            hasChecked = true;
                            hasUnchecked = true;
                        }
                        else if (childState == true)
                        {
                            hasChecked = true;
                        }
                        else if (childState == false)
                        {
                            hasUnchecked = true;
                        }
                    }
                    else
                    {
                        UpdateParentStateForGroupNode(child, ref hasChecked, ref hasUnchecked);
                    }
                }
                // 处理设备节点
                else if (child.Visibility == Visibility.Visible)
                {
                    UpdateParentStateForDeviceNode(child, ref hasChecked, ref hasUnchecked);
                }
            }

            // Same mapping as CalculateGroupState. For example, children true and null give null.
            bool? newState = (hasChecked && hasUnchecked) ? null : (hasChecked ? true : false);
            if (_parent.GetCheckedStateValue() != newState)
            {
                // Uses the variant that continues upward, so the grandparent is recomputed as
                // well.
                _parent.SetCheckedStateWithParentUpdate(newState);
            }
        }

        /// <summary>
        /// Reached for a group that has no hidden direct children, or that is mid-update. A
        /// half-checked group sets both flags; otherwise the group's true or false is counted.
        /// </summary>
        private void UpdateParentStateForGroupNode(TreeNode child,
           ref bool hasChecked, ref bool hasUnchecked)
        {
            if (child.IsChecked == null)
            {
                hasChecked = true;
                hasUnchecked = true;
            }
            // 检查是否存在非可见节点
            else if (HasInvisibleChildren(child.Children))
            {
                // 组节点存在非可见子设备时，重新检查其可见子节点状态
                var (childHasChecked, childHasUnchecked) = child.CheckChildrenState(true);
                // In this branch the flags are set from the group's visible children instead of
                // from the group's own stored value.
                hasChecked = childHasChecked;
                hasUnchecked = childHasUnchecked;
            }
            // 全正常节点
            else if (child.IsChecked == true)
            {
                hasChecked = true;
            }
            else if (child.IsChecked == false)
            {
                hasUnchecked = true;
            }
        }

        /// <summary>
        /// A device leaf that is true or false sets the matching flag, and a null value sets both.
        /// </summary>
        private void UpdateParentStateForDeviceNode(TreeNode child,
            ref bool hasChecked, ref bool hasUnchecked)
        {
            if (child.IsChecked.HasValue)
            {
                if (child.IsChecked.Value)
                    hasChecked = true;
                else
                    hasUnchecked = true;
            }
            else
            {
                hasChecked = true;
                hasUnchecked = true;
            }
        }
    }
}
