using Brireria.Core.Program.Instances;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Program.DataAgent.Program.Community;
using Brireria.UI.Program.Helpers;
using Brireria.UI.Program.View.ProgramAssistant;
using Brireria.UI.Program.ViewModel.RightProperty.Office;

using System.Windows.Controls;

using UI.Common.Windows;
using UI.Program.View.SyncCommunity;
using UI.Program.ViewModel.RightProperty.Office;

namespace Brireria.UI.Program.View.RightProperty.Office
{
    /// <summary>
    /// PptPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class PptPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the PowerPoint property panel. All settings and bindings for this panel are
        /// declared in its XAML.
        /// </summary>
        public PptPropertyControl()
        {
            InitializeComponent();
        }
    }
}
