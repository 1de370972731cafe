/*
 * A window that takes keyboard focus away from a TextBox when the user clicks outside any TextBox.
 * The tunnelling PreviewMouseDown handler checks whether the click's source is a TextBox or lies
 * inside one. If not, it moves focus from the focused TextBox to the next element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Log;

namespace Brireria.UI.Common.Component.Windows
{
    /// <summary>
    ///窗口焦点控件，主要当输入框有焦点的时候，去点击空白处让输入框失去焦点处理
    /// </summary>
    public class FocusWindow : Window
    {
        public FocusWindow()
        {
            PreviewMouseDown += FocusWindow_PreviewMouseDown;
        }

        ~FocusWindow()
        {
            PreviewMouseDown -= FocusWindow_PreviewMouseDown;
        }

        private void FocusWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var source = e.OriginalSource as DependencyObject;
                if ((source as TextBox ?? FindAncestor<TextBox>(source)) == null)
                {
                    if (Keyboard.FocusedElement is TextBox textBox)
                    {
                        textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the click proceeds and focus stays
                // where it was.
                NLogHelper.LogError("FocusWindow_PreviewMouseDown 异常", ex);
            }
        }

        private T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T result)
                {
                    return result;
                }

                // A Run isn't a Visual, and VisualTreeHelper.GetParent accepts only a Visual or
                // Visual3D. The walk therefore stops here, and a click on a Run counts as outside
                // any TextBox.
                if (current is Run)
                {
                    return null;
                }

                current = VisualTreeHelper.GetParent(current) ?? (current as FrameworkElement)?.Parent ??
                          (current as FrameworkContentElement)?.Parent ?? LogicalTreeHelper.GetParent(current);
            }

            return null;
        }
    }
}
