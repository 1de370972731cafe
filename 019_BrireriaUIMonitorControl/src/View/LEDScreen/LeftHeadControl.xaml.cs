/*
 * Code-behind for a ruler header that only loads its XAML; ScreenConfigMain sets its height on
 * zoom.
 */
using Config;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.LEDScreen
{
    /// <summary>
    /// LeftHeadControl.xaml 的交互逻辑
    /// </summary>
    public partial class LeftHeadControl : UserControl
    {
        public LeftHeadControl()
        {
            InitializeComponent();
        }
    }
}
