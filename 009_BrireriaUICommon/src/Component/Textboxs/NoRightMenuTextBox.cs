/*
 * A TextBox with its context menu and the Ctrl+C and Ctrl+X shortcuts turned off; every other key
 * reaches the base handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    ///     禁用textbox右击菜单
    /// </summary>
    public class NoRightMenuTextBox : TextBox
    {
        public NoRightMenuTextBox()
        {
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.C || e.Key == Key.X)
            {
                // This matches Ctrl alone. If Shift or Alt is also held, the modifiers differ and
                // the key passes on.
                if (Keyboard.Modifiers==ModifierKeys.Control)
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewKeyDown(e);
        }
    }
}
