/*
 * A three-state CheckBox whose left click moves indeterminate to checked and checked to unchecked.
 * Clicks from unchecked, and keyboard toggles, go through normal CheckBox handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    public class ThreeStateCheckBox : CheckBox
    {
        static ThreeStateCheckBox()
        {
            // Makes WPF look up a default style keyed on this type instead of CheckBox's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThreeStateCheckBox),
                new FrameworkPropertyMetadata(typeof(ThreeStateCheckBox)));
        }

        public ThreeStateCheckBox()
        {
            IsThreeState = true;
            PreviewMouseLeftButtonDown += ThreeStateCheckBox_PreviewMouseLeftButtonDown;
        }

        private void ThreeStateCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsChecked == null)
            {
                // Handling the preview event stops the normal click toggle, so only the state set
                // here applies.
                e.Handled = true;
                IsChecked = true;
            }
            else if (IsChecked == true)
            {
                e.Handled = true;
                IsChecked = false;
            }
        }
    }
}
