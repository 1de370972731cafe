using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// 信号源控制
    /// </summary>
    [InjectViewModel(typeof(InputSourceControlVM))]
    public partial class InputSourceControlView : LifecycleUserControl
    {
        public InputSourceControlView()
        {
            InitializeComponent();
        }
    }
}
