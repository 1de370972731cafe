/*
 * Shows document items in an items control with a canvas overlay for drawing a rubber-band
 * selection rectangle, and lets the user select them with the mouse, delete them with Delete or a
 * context menu, and select all with Ctrl+A. The size and type dependency properties copy their
 * values into the TabItemDragHandler made in the constructor, but only while DragHandler is still
 * that type. On load it refreshes the view model's list, gives the view model the scroll callback
 * and subscribes to "RefreshDocumentList" messages, and unload removes that subscription. A
 * selection runs as press (start the rectangle), move (resize it) and release (hit-test the item
 * containers, pass them to the view model and remove the rectangle).
 */
using Base.MessageCenter;
using GongSolutions.Wpf.DragDrop;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.BottomTab;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DependencyObject = System.Windows.DependencyObject;
using ICommand = System.Windows.Input.ICommand;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using UserControl = System.Windows.Controls.UserControl;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace Brireria.UI.Program.View.BottomTab;

public partial class DocumentWidgetListControl : FileDragUserControl
{
    public static readonly DependencyProperty DragHandlerProperty =
        DependencyProperty.Register("DragHandler", typeof(IDragSource), typeof(DocumentWidgetListControl));

    public static readonly DependencyProperty DropHandlerProperty =
        DependencyProperty.Register("DropHandler", typeof(IDropTarget), typeof(DocumentWidgetListControl));

