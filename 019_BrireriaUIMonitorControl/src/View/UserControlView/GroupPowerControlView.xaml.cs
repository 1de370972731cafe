/*
 * Code-behind for the group power control view, which only builds its XAML layout; the
 * InjectViewModel attribute names GroupPowerControlViewModel as the view model type for this view.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// GroupPowerControlView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(GroupPowerControlViewModel))]
    public partial class GroupPowerControlView : UserControl
    {
        public GroupPowerControlView()
        {
            InitializeComponent();
        }
    }
}
