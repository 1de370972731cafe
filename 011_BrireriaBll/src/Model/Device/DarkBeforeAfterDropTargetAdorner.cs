/*
 * Draws the insertion marker for a GongSolutions drop target. The marker is a dark line across the
 * slot where dragged data would be inserted, with a small filled triangle at each end pointing
 * inward. OnRender finds the items control that owns the hovered item and takes the item container
 * at the clamped insert index, or the owner itself as a fallback. When the insert is at the end,
 * or after the last item of a bottom-level group, it moves the line to that container's far edge.
 * It then clips the line to the scroll viewport and calls DrawTriangle at both ends. The static
 * constructor builds the triangle geometry once, and every instance shares it.
 */
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.Bll.Model.Device;

/// <summary>
/// 其它程序在拖动项时，所有列表项之间绘制插入符
/// </summary>
public class DarkBeforeAfterDropTargetAdorner : DropTargetAdorner
{
    /// <summary>
    /// 初始化一个<see cref="DarkBeforeAfterDropTargetAdorner"/>类型的实例
    /// </summary>
    /// <param name="adornedElement">装饰器将装饰的元素</param>
    /// <param name="dropInfo">拖动放置的InOut目标信息</param>
    public DarkBeforeAfterDropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    /// <summary>
    /// <see cref="Adorner"/>的渲染事件处理<br />
    /// 提供一个呈现信息到这个元素的偏移
    /// </summary>
    /// <param name="drawingContext">绘制上下文</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        IDropInfo dropInfo = DropInfo;

        // 一些基本功能检查。
        if (dropInfo.VisualTarget is not ItemsControl itemsControl)
        {
            // Only items controls get a marker; any other visual target draws nothing.
            return;
        }

        UIElement targetItem = dropInfo.VisualTargetItem;
        // When an item is under the pointer, the control that generated its container is used, so
        // for a nested tree item that is its parent item and not the whole tree, and the count and
        // containers below refer to that level.
        ItemsControl owner = targetItem == null ? itemsControl : ItemsControl.ItemsControlFromItemContainer(targetItem);

        if (owner == null)
        {
            // A container with no generating control leaves nothing to measure, so nothing is
            // drawn.
            return;
        }

        // 无论owner获得什么样的项目源，都需要处理分组。
        int itemCount = owner.Items.Count;

        // 限制插入索引在项目计数范围内，用于渲染。
        int index = Math.Min(dropInfo.InsertIndex, itemCount - 1);

        // 任何分组标志。
        bool lastGroupItem = false;

        // 目标元素是组的一部分，最后一项总是特殊的。
        CollectionViewGroup group = dropInfo.TargetGroup;

