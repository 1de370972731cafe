using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// AnalogClockPropertControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnalogClockPropertControl : UserControl
    {
        /// <summary>
        /// Builds the analog clock property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public AnalogClockPropertControl()
        {
            InitializeComponent();
        }
    }
}
