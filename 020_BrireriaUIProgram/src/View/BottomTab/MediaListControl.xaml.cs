/*
 * Shows the media list and lets the user pick items by dragging a selection rectangle on a canvas
 * laid over the list. A press that does not land on a MediumToggleImageButton clears the checked
 * items, adds the rectangle and captures the mouse. Moving the mouse resizes the rectangle. On
 * release, every item whose container meets the rectangle goes to the view model's
 * SetFileItemValue, and the rectangle is removed. Loaded and Unloaded pair the "RefreshMediaList"
 * subscription, and Loaded also gives the view model a scroll callback. ProgramWidth and
 * ProgramHeight changes are truncated to int and copied into the TabItemDragHandler that the
 * constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Base.MessageCenter;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.BottomTab;

namespace Brireria.UI.Program.View.BottomTab
{
    /// <summary>
    /// 素材媒体列表控件.xaml 的交互逻辑
    /// </summary>
    public partial class MediaListControl : FileDragUserControl
    {
        /// <summary>
        /// Where the press happened, in itemsCanvas coordinates; the rectangle is drawn from this
        /// corner.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Set only between a press and its release, so null means no selection drag is running;
        /// mouse move, mouse up and UpdateCanvasAres all return early on null.
        /// </summary>
        private Rectangle selectionRect;
        /// <summary>
        /// Where the press happened, relative to this control; it is compared with the release
        /// point to tell a plain click from a drag.
        /// </summary>
        private Point currentMousePosition;

        /// <summary>
        /// The constructor sets this to a TabItemDragHandler, and the two size callbacks only act
        /// while it is still that type.
        /// </summary>
        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.Register(
            "DragHandler", typeof(IDragSource), typeof(MediaListControl), new PropertyMetadata(default(IDragSource)));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.Register(
            "DropHandler", typeof(IDropTarget), typeof(MediaListControl), new PropertyMetadata(default(IDropTarget)));

        //引入素材命令
        public static readonly DependencyProperty ImportCommandProperty = DependencyProperty.Register(
            "ImportCommand", typeof(ICommand), typeof(MediaListControl), new FrameworkPropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty ImportClickTextProperty = DependencyProperty.Register(
            "ImportClickText", typeof(string), typeof(MediaListControl), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty ImportClickBeforeTextProperty = DependencyProperty.Register(
            "ImportClickBeforeText", typeof(string), typeof(MediaListControl), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty ImportClickAlterTextProperty = DependencyProperty.Register(
            "ImportClickAlterText", typeof(string), typeof(MediaListControl), new PropertyMetadata(default(string)));

        //当前占用的窗体工作区的宽
        public static readonly DependencyProperty ProgramWidthProperty = DependencyProperty.Register(
            "ProgramWidth", typeof(double), typeof(MediaListControl), new PropertyMetadata(100.0, OnProgramWidthPropertyChanged));

        //发布区控件的高
        public static readonly DependencyProperty ProgramHeightProperty = DependencyProperty.Register(
            "ProgramHeight", typeof(double), typeof(MediaListControl), new PropertyMetadata(100.0, OnProgramHeightPropertyChanged));

        /// <summary>
        /// Callbacks do not fire for the 100.0 defaults, so the handler gets no size until a
        /// different value is set or UpdateProgramSize is called.
        /// </summary>
        public MediaListControl()
        {
            InitializeComponent();

            this.DragHandler = new TabItemDragHandler();
        }

        public IDragSource DragHandler
        {
            get { return this.GetValue(DragHandlerProperty) as IDragSource; }
            set { this.SetValue(DragHandlerProperty, value); }
        }

        public IDropTarget DropHandler
        {
            get { return this.GetValue(DropHandlerProperty) as IDropTarget; }
            set { this.SetValue(DropHandlerProperty, value); }
        }

        public ICommand ImportCommand
        {
            get { return this.GetValue(ImportCommandProperty) as ICommand; }
            set { this.SetValue(ImportCommandProperty, value); }
        }

        public string ImportClickText
        {
            get { return (string)this.GetValue(ImportClickTextProperty); }
            set { this.SetValue(ImportClickTextProperty, value); }
        }

        public string ImportClickBeforeText
        {
            get { return (string)this.GetValue(ImportClickBeforeTextProperty); }
            set { this.SetValue(ImportClickBeforeTextProperty, value); }
        }

        public string ImportClickAlterText
        {
            get { return (string)this.GetValue(ImportClickAlterTextProperty); }
            set { this.SetValue(ImportClickAlterTextProperty, value); }
        }

        public double ProgramWidth
        {
            get { return (double)GetValue(ProgramWidthProperty); }
            set { SetValue(ProgramWidthProperty, value); }
        }

        /// <summary>
        /// ProgramWidth属性变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnProgramWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any other IDragSource assigned to DragHandler makes the change a no-op.
            if (d is MediaListControl control)
            {
                if (control.DragHandler is TabItemDragHandler tabHandler)
                {
                    if (e.NewValue is double newValue)
                    {
                        // The cast truncates, so a width of 812.7 reaches the handler as 812.
                        tabHandler.ProgramWidth = (int)newValue;
                    }
                }
            }
        }

        /// <summary>
        /// ProgramHeight属性变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnProgramHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MediaListControl control)
            {
                if (control.DragHandler is TabItemDragHandler tabHandler)
                {
                    if (e.NewValue is double newValue)
                    {
                        // Truncated like the width, so 300.9 becomes 300.
                        tabHandler.ProgramHeight = (int)newValue;
                    }
                }
            }
        }

        public double ProgramHeight
        {
            get { return (double)GetValue(ProgramHeightProperty); }
            set { SetValue(ProgramHeightProperty, value); }
        }

        /// <summary>
        /// The list is refreshed first and the callback assigned after, so the view model can ask
        /// the view to scroll to an item later, for example after an import.
        /// </summary>
        private void MediaListControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as MediaListControlViewModel;
            if (context != null)
            {
                context.OnRefreshList();
                context.OnScrollToSelectedItem = ScrollToSelectedItem;
            }

            // Subscribes on every load; the Unloaded handler removes the same delegate, so a
            // control loaded again is not subscribed twice.
            MessageCenter.Instance.Subscribe("RefreshMediaList", OnRefreshMediaListEvent);
        }

        /// <summary>
        /// Pushes both current sizes at once, which also covers values that never raised a change
        /// callback.
        /// </summary>
        public void UpdateProgramSize()
        {
            if (this.DragHandler is TabItemDragHandler handler)
            {
                handler.ProgramWidth = (int)this.ProgramWidth;
                handler.ProgramHeight = (int)this.ProgramHeight;
            }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        private void ItemsControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing for hover moves, or when the press was left to a toggle button so no
            // rectangle was made.
            if (e.LeftButton == MouseButtonState.Pressed && selectionRect != null)
            {
                Point currentPoint = e.GetPosition(itemsCanvas);
                // Taking the smaller coordinate lets the drag go in any direction: start (50,80)
                // and current (20,30) give x=20, y=30, width 30, height 50.
                double x = Math.Min(this.startPoint.X, currentPoint.X);
                double y = Math.Min(this.startPoint.Y, currentPoint.Y);

                double width = Math.Abs(currentPoint.X - startPoint.X);
                double height = Math.Abs(currentPoint.Y - startPoint.Y);

                // Clips at the canvas left edge while keeping the right edge in place: start x 40
                // and current x -10 give x=-10 and width 50, which becomes x=0 and width 40.
                if (x < 0)
                {
                    width = width + x;
                    x = 0;
                }

                if (y < 0)
                {
                    height = height + y;
                    y = 0;
                }

                Canvas.SetLeft(selectionRect, x);
                Canvas.SetTop(selectionRect, y);

                selectionRect.Width = width;
                selectionRect.Height = height;
                // Keeps keyboard focus on the list so Ctrl+A and Delete reach
                // ItemsControl_OnKeyDown.
                this.itemsControl.Focus();
            }
        }

        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        private void ItemsControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing first makes each new drag replace the previous selection instead of adding
            // to it.
            InitFileItemChecked();
            currentMousePosition = e.GetPosition(this);
            this.startPoint = e.GetPosition(this.itemsCanvas);
            // Stroke and fill come from the theme resources, so the rectangle follows the active
            // theme.
            selectionRect = new Rectangle()
            {
                Stroke = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor5"),
                StrokeThickness = 1,
                Fill = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor8"),
            };
            this.itemsCanvas.Children.Add(selectionRect);
            // Capture keeps MouseMove and MouseLeftButtonUp arriving even when the cursor leaves
            // the list during the drag.
            itemsControl.CaptureMouse();
        }

        //清除选中项
        private void InitFileItemChecked()
        {
            var viewModel = this.DataContext as MediaListControlViewModel;
            viewModel?.InitFileItemChecked();
        }

        /// <summary>
        /// 预览列表的鼠标左键按下
        /// </summary>
        private void ItemsControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the hit element; reaching the root without meeting a
            // MediumToggleImageButton means the press was on empty space or item content.
            var control = this.itemsControl;
            if (control == null)
            {
                return;
            }

            Point point = e.GetPosition(control);
            HitTestResult result = VisualTreeHelper.HitTest(control, point);

            DependencyObject dep = result.VisualHit;
            while (dep != null)
            {
                if (dep is Brireria.UI.Common.Component.Buttons.MediumToggleImageButton)
                {
                    break;
                }

                dep = VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
            {
                // Marking the event handled stops the item containers from also reacting, so the
                // selection start is called directly here.
                e.Handled = true;
                this.ItemsControl_MouseLeftButtonDown(sender, e);
            }
        }

        private void ItemsControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Guards against a release with no matching press, such as a click that went to a
            // toggle button.
            if (this.selectionRect == null)
            {
                return;
            }

            itemsControl.ReleaseMouseCapture();
            // 获取鼠标左键抬起时的坐标即结束坐标
            Point lastMousePosition = e.GetPosition(this);
            // The hit test must run before the rectangle is removed, because it reads the
            // rectangle's RenderSize and its transform to this control.
            UpdateCanvasAres(this.itemsControl, lastMousePosition);
            // ToList copies the children so removing them does not change the collection being
            // enumerated; every Rectangle on the canvas is removed, not only selectionRect.
            foreach (Rectangle rect in this.itemsCanvas.Children.OfType<Rectangle>().ToList())
            {
                this.itemsCanvas.Children.Remove(rect);
            }

            selectionRect = null;
        }

        /// <summary>
        /// The rectangle is shrunk by 10 on the left and right and 5 on the top and bottom, so an
        /// item must overlap past that margin to count: a 120 by 40 rectangle tests as
        /// (10,5,100,30). Each realized container's bounds and the shrunk box are both mapped into
        /// this control's coordinates before the intersection test.
        /// </summary>
        private void UpdateCanvasAres(ItemsControl control, Point lastMousePosition)
        {
            if (this.selectionRect == null)
            {
                return;
            }

            // 获取选框的边界
            int shrinkX = 10;
            // Math.Max keeps the size at zero rather than negative for rectangles smaller than the
            // margins, because Rect throws on a negative width or height.
            int shrinkY = 5;
            var selectionBounds = new Rect(
                shrinkX,
                shrinkY,
                Math.Max(0, this.selectionRect.RenderSize.Width - (shrinkX * 2)),
                Math.Max(0, this.selectionRect.RenderSize.Height - (shrinkY * 2)));

            List<AbsDragWidgetItem> selectedItems = new List<AbsDragWidgetItem>();

            // 遍历图元列表中的各个元素
            for (int i = 0; i < control.Items.Count; i++)
            {
                // 获取图元的边界
                UIElement uiElement = control.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;

                // ContainerFromIndex returns null for items without a generated container, so such
                // items are never selected by the rectangle.
                if (uiElement != null)
                {
                    Rect uiElementBounds =
                        uiElement.TransformToAncestor(this).TransformBounds(new Rect(0, 0, uiElement.RenderSize.Width, uiElement.RenderSize.Height));

                    // 检查选框与图元是否有交集
                    if (this.selectionRect.TransformToAncestor(this).TransformBounds(selectionBounds).IntersectsWith(uiElementBounds))
                    {
                        var item = control.Items[i];
                        if (item != null && item is AbsDragWidgetItem model)
                        {
                            selectedItems.Add(model);

                            // A press and release at exactly the same point is a click, so only
                            // the first intersecting item is kept and the loop stops.
                            if (lastMousePosition == this.currentMousePosition)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
            if (context != null)
            {
                // The list is passed even when empty, which happens when nothing met the shrunk
                // rectangle.
                context.SetFileItemValue(selectedItems);
            }
        }

        private void ItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the overlay canvas as tall as the list so the selection rectangle can reach
            // every row.
            this.itemsCanvas.Height = this.itemsControl.ActualHeight;
        }

        private void DeleteMedium_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menu))
            {
                return;
            }

            // The item under the context menu arrives as the menu's DataContext and is passed as
            // the delete command's parameter.
            var selectedFiles = menu.DataContext;
            if (selectedFiles != null)
            {
                MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
                context?.DeleteItemCommand.Execute(selectedFiles);
            }
        }

        /// <summary>
        /// 列表的全选和删除按键
        /// </summary>
        private void ItemsControl_OnKeyDown(object sender, KeyEventArgs e)
        {
            //全选
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Modifiers must be exactly Control, so Ctrl+Shift+A does not select all.
                MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
                if (context != null)
                {
                    context.SelectAll();
                }
            }

            //删除
            if (e.Key == Key.Delete)
            {
                MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
                // The view model decides what Delete removes; nothing happens if no view model is
                // set.
                context?.DeleteKey();
            }
        }

        private void MediaListControl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes the delegate added in the Loaded handler, so the message center stops
            // calling into an unloaded control.
            MessageCenter.Instance.Unsubscribe("RefreshMediaList", OnRefreshMediaListEvent);
        }

        private void OnRefreshMediaListEvent(object sender, MessageEventArgs e)
        {
            MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
            if (context != null)
            {
                // Same refresh as on load, run whenever any sender publishes "RefreshMediaList".
                context.OnRefreshList();
            }
        }

        /// <summary>
        /// 滚动到选中的素材,导入后
        /// </summary>
        public void ScrollToSelectedItem()
        {
            // Scrolls to the first checked item in MediaItems; returns quietly when there is no
            // view model, no list or no checked item.
            MediaListControlViewModel context = this.DataContext as MediaListControlViewModel;
            if (context == null || context.MediaItems == null)
            {
                return;
            }

            var selectedItem = context.MediaItems.FirstOrDefault(item => item.IsChecked);
            if (selectedItem == null)
            {
                return;
            }

            EnsureContainerGenerated(selectedItem);
        }

        private void EnsureContainerGenerated(
            DragWidgetItem<WidgetMediaStore> selectedItem)
        {
            // Right after an import the containers may not exist yet, so scrolling waits for the
            // generator to finish.
            if (this.itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ScrollToItemContainer(selectedItem);
            }
            else
            {
                // 如果容器还没有生成，添加一个事件处理程序来监听
                EventHandler onStatusChanged = null;
                onStatusChanged = (s, e) =>
                {
                    if (this.itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        // The handler removes itself before scrolling, so it runs once even if the
                        // status changes again later.
                        this.itemsControl.ItemContainerGenerator.StatusChanged -= onStatusChanged;
                        ScrollToItemContainer(selectedItem);
                    }
                };
                this.itemsControl.ItemContainerGenerator.StatusChanged += onStatusChanged;
            }
        }

        private void ScrollToItemContainer(DragWidgetItem<WidgetMediaStore> selectedItem)
        {
            FrameworkElement container =
                this.itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem) as
                    FrameworkElement;
            // No container means the item is not realized or not in the list, and no scroll
            // happens.
            if (container == null)
            {
                return;
            }

            // BringIntoView asks the enclosing ScrollViewer to scroll until the container is
            // visible.
            container.BringIntoView();
        }
    }
}
