/*
 * An item that can be clicked, renamed in place or deleted, with each action forwarded to a bound
 * ICommand. Clicking the body runs ClickCommand and the delete icon runs DeleteCommand, both with
 * CommandParameter. The edit icon swaps textBlock for the txtEdit box and records the current name
 * in _originalTemplateName. Editing ends on Enter or when focus leaves the whole control.
 * CallEditCommand then swaps the views back and runs EditCommand with the control itself, so the
 * handler can read TemplateName and _originalTemplateName. Each mouse handler marks its event
 * handled so it stops bubbling to parent elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// TemplateButtonControl.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateButtonControl : UserControl
    {
        public TemplateButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public static readonly DependencyProperty TemplateNameProperty =
            DependencyProperty.Register(nameof(TemplateName), typeof(string), typeof(TemplateButtonControl),
                                        new PropertyMetadata(string.Empty));
        public string TemplateName
        {
            get => (string)GetValue(TemplateNameProperty);
            set => SetValue(TemplateNameProperty, value);
        }

        /// <summary>
        /// Snapshot taken by OnEditClick before editing starts. Because it is public, an
        /// EditCommand handler that receives this control can compare it with TemplateName after
        /// the edit.
        /// </summary>
        public string _originalTemplateName = string.Empty;

        /// <summary>
        /// 按钮点击命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register(nameof(ClickCommand), typeof(System.Windows.Input.ICommand), typeof(TemplateButtonControl), new PropertyMetadata(null));

        public System.Windows.Input.ICommand ClickCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// 编辑命令
        /// </summary>
        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register(nameof(EditCommand), typeof(System.Windows.Input.ICommand), typeof(TemplateButtonControl), new PropertyMetadata(null));

        public System.Windows.Input.ICommand EditCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(nameof(DeleteCommand), typeof(System.Windows.Input.ICommand), typeof(TemplateButtonControl), new PropertyMetadata(null));

        public System.Windows.Input.ICommand DeleteCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        /// <summary>
        /// 命令参数
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(TemplateButtonControl), new PropertyMetadata(null));
        /// <summary>
        /// Passed to ClickCommand and DeleteCommand. For EditCommand it is used only in the
        /// CanExecute check; Execute receives the control instead.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// 按钮是否选中
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(TemplateButtonControl), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }



        // 按钮区域点击事件
        private void OnButtonClick(object sender, MouseButtonEventArgs e)
        {
            // If the command is unset or CanExecute is false, the click does nothing, but it is
            // still marked handled.
            if (ClickCommand != null && ClickCommand.CanExecute(CommandParameter))
            {
                ClickCommand.Execute(CommandParameter);
            }
            e.Handled = true;
        }

        // 编辑图标点击事件
        private void OnEditClick(object sender, MouseButtonEventArgs e)
        {
            // The name is saved before the box appears so the edit handler can still see the value
            // from before the user typed.
            _originalTemplateName = TemplateName;
            txtEdit.Visibility = Visibility.Visible;
            textBlock.Visibility = Visibility.Hidden;
            // Focus is given only after the box is made visible, because a hidden element cannot
            // take keyboard focus.
            txtEdit.Focus(); // 编辑框获取焦点
            txtEdit.CaretIndex = txtEdit.Text.Length; // 光标移到文本末尾
            e.Handled = true;
        }

        // 删除图标点击事件
        private void OnDeleteClick(object sender, MouseButtonEventArgs e)
        {
            if (DeleteCommand != null && DeleteCommand.CanExecute(CommandParameter))
            {
                DeleteCommand.Execute(CommandParameter);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears only the box text. Editing stays open and EditCommand does not run.
        /// </summary>
        private void OnClearClick(object sender, MouseButtonEventArgs e)
        {
            txtEdit.Text = string.Empty;
            e.Handled = true;
        }


        // 编辑框失去焦点时的处理
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // 关键逻辑：只有当 TextBox 可见且已不再具有键盘焦点时，才继续执行命令
            if (txtEdit.IsVisible && !txtEdit.IsKeyboardFocusWithin)
            {
                // 再次确认：我们是否在离开整个控件，还是在控件内切换？
                // 检查 Keyboard.FocusedElement 是否仍在控件内部
                if (!IsDescendantOf(Keyboard.FocusedElement as DependencyObject, this))
                {
                    // Runs only when the newly focused element lies outside this control, and a
                    // null focused element counts as outside. Because CallEditCommand hides
                    // txtEdit first, the focus loss caused by Enter finds IsVisible false and does
                    // not commit a second time.
                    CallEditCommand();
                }
            }
        }

        // 回车键处理
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // 监听Enter键
            if (e.Key == Key.Enter)
            {
                // 执行编辑逻辑
                CallEditCommand();
                // Marking Enter handled stops the key from bubbling further up the tree.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The box is hidden before the command runs, which lets the IsVisible test in
        /// OnTextBoxLostFocus block a repeat commit. CanExecute is checked with CommandParameter,
        /// but Execute is given this control.
        /// </summary>
        private void CallEditCommand()
        {
            txtEdit.Visibility = Visibility.Hidden;
            textBlock.Visibility = Visibility.Visible;
            if (EditCommand != null && EditCommand.CanExecute(CommandParameter))
            {
                EditCommand.Execute(this);
            }
        }

        /// <summary>
        /// 检查一个元素是否属于当前控件
        /// </summary>
        /// <param name="descendant">可能是子元素的目标</param>
        /// <param name="ancestor">要检查的"祖先"（你的UserControl）</param>
        /// <returns>如果目标是"后代"，则为真</returns>
        private bool IsDescendantOf(DependencyObject descendant, DependencyObject ancestor)
        {
            // Walks up the visual tree from the element toward the root, returning true on
            // reaching the ancestor. A null start, or an element whose chain of visual parents
            // never reaches this control, returns false.
            for (DependencyObject current = descendant; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
