using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// ColorTextPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorTextPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the colorful text property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public ColorTextPropertyControl()
        {
            InitializeComponent();
        }
    }
}
