/*
 * Code-behind for the program list view. It opens a button's context menu on left click and, when
 * a menu item is chosen, passes the button's Tag to the local program list view model.
 */
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Program.ViewModel.LeftProgramList;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Program.Controls.View
{
    /// <summary>
    /// ProgramListUC.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramListUC : UserControl
    {
        public ProgramListUC()
        {
            InitializeComponent();
        }

        private void TopMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is ProgramListUCViewModel vm)) return;

            // ButtonID_Click sets the menu's PlacementTarget to the clicked button, so this finds
            // that button and reads its Tag as the action to run.
            UIElement placementTarget = ((sender as TopMenuItem)?.Parent as ContextMenu)?.PlacementTarget;
            if (placementTarget == null) return;

            object doWhat = (placementTarget as FrameworkElement)?.Tag;
            var lplvm = vm.LocalProgramListUCDataContext as LocalJTProgramListUCViewModel;
            // Nothing happens when the local list context is not a LocalJTProgramListUCViewModel.
            lplvm?.MenuCMD(doWhat);
        }

        private void ButtonID_Click(object sender, RoutedEventArgs e)
        {
            // The menu opens below the button, and only while IsShowImage is true.
            if (sender is TwoImageToggleButton btn && (btn.IsShowImage))
            {
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.Placement = PlacementMode.Bottom;
                btn.ContextMenu.IsOpen = true;
            }
        }

        private void ButtonID_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is TwoImageToggleButton btn && (!btn.IsShowImage))
            {
                // Marking the right-button release handled while the image is hidden stops it from
                // routing further, so right-click does not open the button's menu.
                e.Handled = true;
            }
        }
    }
}
