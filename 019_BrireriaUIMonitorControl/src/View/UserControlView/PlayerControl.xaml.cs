/*
 * Toggles a popup from an image button. On mouse press it records whether the popup was open,
 * closes it if so, and stores the opposite state as the target. On release, if the pointer is
 * still over the button, it queues the target state onto the dispatcher and focuses the popup
 * content when opening. The two flags make the popup's Closed event ignore closes that happen
 * during a click, so the toggle decision is not overwritten.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.View.UserControlView;

public partial class PlayerControl : UserControl
{
    private bool _isMouseDown = false;
    private bool _isButtonClicking = false;
    private bool _expectedIsOpen = false;

    public PlayerControl()
    {
        InitializeComponent();
    }

    private void TargetPopup_Closed(object sender, EventArgs e)
    {
        // Outside a click, a close such as a light dismiss is recorded, so the next press reopens
        // the popup.
        if (!_isMouseDown && !_isButtonClicking)
        {
            _expectedIsOpen = false;
        }
    }


    private void ImageButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _isMouseDown = true;
        _isButtonClicking = true;
        bool wasPopupOpen = targetPopup.IsOpen;
        if (wasPopupOpen)
        {
            targetPopup.IsOpen = false;
        }
        _expectedIsOpen = !wasPopupOpen;
    }

    private void ImageButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _isMouseDown = false;
        try
        {
            if ((sender as Button)!.IsMouseOver)
            {
                // The popup state is queued at Render priority rather than set at once, so it runs
                // after the current mouse-up handling.
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    targetPopup.IsOpen = _expectedIsOpen;
                    if (_expectedIsOpen)
                    {
                        Keyboard.Focus(targetPopup.Child);
                    }
                }));
            }
        }
        finally
        {
            // The finally block clears the click flag even when the sender cast fails.
            _isButtonClicking = false;
        }
    }
}
