using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// DataBasePropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class DataBasePropertyControl : UserControl
    {
        /// <summary>
        /// Builds the database property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public DataBasePropertyControl()
        {
            InitializeComponent();
        }
    }
}
