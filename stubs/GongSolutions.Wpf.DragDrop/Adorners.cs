// Stand-in for GongSolutions.Wpf.DragDrop: only the members this program calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Base of the adorners drawn on a drop target during a drag; the type to draw is chosen by the
    /// drop handler through <see cref="IDropInfo.DropTargetAdorner"/>.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
            AllowDrop = false;
            SnapsToDevicePixels = true;
        }

        public IDropInfo DropInfo { get; internal set; }

        public Pen Pen { get; set; } = new Pen(new SolidColorBrush(Color.FromRgb(0, 120, 215)), 2);

        internal void Detach()
        {
            AdornerLayer.GetAdornerLayer(AdornedElement)?.Remove(this);
        }
    }

    /// <summary>The adorner types a drop handler can choose.</summary>
    public static class DropTargetAdorners
    {
        /// <summary>A line where the items will be inserted.</summary>
        public static Type Insert { get; } = typeof(DropTargetInsertionAdorner);

        /// <summary>A frame around the target that shows its <see cref="DropHintState"/>.</summary>
        public static Type Hint { get; } = typeof(DropTargetHintAdorner);
    }

    /// <summary>Draws a line before or after the target item, or after the last item.</summary>
    internal class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement, IDropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var item = DropInfo.VisualTargetItem;
            var bounds = item != null
                ? new Rect(item.TranslatePoint(new Point(), AdornedElement), item.RenderSize)
                : new Rect(AdornedElement.RenderSize);
            var after = item != null && DropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem);
            if (DropInfo.VisualTargetOrientation == Orientation.Vertical)
            {
                var y = after ? bounds.Bottom : bounds.Top;
                drawingContext.DrawLine(Pen, new Point(bounds.Left, y), new Point(bounds.Right, y));
            }
            else
            {
                var x = after ? bounds.Right : bounds.Left;
                drawingContext.DrawLine(Pen, new Point(x, bounds.Top), new Point(x, bounds.Bottom));
            }
        }
    }

    /// <summary>Frames the target, in red when the drop is refused.</summary>
    internal class DropTargetHintAdorner : DropTargetAdorner
    {
        public DropTargetHintAdorner(UIElement adornedElement, IDropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (DropInfo.DropTargetHintState == DropHintState.None)
            {
                return;
            }
            var pen = DropInfo.DropTargetHintState == DropHintState.Error ? new Pen(Brushes.Red, Pen.Thickness) : Pen;
            drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
        }
    }
}
