/*
 * User-software tab page that shows the debug-tools view model passed in as its data context.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View.Tabs;

public partial class DebugToolsUserSoftwarePage : LifecyclePage
{
    public DebugToolsUserSoftwarePage(DebugToolsViewModel viewModel)
    {
        InitializeComponent();
        
        // 设置数据上下文
        DataContext = viewModel;
    }
}
