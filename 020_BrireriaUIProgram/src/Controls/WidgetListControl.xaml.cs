/*
 * Code-behind for the widget list user control. Its constructor only loads the content defined in
 * markup.
 */
using Brireria.UI.Program.ViewModel.BottomTab;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.Controls
{
    /// <summary>
    /// WidgetListControl.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetListControl : UserControl
    {
        public WidgetListControl()
        {
            InitializeComponent();
        }
    }
}
