/*
 * Code-behind for the owned window that adds a schedule, sized to and centered over the
 * application's main window. The repeat-type combo box drives the layout: each selection swaps the
 * start-date label text and shows or hides the end date and the weekday or month-day pickers. The
 * enclosing date grid and the end-date picker then follow those visibilities. After each change,
 * the view model, when it is the DataContext, is asked to re-raise its end-date notification.
 * Either the close button or a mouse-down on the grid closes the window.
 */
using Config;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.ViewModel.Component;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Schedule.View.Component
{
    /// <summary>
    /// AddScheduleUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddScheduleWindow : MaskWindow
    {
        public AddScheduleWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // The window takes the main window's current rendered size so it covers it; with no
            // main window it falls back to 1920 by 1080.
            this.Width = Application.Current.MainWindow == null ? 1920 : Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow == null ? 1080 : Application.Current.MainWindow.ActualHeight;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RepeatTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still building the XAML,
            // before this named element is assigned. Returning early avoids touching unset fields.
            if (datePickerStartStatic == null)
            {
                return;
            }
            // The selected index is parsed as the enum's numeric value, so the combo box items
            // must be in the same order as the enum values. An index with no matching member, such
            // as -1 with nothing selected, parses to an undefined value and falls to default.
            RepeatMode.RepeatType repeateType = (RepeatMode.RepeatType)Enum.Parse(typeof(RepeatMode.RepeatType), comboBox_Retype.SelectedIndex.ToString(), true);

            switch (repeateType)
            {
                case RepeatMode.RepeatType.None:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate2");
                    endDateTextBlock.Visibility = Visibility.Collapsed;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                case RepeatMode.RepeatType.Dayly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    endDateTextBlock.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                //每周重复
                case RepeatMode.RepeatType.Weekly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    endDateTextBlock.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Visible;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                case RepeatMode.RepeatType.Monthly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    endDateTextBlock.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Visible;
                    break;

                default:
                    break;
            }

            // The date grid is shown only when the week or month picker is: Weekly shows the week
            // picker, so the grid is visible, while Dayly collapses both, so the grid collapses
            // too.
            dateSelectGrid.Visibility = itemsControl_week.Visibility == Visibility.Collapsed && itemsControl_month.Visibility == Visibility.Collapsed ? Visibility.Collapsed : Visibility.Visible;
            // The end-date picker mirrors its label, so None hides both.
            endDatePicker.Visibility = endDateTextBlock.Visibility;
            if (DataContext is AddScheduleViewModel vm)
            {
                vm.RepeatModeInfo.EndDateRaisePropertyChanged();
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
