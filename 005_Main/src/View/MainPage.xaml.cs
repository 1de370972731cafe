/*
 * Hosts the main page. It gives MainPageViewModel a callback that shows pages in the zoomProgram
 * frame, and it opens the add menu, whose items forward to the device tree's view model.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Main.ViewModel;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.Component.Windows;
using Brireria.UI.Device.ViewModel.List;

namespace Main.View;

public partial class MainPage : LifecyclePage
{
    public MainPage()
    {
        InitializeComponent();
        var dataContext = new MainPageViewModel
        {
            ZoomProgramNavigateAction = (page) =>
            {
                // Removing every back entry after navigating leaves no journal to go back to, and
                // ZoomProgram_OnNavigating also cancels any navigation that is not New.
                zoomProgram.Navigate(page);
                while (zoomProgram.CanGoBack)
                {
                    zoomProgram.RemoveBackEntry();
                }
            },
        };

        DataContext = dataContext;
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        // Shows the context menu directly below the add button.
        AddGroupContextMenu.PlacementTarget = addDeviceButton;
        AddGroupContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        AddGroupContextMenu.IsOpen = true;
    }

    private void MenuItem_AddGroup_Click(object sender, RoutedEventArgs e)
    {
        NLogHelper.LogDebug("添加主分组");
        // Logs an error and does nothing when the tree's data context is not an
        // AbsDeviceListViewModel.
        if (DeviceTree.DataContext is not AbsDeviceListViewModel viewModel)
        {
            NLogHelper.LogError("DeviceTree.DataContext 未被正确设置为 DeviceListViewModel 实例");
            return;
        }

        viewModel.AddGroup();
    }

    private void MenuItem_AddDevice_Click(object sender, RoutedEventArgs e)
    {
        // This is the same guard as in the add-group handler.
        if (DeviceTree.DataContext is not AbsDeviceListViewModel viewModel)
        {
            NLogHelper.LogError("DeviceTree.DataContext 未被正确设置为 DeviceListViewModel 实例");
            return;
        }

        viewModel.AddDeviceAction();
    }

    private void myTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    private void ZoomProgram_OnNavigating(object sender, NavigatingCancelEventArgs e)
    {
        // Only new navigations pass; back, forward and refresh are cancelled.
        if (e.NavigationMode != NavigationMode.New)
        {
            e.Cancel = true;
        }
    }
}
