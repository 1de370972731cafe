using Brireria.Core.Program.Instances;
using Brireria.UI.Program.DataAgent.Program.Community;
using Brireria.UI.Program.Helpers;
using Brireria.UI.Program.View.ProgramAssistant;
using Brireria.UI.Program.ViewModel.RightProperty.Office;

using System.Windows.Controls;

using UI.Common.Windows;
using UI.Program.View.SyncCommunity;

namespace Brireria.UI.Program.View.RightProperty.Office
{
    /// <summary>
    /// WordPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class WordPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the Word property panel. All settings and bindings for this panel are declared in
        /// its XAML.
        /// </summary>
        public WordPropertyControl()
        {
            InitializeComponent();
        }
    }
}
