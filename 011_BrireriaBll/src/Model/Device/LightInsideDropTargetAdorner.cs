/*
 * Marks a drop into the hovered item in the light theme by drawing a rounded rectangle over it,
 * filled with a faint blue brush and outlined with the inherited Pen. A tree item with visual
 * children is framed at its own height, across the width of the union of its visible descendants
 * and its own rect. Other items, or a tree item that yields an empty rectangle, are framed by
 * their visible descendant bounds.
 */
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.Bll.Model.Device;

/// <summary>
/// 浅色主题下，用于范围内的Drop内部适配器类型
/// </summary>
public class LightInsideDropTargetAdorner : DropTargetAdorner
{
    /// <summary>
    /// 初始化一个<see cref="LightInsideDropTargetAdorner"/>类型的实例
    /// </summary> 
    /// <param name="adornedElement">装饰器将装饰的元素</param>
    /// <param name="dropInfo">放置点的基本信息</param>
    public LightInsideDropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    /// <summary>
    /// <see cref="Adorner"/>的渲染事件处理<br />
    /// 提供一个呈现信息到这个元素的偏移
    /// </summary>
    /// <param name="drawingContext">绘制上下文</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        UIElement element = DropInfo.VisualTargetItem;

        if (element == null)
        {
            // With no item under the pointer, nothing is drawn.
            return;
        }

        // 如果我们在树视图中，那么一切都是不同的--
        // 可视的ItemControl外容器与视觉后代
        // 目标信息包含在其中。
        Rect bounds = Rect.Empty;

        if (element is TreeViewItem t && VisualTreeHelper.GetChildrenCount(t) > 0)
        {
            // 如果树视图项未展开，则尺寸为0 x 0-这不是
            // 这正是我们想要的，所以我们必须参考它绑定到的控件。
            // 树视图项标题。
            Rect visualDescendantBounds = t.GetVisibleDescendantBounds();
            Point translatePoint = t.TranslatePoint(new Point(), AdornedElement);
            Rect descendantBounds = new Rect(translatePoint, t.RenderSize);

            visualDescendantBounds.Union(descendantBounds);

            translatePoint.Offset(1, 0);
            // Example: an item at (10, 20) in adorner coordinates with a union width of 200 gives
            // a rectangle from X 11 that is 188 wide and as tall as the item.
            bounds = new Rect(translatePoint, new Size(visualDescendantBounds.Width - translatePoint.X - 1, t.ActualHeight));
        }

        // This covers non-tree items and an empty tree result, using the visible descendant bounds
        // translated into adorner coordinates.
        if (bounds.IsEmpty)
        {
            Rect renderBounds = element.GetVisibleDescendantBounds();
            Point translatePoint = element.TranslatePoint(renderBounds.Location, AdornedElement);
            bounds = new Rect(translatePoint, renderBounds.Size);
        }

        // The rectangle has a corner radius of 2 on both axes.
        drawingContext.DrawRoundedRectangle(Background, Pen, bounds, 2, 2);
    }

    /// <summary>
    /// 背景画笔
    /// </summary>
    public Brush Background
    {
        // The default fill is blue at alpha 20 of 255, a light tint over the item.
        get; set;
    } = new SolidColorBrush(Color.FromArgb(20, 0, 90, 216));
}
