/*
 * Code-behind that only loads this user control's XAML-defined content and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.LEDScreen
{
    /// <summary>
    /// CabinetControl.xaml 的交互逻辑
    /// </summary>
    public partial class CabinetControl : UserControl
    {
        public CabinetControl()
        {
            InitializeComponent();
        }
    }
}
