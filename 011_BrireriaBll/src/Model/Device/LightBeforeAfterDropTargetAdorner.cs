/*
 * Draws the light-theme insertion marker for a GongSolutions drop target, using the inherited Pen:
 * a line across the slot where dragged data would land, with inward-pointing filled triangles at
 * both ends. OnRender resolves the owning items control, takes the container at the clamped insert
 * index or falls back to the owner, and moves the line to the container's far edge for end-of-list
 * or end-of-group inserts. It then clips the line to a scrollable viewport and draws the triangles
 * through DrawTriangle, which uses one static frozen geometry built in the static constructor.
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
/// 浅色主题下，其它程序在拖动项时，所有列表项之间绘制插入符
/// </summary>
public class LightBeforeAfterDropTargetAdorner : DropTargetAdorner
{
    /// <summary>
    /// 初始化一个<see cref="LightBeforeAfterDropTargetAdorner"/>类型的实例
    /// </summary>
    /// <param name="adornedElement">装饰器将装饰的元素</param>
    /// <param name="dropInfo">拖动放置的InOut目标信息</param>
    public LightBeforeAfterDropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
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
            // A target that is not an items control gets no marker.
            return;
        }

        UIElement targetItem = dropInfo.VisualTargetItem;
        // The generating control of the hovered container is used when there is one, so nested
        // levels such as tree children use their own item count and containers.
        ItemsControl owner = targetItem == null ? itemsControl : ItemsControl.ItemsControlFromItemContainer(targetItem);

        if (owner == null)
        {
            // Without an owning control there is nothing to measure, so nothing is drawn.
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

        // Only inserts after an item in a bottom-level group take the group path; other positions
        // keep the plain index.
        if (group != null && group.IsBottomLevel && dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
        {
            // This marks whether the target is its group's last member, which makes the line go
            // below it instead of above the next item.
            lastGroupItem = group.Items.IndexOf(dropInfo.TargetItem) == group.ItemCount - 1;

            // Example: with 6 items and a group ending at item 2, InsertIndex 3 gives index 2, and
            // the line later moves to the bottom of container 2. An insert at the very end is left
            // as is, because the clamp already chose the last item.
            if (lastGroupItem && dropInfo.InsertIndex != itemCount)
            {
                // 将last group item渲染为倒数第二个，这样渲染看起来似乎在整个组之后。
                --index;
            }
        }

        // The container may not exist, and the owner replaces it only when
        // ShowAlwaysDropTargetAdorner is set on the owner.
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

        // With no element there is no place for the line, so the marker is skipped.
        if (element == null)
        {
            return;
        }


        // 记录有效域和分隔符上下笔画边距的范围变化。
        Rect bounds = new Rect(element.TranslatePoint(new Point(), AdornedElement), element.RenderSize);

        // 分隔符起点和角度。
        Point p1, p2;
        // The angle stays 0 for a horizontal line and becomes 90 in the horizontal-layout branch
        // to turn the triangles.
        double angle = 0d;

        // 在后续的帮助下确定元素的可见范围。
        // 如果需要的话，无论目标是什么ScrollViewer。
        double maxX = double.MaxValue;
        double maxY = double.MaxValue;

        // The limits become the viewport size only along an axis that can scroll; otherwise they
        // stay at double.MaxValue.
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
                // The line moves to the container's bottom edge; for example, Y 40 plus a height
                // of 20 puts it at Y 60.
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

                    // For an empty list, the line is pushed down one pen width, after any header
                    // height, to stay inside the top edge.
                    bounds.Y += Pen.Thickness;
                }
            }

            // 绘制水平->--------<

            // 确保宽度不会超出ScrollViewer容器边界。
            double maxAdornerPos = Math.Min(bounds.Right, maxX);
            // A negative X, from content scrolled left, is clamped to 0.
            double minAdornerPos = bounds.X < 0 ? 0 : bounds.X;

            p1 = new Point(minAdornerPos, bounds.Y);
            p2 = new Point(maxAdornerPos, bounds.Y);
        }
        else
        {
            // 水平，绘制垂直线。
            if (dropInfo.InsertIndex == itemCount)
            {
                // With items, the line moves from the container's left edge to its right edge.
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

            // The end triangles turn 90 and 270 degrees, pointing down from the top and up from
            // the bottom.
            angle = 90;
        }

        drawingContext.DrawLine(Pen, p1, p2);

        DrawTriangle(drawingContext, p1, angle);
        // This end uses an extra 180 degrees so both triangles point toward each other.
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
        // The rotation is pushed after the translation, so it applies first: the triangle turns
        // around its base midpoint, then moves to origin. Both Pops restore the context in reverse
        // order.
        drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
        drawingContext.PushTransform(new RotateTransform(rotation));
        // The triangle takes the line's brush with no outline.
        drawingContext.DrawGeometry(Pen.Brush, null, m_Triangle);
        drawingContext.Pop();
        drawingContext.Pop();
    }

    /// <summary>
    /// 浅色边缘三角形
    /// </summary>
    private static readonly PathGeometry m_Triangle;

    static LightBeforeAfterDropTargetAdorner()
    {
        // The segments are unstroked, and the open figure is filled as if closed: the tip is at
        // (5,0) and the base runs from (0,-5) to (0,5).
        LineSegment line1 = new LineSegment(new Point(0, -5), false);
        line1.Freeze();
        LineSegment line2 = new LineSegment(new Point(0, 5), false);
        line2.Freeze();
        PathFigure figure = new PathFigure { StartPoint = new Point(5, 0) };
        figure.Segments.Add(line1);
        figure.Segments.Add(line2);
        figure.Freeze();
        m_Triangle = new PathGeometry();
        m_Triangle.Figures.Add(figure);
        // The frozen geometry is read-only and shared by all instances.
        m_Triangle.Freeze();
    }
}
