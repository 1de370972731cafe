/*
 * A TextBox with bindable values for a watermark, error display and editing flags, plus a
 * ClearSearchCommand that the constructor fills with a command that empties Text. The bool
 * wrappers read the stored value with as bool? == true, so anything other than a boxed true reads
 * as false. Apart from clearing text, the class only stores values for its style or template.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    /// 水印文本框
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public WatermarkTextBox()
        {
            // The command is stored as a local value at construction, so a value set later in XAML
            // or code replaces it. Its CanExecute always returns true, and its argument is passed
            // to OnClearSearchCommand, which does not use it.
            base.SetValue(WatermarkTextBox.ClearSearchCommandProperty                , new DelegateCommand<object>(new Action<object>(OnClearSearchCommand), delegate (object arg)
            {
                return true;
            }));
        }
        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark"                               , typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));
        /// <summary>
        /// IsError defaults to false, as do IsShowErrorTxt and IsCanTextMaxLength below, and
        /// ErrorText defaults to null. Nothing in this class sets them, so error display depends
        /// entirely on the caller and the template.
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register("IsError"                                  , typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ClearSearchCommandProperty = DependencyProperty.Register("ClearSearchCommand"            , typeof(ICommand), typeof(WatermarkTextBox), new PropertyMetadata(null));
        // 水印
        public string Watermark
        {
            get { return this.GetValue(WatermarkProperty) as string; }
            set { this.SetValue(WatermarkProperty, value); }
        }

        public bool IsError
        {
            get { return this.GetValue(IsErrorProperty) as bool? == true; }
            set { this.SetValue(IsErrorProperty, value); }
        }

        public ICommand ClearSearchCommand
        {
            get { return this.GetValue(ClearSearchCommandProperty) as ICommand; }
            set { this.SetValue(ClearSearchCommandProperty, value); }
        }

        /// <summary>
        /// The class does not compare Text with MaxLength itself; this flag only carries a value.
        /// </summary>
        public static readonly DependencyProperty IsCanTextMaxLengthProperty = DependencyProperty.Register("IsCanTextMaxLength"            , typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowErrorTxtProperty = DependencyProperty.Register("IsShowErrorTxt"                    , typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText"                              , typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));
        // 是否允许输入到最大长度
        public bool IsCanTextMaxLength
        {
            get { return this.GetValue(IsCanTextMaxLengthProperty) as bool? == true; }
            set { this.SetValue(IsCanTextMaxLengthProperty, value); }
        }
        // 是否显示错误文字
        public bool IsShowErrorTxt
        {
            get { return this.GetValue(IsShowErrorTxtProperty) as bool? == true; }
            set { this.SetValue(IsShowErrorTxtProperty, value); }
        }
        // 错误文字
        public string ErrorText
        {
            get { return this.GetValue(ErrorTextProperty) as string; }
            set { this.SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// Defaults are CanEdit true, and IsReadOnlyChar and IsCmdEnterIntoEscape false; none of
        /// them feeds IsReadOnly or key handling in this class.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsReadOnlyCharProperty = DependencyProperty.Register("IsReadOnlyChar", typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCmdEnterIntoEscapeProperty = DependencyProperty.Register("IsCmdEnterIntoEscape", typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));
        // 是否可编辑；CanEdit、IsReadOnlyChar、IsCmdEnterIntoEscape 只保存取值，供样式使用
        public bool CanEdit
        {
            get { return this.GetValue(CanEditProperty) as bool? == true; }
            set { this.SetValue(CanEditProperty, value); }
        }
        // 是否只读字符
        public bool IsReadOnlyChar
        {
            get { return this.GetValue(IsReadOnlyCharProperty) as bool? == true; }
            set { this.SetValue(IsReadOnlyCharProperty, value); }
        }
        // 回车是否当作 Esc
        public bool IsCmdEnterIntoEscape
        {
            get { return this.GetValue(IsCmdEnterIntoEscapeProperty) as bool? == true; }
            set { this.SetValue(IsCmdEnterIntoEscapeProperty, value); }
        }
        /// <summary>
        /// 清除搜索
        /// </summary>
        /// <param name="obj"></param>
        public void OnClearSearchCommand(object obj)
        {
            // Writes an empty string rather than null, so Text reads "" afterwards, and the change
            // goes through the usual TextChanged path.
            base.SetValue(TextBox.TextProperty, "");
        }

    }
}
