/*
 * Schedule check view that creates its own ScheduleCheckWindowVM on construction, sets it as
 * DataContext for the XAML bindings and exposes it through ViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Program.ViewModel;

namespace Brireria.UI.Program.View;

/// <summary>
/// ScheduleCheckWindow.xaml 的交互逻辑
/// </summary>
public partial class ScheduleCheckWindow : UserControl
{
    public ScheduleCheckWindow()
    {
        InitializeComponent();
        ViewModel = new ScheduleCheckWindowVM();
        DataContext = ViewModel;
    }


    public ScheduleCheckWindowVM ViewModel { get; set; }
}
