/*
 * Page for an empty selection; the constructor only loads its XAML layout.
 */
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Device.View
{
    public partial class ScreenSelectedEmptyPage : LifecyclePage
    {
        public ScreenSelectedEmptyPage()
        {
            InitializeComponent();
        }
    }
}
