/*
 * Code-behind for two views and a small id holder. ProgramPage only loads its XAML.
 * PublishCheckWindow creates its own PublishCheckWindowVM and makes it the DataContext, so its
 * bindings resolve against that instance.
 */
using Config;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Program.View;

class SelectWidgetContainerData
{
    public string widgetContainerId {get; set;}

    public string widgetId { get; set; }

}

public partial class ProgramPage : LifecyclePage
{
    public ProgramPage()
    {
        InitializeComponent();
    }


}

/// <summary>
/// PublishCheckWindow.xaml 的交互逻辑
/// </summary>
public partial class PublishCheckWindow : UserControl
{
    public PublishCheckWindow()
    {
        InitializeComponent();
        ViewModel = new PublishCheckWindowVM();
        // This is set after InitializeComponent, and the same object is exposed through ViewModel.
        DataContext = ViewModel;

    }


    public PublishCheckWindowVM ViewModel { get; set; }
}
