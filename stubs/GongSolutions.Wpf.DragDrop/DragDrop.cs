// Stand-in for GongSolutions.Wpf.DragDrop: only the members this program calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Attached properties that make an element a drag source or a drop target, and the plain WPF
    /// drag and drop that calls the handlers set on it.
    /// </summary>
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static readonly DependencyProperty ShowAlwaysDropTargetAdornerProperty = DependencyProperty.RegisterAttached(
            "ShowAlwaysDropTargetAdorner", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        /// <summary>The drag source of elements that set no DragHandler.</summary>
        public static IDragSource DefaultDragHandler { get; } = new DefaultDragHandler();

        private static Point _dragStartPosition;
        private static DragInfo _pendingDrag;
        private static DragInfo _currentDrag;
        private static DropTargetAdorner _dropAdorner;
        private static DropTargetAdorner _hintAdorner;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);

        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        /// <summary>Lets adorners draw on the target even when no item container is found.</summary>
        public static bool GetShowAlwaysDropTargetAdorner(UIElement target) => (bool)target.GetValue(ShowAlwaysDropTargetAdornerProperty);

        public static void SetShowAlwaysDropTargetAdorner(UIElement target, bool value) => target.SetValue(ShowAlwaysDropTargetAdornerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
            {
                return;
            }
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
            {
                return;
            }
            element.DragEnter -= DropTarget_DragOver;
            element.DragOver -= DropTarget_DragOver;
            element.DragLeave -= DropTarget_DragLeave;
            element.Drop -= DropTarget_Drop;
            if ((bool)e.NewValue)
            {
                // WPF only raises drag events on elements that allow drops.
                element.AllowDrop = true;
                element.DragEnter += DropTarget_DragOver;
                element.DragOver += DropTarget_DragOver;
                element.DragLeave += DropTarget_DragLeave;
                element.Drop += DropTarget_Drop;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = (UIElement)sender;
            _dragStartPosition = e.GetPosition(source);
            _pendingDrag = new DragInfo(source, e.OriginalSource as DependencyObject);
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pendingDrag = null;
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var dragInfo = _pendingDrag;
            if (dragInfo == null || dragInfo.VisualSource != sender || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var delta = e.GetPosition(dragInfo.VisualSource) - _dragStartPosition;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _pendingDrag = null;

            var handler = GetDragHandler(dragInfo.VisualSource) ?? DefaultDragHandler;
            if (!handler.CanStartDrag(dragInfo))
            {
                return;
            }
            try
            {
                handler.StartDrag(dragInfo);
                if (dragInfo.Effects == DragDropEffects.None || (dragInfo.Data == null && dragInfo.DataObject == null))
                {
                    return;
                }
                var dataObject = dragInfo.DataObject as IDataObject ?? new DataObject(dragInfo.DataObject ?? dragInfo.Data);
                _currentDrag = dragInfo;
                var result = System.Windows.DragDrop.DoDragDrop(dragInfo.VisualSource, dataObject, dragInfo.Effects);
                if (result == DragDropEffects.None)
                {
                    handler.DragCancelled();
                }
                handler.DragDropOperationFinished(result, dragInfo);
            }
            catch (Exception ex) when (handler.TryCatchOccurredException(ex))
            {
            }
            finally
            {
                _currentDrag = null;
                RemoveAdorners();
            }
        }

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            var dropInfo = new DropInfo((UIElement)sender, e, _currentDrag);
            var handler = GetDropHandler(dropInfo.VisualTarget);
            handler?.DragOver(dropInfo);
            ShowAdorner(ref _dropAdorner, dropInfo.Effects != DragDropEffects.None ? dropInfo.DropTargetAdorner : null, dropInfo);
            ShowAdorner(ref _hintAdorner, dropInfo.DropTargetHintAdorner, dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            // Leaving a child of the target while still over the target is no leave.
            if (new Rect(target.RenderSize).Contains(e.GetPosition(target)))
            {
                return;
            }
            RemoveAdorners();
            GetDropHandler(target)?.DragLeave(new DropInfo(target, e, _currentDrag));
            e.Handled = true;
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorners();
            var dropInfo = new DropInfo((UIElement)sender, e, _currentDrag);
            var handler = GetDropHandler(dropInfo.VisualTarget);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                {
                    handler.Drop(dropInfo);
                    if (_currentDrag != null)
                    {
                        GetDragHandler(_currentDrag.VisualSource)?.Dropped(dropInfo);
                    }
                }
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void ShowAdorner(ref DropTargetAdorner current, Type adornerType, DropInfo dropInfo)
        {
            if (current != null && (current.GetType() != adornerType || current.AdornedElement != dropInfo.VisualTarget))
            {
                current.Detach();
                current = null;
            }
            if (adornerType == null)
            {
                return;
            }
            if (current == null)
            {
                current = (DropTargetAdorner)Activator.CreateInstance(adornerType, dropInfo.VisualTarget, dropInfo);
                AdornerLayer.GetAdornerLayer(dropInfo.VisualTarget)?.Add(current);
            }
            else
            {
                current.DropInfo = dropInfo;
                current.InvalidateVisual();
            }
        }

        private static void RemoveAdorners()
        {
            _dropAdorner?.Detach();
            _dropAdorner = null;
            _hintAdorner?.Detach();
            _hintAdorner = null;
        }

        /// <summary>
        /// The innermost item container that holds <paramref name="element"/>, searched up to
        /// <paramref name="root"/>, with the ItemsControl that owns it.
        /// </summary>
        internal static UIElement FindItemContainer(UIElement root, DependencyObject element, out ItemsControl owner)
        {
            for (var d = element; d != null && d != root; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                owner = ItemsControl.ItemsControlFromItemContainer(d);
                if (owner != null && d is UIElement container)
                {
                    return container;
                }
            }
            owner = root as ItemsControl;
            return null;
        }
    }

    /// <summary>The drag as the source sees it.</summary>
    internal class DragInfo : IDragInfo
    {
        internal DragInfo(UIElement visualSource, DependencyObject originalSource)
        {
            VisualSource = visualSource;
            var container = DragDrop.FindItemContainer(visualSource, originalSource, out var owner);
            if (container != null)
            {
                SourceItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                SourceCollection = owner.ItemsSource ?? owner.Items;
            }
            else if (owner == null)
            {
                SourceItem = (visualSource as FrameworkElement)?.DataContext;
            }
        }

        public object Data { get; set; }

        public object DataObject { get; set; }

        public DragDropEffects Effects { get; set; }

        public object SourceItem { get; }

        public IEnumerable SourceCollection { get; }

        internal UIElement VisualSource { get; }
    }

    /// <summary>The drag as the target under the pointer sees it.</summary>
    internal class DropInfo : IDropInfo
    {
        internal DropInfo(UIElement visualTarget, DragEventArgs e, DragInfo dragInfo)
        {
            VisualTarget = visualTarget;
            DragInfo = dragInfo;
            Data = dragInfo != null ? dragInfo.Data : e.Data;
            KeyStates = e.KeyStates;
            DropPosition = e.GetPosition(visualTarget);

            var container = DragDrop.FindItemContainer(visualTarget, e.OriginalSource as DependencyObject, out var owner);
            if (owner == null)
            {
                return;
            }
            TargetCollection = owner.ItemsSource ?? owner.Items;
            TargetScrollViewer = visualTarget.GetVisualDescendent<ScrollViewer>();
            var itemsHost = owner.FindVisualDescendant<Panel>(p => p.IsItemsHost);
            VisualTargetOrientation = itemsHost switch
            {
                StackPanel stackPanel => stackPanel.Orientation,
                VirtualizingStackPanel virtualizingStackPanel => virtualizingStackPanel.Orientation,
                WrapPanel wrapPanel => wrapPanel.Orientation,
                _ => Orientation.Vertical,
            };
            InsertIndex = owner.Items.Count;
            if (container != null)
            {
                VisualTargetItem = container;
                TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                TargetGroup = FindGroup(owner.Items.Groups, TargetItem);
                InsertIndex = owner.ItemContainerGenerator.IndexFromContainer(container);

                // Tree items are measured by their header, not by their expanded children.
                var itemElement = container is TreeViewItem treeViewItem && treeViewItem.Template?.FindName("PART_Header", treeViewItem) is UIElement header
                    ? header
                    : container;
                var position = e.GetPosition(itemElement);
                var (offset, size) = VisualTargetOrientation == Orientation.Vertical
                    ? (position.Y, itemElement.RenderSize.Height)
                    : (position.X, itemElement.RenderSize.Width);
                if (offset > size / 2)
                {
                    InsertPosition = RelativeInsertPosition.AfterTargetItem;
                    InsertIndex++;
                }
                else
                {
                    InsertPosition = RelativeInsertPosition.BeforeTargetItem;
                }
                // Items that can hold other items also take drops into their middle half.
                var canHoldItems = container is HeaderedItemsControl || (TargetItem is IEnumerable && TargetItem is not string);
                if (canHoldItems && offset > size / 4 && offset < size * 3 / 4)
                {
                    InsertPosition |= RelativeInsertPosition.TargetItemCenter;
                }
            }

            UnfilteredInsertIndex = InsertIndex;
            if (TypeUtilities.TryGetList(TargetCollection) is IList list && !ReferenceEquals(list, owner.Items))
            {
                UnfilteredInsertIndex = InsertIndex < owner.Items.Count
                    ? list.IndexOf(owner.Items[InsertIndex])
                    : owner.Items.Count > 0 ? list.IndexOf(owner.Items[owner.Items.Count - 1]) + 1 : list.Count;
            }
        }

        public object Data { get; }

        public IDragInfo DragInfo { get; }

        public Point DropPosition { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }

        public Type DropTargetHintAdorner { get; set; }

        public DropHintState DropTargetHintState { get; set; }

        public int InsertIndex { get; }

        public int UnfilteredInsertIndex { get; }

        public RelativeInsertPosition InsertPosition { get; }

        public IEnumerable TargetCollection { get; }

        public CollectionViewGroup TargetGroup { get; }

        public object TargetItem { get; }

        public ScrollViewer TargetScrollViewer { get; }

        public UIElement VisualTarget { get; }

        public UIElement VisualTargetItem { get; }

        public Orientation VisualTargetOrientation { get; }

        /// <summary>Mouse buttons and modifier keys at the time of the event.</summary>
        public DragDropKeyStates KeyStates { get; }

        private static CollectionViewGroup FindGroup(IEnumerable groups, object item)
        {
            foreach (var group in groups?.OfType<CollectionViewGroup>() ?? Enumerable.Empty<CollectionViewGroup>())
            {
                if (group.IsBottomLevel)
                {
                    if (group.Items.Contains(item))
                    {
                        return group;
                    }
                }
                else if (FindGroup(group.Items, item) is { } inner)
                {
                    return inner;
                }
            }
            return null;
        }
    }
}
