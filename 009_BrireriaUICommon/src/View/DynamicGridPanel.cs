/*
 * Tiles the child elements into fixed layouts chosen by how many children there are, for counts
 * two through nine. Measuring does not measure the children; it reports the whole available size.
 * Arranging passes each child, with its index, the child count and the final size, to SetRect,
 * which computes its rectangle from halves, thirds or quarters of the final width and height. With
 * one child, or more than nine, every child gets the full area at the origin, so the children
 * stack on top of each other.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// Placement depends only on a child's position in InternalChildren; in every layout index 0
    /// sits at the top-left corner, at (0,0).
    /// </summary>
    public class DynamicGridPanel : Panel
    {
        /// <summary>
        /// The size returned here ignores the children's desired sizes, so the parent decides how
        /// large the panel is.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // With children the panel claims all available space; an infinite dimension is reported
            // as 0.
            if (InternalChildren.Count == 0)
            {
                // An empty panel asks for no room, so it collapses in an auto-sized parent.
                return new Size(0, 0); // 如果没有子元素，返回 0 的尺寸
            }
            // Example: inside a host that allows infinite height at width 1200, the panel reports
            // 1200 by 0.
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height); // 如果有子元素，返回可用尺寸
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            // With no children there is nothing to place; the size the parent offered is accepted
            // unchanged.
            if (InternalChildren.Count == 0)
            {
                return finalSize; // 如果没有子元素，返回原始尺寸
            }
            // Every arrange pass recomputes each rectangle from finalSize, so resizing the panel
            // re-tiles all children proportionally.
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                SetRect(i, child, InternalChildren.Count, finalSize.Width, finalSize.Height);
            }
            return finalSize;
        }
        /// <summary>
        /// Starts from the full area at the origin, then, per child count, sets the common tile
        /// size and overrides position and width for each index. Any count or index the switch does
        /// not handle keeps the full-area defaults.
        /// </summary>
        private static void SetRect(int index, UIElement uIElement, int count, double width, double height)
        {
            double x = 0;
            double y = 0;
            double realWidth = width;
            double realHeight = height;
            switch (count)
            {
                //两行一列
                case 2:
                    // Two children form two full-width stripes; at 800 by 600 they are
                    // (0,0,800,300) and (0,300,800,300).
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            break;
                        case 1:
                            y = height / 2;
                            break;
                    }
                    break;
                //一行两列+1
                case 3:
                    // Three children form one full-width top tile over two half-width tiles; at
                    // 800 by 600 they are (0,0,800,300), (0,300,400,300) and (400,300,400,300).
                    realWidth = width / 2;
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            realWidth = width;
                            break;
                        case 1:
                            y = height / 2;
                            break;
                        case 2:
                            x = width / 2;
                            y = height / 2;
                            break;
                    }
                    break;
                //一行两列+2
                case 4:
                    // Four children form a two-by-two grid of quarter-area tiles.
                    realWidth = width / 2;
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            break;
                        case 1:
                            x = width / 2;
                            break;
                        case 2:
                            y = height / 2;
                            break;
                        case 3:
                            x = width / 2;
                            y = height / 2;
                            break;
                    }
                    break;
                //一行三列
                case 5:
                    // Five children form two half-width tiles on top and three third-width tiles
                    // below; at width 900 the top tiles start at x 0 and 450 and are 450 wide, and
                    // the bottom tiles start at 0, 300 and 600 and are 300 wide.
                    realWidth = width / 3; 
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            realWidth = width / 2;
                            break;
                        case 1:
                            x = width / 2;
                            realWidth = width / 2;
                            break;
                        case 2:
                            y = height / 2;
                            break;
                        case 3:
                            x = width / 3;
                            y = height / 2;
                            break;
                        case 4:
                            x = width / 3 * 2;
                            y = height / 2;
                            break;
                    }
                    break;
                case 6:
                    // Six children form a three-by-two grid; x is taken as a multiple of the tile
                    // width already computed.
                    realWidth = width / 3;
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            break;
                        case 1:
                            x = realWidth;
                            break;
                        case 2:
                            x = realWidth * 2;
                            break;
                        case 3:
                            y = height / 2;
                            break;
                        case 4:
                            x = realWidth;
                            y = height / 2;
                            break;
                        case 5:
                            x = realWidth * 2;
                            y = height / 2;
                            break;
                    }
                    break;
                //一行四列+1
                case 7:
                    // Seven children form three third-width tiles on top and four quarter-width
                    // tiles below; at width 1200 the top row starts at x 0, 400 and 800, and the
                    // bottom row starts at 0, 300, 600 and 900.
                    realWidth = width / 4;
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            realWidth = width / 3;
                            break;
                        case 1:
                            x = width / 3;
                            realWidth = width / 3;
                            break;
                        case 2:
                            x = width / 3 * 2;
                            realWidth = width / 3;
                            break;
                        case 3:
                            y = height / 2;
                            break;
                        case 4:
                            x = width / 4;
                            y = height / 2;
                            break;
                        case 5:
                            x = width / 2;
                            y = height / 2;
                            break;
                        case 6:
                            x = width / 4 * 3;
                            y = height / 2;
                            break;
                    }
                    break;
                //一行四列+2
                case 8:
                    // Eight children form a four-by-two grid, with x stepping by a quarter of the
                    // width.
                    realWidth = width / 4;
                    realHeight = height / 2;
                    switch (index)
                    {
                        case 0:
                            break;
                        case 1:
                            x = realWidth;
                            break;
                        case 2:
                            x = realWidth * 2;
                            break;
                        case 3:
                            x = realWidth * 3;
                            break;
                        case 4:
                            y = height / 2;
                            break;
                        case 5:
                            x = realWidth;
                            y = height / 2;
                            break;
                        case 6:
                            x = realWidth * 2;
                            y = height / 2;
                            break;
                        case 7:
                            x = realWidth * 3;
                            y = height / 2;
                            break;
                    }
                    break;
                //三行三列
                case 9:
                    // Nine children form a three-by-three grid; both x and y step by the tile
                    // size, so the rows begin at y 0, height/3 and 2*height/3.
                    realWidth = width / 3;
                    realHeight = height / 3;
                    switch (index)
                    {
                        case 0:
                            break;
                        case 1:
                            x = realWidth;
                            break;
                        case 2:
                            x = realWidth * 2;
                            break;
                        case 3:
                            y = realHeight;
                            break;
                        case 4:
                            x = realWidth;
                            y = realHeight;
                            break;
                        case 5:
                            x = realWidth * 2;
                            y = realHeight;
                            break;
                        case 6:
                            y = realHeight * 2;
                            break;
                        case 7:
                            x = realWidth;
                            y = realHeight * 2;
                            break;
                        case 8:
                            x = realWidth * 2;
                            y = realHeight * 2;
                            break;
                    }
                    break;
                //默认
                case 1:
                // One child fills the panel. Counts of zero never reach here, and counts above
                // nine fall through to this branch, which gives every child the same full-area
                // rectangle.
                default:
                    //不需要处理
                    break;
            }
            // The rectangle is relative to the panel's own origin, not to the window.
            uIElement.Arrange(new Rect(x, y, realWidth, realHeight));
        }
    }
}
