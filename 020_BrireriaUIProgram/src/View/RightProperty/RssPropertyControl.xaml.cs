/*
 * Code-behind for the RSS property panel; its constructor sets a fresh RssPropertyViewModel as
 * DataContext, which RightPropertyControlManager then replaces with another.
 */
using Brireria.UI.Program.ViewModel.RightProperty;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// RssPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class RssPropertyControl : UserControl
    {
        public RssPropertyControl()
        {
            InitializeComponent();
            this.DataContext = new RssPropertyViewModel();
        }

    }
}
