/*
 * SSH tab page whose only job is to bind to the debug-tools view model it is given.
 */
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View.Tabs;

public partial class DebugToolsSshPage : LifecyclePage
{
    
    public DebugToolsSshPage(DebugToolsViewModel viewModel)
    {
        InitializeComponent();
            
        // 设置数据上下文
        DataContext = viewModel;
    }
}
