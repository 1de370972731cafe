/*
 * Code-behind for an error user control that only builds its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// ErrorUC.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorUC : UserControl
    {
        public ErrorUC()
        {
            InitializeComponent();
        }
    }
}
