using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// GifPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class GifPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the GIF property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public GifPropertyControl()
        {
            InitializeComponent();
        }
    }
}
