using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// HtmlPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class HtmlPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the HTML property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public HtmlPropertyControl()
        {
            InitializeComponent();
        }
    }
}
