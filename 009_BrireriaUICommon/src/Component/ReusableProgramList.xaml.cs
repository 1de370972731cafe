/*
 * Wraps an inner list view in a reusable control that stores selection on the items themselves:
 * each item's bool IsSelected property is read and written through reflection. Mouse clicks and
 * Ctrl+A go to a lazily built SelectionManager, which sets those flags. UpdateSelectedProperties
 * then reads the flags back and copies the result into SelectedItems, the inner list's own
 * selection, SelectedItem and the range anchor. Selection changes the inner list makes on its own
 * flow the other way, from its SelectionChanged event into the flags. Source, template, container
 * style and width are pushed straight onto the inner list, and the Delete key runs DeleteCommand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace Brireria.UI.Common.Component
{
    /// <summary>
    /// ReusableProgramList.xaml 的交互逻辑
    /// </summary>
    public partial class ReusableProgramList : UserControl
    {
        // 支持数据绑定
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(IEnumerable),
                typeof(ReusableProgramList),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Only the inner list is given the items; the control keeps no copy. While the source is
        /// null the manager stays null, so click, Ctrl+A and select-all handling return early until
        /// a source is set again.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReusableProgramList control)
            {
                control.listView.ItemsSource = e.NewValue as IEnumerable;
                control._selectionManager = null; // 重置选择管理器，因为 ItemsSource 变化了
            }
        }


        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
                "ItemTemplate",
                typeof(DataTemplate),
                typeof(ReusableProgramList),
                new PropertyMetadata(null, OnItemTemplateChanged));

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReusableProgramList control)
            {
                // Copied onto the inner list on every change; a null value clears the inner list's
                // template.
                control.listView.ItemTemplate = e.NewValue as DataTemplate;
            }
        }

        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register(
                "ItemContainerStyle",
                typeof(Style),
                typeof(ReusableProgramList),
                new PropertyMetadata(null, OnItemContainerStyleChanged));

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        private static void OnItemContainerStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReusableProgramList control)
            {
                control.listView.ItemContainerStyle = e.NewValue as Style;
            }
        }


        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                "SelectedItem",
                typeof(object),
                typeof(ReusableProgramList),
                new PropertyMetadata(null, OnSelectedItemChanged));
        /// <summary>
        /// A new value replaces the selection, and a null value clears the IsSelected flags and
        /// SelectedItems.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReusableProgramList control)
            {
                // Building the manager here lets the clear below reach every item even when
                // SelectedItem is set before any click. With no source the manager stays null, so
                // only the new item's flag is set and the sync below returns early.
                control.EnsureSelectionManagerInitialized();
                control._selectionManager?.ClearSelection();

                // 同步到 IsSelected 属性
                if (e.NewValue != null)
                {
                    // The other items were cleared above, so the new item is the only one selected.
                    control.SetIsSelected(e.NewValue, true);
                    // 同步到 SelectionManager
                    control._selectionManager?.UpdateLastSelectedItem(e.NewValue);
                }
                // This sync writes SelectedItem again when exactly one item is flagged. For the
                // same value the dependency property raises no change, so the callback does not
                // recurse further. A value that is not in ItemsSource is flagged but never appears
                // in SelectedItems, which lists only source items.
                control.UpdateSelectedProperties();
            }
        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(
                "SelectedItems",
                typeof(ObservableCollection<object>),
                typeof(ReusableProgramList),
                new PropertyMetadata(new ObservableCollection<object>()));
        /// <summary>
        /// Filled only by UpdateSelectedProperties, which clears and refills this same collection
        /// instance, so observers see a reset followed by one add per selected item.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }


        public static readonly DependencyProperty IsMultiSelectProperty =
            DependencyProperty.Register(
                "IsMultiSelect",
                typeof(bool),
                typeof(ReusableProgramList),
                new PropertyMetadata(false, OnIsMultiSelectChanged));
        /// <summary>
        /// Runs only when the value really changes, so assigning IsMultiSelect after every click
        /// raises IsMultiSelectChanged only on a transition, such as going from one selected item
        /// to two.
        /// </summary>
        private static void OnIsMultiSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 检查是否为当前自定义控件类型
            if (d is ReusableProgramList control)
            {
                control.IsMultiSelectChanged?.Invoke(control, e);
            }
        }
        public event DependencyPropertyChangedEventHandler? IsMultiSelectChanged;
        /// <summary>
        /// 多选状态（是否允许选中多个）
        /// </summary>
        public bool IsMultiSelect
        {
            get => (bool)GetValue(IsMultiSelectProperty);
            set => SetValue(IsMultiSelectProperty, value);
        }

        // 点击命令（可选，但功能存在）
        public static readonly DependencyProperty ItemClickCommandProperty =
            DependencyProperty.Register(
                "ItemClickCommand",
                typeof(ICommand),
                typeof(ReusableProgramList));
        public ICommand ItemClickCommand
        {
            get => (ICommand)GetValue(ItemClickCommandProperty);
            set => SetValue(ItemClickCommandProperty, value);
        }

        // 删除命令（可选，但功能存在）
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(
                "DeleteCommand",
                typeof(ICommand),
                typeof(ReusableProgramList));
        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public static readonly DependencyProperty ItemWidthProperty =
        DependencyProperty.Register(
            "ItemWidth",
            typeof(double),
            typeof(ReusableProgramList),
            new PropertyMetadata(double.NaN, OnItemWidthChanged));

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        /// <summary>
        /// Takes effect only when an item container style is already set; each change then appends
        /// another Width setter to that style. The default NaN, which FrameworkElement.Width treats
        /// as automatic size, never reaches this callback because it is not a change.
        /// </summary>
        private static void OnItemWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReusableProgramList control && e.NewValue is double newWidth)
            {
                if (control.listView.ItemContainerStyle is not null)
                {
                    control.listView.ItemContainerStyle.Setters.Add(new Setter(
                        FrameworkElement.WidthProperty,
                        newWidth
                    ));
                }
            }

        }

        /// <summary>
        /// Hides the inherited routed event of the same name. Subscribers holding a
        /// ReusableProgramList reference receive the inner list's right-button presses with this
        /// control as sender, before the inner list handles them.
        /// </summary>
        public event MouseButtonEventHandler? PreviewMouseRightButtonDown;

        /// <summary>
        /// Created lazily by EnsureSelectionManagerInitialized and dropped whenever ItemsSource
        /// changes; it is null while there is no source.
        /// </summary>
        private SelectionManager<object>? _selectionManager;
        /// <summary>
        /// True while UpdateSelectedProperties rewrites the inner list's selection, so the
        /// SelectionChanged events raised by that rewrite are not written back into the IsSelected
        /// flags.
        /// </summary>
        private bool _suppressSelectionChanged = false;
        /// <summary>
        /// UpdateSelectedProperties resets it at its end, so it only affects the sync that follows
        /// the click that set it.
        /// </summary>
        private bool _skipAnchorUpdate = false; // 控制 Shift 点击是否更新 _lastSelectedItem

        public ReusableProgramList()
        {
            // 每个实例使用独立的 SelectedItems 集合
            SetCurrentValue(SelectedItemsProperty, new ObservableCollection<object>());

            // listView is created by InitializeComponent, so the handlers below can only be
            // attached after this call.
            InitializeComponent();

            // 自定义点击
            listView.PreviewMouseLeftButtonDown += ListView_PreviewMouseLeftButtonDown;

            // 将右键点击转发到外部
            listView.PreviewMouseRightButtonDown += ListView_PreviewMouseRightButtonDown;

            // 捕获ctrl+a或command+a事件
            listView.PreviewKeyDown += ListView_PreviewKeyDown;

            // 捕获delete事件
            listView.KeyDown += ListView_KeyDown;

            // 拦截内部 ListBox 的选中状态改变
            listView.SelectionChanged += ListView_SelectionChanged;

            // 启用键盘焦点
            listView.Focusable = true;
        }

        private void ListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            PreviewMouseRightButtonDown?.Invoke(this, e);
        }

        /// <summary>
        /// Handles every left click on an item itself: the manager updates the flags, the control
        /// syncs and may run ItemClickCommand, and setting e.Handled stops the inner list from
        /// applying its own click selection. A click that is not inside a ListViewItem returns
        /// before e.Handled is set, so the inner list handles it normally.
        /// </summary>
        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 获取点击的项
            var item = GetItemFromContainer(e.OriginalSource);
            if (item == null)
                return;

            EnsureSelectionManagerInitialized();
            if (_selectionManager == null)
                return;

            // 检测 Ctrl 和 Shift 键
            bool isCtrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            // Example for the Shift flag stored below: with items A, B, C, D and anchor B, a Shift
            // click on D selects B to D and keeps the anchor at B. The flag stops
            // UpdateSelectedProperties from moving the anchor to D, so a following Shift click on
            // A selects A and B.
            bool isShiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // 调用 SelectionManager 处理点击逻辑
            bool shouldInvokeCommand = _selectionManager.HandleClick(item, isCtrlPressed, isShiftPressed);

            // 设置 anchor 更新控制标志
            _skipAnchorUpdate = isShiftPressed;

            // 同步选择状态到 SelectedItems 和 ListView
            UpdateSelectedProperties();

            // 根据返回值决定是否执行命令
            if (shouldInvokeCommand && ItemClickCommand != null && ItemClickCommand.CanExecute(item))
            {
                // Only a plain click makes HandleClick return true, so Ctrl, Shift and Ctrl+Shift
                // clicks change the selection without running the command. CanExecute gets the
                // clicked item, the same parameter that Execute receives.
                ItemClickCommand.Execute(item);
            }

            // 更新 IsMultiSelect
            IsMultiSelect = _selectionManager.IsMultiSelect();
            // Focusing the inner list lets its key handlers receive a following Ctrl+A or Delete.
            if (!listView.IsFocused) listView.Focus();

            // 阻止默认行为
            e.Handled = true;
        }


        /// <summary>
        /// 键盘点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ctrl + a 或 command + a
            if (e.Key == Key.A && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                EnsureSelectionManagerInitialized();
                if (_selectionManager == null)
                    return;

                // Selects every source item, including ones scrolled out of view, because the
                // manager walks the whole collection and not the generated containers.
                _selectionManager.SelectAll();
                UpdateSelectedProperties();
                IsMultiSelect = _selectionManager.IsMultiSelect();
                e.Handled = true;
            }
            // 按下 Delete 键
            else if (e.Key == Key.Delete && DeleteCommand is not null && DeleteCommand.CanExecute(null))
            {
                DeleteCommand.Execute(null); // 没有参数
                e.Handled = true;             // 阻止继续冒泡
            }
        }

        /// <summary>
        /// Same handling as the preview handler. As a bubbling handler attached with +=, it runs
        /// only for key presses that the preview handler left unhandled.
        /// </summary>
        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            // ctrl + a 或 command + a
            if (e.Key == Key.A && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                EnsureSelectionManagerInitialized();
                if (_selectionManager == null)
                    return;

                _selectionManager.SelectAll();
                UpdateSelectedProperties();
                IsMultiSelect = _selectionManager.IsMultiSelect();
                e.Handled = true;
            }
            // 按下 Delete 键
            else if (e.Key == Key.Delete && DeleteCommand is not null && DeleteCommand.CanExecute(null))
            {
                DeleteCommand.Execute(null); // 没有参数
                e.Handled = true;             // 阻止继续冒泡
            }
        }

        /// <summary>
        /// Builds the manager at most once per source. An IList source is wrapped, so the manager
        /// sees items added or removed later. Any other enumerable is copied once with ToList, and
        /// later changes to it are not seen until ItemsSource is replaced.
        /// </summary>
        private void EnsureSelectionManagerInitialized()
        {
            if (_selectionManager == null && ItemsSource != null)
            {
                // 优先使用ObservableCollection，它继承了IList<T>
                if (ItemsSource is IList list)
                {
                    // 创建一个类型安全的包装器
                    var wrapper = new ListWrapper(list);
                    _selectionManager = new SelectionManager<object>(wrapper);
                }
                else
                {
                    // 如果不是IList，则转换为列表
                    var items = ItemsSource.Cast<object>().ToList();
                    _selectionManager = new SelectionManager<object>(items);
                }
            }
        }

        /// <summary>
        /// 简单的IList包装器类
        /// </summary>
        private class ListWrapper : IList<object>
        {
            /// <summary>
            /// Every member forwards to this non-generic list, so reads, writes and index lookups
            /// act on the bound collection itself.
            /// </summary>
            private readonly IList _source;

            public ListWrapper(IList source)
            {
                _source = source;
            }

            public object this[int index]
            {
                get => _source[index];
                set => _source[index] = value;
            }

            public int Count => _source.Count;
            public bool IsReadOnly => _source.IsReadOnly;

            public void Add(object item) => _source.Add(item);
            public void Clear() => _source.Clear();
            public bool Contains(object item) => _source.Contains(item);
            public void CopyTo(object[] array, int arrayIndex) => _source.CopyTo(array, arrayIndex);

            public IEnumerator<object> GetEnumerator() => _source.Cast<object>().GetEnumerator();
            public int IndexOf(object item) => _source.IndexOf(item);
            public void Insert(int index, object item) => _source.Insert(index, item);

            /// <summary>
            /// IList.Remove returns nothing, so Contains is checked first to produce the bool that
            /// ICollection&lt;T&gt;.Remove must return.
            /// </summary>
            public bool Remove(object item)
            {
                if (_source.Contains(item))
                {
                    _source.Remove(item);
                    return true;
                }
                return false;
            }

            public void RemoveAt(int index) => _source.RemoveAt(index);
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _source.GetEnumerator();
        }

        /// <summary>
        /// Mirrors selection changes made by the inner list itself into the items' IsSelected
        /// flags, then syncs everything else. Changes written by UpdateSelectedProperties are
        /// skipped through _suppressSelectionChanged; otherwise they would write the same flags
        /// back and start a nested sync.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suppressSelectionChanged)
                return;

            // 处理选中项
            if (e.AddedItems != null)
            {
                foreach (var item in e.AddedItems)
                {
                    SetIsSelected(item, true);
                }
            }

            // 处理取消选中项
            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    SetIsSelected(item, false);
                }
            }

            UpdateSelectedProperties();
        }

        // 辅助方法
        private object GetItemFromContainer(object source)
        {
            // Climbs from the clicked element to its ListViewItem and returns that container's
            // DataContext, which for a generated container is the bound item. Clicks on empty
            // space or outside any item give null.
            if (source is DependencyObject dep)
            {
                var lvItem = FindAncestor<ListViewItem>(dep);
                return lvItem?.DataContext;
            }
            return null;
        }
        /// <summary>
        /// Returns the element itself when it already is a T; otherwise it returns the nearest T
        /// above it, or null once the top of the tree is passed.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T ancestor)
                    return ancestor;
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D. Content such as a
                // text run is walked through its logical parent instead.
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Treats the items' IsSelected flags as the source of truth and rebuilds every other view
        /// of the selection from them. ItemsSource is walked in order, so SelectedItems keeps
        /// source order. Items without a readable bool IsSelected never count as selected.
        /// </summary>
        private void UpdateSelectedProperties()
        {
            EnsureSelectionManagerInitialized();
            if (_selectionManager == null || ItemsSource == null)
                return;

            // 获取所有选中的项
            var selectedItems = new List<object>();
            foreach (var item in ItemsSource)
            {
                if (item != null)
                {
                    var propInfo = item.GetType().GetProperty("IsSelected");
                    if (propInfo != null && propInfo.CanRead && propInfo.GetValue(item) is bool isSelected && isSelected)
                    {
                        selectedItems.Add(item);
                    }
                }
            }

            // 更新 SelectedItems
            SelectedItems.Clear();
            foreach (var item in selectedItems)
            {
                SelectedItems.Add(item);
            }

            // 更新 ListView (用于视觉同步)
            _suppressSelectionChanged = true;
            // The finally block restores the flag even if updating the inner list throws, so later
            // selection changes by the inner list are still mirrored.
            try
            {
                listView.SelectedItems.Clear();
                foreach (var item in selectedItems)
                {
                    if (item != null)
                        listView.SelectedItems.Add(item);
                }
            }
            finally
            {
                _suppressSelectionChanged = false;
            }

            // 设置 SelectedItem（单选时）
            if (selectedItems.Count == 1)
            {
                // SelectedItem is written only when exactly one item is selected; with none or
                // several it keeps its previous value. A new value re-enters
                // OnSelectedItemChanged, which reselects that same single item.
                SelectedItem = selectedItems.First();
            }

            // 更新 SelectionManager 的 anchor（Shift 点击时保留 anchor）
            if (_selectionManager != null && selectedItems.Count > 0 && !_skipAnchorUpdate)
            {
                // The anchor becomes the last selected item in source order; for example, with B
                // and D selected it is D. After a Shift click the anchor left by HandleClick stays
                // in place.
                _selectionManager.UpdateLastSelectedItem(selectedItems.Last());
            }


            // 清除临时标志
            _skipAnchorUpdate = false;
        }
        /// <summary>
        /// Looks up IsSelected on the item's runtime type on every call. Items without a writable
        /// IsSelected are left unchanged.
        /// </summary>
        private void SetIsSelected(object item, bool isSelected)
        {
            if (item == null) return;

            // 使用反射设置 IsSelected 属性
            var propInfo = item.GetType().GetProperty("IsSelected");
            if (propInfo != null && propInfo.CanWrite)
            {
                propInfo.SetValue(item, isSelected);
            }
        }



        // 新增方法：添加新项并实现动画
        public void AddItemWithAnimation(object newItem)
        {
            // Does not insert newItem into ItemsSource. It makes the item the anchor, scrolls to
            // it and animates its container. A null item or a null source does nothing.
            if (ItemsSource == null || newItem == null)
                return;

            EnsureSelectionManagerInitialized();

            // 更新 SelectionManager
            _selectionManager?.UpdateLastSelectedItem(newItem);

            // 确保容器生成
            listView.ScrollIntoView(newItem);
            // UpdateLayout makes the list generate the scrolled-to container now, so
            // ContainerFromItem can find it in this same call.
            listView.UpdateLayout();

            // 尝试获取容器
            var container = listView.ItemContainerGenerator.ContainerFromItem(newItem) as ListViewItem;
            if (container == null)
            {
                // When no container exists for newItem, the first item's container is animated
                // instead. With an empty list both lookups give null and nothing is animated.
                container = listView.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            }

            if (container != null)
            {
                AnimateNewItem(container);
            }
        }

        // 动画实现
        private void AnimateNewItem(ListViewItem container)
        {
            // The current size is read before the container is zeroed, so the animations grow it
            // back to the size it had. Each animation runs 0.5 seconds, with size easing out and
            // opacity changing linearly. Once finished, the animations keep holding their end
            // values over the local Height and Width of 0.
            double targetHeight = container.ActualHeight;
            double targetWidth = container.ActualWidth;

            container.Height = 0;
            container.Width = 0;
            container.Opacity = 0;

            var heightAnimation = new DoubleAnimation
            {
                From = 0,
                To = targetHeight,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            var widthAnimation = new DoubleAnimation
            {
                From = 0,
                To = targetWidth,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            var opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };

            container.BeginAnimation(HeightProperty, heightAnimation);
            container.BeginAnimation(WidthProperty, widthAnimation);
            container.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// 取消所有选中项的选中状态
        /// </summary>
        public void ClearSelection()
        {
            _selectionManager?.ClearSelection();
            UpdateSelectedProperties();
            // Set directly to false instead of asked from the manager. SelectedItem is only
            // written for a single selected item, so clearing leaves it at its previous value.
            IsMultiSelect = false;
        }

        /// <summary>
        /// 全选所有项
        /// </summary>
        public void SelectAll()
        {
            // The manager is created first if no click or key press has created it yet.
            EnsureSelectionManagerInitialized();
            _selectionManager?.SelectAll();
            UpdateSelectedProperties();
            // Fewer than two items leave IsMultiSelect false; for example, in a one-item list this
            // selects that item without entering multi-select.
            IsMultiSelect = _selectionManager?.IsMultiSelect() ?? false;
        }
    }
}
