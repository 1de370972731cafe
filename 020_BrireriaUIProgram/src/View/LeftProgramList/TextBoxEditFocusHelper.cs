using Brireria.UI.Program.Models;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.LeftProgramList
{
    /// <summary>
    /// Attached property that, when IsEdit turns true on a TextBox, puts the cursor at the end of
    /// its text.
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
                // The cursor move goes through the bound ProgramModel, so a TextBox with another
                // DataContext is left as is.
                if (textBox.DataContext is ProgramModel programModel)
                {
                    // 先把光标移动到文本结尾
                    programModel.FocusEnd(textBox);
                }

            }
        }
    }
}
