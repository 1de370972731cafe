using Brireria.UI.Program.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Brireria.UI.Program.View.LeftProgramList
{
    /// <summary>
    /// Attached property that, when IsEdit turns true on a TextBox, gives it focus (a program's
    /// box also gets the cursor at the end of its text).
    /// </summary>
    public static class TextBoxEditFocusHelper
    {
        public static readonly DependencyProperty IsEditProperty =
            DependencyProperty.RegisterAttached(
                "IsEdit",
                typeof(bool),
                typeof(TextBoxEditFocusHelper),
                new PropertyMetadata(false, OnIsEditChanged));

        public static void SetIsEdit(DependencyObject element, bool value) =>
            element.SetValue(IsEditProperty, value);

        public static bool GetIsEdit(DependencyObject element) =>
            (bool)element.GetValue(IsEditProperty);

        private static void OnIsEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            // Only the change to true acts; turning false or setting it on a non-TextBox does
            // nothing.
            if (textBox != null && (bool)e.NewValue)
            {
                // The cursor move goes through the bound ProgramModel; a box with another row model
                // (a schedule) takes focus once its own bindings have made it focusable.
                if (textBox.DataContext is ProgramModel programModel)
                {
                    // 先把光标移动到文本结尾
                    programModel.FocusEnd(textBox);
                }
                else
                {
                    textBox.Dispatcher.InvokeAsync(() => { textBox.Focus(); textBox.SelectAll(); }, DispatcherPriority.Input);
                }

            }
        }
    }
}
