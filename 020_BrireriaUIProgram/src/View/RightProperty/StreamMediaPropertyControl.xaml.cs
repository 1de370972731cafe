/*
 * Code-behind for the stream media property panel; it only loads its XAML, and
 * RightPropertyControlManager supplies its view model.
 */
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// StreamMediaPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class StreamMediaPropertyControl : UserControl
    {
        public StreamMediaPropertyControl()
        {
            InitializeComponent();
        }
    }
}
