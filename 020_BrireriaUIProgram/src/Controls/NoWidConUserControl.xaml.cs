/*
 * Code-behind for a user control that only loads its XAML-defined content in its constructor and
 * adds no behavior of its own.
 */
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.ViewModel.BottomTab;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.Controls
{
    /// <summary>
    /// NoWidConUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoWidConUserControl : UserControl
    {
        public NoWidConUserControl()
        {
            InitializeComponent();
        }
    }
}
