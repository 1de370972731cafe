using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Core.Program.Helper;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 字体下拉框：列出 CustomFontManager 中的全部字体，并带出添加/删除字体的命令
    /// </summary>
    public class TextFontComboBox : ComboBox
    {
        public static readonly DependencyProperty SelectFontCommandProperty =
            DependencyProperty.Register("SelectFontCommand", typeof(ICommand), typeof(TextFontComboBox));

        public static readonly DependencyProperty DeleteFontCommandProperty =
            DependencyProperty.Register("DeleteFontCommand", typeof(ICommand), typeof(TextFontComboBox));

        /// <summary>
        /// 选择本地字体文件的命令
        /// </summary>
        public ICommand SelectFontCommand
        {
            get => (ICommand)GetValue(SelectFontCommandProperty);
            set => SetValue(SelectFontCommandProperty, value);
        }

        /// <summary>
        /// 删除字体的命令
        /// </summary>
        public ICommand DeleteFontCommand
        {
            get => (ICommand)GetValue(DeleteFontCommandProperty);
            set => SetValue(DeleteFontCommandProperty, value);
        }

        public TextFontComboBox()
        {
            DisplayMemberPath = "FontDisplayName";
            ItemsSource = CustomFontManager.Instance.FontListView;
        }
    }
}
