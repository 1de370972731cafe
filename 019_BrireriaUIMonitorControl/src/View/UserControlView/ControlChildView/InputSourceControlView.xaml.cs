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

        /// <summary>
        /// The resolution dialogs (external sources, internal source, play window) open from the
        /// view model with this view model as their DataContext.
        /// </summary>
        private void EdidConfig_Click(object sender, System.Windows.RoutedEventArgs e) => (DataContext as InputSourceControlVM)?.OnEdidConfigButtonClick();

        private void InnerSourceConfig_Click(object sender, System.Windows.RoutedEventArgs e) => (DataContext as InputSourceControlVM)?.OnInnerSouceConfigButtonClick();

        private void PlayWindowConfig_Click(object sender, System.Windows.RoutedEventArgs e) => (DataContext as InputSourceControlVM)?.OnPlayWindowConfigButtonClick();
    }
}
