/*
 * Restart page whose constructor only loads its XAML-defined content.
 */
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Device.View
{
    public partial class ScreenRestartPage : LifecyclePage
    {
        public ScreenRestartPage()
        {
            InitializeComponent();
        }
    }
}
