/*
 * Log tab page bound to the debug-tools view model it is given. Each of its three click handlers
 * runs one of the view model's open-folder commands with a null parameter.
 */
using System.Windows;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View.Tabs;

public partial class DebugToolsLogPage : LifecyclePage
{
    public DebugToolsLogPage(DebugToolsViewModel viewModel)
    {
        InitializeComponent();
            
        // 设置数据上下文
        DataContext = viewModel;
    }
    
    private void OpenDownloadFolder_Click(object sender, RoutedEventArgs e)
    {
        // The pattern check makes the handler do nothing if the DataContext is no longer a
        // DebugToolsViewModel.
        if (DataContext is DebugToolsViewModel viewModel)
        {
            viewModel.OpenFolderCommand.Execute(null);
        }
    }
    private void OpenDownloadFolder2_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is DebugToolsViewModel viewModel)
        {
            viewModel.OpenFolderCommand2.Execute(null);
        }
    }
    private void OpenDownloadFolder3_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is DebugToolsViewModel viewModel)
        {
            viewModel.OpenFolderCommand3.Execute(null);
        }
    }
}
