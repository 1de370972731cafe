/*
 * Code-behind for the schedule property editor, whose form adapts to the repeat type chosen in a
 * combo box. Each type sets its own start-date label text and shows or hides the end-date panel
 * and the weekday and month-day pickers. A static language-change event re-runs that same handler
 * so the label is re-read in the new language. Wheel input over the list scrolls the enclosing
 * scroll viewer instead.
 */
using Config;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.ViewModel;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Brireria.UI.Schedule.View
{
    /// <summary>
    /// ScheduleEditProperty.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleEditProperty : UserControl
    {
        public ScheduleEditPropertyViewModel ViewModel { get; set; }
        public PlaylistDataAccess DataAccess { get; set; } = new PlaylistDataAccess();
        public ScheduleEditProperty()
        {
            InitializeComponent();


            // Removing before adding keeps at most one subscription of this instance's handler on
            // the static event.
            CommonAppConfig.AppLanguageChanged -= LangChanged;
            CommonAppConfig.AppLanguageChanged += LangChanged;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.OnLoaded();
        }

        private void OnLoaded()
        {
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Delta is positive when the wheel turns away from the user, so subtracting it scrolls
            // up; one notch of 120 moves the offset by 120 units. e.Handled is not set.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        }

        private void comboBox_Retype_SelectedChanged(object sender, SelectionChangedEventArgs e)
        {

            // The selected index is read as the enum's numeric value, so item order must match
            // enum value order; an index with no member falls to default and changes nothing.
            switch ((RepeatMode.RepeatType)Enum.Parse(typeof(RepeatMode.RepeatType), comboBox_Retype.SelectedIndex.ToString(), true))
            {
                case RepeatMode.RepeatType.None:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate2");
                    // Only the None type hides the end-date panel, since a one-off schedule has
                    // just a start date.
                    datePickerEndPanel.Visibility = Visibility.Collapsed;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                case RepeatMode.RepeatType.Dayly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    datePickerEndPanel.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                //每周重复
                case RepeatMode.RepeatType.Weekly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    datePickerEndPanel.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Visible;
                    itemsControl_month.Visibility = Visibility.Collapsed;
                    break;
                case RepeatMode.RepeatType.Monthly:
                    datePickerStartStatic.Text = ResourceDictionaryManager.GetResource("Schedule_Property_StartDate");
                    datePickerEndPanel.Visibility = Visibility.Visible;
                    itemsControl_week.Visibility = Visibility.Collapsed;
                    itemsControl_month.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        public void LangChanged(object sender, LanguageType e)
        {
            // The handler uses neither argument, so nulls are passed; it re-fetches the label
            // resource for the current language and re-applies visibilities for the current
            // selection.
            comboBox_Retype_SelectedChanged(null, null);
        }

    }
}
