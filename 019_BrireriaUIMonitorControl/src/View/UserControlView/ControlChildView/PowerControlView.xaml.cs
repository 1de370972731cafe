/*
 * Code-behind for the power-saving plan device view. Its view model, PowerControlViewModel, is
 * given through the InjectViewModel attribute, and the constructor only loads the XAML.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// 节电计划设备
    /// </summary>
    [InjectViewModel(typeof(PowerControlViewModel))]
    public partial class PowerControlView : LifecycleUserControl
    {
        public PowerControlView()
        {
            InitializeComponent();
        }

    }
}
