/*
 * Code-behind for a repeat-schedule entry form: it creates its own view model, binds it as
 * DataContext, and reshapes the form whenever the repeat-type combo box changes. The selected
 * index decides which date, week and month panels are shown. The week and month choices also call
 * a method on the view model's RepeatModeInfo.
 */
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// BrightTimeSetAddView.xaml 的交互逻辑
    /// </summary>
    public partial class BrightTimeSetAddView : UserControl
    {
        /// <summary>
        /// Created when the field is initialised, before the constructor body runs, so an instance
        /// always exists when DataContext is assigned; assigning this property later does not
        /// update DataContext.
        /// </summary>
        public BrightTimeSetAddVM BrightTimeSetAddVM { get; set; } = new BrightTimeSetAddVM();

        public BrightTimeSetAddView()
        {
            InitializeComponent();
            // Set after InitializeComponent, so bindings declared in XAML resolve against this
            // view model instance.
            this.DataContext = BrightTimeSetAddVM;
        }


        private void comboBox_Retype_SelectedChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Any change of repeat type discards a previously picked end date.
            datePickerEnd.SelectedDate = null;
            // Index 0 shows only the execution-date panel, 1 only the effective-date panel, 2
            // effective date plus week, 3 effective date plus month; any other index, such as -1
            // when nothing is selected, leaves every panel as it was.
            switch (comboBox_Retype.SelectedIndex)
            {
                case 0:
                    stackPanel_EffectiveDate.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_Week.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_Month.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_ExecutionDate.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 1:
                    stackPanel_EffectiveDate.Visibility = System.Windows.Visibility.Visible;
                    stackPanel_Week.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_Month.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_ExecutionDate.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    stackPanel_EffectiveDate.Visibility = System.Windows.Visibility.Visible;
                    stackPanel_Week.Visibility = System.Windows.Visibility.Visible;
                    stackPanel_Month.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_ExecutionDate.Visibility = System.Windows.Visibility.Collapsed;
                    // The null-conditional check skips the call when the view model or its
                    // RepeatModeInfo is not set.
                    if (BrightTimeSetAddVM?.RepeatModeInfo != null)
                    {
                        BrightTimeSetAddVM.RepeatModeInfo.VaildWeekDay();
                    }
                    break;
                case 3:
                    stackPanel_EffectiveDate.Visibility = System.Windows.Visibility.Visible;
                    stackPanel_Week.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanel_Month.Visibility = System.Windows.Visibility.Visible;
                    stackPanel_ExecutionDate.Visibility = System.Windows.Visibility.Collapsed;
                    if (BrightTimeSetAddVM?.RepeatModeInfo != null)
                    {
                        BrightTimeSetAddVM.RepeatModeInfo.VaildMonthDay();
                    }
                    break;
            }
        }
    }
}
