/*
 * A ComboBox whose inner text box, wired up in markup, reports focus changes through
 * InputFocusedCommand with true or false. It can select all its text on focus and copies its text
 * into the combo box's Text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.View
{
    public partial class EditComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to true, so focus selects all text unless this is turned off.
        /// </summary>
        public static readonly DependencyProperty IsFocusedSelectedAllProperty =
            DependencyProperty.Register("IsFocusedSelectedAll", typeof(bool),
                typeof(EditComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty InputFocusedCommandProperty =
            DependencyProperty.Register("InputFocusedCommand", typeof(ICommand),
                    typeof(EditComboBox), new PropertyMetadata(null));

        public EditComboBox()
        {
            InitializeComponent();
        }

        private void Txt_OnGotFocus(object sender, RoutedEventArgs e)
        {
            InputFocusedCommand?.Execute(true);
            if (IsFocusedSelectedAll)
            {
                var txt = sender as TextBox;
                // SelectAll is queued on the dispatcher so it runs after the focus event has
                // finished instead of inside it.
                txt?.Dispatcher.BeginInvoke(new Action(() => txt.SelectAll()));
            }
        }

        private void Txt_OnLostFocus(object sender, RoutedEventArgs e)
        {
            InputFocusedCommand?.Execute(false);
        }

        private void Txt_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // A sender that is not a TextBox sets Text to null.
            Text = (sender as TextBox)?.Text;
        }

        public bool IsFocusedSelectedAll
        {
            get { return (bool)GetValue(IsFocusedSelectedAllProperty); }
            set { SetValue(IsFocusedSelectedAllProperty, value); }
        }

        public ICommand InputFocusedCommand
        {
            get { return (ICommand)GetValue(InputFocusedCommandProperty); }
            set { SetValue(InputFocusedCommandProperty, value); }
        }
    }
}
