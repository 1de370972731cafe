/*
 * Code-behind for the schedule list control; it only loads its XAML.
 */
using Brireria.UI.Schedule.ViewModel.LeftProgramList;

namespace Brireria.UI.Schedule.Controls.View;

/// <summary>
/// ScheduleListUC.xaml 的交互逻辑
/// </summary>
public partial class ScheduleListUC : UserControl
{
    public ScheduleListUC()
    {
        InitializeComponent();
    }

}
