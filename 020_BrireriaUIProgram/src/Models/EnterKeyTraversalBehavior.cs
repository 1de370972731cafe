/*
 * Attached to a TextBox, this behavior turns the Enter key into a move to the next focusable
 * control, then clears keyboard focus and marks the key as handled.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Brireria.UI.Program.Models;

public class EnterKeyTraversalBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        // Subscribing here and unsubscribing in OnDetaching ties the handler to the behavior's
        // attachment.
        AssociatedObject.KeyDown += AssociatedObject_KeyDown;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
        base.OnDetaching();
    }

    private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            AssociatedObject.MoveFocus(tRequest);

            // 清除TextBox的焦点
            Keyboard.ClearFocus();

            //如果此属性设置为true，则路由事件不会进一步发出路由。
            e.Handled = true;
        }
    }
}
