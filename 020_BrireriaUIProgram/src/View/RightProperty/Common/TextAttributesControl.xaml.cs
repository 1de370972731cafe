/*
 * Code-behind for a user control with no logic of its own; the constructor only loads its XAML
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty.Common
{
    /// <summary>
    /// TextAttributesControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextAttributesControl : UserControl
    {
        public TextAttributesControl()
        {
            InitializeComponent();
        }
    }
}
