/*
 * Code-behind for a WPF property panel that only loads its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// TimerMediaPropertControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimerMediaPropertControl : UserControl
    {
        public TimerMediaPropertControl()
        {
            InitializeComponent();
        }
    }
}
