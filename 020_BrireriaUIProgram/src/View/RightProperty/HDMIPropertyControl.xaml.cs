using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// HDMIPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class HDMIPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the HDMI input property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public HDMIPropertyControl()
        {
            InitializeComponent();
        }
    }
}
