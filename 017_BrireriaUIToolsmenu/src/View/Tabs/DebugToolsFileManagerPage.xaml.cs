/*
 * Tab page for the file manager that takes the shared debug-tools view model and binds to it.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View.Tabs;

public partial class DebugToolsFileManagerPage : LifecyclePage
{
    public DebugToolsFileManagerPage(DebugToolsViewModel viewModel)
    {
        InitializeComponent();
        
        // 设置数据上下文
        DataContext = viewModel;
    }
}
