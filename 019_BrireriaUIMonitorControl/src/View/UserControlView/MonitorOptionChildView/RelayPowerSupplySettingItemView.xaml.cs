/*
 * Code-behind for a user control that does nothing beyond loading the layout declared in XAML.
 */
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView.MonitorOptionChildView
{
    /// <summary>
    /// RelayPowerSupplySettingItemView.xaml 的交互逻辑
    /// </summary>
    public partial class RelayPowerSupplySettingItemView : UserControl
    {
        public RelayPowerSupplySettingItemView()
        {
            InitializeComponent();
        }
    }
}
