/*
 * Numeric box that shows DisplayText in its template text box whenever that text is not blank, and
 * the Value string otherwise. The text is rewritten when the template is applied, when DisplayText
 * changes and after every TextChanged of the box, so typed text is replaced right away by that
 * same display string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 增量数值输入框 
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ButtonUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ButtonDown", Type = typeof(ButtonBase))]
    public class NumericWithNunControl : NumericControl
    {
        // 存储 TextBox 的引用
        private TextBox PART_TextBox;
        /// <summary>
        /// 构造函数
        /// </summary>
        public NumericWithNunControl()
        {
            // Makes the style lookup use the style keyed by this type rather than the one of the
            // base control.
            DefaultStyleKey = typeof(NumericWithNunControl);
        }

        // 添加一个新依赖属性 DisplayText
        public static readonly DependencyProperty DisplayTextProperty =
        DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(NumericWithNunControl),
            new PropertyMetadata(string.Empty, OnDisplayTextChanged));

        // DisplayText 的包装器属性
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            PART_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (PART_TextBox != null)
            {
                PART_TextBox.PreviewKeyDown += PART_TextBox_PreviewKeyDown;
                PART_TextBox.TextChanged += PART_TextBox_TextChanged; // 订阅 TextChanged 事件

                UpdateTextBoxText(); // 初始化 TextBox 显示的内容
            }

            var buttonUp = GetTemplateChild("PART_ButtonUp") as ButtonBase;
            var buttonDown = GetTemplateChild("PART_ButtonDown") as ButtonBase;
        }

        /// <summary>
        /// Empty hook for subclasses to override; this class does no key filtering of its own.
        /// </summary>
        protected virtual void PART_TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        protected virtual void PART_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateTextBoxText();
        }

        /// <summary>
        /// A null, empty or whitespace DisplayText falls back to Value.ToString(); before a
        /// template is applied PART_TextBox is null and nothing happens.
        /// </summary>
        private void UpdateTextBoxText()
        {
            if (PART_TextBox != null)
            {
                // 根据 DisplayText 的内容设置 TextBox 的 Text
                PART_TextBox.Text = string.IsNullOrWhiteSpace(DisplayText) ? Value.ToString() : DisplayText;
            }
        }

        /// <summary>
        /// Runs on every DisplayText change, so setting it to blank switches the box back to
        /// showing Value.
        /// </summary>
        private static void OnDisplayTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NumericWithNunControl control)
            {
                control.UpdateTextBoxText(); // 在 DisplayText 更改时更新 TextBox 的显示
            }
        }
    }
}
