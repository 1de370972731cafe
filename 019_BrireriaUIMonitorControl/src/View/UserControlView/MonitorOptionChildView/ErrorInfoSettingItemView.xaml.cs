/*
 * Code-behind for a user control with two popups, one for the left grid and one for the right
 * grid. On each left-button release over a grid, its popup is anchored below that grid's arrow
 * icon and toggled, so a second click closes what the first opened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.MonitorOptionChildView
{
    /// <summary>
    /// ErrorInfoSettingItemView.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorInfoSettingItemView : UserControl
    {
        public ErrorInfoSettingItemView()
        {
            InitializeComponent();
        }

        private void leftGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var linkImage = arrowdownIcon as UIElement;
            if (linkImage != null)
            {
                devicePopup.PlacementTarget = linkImage;
                devicePopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // With bottom placement the popup's left edge starts at the icon's left edge, and
                // this offset moves it left by its own width less 42. Its right edge then sits 42
                // units right of the icon's left edge: for a Width of 200 the offset is -158.
                devicePopup.HorizontalOffset = -devicePopup.Width + 42;
                devicePopup.VerticalOffset = 8;
                devicePopup.IsOpen = !devicePopup.IsOpen;
            }
        }

        private void rightGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var linkImage = programArrowdownIcon as UIElement;
            if (linkImage != null)
            {
                programPopup.PlacementTarget = linkImage;
                programPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                programPopup.HorizontalOffset = -programPopup.Width +42;
                programPopup.VerticalOffset =8;
                programPopup.IsOpen = !programPopup.IsOpen;
            }
        }
    }
}