        // The group special case applies only to bottom-level groups with an insert after the
        // target item; before-item inserts and nested groups keep the plain index.
        if (group != null &&
            group.IsBottomLevel &&
            dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
        {
            // True when the target item is the last member of its group, in which case the line
            // goes below that item rather than above the next one.
            lastGroupItem = group.Items.IndexOf(dropInfo.TargetItem) == group.ItemCount - 1;

            // Example: a group ends at item 2, and an insert after it gives InsertIndex 3 of 6
            // items, so index 3 becomes 2 and the line is later placed at the bottom of container
            // 2. When InsertIndex equals the item count, the index is already clamped to the last
            // item and is not decremented.
            if (lastGroupItem && dropInfo.InsertIndex != itemCount)
            {
                // 将last group item渲染为倒数第二个，这样渲染看起来似乎在整个组之后。
                --index;
            }
        }

        // This can yield no container; the owner is used in its place only when the
        // ShowAlwaysDropTargetAdorner attached property is set on it.
        UIElement element = (UIElement)owner.ItemContainerGenerator.ContainerFromIndex(index);
        // 通常会处理这种情况，但麻烦的是，
        // IItemContainerGenerator没有检测到某些集合类型(如ObservableCollection)在ListView通过数据绑定
        // 与WPFs树视图相同的问题(参见下面的评论)
        // 为了解决这个问题，我们尝试了显动态生成项目容器，如果我们不能找到确切的容器...
        if (element == null
            && GongSolutions.Wpf.DragDrop.DragDrop.GetShowAlwaysDropTargetAdorner(owner))
        {
            // 要显示的项目容器不能被生成(尚未生成)，所以我们使用目标容器，因为完全放在它下面被认为是上面的
            // 奇怪的是，如果我们将输出位置设置为ListView的外部容器，元素不为空。
            //
            // 别管我，但我有过每一个空项容器的经历
            // - WPF在为在错误时间创建的列表项生成项目容器时很糟糕(例如，类似于
            //   Dispatcher.CurrentDispatcher.BeginInvoke(() => SomeCollection.Add(someItem))
            //   或类似于BackgroundWorker后面填充集合的东西)

            // 如果我们最终得到一个空的元素，我们可以考虑进一步的解决方法来确保这个正常工作—

            element = owner;
        }

        // With still no element there is no position to draw at, so the marker is skipped.
        if (element == null)
        {
            return;
        }


        // 记录有效域和分隔符上下笔画边距的范围变化。
        Rect bounds = new Rect(element.TranslatePoint(new Point(), AdornedElement), element.RenderSize);

        // 分隔符起点和角度。
        Point p1, p2;
        // An angle of 0 keeps the end triangles along a horizontal line; the horizontal-layout
        // branch sets 90 for a vertical line.
        double angle = 0d;

        // 在后续的帮助下确定元素的可见范围。
        // 如果需要的话，无论目标是什么ScrollViewer。
        double maxX = double.MaxValue;
        double maxY = double.MaxValue;

        // The line is limited to the viewport size only in a direction that can actually scroll;
        // otherwise the limits stay at double.MaxValue and the item bounds decide.
        if (dropInfo.TargetScrollViewer != null)
        {
            if (dropInfo.TargetScrollViewer.ScrollableWidth != 0)
            {
                maxX = dropInfo.TargetScrollViewer.ViewportWidth;
            }

            if (dropInfo.TargetScrollViewer.ScrollableHeight != 0)
            {
                maxY = dropInfo.TargetScrollViewer.ViewportHeight;
            }
        }

        if (dropInfo.VisualTargetOrientation == Orientation.Vertical)
        {
            // 垂直，绘制水平线。
            if (dropInfo.InsertIndex == itemCount || lastGroupItem)
            {
                // With items present, the line moves from the container's top edge to its bottom
                // edge. For example, a container at Y 40 with height 20 gives a line at Y 60,
                // below that item.
                if (itemCount > 0)
                {
                    // 移动到上述任何项目的最后一个项目。

                    // Y位置现在显示了选项的最后一个项目，因此我们需要显示在该项目上方。
                    bounds.Y += element.RenderSize.Height;
                }
                else
                {
                    // 插入到空列表。
                    // 尝试修复列表视图和数据网格。

                    if (itemsControl is ListView { View: GridView } &&
                        itemsControl.GetVisualDescendent<GridViewHeaderRowPresenter>() is { } headerRow)
                    {
                        // item Control现在在header row控件下面
                        bounds.Y += headerRow.RenderSize.Height;
                    }
                    else if (itemsControl is DataGrid &&
                        itemsControl.GetVisualDescendent<DataGridColumnHeadersPresenter>() is { } header)
                    {
                        bounds.Y += header.RenderSize.Height;
                    }

                    // This shifts the line down one pen width, after any header height added
                    // above, so it sits inside the top of the empty list.
                    bounds.Y += Pen.Thickness;
                }
            }

            // 绘制水平->--------<

            // 确保宽度不会超出ScrollViewer容器边界。
            double maxAdornerPos = Math.Min(bounds.Right, maxX);
            // A negative X, from an item scrolled partly out to the left, is clamped to 0 so the
            // line starts at the visible edge.
            double minAdornerPos = bounds.X < 0 ? 0 : bounds.X;

            p1 = new Point(minAdornerPos, bounds.Y);
            p2 = new Point(maxAdornerPos, bounds.Y);
        }
        else
        {
            // 水平，绘制垂直线。
            if (dropInfo.InsertIndex == itemCount)
            {
                if (itemCount > 0)
                {
                    // 移动到上述任何项目的最后一个项目。
                    bounds.X += element.RenderSize.Width;
                }
                else
                {
                    bounds.X += Pen.Thickness;
                }
            }

            // 确保高度不超出ScrollViewer容器的视场。
            double minY = bounds.Y < 0 ? 0 : bounds.Y;
            double maxY2 = Math.Min(bounds.Bottom, maxY);

            p1 = new Point(bounds.X, minY);
            p2 = new Point(bounds.X, maxY2);

            // For a vertical line the end triangles turn by 90 and 270 degrees, so they point down
            // from the top end and up from the bottom end.
            angle = 90;
        }

        drawingContext.DrawLine(Pen, p1, p2);

        // The start triangle points toward the far end, and the end triangle, turned a further 180
        // degrees, points back, which gives the ->---< shape.
        DrawTriangle(drawingContext, p1, angle);
        DrawTriangle(drawingContext, p2, 180 + angle);
    }

    /// <summary>
    /// 绘制边缘三角形
    /// </summary>
    /// <param name="drawingContext">要使用的DrawingContext</param>
    /// <param name="origin">原始地址</param>
    /// <param name="rotation">旋转度</param>
    private void DrawTriangle(DrawingContext drawingContext, Point origin, double rotation)
    {
        // The rotation is pushed after the translation, so it applies to the geometry first: the
        // triangle turns around the middle of its base and is then moved to origin. The two Pops
        // undo both pushes so later drawing is unaffected.
        drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
        drawingContext.PushTransform(new RotateTransform(rotation));
        // The triangle is filled with the pen's brush and has no outline, so it matches the line
        // colour.
        drawingContext.DrawGeometry(Pen.Brush, null, m_Triangle);
        drawingContext.Pop();
        drawingContext.Pop();
    }

    /// <summary>
    /// 笔
    /// </summary>
    public Pen Pen { get; set; } = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)), 2);

    /// <summary>
    /// Shared frozen geometry: a triangle with its tip at (5,0) and its base from (0,-5) to (0,5),
    /// pointing along +X from the origin.
    /// </summary>
    private static readonly PathGeometry m_Triangle;

    static DarkBeforeAfterDropTargetAdorner()
    {
        // The segments are not stroked because only the fill is drawn; the open figure is still
        // filled as if closed.
        LineSegment line1 = new LineSegment(new Point(0, -5), false);
        line1.Freeze();
        LineSegment line2 = new LineSegment(new Point(0, 5), false);
        line2.Freeze();
        PathFigure figure = new PathFigure() { StartPoint = new Point(5, 0) };
        figure.Segments.Add(line1);
        figure.Segments.Add(line2);
        figure.Freeze();
        m_Triangle = new PathGeometry();
        m_Triangle.Figures.Add(figure);
        // Freezing makes the geometry read-only, so the one static instance can be used by every
        // adorner.
        m_Triangle.Freeze();
    }
}
