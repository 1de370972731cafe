using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// CountdownPropertControl.xaml 的交互逻辑
    /// </summary>
    public partial class CountdownPropertControl : UserControl
    {
        /// <summary>
        /// Builds the countdown property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public CountdownPropertControl()
        {
            InitializeComponent();
        }
    }
}
