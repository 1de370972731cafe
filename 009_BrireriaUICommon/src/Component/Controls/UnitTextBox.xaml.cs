/*
 * Code-behind for a user control: InitializeComponent loads its markup, and Text and Unit are
 * string dependency properties, both empty by default, for the markup and callers to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 数字+单位
    /// 右侧带单位的输入框
    /// </summary>
    public partial class UnitTextBox : UserControl
    {
        public UnitTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text is kept as a string rather than a number, so no parsing or validation happens in
        /// this class.
        /// </summary>
        public static readonly DependencyProperty TextProperty = 
            DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(UnitTextBox),
            new PropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(
                "Unit",
                typeof(string),
                typeof(UnitTextBox),
                new PropertyMetadata(string.Empty));

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }
    }
}
