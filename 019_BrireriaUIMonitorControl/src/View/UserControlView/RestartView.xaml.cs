/*
 * Code-behind that only loads the restart view's XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// RestartView.xaml 的交互逻辑
    /// </summary>
    public partial class RestartView : UserControl
    {
        public RestartView()
        {
            InitializeComponent();
        }
    }
}
