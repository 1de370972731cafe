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
            // Each instance gets its own clear command that is always enabled. Binding
            // ClearSearchCommand from outside replaces it.
            base.SetValue(WatermarkTextBox.ClearSearchCommandProperty                , new DelegateCommand<object>(new Action<object>(OnClearSearchCommand), delegate (object arg)
            {
                return true;
            }));
        }
        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark"                               , typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));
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
            // Reads as false when the stored value is not a bool.
            get { return this.GetValue(IsErrorProperty) as bool? == true; }
            set { this.SetValue(IsErrorProperty, value); }
        }

        public ICommand ClearSearchCommand
        {
            get { return this.GetValue(ClearSearchCommandProperty) as ICommand; }
            set { this.SetValue(ClearSearchCommandProperty, value); }
        }
        /// <summary>
        /// 清除搜索
        /// </summary>
        /// <param name="obj"></param>
        public void OnClearSearchCommand(object obj)
        {
            // Sets an empty string rather than null, so bindings on Text receive "".
            base.SetValue(TextBox.TextProperty, "");
        }

    }
}
