/*
 * Code-behind for the schedule page, a LifecyclePage whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Schedule.ViewModel;

namespace Brireria.UI.Schedule.View
{
    /// <summary>
    /// SchedulePage.xaml 的交互逻辑
    /// </summary>
    public partial class SchedulePage : LifecyclePage
    {
        public SchedulePage()
        {
            InitializeComponent();
        }

    }
}
