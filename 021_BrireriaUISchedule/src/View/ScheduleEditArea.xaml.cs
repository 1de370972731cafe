/*
 * Shows one week, Sunday to Saturday, as a time grid for editing schedules, with one column per
 * day and one grid row per time unit across 24 hours. When the control loads it takes its view
 * model from DataContext, fills WeekDays with the current week, gives the grid g_c to the view
 * model and registers callbacks the view model can invoke. Every week change follows the same
 * order: set WeekDays, push the dates into the day header controls, mark today and keep the date
 * picker inside the week, rebuild the grid, then let the view model redraw. The grid rebuild adds
 * the hour labels, the lines, the drop-target cells, a plus button for each hour and the
 * current-time marker. The isInit and isChangeWeek flags stop the size and date-picker handlers
 * from acting during loading and during week changes the code makes itself.
 */
using Config;
using GongSolutions.Wpf.DragDrop;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Schedule.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Button = System.Windows.Controls.Button;
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;
using Grid = System.Windows.Controls.Grid;
using TextBlock = System.Windows.Controls.TextBlock;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Schedule.View
{
    /// <summary>
    /// ScheduleEditArea.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleEditArea : UserControl
    {
        /// <summary>
        /// Taken from DataContext in OnLoaded. Until then it is null, and almost every method
        /// returns early without doing anything.
        /// </summary>
        public ScheduleEditAreaViewModel ViewModel { get; set; }

        public PlaylistDataAccess DataAccess { get; set; } = new PlaylistDataAccess();

        /// <summary>
        /// Recomputed on each size change as grid width divided by SmallestUnit and then by 24. For
        /// example, 1440 pixels wide with 60 units per hour gives 1.
        /// </summary>
        public double SmallestPix { get; set; } = 1;

        /// <summary>
        /// Refilled by DrawGrid in Sunday-to-Saturday order, so index i matches WeekDays[i].
        /// HandoffWeek relies on that match. The list stays empty until the first DrawGrid.
        /// </summary>
        public List<UC_DataWeekDay> WeekDayControls { get; set; } = new List<UC_DataWeekDay>();

        public ScheduleEditArea()
        {
            InitializeComponent();
            // The handler is removed before it is added, so this instance holds at most one
            // subscription to the theme event.
            CommonAppConfig.AppThemeTypeChanged -= ThemeChanged;
            CommonAppConfig.AppThemeTypeChanged += ThemeChanged;
        }

        /// <summary>
        /// 当主题发生改变的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ThemeChanged(object sender, AppThemeType e)
        {
            // DrawGrid reads the theme brushes again, so the rebuilt grid uses the new colors. The
            // view model then redraws its own items on top of the grid.
            DrawGrid();
            // 如果有选中的日程
            this.ViewModel?.DrawGrid();
        }

        /// <summary>
        /// 每个小时划分的数量
        /// </summary>
        public int SmallestUnit => this.ViewModel == null ? 60 : this.ViewModel.SmallestUnit;

        /// <summary>
        /// Number of rows one drop cell spans, 15 when there is no view model. SetBorderColor and
        /// the current-time marker both round to this step.
        /// </summary>
        public int SmallDragUnit => this.ViewModel == null ? 15 : this.ViewModel.SmallDragUnit;

        /// <summary>
        /// 绘制时间网格
        /// </summary>
        private void DrawGrid()
        {
            // Without a view model or a week there is nothing to lay out, so the old grid is left
            // as it is.
            if (this.ViewModel == null || this.ViewModel.WeekDays == null)
            {
                return;
            }

            // 先清除约束的数据
            this.ViewModel.Constriants.Clear();

            // 清除网格
            g_c.RowDefinitions.Clear();
            g_c.Children.Clear();

            double lineThickness = 1;
            var borderColor1 = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor10");
            var rowheaderColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SceduleRowHeaderBack");

            WeekDayControls.Clear();
            WeekDayControls.Add(sundayUC);
            WeekDayControls.Add(mondayUc);
            WeekDayControls.Add(tuesdayUc);
            WeekDayControls.Add(wednesdayUc);
            WeekDayControls.Add(thursdayUc);
            WeekDayControls.Add(fridayUc);
            WeekDayControls.Add(saturdayUc);

            // The day headers get the view model as drop handler but are not drop targets. Only
            // the cells made in SetBorderColor accept drops.
            sundayUC.AllowDrop = false;
            DragDrop.SetDropHandler(sundayUC, this.ViewModel);
            DragDrop.SetIsDropTarget(sundayUC, false);
            mondayUc.AllowDrop = false;
            DragDrop.SetDropHandler(mondayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(mondayUc, false);
            tuesdayUc.AllowDrop = false;
            DragDrop.SetDropHandler(tuesdayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(tuesdayUc, false);
            wednesdayUc.AllowDrop = false;
            DragDrop.SetDropHandler(wednesdayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(wednesdayUc, false);
            thursdayUc.AllowDrop = false;
            DragDrop.SetDropHandler(thursdayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(thursdayUc, false);
            fridayUc.AllowDrop = false;
            DragDrop.SetDropHandler(fridayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(fridayUc, false);
            saturdayUc.AllowDrop = false;
            DragDrop.SetDropHandler(saturdayUc, this.ViewModel);
            DragDrop.SetIsDropTarget(saturdayUc, false);

            //行背景
            for (int i = 0; i < this.ViewModel.WeekDays.Count; i++)
            {
                // Dates are copied into the header controls only when there is exactly one control
                // per day.
                if (WeekDayControls.Count == this.ViewModel.WeekDays.Count)
                {
                    WeekDayControls[i].Date = this.ViewModel.WeekDays[i];
                }

                Border b = new Border();
                b.BorderBrush = borderColor1;
                b.BorderThickness = new Thickness(0, 0, lineThickness, lineThickness);
                // The last day's background has no bottom border.
                if (i == this.ViewModel.WeekDays.Count - 1)
                {
                    b.BorderThickness = new Thickness(0, 0, lineThickness, 0);
                }
                Panel.SetZIndex(b, -99);
                Grid.SetColumn(b, 0);
                // Row 0 is skipped, so day i goes in row i + 1.
                Grid.SetRow(b, i + 1);
                g_m.Children.Add(b);
            }

            for (int i = 0; i < 24 * SmallestUnit; i++)
            {
                // One row is one sixtieth of an hour's height. For example, a GridRowHeight of 64
                // gives rows about 1.067 pixels tall, the same value SmallPixel gets.
                RowDefinition row = new RowDefinition() { Height = new GridLength(this.ViewModel.GridRowHeight / 60) };
                g_c.RowDefinitions.Add(row);
            }

            //时间text
            for (int i = 0; i < 24; i++)
            {
                Border thtainBorder = new Border();

                TextBlock time = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(4, 5, 4, 5),
                    Foreground = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("TextColor2"),
                    FontSize = 12,
                    Text = i.ToString().PadLeft(2, '0') + ":00"
                };
                thtainBorder.Child = time;
                thtainBorder.Background = rowheaderColor;
                Grid.SetColumn(thtainBorder, 0);
                // Each hour label covers that hour's block of rows. With 60 units, hour 2 covers
                // rows 121 to 180.
                Grid.SetRow(thtainBorder, i * SmallestUnit + 1);
                Grid.SetRowSpan(thtainBorder, SmallestUnit);
                g_c.Children.Add(thtainBorder);

                Line halfHourLine = new Line()
                {
                    X1 = 0,
                    X2 = g_c.ActualWidth,
                    Y1 = 0,
                    Y2 = 0,
                    Stroke = borderColor1,
                    StrokeThickness = lineThickness,
                    StrokeDashArray = new DoubleCollection { 8, 4 },
                    Width = Double.NaN
                };
                Grid.SetColumn(halfHourLine, 1);
                // The dashed line sits in the middle row of the hour. With 60 units, hour 2 gets
                // row 150; integer division rounds this for odd SmallestUnit values.
                Grid.SetRow(halfHourLine, i * SmallestUnit + SmallestUnit / 2);
                Grid.SetColumnSpan(halfHourLine, 7);
                g_c.Children.Add(halfHourLine);
            }

            //竖线
            for (int i = 0; i < this.ViewModel.WeekDays.Count; i++)
            {
                // One right-aligned vertical line per day column. Z-index 99 keeps it above the
                // cells and buttons, which sit at negative z-indexes.
                Border vline = new Border();
                vline.HorizontalAlignment = HorizontalAlignment.Right;
                vline.Width = lineThickness;
                vline.BorderBrush = borderColor1;
                vline.BorderThickness = new Thickness(0, 0, lineThickness, 0);
                Panel.SetZIndex(vline, 99);
                Grid.SetRow(vline, 1);
                Grid.SetRowSpan(vline, 24 * SmallestUnit);
                Grid.SetColumn(vline, i + 1);
                g_c.Children.Add(vline);
            }

            //横线
            for (int i = 0; i < 24; i++)
            {
                Border thtainBorder = new Border()
                {
                    BorderBrush = borderColor1,
                    BorderThickness = new Thickness(0, lineThickness, 0, 0)
                };
                Panel.SetZIndex(thtainBorder, 99);
                thtainBorder.Height = 1;
                // The top border of row (i + 1) * SmallestUnit marks each hour boundary. For
                // example, i = 0 draws it on row 60.
                Grid.SetRow(thtainBorder, (i + 1) * SmallestUnit);
                Grid.SetColumnSpan(thtainBorder, 7);
                Grid.SetColumn(thtainBorder, 1);
                g_c.Children.Add(thtainBorder);
            }


            // The rows and children were cleared above, so the cells, plus buttons and time marker
            // have to be added again.
            SetBorderColor();

            SetCurrentTimeLine();

            // Scrolls so the current hour is in view. At 09:xx with a row height of 64 the offset
            // is 577.
            scroll.ScrollToVerticalOffset(this.ViewModel.GridRowHeight * DateTime.Now.Hour + 1);
        }

        /// <summary>
        /// 判断是否过去的时间段
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool IsPastTime(int row, int col)
        {
            if (this.ViewModel == null || this.ViewModel.WeekDays == null || this.ViewModel.WeekDays.Count == 0)
            {
                return false;
            }

            // 判断时间段
            DateTime now = DateTime.Now;
            // col is 1-based, because column 0 holds the time labels. row is minutes added to that
            // day's midnight, so row 90 with col 2 means Monday 01:30.
            DateTime date = this.ViewModel.WeekDays[col - 1].Date;
            return date.AddMinutes(row) < now;
        }

        /// <summary>
        /// Refreshes the cells and the current-time marker without rebuilding rows or labels.
        /// </summary>
        public void SetCuttentTime()
        {
            SetBorderColor();

            SetCurrentTimeLine();
        }

        #region 绘制当前时间的指示图形

        /// <summary>
        /// The dot and the line are created once and reused. DrawGrid clears the grid's children,
        /// so they are added back whenever they are missing.
        /// </summary>
        private Ellipse ellipse;

        private Line lineCur;

        /// <summary>
        /// 设置当前时间
        /// </summary>
        private void SetCurrentTimeLine()
        {
            if (this.ViewModel == null || this.ViewModel.WeekDays == null || this.ViewModel.WeekDays.Count == 0)
            {
                return;
            }

            // 没有当前时间
            if (!this.ViewModel.WeekDays.Exists(r => r.Date == DateTime.Now.Date))
            {
                g_c.Children.Remove(ellipse);
                g_c.Children.Remove(lineCur);
                return;
            }

            var borderColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("EllipseFill");

            if (ellipse == null)
            {
                ellipse = new Ellipse();
                ellipse.Width = 7;
                ellipse.Height = 7;
                ellipse.Fill = borderColor;
                ellipse.HorizontalAlignment = HorizontalAlignment.Left;
                ellipse.VerticalAlignment = VerticalAlignment.Top;
                ellipse.Margin = new Thickness(-3.5, -3.5, 0, 0);
                Panel.SetZIndex(ellipse, 999);
            }
            if (!g_c.Children.Contains(ellipse))
            {
                g_c.Children.Add(ellipse);
            }

            if (lineCur == null)
            {
                lineCur = new Line();
                lineCur.X1 = 0;
                lineCur.Y1 = 0;
                lineCur.Y2 = 0;
                lineCur.Stroke = borderColor;
                lineCur.StrokeThickness = 1;
                Panel.SetZIndex(lineCur, 999);
            }
            // The 50 pixels taken off the width match the amount subtracted when GridColumnWidth
            // is computed.
            lineCur.X2 = g_c.ActualWidth - 50;
            if (!g_c.Children.Contains(lineCur))
            {
                g_c.Children.Add(lineCur);
            }

            // The minute is rounded down to the drag step by integer division. At 10:47 with a
            // step of 15, 47 / 15 = 3, so m = 45 and row = 10 * 60 + 45 = 645.
            double m = DateTime.Now.Minute / SmallDragUnit * SmallDragUnit;
            int row = DateTime.Now.Hour * SmallestUnit + (int)m;

            Grid.SetColumn(ellipse, 1);
            Grid.SetRow(ellipse, row);
            // Spanning 100 rows gives the 7-pixel dot a cell taller than itself, since a single
            // row is only about one pixel high.
            Grid.SetRowSpan(ellipse, 100);

            Grid.SetColumn(lineCur, 1);
            Grid.SetRow(lineCur, row);
            Grid.SetColumnSpan(lineCur, 7);
        }

        #endregion


        /// <summary>
        /// 内部边框
        /// </summary>
        public void SetBorderColor()
        {
            if (this.ViewModel == null || this.ViewModel.WeekDays == null || this.ViewModel.WeekDays.Count == 0)
            {
                return;
            }

            var boderbrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor4");
            var background = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SceduleGridCellBack");

            // Number of drop cells per day. A step of 15 gives 96 cells per column, 672 over the
            // week.
            int count = 24 * 60 / SmallDragUnit;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    HalfHourBorder half = new HalfHourBorder()
                    {
                        AllowDrop = false
                    };
                    // Every cell is a drop target, with the view model handling the drops.
                    DragDrop.SetDropHandler(half, this.ViewModel);
                    DragDrop.SetIsDropTarget(half, true);
                    half.Background = background;

                    Panel.SetZIndex(half, -100);
                    // Only the first cell of each hour adds a plus button. With a step of 15,
                    // cells 0, 4, 8, and so on map to hours 0, 1, 2.
                    if (i % (60 / SmallDragUnit) == 0)
                    {
                        AddAcheduleBorder(i / (60 / SmallDragUnit), j + 1);
                    }
                    // Row and span count in single rows, so each cell covers SmallDragUnit rows.
                    Grid.SetRow(half, i * SmallDragUnit);
                    Grid.SetRowSpan(half, SmallDragUnit);
                    Grid.SetColumn(half, j + 1);
                    g_c.Children.Add(half);
                }
            }
        }

        /// <summary>
        /// The button covers a full 60-row hour in the given day column. The lambda captures row
        /// and column, so each button knows its own hour.
        /// </summary>
        private void AddAcheduleBorder(int row, int column)
        {
            Button btn = new Button();
            btn.Style = ResourceDictionaryManager.GetResourceObj<Style>("PlusButton");
            // The preview event fires when the mouse button is pressed, not when it is released.
            btn.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                AddAchedule(row, column);
            };
            Panel.SetZIndex(btn, -99);
            Grid.SetRowSpan(btn, 60);
            Grid.SetRow(btn, row * 60);
            Grid.SetColumn(btn, column);
            btn.AllowDrop = true;
            g_c.Children.Add(btn);
        }

        private void AddAchedule(int row, int column)
        {
            // row is an hour, 0 to 23. column is 1-based, and anything outside the shown week is
            // ignored.
            if (row < 0 || row > 23)
            {
                return;
            }
            if (column < 1)
            {
                return;
            }
            if (this.ViewModel?.WeekDays?.Any() != true)
            {
                return;
            }
            if (column > this.ViewModel.WeekDays.Count)
            {
                return;
            }
            DateTime date = this.ViewModel.WeekDays[column - 1];
            DateTime start = date.Date.AddHours(row);
            DateTime end = start.AddHours(1);
            // An hour starting at 23:00 would end at the next midnight. Taking one second off
            // keeps it on the same day, so it ends at 23:59:59.
            if (end.Hour == 0 && end.Minute == 0 && end.Second == 0)
            {
                end = end.AddSeconds(-1);
            }
            // Nothing happens if the view model has not set AddNewSchedule.
            this.ViewModel.AddNewSchedule?.Invoke(start, end);
        }

        /// <summary>
        /// 获取现在时间在什么行，第几列
        /// </summary>
        /// <returns></returns>
        public (int row, int col) GetNowRowAndColumn()
        {
            // Only a full seven-day week is handled. Anything else returns (0, 0).
            if (this.ViewModel?.WeekDays == null || this.ViewModel.WeekDays.Count != 7)
            {
                return new(0, 0);
            }

            DateTime now = DateTime.Now;
            DateTime startDate = this.ViewModel.WeekDays[0].Date;
            // endDate is the midnight after Saturday, so all of Saturday counts as inside the
            // week.
            DateTime endDate = this.ViewModel.WeekDays[6].Date.AddDays(1);
            if (now < startDate)
            {
                // 过去日程表
                return new(0, 0);
            }
            else if (now >= endDate)
            {
                // 未来日程表
                return new(0, 7);
            }
            int i = (now.Date - startDate).Days;
            // The column here is 0-based (days since Sunday) and the row is the hour plus 1. For
            // example, Wednesday 14:20 gives (15, 3).
            return new(now.Hour + 1, i);
        }

        /// <summary>
        /// 判断是在今天之前还是之后，之前表明T和日程表比较为-1，之后表示T比日程表为1，
        /// 表示在日程表范围内0
        /// </summary>
        /// <returns></returns>
        public int IsBeforeOrAfter()
        {
            // Returns 0 when there is no week, or when the week contains today.
            if (this.ViewModel == null ||
                this.ViewModel.WeekDays == null ||
                this.ViewModel.WeekDays.Count == 0 ||
                this.ViewModel.WeekDays.Exists(r => r.Date == DateTime.Now.Date))
            {
                return 0;
            }
            // Compares the week's last date with now. It gives -1 when that date is already past,
            // meaning the shown week lies in the past, and 1 otherwise.
            return this.ViewModel.WeekDays.LastOrDefault() < DateTime.Now ? -1 : 1;
        }

        /// <summary>
        /// UI手动改变的时候事件
        /// </summary>
        /// <param name="startDateTime"></param>
        public void DateChanged(DateTime startDateTime)
        {
            // Invoked by the view model through its DateChanged callback. WeekDays is not changed
            // here, and startDateTime only picks the hour to scroll to.
            HandoffWeek();
            //选中date
            SetUIDate();
            DrawGrid();
            if (this.ViewModel != null)
            {
                this.ViewModel?.DrawGrid();
                scroll.ScrollToVerticalOffset(this.ViewModel.GridRowHeight * startDateTime.Hour + 1);
            }
        }

        private void OnLoaded()
        {
            this.ViewModel = this.DataContext as ScheduleEditAreaViewModel;
            if (this.ViewModel == null)
            {
                return;
            }

            this.ViewModel.DateChanged = DateChanged;
            // Cleared so no callback from an earlier load remains.
            this.ViewModel.ChangedSchedule2Playlist = null;
            this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(DateTime.Today);

            // The view model draws into the same grid that DrawGrid rebuilds.
            this.ViewModel.SetGrid(g_c);
            // Runs the same steps as ThisWeek_Click, but whether or not today is already shown.
            this.ViewModel.GoToTodayAction = () =>
            {
                dateRange.SelectedDate = this.ViewModel.WeekDays[0];
                this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(DateTime.Today);
                HandoffWeek();
                //选中date
                SetUIDate();
                DrawGrid();
                this.ViewModel.DrawGrid();
            };

            // Lets the view model scroll to the current hour and refresh the time marker.
            this.ViewModel.LoadParmAction = () =>
            {
                scroll.ScrollToVerticalOffset(this.ViewModel.GridRowHeight * DateTime.Now.Hour + 1);
                SetCurrentTimeLine();
            };

            // GridColumnWidth is the grid width minus the 50-pixel label area, split over seven
            // days.
            this.ViewModel.GridColumnWidth = (g_c.ActualWidth - 50) / 7;
            // 64 / 60 gives about 1.0667 pixels per row when SmallestUnit is 60.
            this.ViewModel.SmallPixel = 64d / SmallestUnit;
            // With no relations the grid is drawn here. Otherwise this method does not call
            // DrawGrid; it passes the first relation marked IsSelected, possibly null, to the view
            // model and marks it selected.
            if (this.ViewModel.Schedule == null || this.ViewModel.Schedule.RelationList.Count == 0)
            {
                SetUIDate();
                DrawGrid();
            }
            else
            {
                var schedule2Playlist = this.ViewModel.Schedule.RelationList.FirstOrDefault(x => x.IsSelected);
                this.ViewModel.SelectedSchedule2PlaylistChanged(schedule2Playlist);
                schedule2Playlist?.SetSelected(true);
            }
            // Stays true if DataContext is not the expected view model, because the early return
            // skips this line. In that case the size and picker handlers keep doing nothing.
            isInit = false;
        }

        /// <summary>
        /// UI上选中当前一周的周日到周六
        /// </summary>
        private void SetUIDate()
        {
            if (this.ViewModel == null)
            {
                return;
            }
            WeekDayControls.ForEach(r => r.IsNow = false);

            // Today's header is found by year, month and day, so any time part of a date does not
            // matter.
            var today = WeekDayControls.FirstOrDefault(r => r.Date.Year == DateTime.Now.Year && r.Date.Month == DateTime.Now.Month && r.Date.Day == DateTime.Now.Day);
            if (today != null)
            {
                today.IsNow = true;
            }

            // The equality check compares full DateTime values. If the picker's date is not one of
            // the week's dates, the picker moves to the week's Sunday.
            if (!this.ViewModel.WeekDays.Exists(r => r == dateRange.SelectedDate))
            {
                dateRange.SelectedDate = this.ViewModel.WeekDays[0];
            }
        }

        /// <summary>
        /// 上一周
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LeftWeek_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }
            // While this flag is set, the date-picker handler ignores the SelectedDate change that
            // SetUIDate may make.
            isChangeWeek = true;
            // 上一周
            var sunday = this.ViewModel.WeekDays.FirstOrDefault();
            // One day before the week's Sunday is the previous Saturday, so the rebuilt week is
            // the one before.
            sunday = sunday.AddDays(-1);
            this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(sunday.Date);
            HandoffWeek();
            //选中date
            SetUIDate();
            DrawGrid();
            this.ViewModel.DrawGrid();
            isChangeWeek = false;
        }

        /// <summary>
        /// 本周
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisWeek_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }
            // Does nothing when today is already shown. Contains needs an exact match with today's
            // midnight.
            if (!this.ViewModel.WeekDays.Contains(DateTime.Today))
            {
                isChangeWeek = true;
                dateRange.SelectedDate = this.ViewModel.WeekDays[0];
                this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(DateTime.Today);
                HandoffWeek();
                //选中date
                SetUIDate();
                DrawGrid();
                this.ViewModel.DrawGrid();
                isChangeWeek = false;
            }
        }

        /// <summary>
        /// 下一周
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightWeek_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }
            isChangeWeek = true;
            // 下一周
            var sunday = this.ViewModel.WeekDays.LastOrDefault();
            // One day after Saturday is the next Sunday, which starts the following week.
            sunday = sunday.AddDays(1);
            this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(sunday.Date);
            HandoffWeek();
            //选中date
            SetUIDate();
            DrawGrid();
            this.ViewModel.DrawGrid();
            isChangeWeek = false;
        }

        internal void HandoffWeek()
        {
            if (this.ViewModel == null)
            {
                return;
            }
            // Each header control takes the day at the same index. WeekDays needs at least as many
            // entries as there are controls.
            for (int i = 0; i < WeekDayControls.Count; i++)
            {
                WeekDayControls[i].ChangeDate(this.ViewModel.WeekDays[i]);
            }
        }

        public static List<DateTime> GetCurrentWeekDaysFromSundayToSaturday(DateTime day)
        {
            // DayOfWeek counts Sunday as 0, so subtracting its value lands on that week's Sunday.
            // A Wednesday (3) goes back 3 days. Any time of day on the input date is kept on all
            // seven dates.
            int todoyWeek = (int)day.DayOfWeek;
            var monday = day.AddDays(-todoyWeek);
            List<DateTime> dates = new List<DateTime>();
            for (int i = 0; i < 7; i++)
            {
                dates.Add(monday.AddDays(i));
            }
            return dates;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes before the first load finishes are ignored.
            if (isInit)
            {
                return;
            }
            this.SmallestPix = g_c.ActualWidth / this.SmallestUnit / 24;
            //重置UI
            DrawGrid();
            if (this.ViewModel != null)
            {
                this.ViewModel.GridColumnWidth = (g_c.ActualWidth - 50) / 7;
                // Resets the row height to 64 and SmallPixel to 64 / 60, the same value OnLoaded
                // sets when SmallestUnit is 60.
                this.ViewModel.GridRowHeight = 64;
                this.ViewModel.SmallPixel = 1.0666666666666667;
                this.ViewModel.DrawGrid();
            }
        }

        private bool isChangeWeek;

        private void dateRange_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            // Skipped during week changes the code makes itself, and when the picker's DisplayDate
            // already equals the selected date. Otherwise the week containing the picked date is
            // shown.
            if (dateRange.SelectedDate != null && this.ViewModel != null && !isChangeWeek)
            {
                var picker = sender as CustomDatePicker;
                if (picker == null || picker.DisplayDate == dateRange.SelectedDate)
                {
                    return;
                }
                this.ViewModel.WeekDays = GetCurrentWeekDaysFromSundayToSaturday(dateRange.SelectedDate.Value);
                HandoffWeek();
                //选中date
                SetUIDate();
                DrawGrid();
                this.ViewModel.DrawGrid();
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Time passes while the control is hidden, so the marker is moved again when it
            // becomes visible.
            if (IsVisible)
            {
                SetCurrentTimeLine();
            }
        }

        private bool isInit = true;

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (this.ViewModel == null)
                {
                    return;
                }

                // Space deletes through the view model. Marking the event handled stops the key
                // from routing any further.
                this.ViewModel.DeleteProgram();
                e.Handled = true;
            }
        }
    }
}