    public static readonly DependencyProperty ImportCommandProperty =
        DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(DocumentWidgetListControl),
            new FrameworkPropertyMetadata(null, null)
        );

    public static readonly DependencyProperty ImportClickTextProperty =
        DependencyProperty.Register("ImportClickText", typeof(string), typeof(DocumentWidgetListControl));

    public static readonly DependencyProperty ImportClickBeforeTextProperty =
        DependencyProperty.Register("ImportClickBeforeText", typeof(string), typeof(DocumentWidgetListControl));

    public static readonly DependencyProperty ImportClickAlterTextProperty =
        DependencyProperty.Register("ImportClickAlterText", typeof(string), typeof(DocumentWidgetListControl));

    /// <summary>
    /// Defaults to 100, and a change is truncated to int and copied into the drag handler.
    /// </summary>
    public static readonly DependencyProperty ProgramWidthProperty =
        DependencyProperty.Register("ProgramWidth", typeof(double), typeof(DocumentWidgetListControl),
            new PropertyMetadata((double)100, OnProgramWidthPropertyChanged));

    public static readonly DependencyProperty ProgramHeightProperty =
        DependencyProperty.Register("ProgramHeight", typeof(double), typeof(DocumentWidgetListControl),
            new PropertyMetadata((double)100, OnProgramHeightPropertyChanged));

    /// <summary>
    /// Defaults to ProgramType.Common, and a change is copied into the drag handler.
    /// </summary>
    public static readonly DependencyProperty ProgramTypeProperty =
        DependencyProperty.Register("ProgramType", typeof(ProgramType), typeof(DocumentWidgetListControl),
            new PropertyMetadata(ProgramType.Common, OnProgramTypePropertyChanged));

    /// <summary>
    /// Press position relative to this control. At release it is compared with the release position
    /// to tell a plain click from a drag.
    /// </summary>
    private Point currentMousePosition;
    /// <summary>
    /// Non-null only between a selection press and its release. MouseMove and MouseLeftButtonUp do
    /// nothing while it is null.
    /// </summary>
    private Rectangle? selectionRect;
    /// <summary>
    /// Press position in itemsCanvas coordinates, the fixed corner of the selection rectangle.
    /// </summary>
    private Point startPoint;

    public DocumentWidgetListControl()
    {
        InitializeComponent();
        // The width, height and type callbacks only forward values when DragHandler is a
        // TabItemDragHandler, so replacing it with another IDragSource stops that forwarding.
        DragHandler = new TabItemDragHandler();
    }

    public DocumentWidgetListControlViewModel? ViewModel => DataContext as DocumentWidgetListControlViewModel;


    public IDragSource DragHandler
    {
        get => GetValue(DragHandlerProperty) as IDragSource;
        set => SetValue(DragHandlerProperty, value);
    }

    public IDropTarget DropHandler
    {
        get => GetValue(DropHandlerProperty) as IDropTarget;
        set => SetValue(DropHandlerProperty, value);
    }

    public ICommand ImportCommand
    {
        get => GetValue(ImportCommandProperty) as ICommand;
        set => SetValue(ImportCommandProperty, value);
    }

    public string ImportClickText
    {
        get => (string)GetValue(ImportClickTextProperty);
        set => SetValue(ImportClickTextProperty, value);
    }

    public string ImportClickBeforeText
    {
        get => (string)GetValue(ImportClickBeforeTextProperty);
        set => SetValue(ImportClickBeforeTextProperty, value);
    }

    public string ImportClickAlterText
    {
        get => (string)GetValue(ImportClickAlterTextProperty);
        set => SetValue(ImportClickAlterTextProperty, value);
    }

    public double ProgramWidth
    {
        get => (double)GetValue(ProgramWidthProperty);
        set => SetValue(ProgramWidthProperty, value);
    }

    private static void OnProgramWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DocumentWidgetListControl control)
            return;

        if (control.DragHandler is not TabItemDragHandler handler)
            return;

        // The cast truncates, so 120.7 becomes 120.
        if (e.NewValue is double width) handler.ProgramWidth = (int)width;
    }

    private static void OnProgramHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DocumentWidgetListControl control)
            return;

        if (control.DragHandler is not TabItemDragHandler handler)
            return;

        if (e.NewValue is double height) handler.ProgramHeight = (int)height;
    }

    public double ProgramHeight
    {
        get => (double)GetValue(ProgramHeightProperty);
        set => SetValue(ProgramHeightProperty, value);
    }


    private void DocumentWidgetListControl_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (ViewModel != null)
        {
            // The callback is handed over so the view model can ask this view to scroll to its
            // first checked item.
            ViewModel.OnRefreshList();
            ViewModel.OnScrollToSelectedItem = ScrollToSelectedItem;
        }

        MessageCenter.Instance.Subscribe("RefreshDocumentList", OnRefreshDocumentListEvent);
    }


    private void DocumentWidgetListControl_OnUnloaded(object sender, RoutedEventArgs e)
    {
        MessageCenter.Instance.Unsubscribe("RefreshDocumentList", OnRefreshDocumentListEvent);
    }

    /// <summary>
    /// WPF property callbacks run only when a value changes, so a bound value equal to the default
    /// 100 never reaches the handler. This method pushes the current values explicitly.
    /// </summary>
    public void UpdateProgramSize()
    {
        if (DragHandler is not TabItemDragHandler handler)
            return;

        handler.ProgramWidth = (int)ProgramWidth;
        handler.ProgramHeight = (int)ProgramHeight;
    }

    #region 文件的范围选择操作

    /// <summary>
    /// Normalizes the rectangle so it works in any drag direction. Start (50,40) and current
    /// (20,60) give x=20, y=40, w=30, h=20. A negative corner is clipped at the canvas edge: start
    /// (50,40) and current (-10,60) give x=-10, w=60, which become x=0, w=50.
    /// </summary>
    private void ItemsControl_MouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed || selectionRect == null)
            return;

        var currentPoint = e.GetPosition(itemsCanvas);

        var x = Math.Min(startPoint.X, currentPoint.X);
        var y = Math.Min(startPoint.Y, currentPoint.Y);
        var width = Math.Abs(currentPoint.X - startPoint.X);
        var height = Math.Abs(currentPoint.Y - startPoint.Y);

        if (x < 0)
        {
            width += x;
            x = 0;
        }

        if (y < 0)
        {
            height += y;
            y = 0;
        }

        Canvas.SetLeft(selectionRect, x);
        Canvas.SetTop(selectionRect, y);
        selectionRect.Width = width;
        selectionRect.Height = height;

        // Focus moves to itemsControl so that its KeyDown handler receives Delete and Ctrl+A after
        // a selection.
        itemsControl.Focus();
    }

    private void ItemsControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A press directly on this control, the canvas or the grid does not start a selection.
        if (e.OriginalSource == this || e.OriginalSource == itemsCanvas || e.OriginalSource == grid)
            return;

        // Clears the existing checked state before the new selection is built.
        InitFileItemChecked();

        currentMousePosition = e.GetPosition(this);
        startPoint = e.GetPosition(itemsCanvas);

        selectionRect = new Rectangle
        {
            Stroke = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor5", null),
            StrokeThickness = 1,
            Fill = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor8", null)
        };
        itemsCanvas.Children.Add(selectionRect);
        // The mouse is captured so moves and the release still reach itemsControl when the pointer
        // leaves it.
        itemsControl.CaptureMouse();
    }

    private void InitFileItemChecked()
    {
        ViewModel?.InitFileItemChecked();
    }

    /// <summary>
    /// Hit-tests the point and walks up the visual tree looking for a DocumentToggleImageButton.
    /// Presses on such a button are left to the button. Any other press is marked handled and
    /// starts a range selection.
    /// </summary>
    private void ItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.Source is DocumentWidgetListControl)
            return;

        if (itemsControl == null)
            return;


        var pt = e.GetPosition(itemsControl);
        var result = VisualTreeHelper.HitTest(itemsControl, pt);

        var element = result.VisualHit;
        while (element != null && element is not DocumentToggleImageButton)
            element = VisualTreeHelper.GetParent(element);

        if (element == null)
        {
            e.Handled = true; //事件不继续向下传递
            ItemsControl_MouseLeftButtonDown(sender, e);
        }
    }

    /// <summary>
    /// Hit-tests the items against the rectangle, then removes every Rectangle child of the canvas
    /// and clears selectionRect, which ends the selection.
    /// </summary>
    private void ItemsControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (selectionRect == null)
            return;

        itemsControl.ReleaseMouseCapture();

        var lastMousePosition = e.GetPosition(this);
        UpdateCanvasAres(itemsControl, lastMousePosition);

        var toRemove = itemsCanvas.Children.OfType<Rectangle>().ToList();
        foreach (var child in toRemove) itemsCanvas.Children.Remove(child);

        selectionRect = null;
    }


    /// <summary>
    /// Shrinks the selection 10 px on each side horizontally and 5 px vertically, so a 100x40
    /// rectangle tests as (10,5,80,30), and Math.Max keeps the size from going negative. Each item
    /// container is mapped into this control's coordinates and tested for intersection. Items whose
    /// container has not been generated are skipped. The resulting list, which may be empty,
    /// replaces the view model's selection.
    /// </summary>
    private void UpdateCanvasAres(ItemsControl control, Point lastMousePosition)
    {
        if (selectionRect == null)
            return;

        var topOffset = 10;
        var bottomOffset = 5;

        var rectBounds = new Rect(
            topOffset,
            bottomOffset,
            Math.Max(0, selectionRect.RenderSize.Width - topOffset * 2),
            Math.Max(0, selectionRect.RenderSize.Height - bottomOffset * 2));

        var selectedItems = new List<AbsDragWidgetItem>();

        for (var i = 0; i < control.Items.Count; i++)
        {
            if (control.ItemContainerGenerator.ContainerFromIndex(i) is not UIElement container)
                continue;

            var containerBounds = container.TransformToAncestor(this).TransformBounds(new Rect(0, 0,
                container.RenderSize.Width,
                container.RenderSize.Height));

            var sa = selectionRect.TransformToAncestor(this);

            if (sa.TransformBounds(rectBounds).IntersectsWith(containerBounds))
            {
                var item = control.Items[i];

                if (item != null)
                    if (item is AbsDragWidgetItem absDragWidgetItem)
                    {
                        selectedItems.Add(absDragWidgetItem);

                        // On a click without a drag (release position equals press position), only
                        // the first intersecting item is selected.
                        if (lastMousePosition == currentMousePosition)
                            break;
                    }
            }
        }

        ViewModel?.SetFileItemValue(selectedItems);
    }

    #endregion

    private void OnRefreshDocumentListEvent(object sender, MessageEventArgs e)
    {
        ViewModel?.OnRefreshList();
    }

    private void ItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Keeps the overlay canvas as tall as the list, so the selection rectangle can cover all
        // of the items.
        itemsCanvas.Height = itemsControl.ActualHeight;
    }

    private void DeleteDocument_Click(object sender, RoutedEventArgs e)
    {
        //删除选中文件
        if (sender is not MenuItem menuItem)
            return;

        // The menu item's DataContext is the item the context menu was opened on, and it is passed
        // to the delete command.
        var data = menuItem.DataContext;
        if (data != null)
            ViewModel?.DeleteItemCommand.Execute(data);
    }

    private void ItemsControl_OnKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Delete:
                ViewModel?.DeleteKey();

                break;
            case Key.A:
                // Control must be the only modifier held, so Ctrl+Shift+A does nothing.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    ViewModel?.SelectAll();

                break;
        }
    }

    /// <summary>
    /// Scrolls to the first item with IsChecked set. It returns without doing anything if there is
    /// no view model, no list or no checked item.
    /// </summary>
    public void ScrollToSelectedItem()
    {
        if (DataContext is not DocumentWidgetListControlViewModel viewModel)
            return;

        if (viewModel.DocumentItems == null)
            return;

        var selectedItem = viewModel.DocumentItems.FirstOrDefault(item => item.IsChecked);

        if (selectedItem == null)
            return;

        EnsureContainerGenerated(selectedItem);
    }

    /// <summary>
    /// If the item containers are not generated yet, it adds a StatusChanged handler that detaches
    /// itself once generation completes and then scrolls. The variable is declared as null first so
    /// the lambda can refer to itself.
    /// </summary>
    private void EnsureContainerGenerated(DragWidgetItem<WidgetMediaStore> selectedItem)
    {
        if (itemsControl.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
        {
            EventHandler? statusChangedHandler = null;
            statusChangedHandler = (s, e) =>
            {
                if (itemsControl.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    itemsControl.ItemContainerGenerator.StatusChanged -= statusChangedHandler;
                    ScrollToItemContainer(selectedItem);
                }
            };
            itemsControl.ItemContainerGenerator.StatusChanged += statusChangedHandler;
            return;
        }

        ScrollToItemContainer(selectedItem);
    }


    /// <summary>
    /// ContainerFromItem returns null for an item that has no container, and in that case nothing
    /// is scrolled.
    /// </summary>
    private void ScrollToItemContainer(DragWidgetItem<WidgetMediaStore> selectedItem)
    {
        (itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement)?.BringIntoView();
    }

    public ProgramType ProgramType
    {
        get => (ProgramType)GetValue(ProgramTypeProperty);
        set => SetValue(ProgramTypeProperty, value);
    }

    private static void OnProgramTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DocumentWidgetListControl control)
            return;

        if (control.DragHandler is not TabItemDragHandler handler)
            return;

        if (e.NewValue is ProgramType programType) handler.ProgramType = programType;
    }
}
