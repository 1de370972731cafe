using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// DigitalClockPropertControl.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalClockPropertControl : UserControl
    {
        /// <summary>
        /// Builds the digital clock property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public DigitalClockPropertControl()
        {
            InitializeComponent();
        }
    }
}
