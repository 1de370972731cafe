/*
 * A TextBox that carries a clear command and a set of hint, input-rule, validation and
 * error-display values as dependency properties. The constructor gives each instance its own
 * ClearTextCommand, which runs OnClearCommand to empty Text. None of the other properties has a
 * change callback, and the class never reads them, so they only store values for whatever reads
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Common.Component.Textboxs
{
    public class HintInputTextBoxWithDel : TextBox
    {
        public HintInputTextBoxWithDel()
        {
            // This is set as a local value, so a style setter can't replace it, but a XAML
            // attribute or binding on ClearTextCommand does. The canExecute lambda always returns
            // true, so the command never reports itself disabled.
            SetValue(ClearTextCommandProperty,new DelegateCommand<object>(OnClearCommand, arg => true));
        }

        /// <summary>
        /// The property is registered under the name "TextContent", not "InputText", so XAML and
        /// bindings refer to it as TextContent. The class doesn't touch it apart from its wrapper
        /// property.
        /// </summary>
        public static readonly DependencyProperty InputTextProperty =
            DependencyProperty.Register("TextContent", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));
        /// <summary>
        ///     输入框内容
        /// </summary>
        public string TextContent
        {
            get => (string) GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }

        /// <summary>
        ///     DP：删除指令
        /// </summary>
        public static readonly DependencyProperty ClearTextCommandProperty = DependencyProperty.Register(
            "ClearTextCommand", typeof(ICommand), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));

        /// <summary>
        ///     删除指令
        /// </summary>
        public ICommand ClearTextCommand
        {
            get => (ICommand)GetValue(ClearTextCommandProperty);
            set => SetValue(ClearTextCommandProperty, value);
        }

        public static readonly DependencyProperty ValidationMessageProperty =
            DependencyProperty.Register("ValidationMessage", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));

        /// <summary>
        ///     验证消息内容文本
        /// </summary>
        public string ValidationMessage
        {
            get => (string)GetValue(ValidationMessageProperty);
            set => SetValue(ValidationMessageProperty, value);
        }

        /// <summary>
        /// IsShowError and IsShowErrorTxt both default to false and are independent: setting one
        /// never changes the other.
        /// </summary>
        public static readonly DependencyProperty IsShowErrorProperty =
            DependencyProperty.Register("IsShowError", typeof(bool), typeof(HintInputTextBoxWithDel), new PropertyMetadata(false));

        /// <summary>
        ///     是否显示验证消息提示
        /// </summary>
        public bool IsShowError
        {
            get => (bool)GetValue(IsShowErrorProperty);
            set => SetValue(IsShowErrorProperty, value);
        }

        /// <summary>
        ///     清空输入框
        /// </summary>
        /// <param name="obj"></param>
        public void OnClearCommand(object obj)
        {
            // This writes an empty string to the inherited TextProperty, so if Text wasn't already
            // empty, TextChanged is raised as for a normal edit. The argument passed by the
            // command is ignored.
            SetValue(TextProperty, "");
        }

        public static readonly DependencyProperty HintProperty =
            DependencyProperty.Register("Hint", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));
        /// <summary>
        ///     提示文字
        /// </summary>
        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public static readonly DependencyProperty StandardTxtProperty =
            DependencyProperty.Register("StandardTxt", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));
        /// <summary>
        ///     输入规则说明
        /// </summary>
        public string StandardTxt
        {
            get => (string)GetValue(StandardTxtProperty);
            set => SetValue(StandardTxtProperty, value);
        }

        /// <summary>
        /// Inputs is a separate string from Text and TextContent. Unlike InputTextBox, nothing here
        /// keeps Inputs in step with Text.
        /// </summary>
        public static readonly DependencyProperty InputsProperty =
            DependencyProperty.Register("Inputs", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));
        /// <summary>
        ///     输入内容
        /// </summary>
        public string Inputs
        {
            get => (string)GetValue(InputsProperty);
            set => SetValue(InputsProperty, value);
        }

        public static readonly DependencyProperty IsShowErrorTxtProperty =
            DependencyProperty.Register("IsShowErrorTxt", typeof(bool), typeof(HintInputTextBoxWithDel), new PropertyMetadata(false));
        /// <summary>
        ///     是否显示错误文字
        /// </summary>
        public bool IsShowErrorTxt
        {
            get => (bool)GetValue(IsShowErrorTxtProperty);
            set => SetValue(IsShowErrorTxtProperty, value);
        }

        /// <summary>
        /// The default is true. This class doesn't block pasting itself, so the flag only has an
        /// effect where something reads it.
        /// </summary>
        public static readonly DependencyProperty IsSupportPasteProperty =
            DependencyProperty.Register("IsSupportPaste", typeof(bool), typeof(HintInputTextBoxWithDel), new PropertyMetadata(true));
        /// <summary>
        ///     是否允许粘贴
        /// </summary>
        public bool IsSupportPaste
        {
            get => (bool)GetValue(IsSupportPasteProperty);
            set => SetValue(IsSupportPasteProperty, value);
        }

        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof(string), typeof(HintInputTextBoxWithDel), new PropertyMetadata(null));
        /// <summary>
        ///     错误文字
        /// </summary>
        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }
    }
}
