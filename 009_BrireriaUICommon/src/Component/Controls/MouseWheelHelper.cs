/*
 * Provides an attached boolean that lets a scrolling element pass wheel input to its ancestors
 * once its own scroll range is used up. Turning the property on subscribes a PreviewMouseWheel
 * handler, and turning it off removes it. The handler finds the element's inner ScrollViewer. At
 * the top or bottom edge, it swallows the tunnelling event and raises a new bubbling MouseWheel
 * from the element's visual parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls
{
    public static class MouseWheelHelper
    {
        public static readonly DependencyProperty PassToParentWhenFullProperty =
            DependencyProperty.RegisterAttached(
                "PassToParentWhenFull",
                typeof(bool),
                typeof(MouseWheelHelper),
                new UIPropertyMetadata(false, OnPassToParentWhenFullChanged));

        public static bool GetPassToParentWhenFull(DependencyObject obj)
        {
            return (bool)obj.GetValue(PassToParentWhenFullProperty);
        }

        public static void SetPassToParentWhenFull(DependencyObject obj, bool value)
        {
            obj.SetValue(PassToParentWhenFullProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice does not
        /// subscribe the handler twice.
        /// </summary>
        private static void OnPassToParentWhenFullChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                if ((bool)e.NewValue)
                {
                    element.PreviewMouseWheel += HandlePreviewMouseWheel;
                }
                else
                {
                    element.PreviewMouseWheel -= HandlePreviewMouseWheel;
                }
            }
        }

        private static void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is UIElement element)
            {
                var sv = GetScrollViewer(element);
                // If the element's subtree has no ScrollViewer, the event is left untouched.
                if (sv != null)
                {
                    // A positive Delta is a wheel turn away from the user, which scrolls up. When
                    // the content fits, ScrollableHeight is 0, so both flags are true and every
                    // turn is passed on.
                    bool atTop = sv.VerticalOffset == 0;
                    bool atBottom = sv.VerticalOffset >= sv.ScrollableHeight;

                    if ((e.Delta > 0 && atTop) || (e.Delta < 0 && atBottom))
                    {
                        // Handling the preview event stops the inner ScrollViewer from scrolling
                        // any further.
                        e.Handled = true;
                        // 创建新的鼠标滚轮事件发送给上层
                        var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                        {
                            RoutedEvent = UIElement.MouseWheelEvent
                        };
                        // Raising a fresh bubbling MouseWheel from this element's visual parent lets
                        // the parent ScrollViewer scroll.
                        var target = VisualTreeHelper.GetParent(element) as UIElement ?? element;
                        target.RaiseEvent(newEvent);
                    }
                }
            }
        }

        private static ScrollViewer? GetScrollViewer(DependencyObject depObj)
        {
            // Depth-first search that tests the element itself first and then its children in
            // index order; the first ScrollViewer found wins.
            if (depObj is ScrollViewer sv)
                return sv;

            int count = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                var result = GetScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
