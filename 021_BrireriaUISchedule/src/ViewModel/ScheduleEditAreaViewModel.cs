/*
 * Drives a seven-day schedule editing grid in which each schedule-to-playlist relation is drawn as
 * one ScheduleConstriant box per matching day. A box's grid column is the day's position in
 * WeekDays plus one, and its rows count minutes from midnight. LoadParams and DrawGrid rebuild
 * every box from Schedule.RelationList, while the per-relation callbacks installed by
 * SetChangeAction redraw or realign single relations when their data changes. Drag-and-drop
 * handlers show a hint border, refuse past or crowded slots, and on drop move a box and reorder
 * its overlap group. Overlapping boxes in a day column are grouped with a union-find pass and
 * given side-by-side MarginIndex slots, and every change is saved through
 * Schedule2PlayListService. The shared isEditing flag mutes the change callbacks and switches the
 * overlap sort order during bulk redraws.
 */
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Schedule;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Schedule.Helper;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.View;
using Brireria.UI.Schedule.View.Component;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DateTimeHelper = Brireria.Base.Utils.Helper.DateTimeHelper;

namespace Brireria.UI.Schedule.ViewModel
{
    public class ScheduleEditAreaViewModel : ViewModelBase, IDropTarget
    {
        private double _gridColumnWidth;

        public Grid EditGrid { get; set; }

        /// <summary>
        /// Seven dates shown in the grid. The date at index i is drawn in grid column i + 1, and
        /// every drawing and drop path returns early when fewer than seven are present.
        /// </summary>
        public List<DateTime> WeekDays { get; set; } = new List<DateTime>();
        public double GridRowHeight { get; set; } = 64;

        /// <summary>
        /// Multiplier applied to the hour when a time is turned into a row, so with 60 a start of
        /// 09:30 lands on row 9 * 60 + 30 = 570.
        /// </summary>
        public int SmallestUnit { get; set; } = 60;
        /// <summary>
        /// Step, in minutes and rows, used by the thumb resize handlers. It is also the shortest
        /// length kept when the start is dragged and the rounding step for the today hint height.
        /// </summary>
        public int SmallDragUnit { get; set; } = 15;

        /// <summary>
        /// Invoked by GoToTodayCommand.
        /// </summary>
        public Action GoToTodayAction { get; set; } = () => { };

        /// <summary>
        /// Invoked at the end of every LoadParams call that had data.
        /// </summary>
        public Action LoadParmAction { get; set; } = () => { };
        /// <summary>
        /// Callback passed to the constructor; AddNewScheduleCommand calls it with a start and an
        /// end time.
        /// </summary>
        public readonly Action<DateTime, DateTime> AddNewSchedule;
        /// <summary>
        /// Hint rectangle reused for every drag over a time cell or an existing box. It is added to
        /// EditGrid at most once and taken out again by DragLeave.
        /// </summary>
        private readonly Border dragBorder = new Border();
        /// <summary>
        /// Hint rectangle reused for drags over a day header, handled the same way as dragBorder.
        /// </summary>
        private readonly Border dragBorderDay = new Border();
        /// <summary>
        /// Setting the width also copies it into the RelData of every box already in Constriants,
        /// and BuildSchedulingItem copies it into each new one. Drop2Border uses this ColumnWidth
        /// to turn a drop X position into an overlap slot.
        /// </summary>
        public double GridColumnWidth
        {
            get
            {
                return _gridColumnWidth;
            }
            set
            {
                _gridColumnWidth = value;
                foreach (var item in Constriants)
                {
                    item.RelData.ColumnWidth = value;
                }

            }
        }

        /// <summary>
        /// Multiplied by 15 (or by SmallDragUnit in TopThumb_DragDelta) to give the smallest
        /// vertical drag, in DragDeltaEventArgs units, that the thumb handlers act on.
        /// </summary>
        public double SmallPixel { get; set; }

        /// <summary>
        /// 是否上下拖拽
        /// </summary>
        public bool isUpDownDrag { get; set; } = false;

        /// <summary>
        /// Every box currently placed on EditGrid by this view model. Several boxes share one
        /// RelData Uuid when a relation covers several days, and most lookups here go by that Uuid.
        /// </summary>
        public List<ScheduleConstriant> Constriants { get; set; } = new List<ScheduleConstriant>();


        /// <summary>
        /// Only taken off the grid and emptied, by DrawGrid, in this class.
        /// </summary>
        public List<ScheduleThumb> ScheduleThumbs { get; set; } = new List<ScheduleThumb>();

        public List<ScheduleThumb> TempScheduleThumbs { get; set; } = new List<ScheduleThumb>();
        private DateTime now = DateTime.Now;
        public DateTime Now
        {
            get { return now; }
            set
            {
                now = value;
                RaisePropertyChanged(nameof(Now));
            }
        }

        private ScheduleData _schedule;

        public List<SolidColorBrush> SolidColors { get; set; } = new List<SolidColorBrush>();

        public List<SolidColorBrush> OpcSolidColors { get; set; } = new List<SolidColorBrush>();

        /// <summary>
        /// While true, ChangeAction and DragChangeAction do nothing, ProcessOverlappingObjects
        /// sorts by ConstraintPriority, and SetMarginIndex numbers slots plainly 0..n-1.
        /// </summary>
        private bool isEditing = false;

        /// <summary>
        /// Colors are loaded first so GetColorBrush has entries before any box is built.
        /// </summary>
        public ScheduleEditAreaViewModel(Action<DateTime, DateTime> addNewSchedule)
        {
            InitColor();
            AddNewSchedule = addNewSchedule;
        }


        /// <summary>
        /// Called with the new start date when a selection moves the view to another week. While it
        /// is null, SelectedSchedule2PlaylistChanged does nothing at all.
        /// </summary>
        public Action<DateTime> DateChanged { get; set; }
        public Schedule2Playlist ChangedSchedule2Playlist { get; set; }

        /// <summary>
        /// 左侧列表选中变化
        /// </summary>
        /// <param name="schedule2Playlist"></param>
        public void SelectedSchedule2PlaylistChanged(Schedule2Playlist schedule2Playlist)
        {
            // A null selection, or the same relation (by Uuid) selected again, is ignored, so
            // repeating a selection does not move the view again.
            if (DateChanged == null || schedule2Playlist == null || (ChangedSchedule2Playlist != null && schedule2Playlist.Uuid == ChangedSchedule2Playlist.Uuid)) return;
            RepeatMode repeatMode = new RepeatMode();
            RepeatModeExpand.Init(repeatMode, schedule2Playlist);
            // RepeatModeExpand.Init fills the repeat settings from the relation, and only
            // StartDate is read. Only a start later than now can move the view, and the week is
            // switched only when both lists are non-empty and the week's first day differs from
            // WeekDays[0].
            if (repeatMode.StartDate > DateTime.Now)
            {
                var weekDays = ScheduleEditArea.GetCurrentWeekDaysFromSundayToSaturday(repeatMode.StartDate.Date);
                if (weekDays.Count > 0 && WeekDays.Count > 0 && weekDays[0] != WeekDays[0])
                {
                    WeekDays = weekDays;
                    DateChanged(repeatMode.StartDate);
                }
            }
            // Stored even when the week stays the same, so the Uuid check above always compares
            // against the last handled selection.
            ChangedSchedule2Playlist = schedule2Playlist;
        }

        public ICommand AddNewScheduleCommand
        {
            get
            {
                // A new command object is built on every read. The new schedule runs from the
                // current moment to one second before tomorrow, i.e. 23:59:59 today.
                return new DelegateCommand<object>(res =>
                {
                    AddNewSchedule(System.DateTime.Now, DateTime.Today.AddDays(1).AddSeconds(-1));
                }, arg => true);
            }
        }

        public ScheduleData Schedule
        {
            get { return _schedule; }
            set
            {
                _schedule = value;
                RaisePropertyChanged(nameof(Schedule));
            }
        }


        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="data"></param>
        public void LoadParams(ScheduleData data)
        {
            // A null schedule leaves the view and isEditing untouched.
            if (data == null)
            {
                return;
            }
            // isEditing is raised before drawing so the relation callbacks stay quiet and overlap
            // sorting follows saved priorities during the rebuild.
            isEditing = true;
            Schedule = data;
            foreach (var item in data.RelationList)
            {
                // IndexOf on the same list gives each relation its position, so relation k gets
                // color k modulo the palette size. With six colors, position 7 gets color 1, and
                // -1 falls back to color 0.
                var sn = this.Schedule.RelationList.IndexOf(item);
                if (sn < 0)
                {
                    sn = 0;
                }
                item.SelectedBrush = GetColorBrush(sn);
                item.SelectClrIndex = sn;
                item.NormalBrush = GetColorBrushOpc(sn);
            }

            // DrawGrid is not awaited, so the lines below run as soon as it reaches its wait for
            // the new boxes to load. DrawGrid clears isEditing itself once they have loaded.
            DrawGrid();
            // ToList walks a copy of the list while each relation gets its change, drag and delete
            // callbacks.
            this.Schedule.RelationList.ToList().ForEach(r =>
            {
                SetChangeAction(r);
            });
            // When nothing was drawn, isEditing is cleared here as well. This covers the case
            // where DrawGrid returned before its own reset, for example with fewer than seven
            // WeekDays.
            if (Constriants.Count == 0)
            {
                isEditing = false;
            }
            LoadParmAction?.Invoke();
        }

        /// <summary>
        /// Every Children change in this class is skipped while EditGrid is null, so this must run
        /// before drawing has any visible effect.
        /// </summary>
        public void SetGrid(Grid grid)
        {
            EditGrid = grid;
        }

        private ICommand _goToTodayCommand;

        public ICommand GoToTodayCommand
        {
            get
            {
                // Built once and cached, unlike AddNewScheduleCommand.
                return _goToTodayCommand ?? (_goToTodayCommand = new DelegateCommand<object>(GoToToday, arg => true));
            }
        }

        private void GoToToday(object obj)
        {
            GoToTodayAction?.Invoke();
        }

        private ICommand _deleteProgramCommand;

        public ICommand DeleteProgramCommand
        {
            get
            {
                if (_deleteProgramCommand == null)
                {
                    _deleteProgramCommand = new DelegateCommand<object>(OnDeleteProgramCommand);
                }
                return _deleteProgramCommand;
            }
        }

        /// <summary>
        /// Acts only when the command parameter is a Schedule2Playlist and a schedule is loaded.
        /// The relation leaves the list and the grid only after the service reports a successful
        /// delete.
        /// </summary>
        private void OnDeleteProgramCommand(object parameter)
        {
            if (parameter is Schedule2Playlist  s)
            {
                if (this.Schedule == null || this.Schedule.RelationList == null)
                {
                    return;
                }
                if (NormalSingleton<Schedule2PlayListService>.Instance.DeleteScheduleRelation(s.Uuid))
                {
                    this.Schedule?.RelationList.Remove(s);
                    // DeleteAction, installed by SetChangeAction, calls DeleteData (delete by Uuid
                    // plus SetSize) and then removes every box of this relation from EditGrid and
                    // Constriants.
                    s.DeleteAction?.Invoke(s);
                    // If the deleted relation was selected, selection moves to the first remaining
                    // box. SelectedChanged first clears IsSelected on every box's relation, then
                    // the chosen relation is set, so only that relation ends up selected. With no
                    // boxes left, nothing is selected.
                    if (s.IsSelected)
                    {
                        var con = Constriants.FirstOrDefault();
                        if (con == null)
                        {
                            return;
                        }
                        con?.SelectedChanged?.Invoke();
                        con.RelData.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the delete command, but for the relation currently marked IsSelected. After
        /// a successful delete, the first remaining box is selected.
        /// </summary>
        public void DeleteProgram()
        {
            if (this.Schedule == null || this.Schedule.RelationList == null)
            {
                return;
            }
            var currentRelData = this.Schedule.RelationList.FirstOrDefault(r => r.IsSelected);
            if (currentRelData == null)
            {
                return;
            }
            if (NormalSingleton<Schedule2PlayListService>.Instance.DeleteScheduleRelation(currentRelData.Uuid))
            {
                this.Schedule?.RelationList.Remove(currentRelData);
                currentRelData.DeleteAction?.Invoke(currentRelData);
                var con = Constriants.FirstOrDefault();
                if (con == null)
                {
                    return;
                }
                con?.SelectedChanged?.Invoke();
                con.RelData.IsSelected = true;
            }

        }

        /// <summary>
        /// 排期拖拽添加，刷新排程表
        /// </summary>
        public async Task DrawGrid()
        {
            // isEditing stays raised until every new box has loaded. This way the Loaded-driven
            // overlap pass sorts by ConstraintPriority and no ChangeAction fires in the middle of
            // the rebuild.
            isEditing = true;
            // All existing boxes and thumbs leave the grid before the checks below, so an early
            // return still leaves an empty grid.
            Constriants?.ForEach(r =>
            {
                EditGrid?.Children.Remove(r);
            });
            Constriants?.Clear();

            ScheduleThumbs?.ForEach(r =>
            {
                EditGrid?.Children.Remove(r);
            });
            ScheduleThumbs?.Clear();

            // With fewer than seven days or no schedule, the grid stays empty and isEditing stays
            // raised. LoadParams clears it in that case when it is the caller.
            if (WeekDays == null || WeekDays.Count < 7 || Schedule == null)
            {
                return;
            }
            // A relation is drawn only when both constraint times are present and at least one
            // shown date lies between its start date and end date inclusive. A relation running
            // Monday to Wednesday yields those three dates when they are shown.
            foreach (var item in this.Schedule.RelationList)
            {
                if (item != null && item.ConstraintStartTime != null && item.ConstraintEndTime != null)
                {
                    var StartTimeItem = ConvertDateTime(item.ConstraintStartTime);
                    var EndTimeItem = ConvertDateTime(item.ConstraintEndTime);
                    //保留在这两周内的数据
                    var list = WeekDays.Where(x => x >= StartTimeItem.Date && x <= EndTimeItem.Date).ToList();
                    if (list.Count != 0)
                    {
                        DrawDateToGrid(item, StartTimeItem, EndTimeItem, list);
                    }
                }
            }
            // Boxes were added in Edit mode, which skips margin work in BuildSchedulingItem, and
            // their overlap layout runs in Constriant_Loaded. The flag is therefore cleared only
            // after all of them have loaded.
            await WaitForControlsLoadedAsync(Constriants);//再等着数据加载完成
            isEditing = false;
        }

        /// <summary>
        /// 拖拽排期时改变局部的排期绘制
        /// </summary>
        public void DrawScheduleToGridSingle(Schedule2Playlist item)
        {
            // Unlike DrawGrid, existing boxes are kept and this relation's boxes are added as new
            // ones. isEdit false gives the first box a color one above the highest in use, and
            // later days reuse it through the Uuid lookup in BuildSchedulingItem. Add mode gives
            // each box the next free MarginIndex in its overlap group.
            if (WeekDays == null || WeekDays.Count < 7)
            {
                return;
            }
            if (item.ConstraintStartTime == null || item.ConstraintEndTime == null)
            {
                return;
            }
            var StartTimeItem = ConvertDateTime(item.ConstraintStartTime);
            var EndTimeItem = ConvertDateTime(item.ConstraintEndTime);
            var list = WeekDays.Where(x => x >= StartTimeItem.Date && x <= EndTimeItem.Date).ToList();
            if (list.Count == 0)
            {
                return;
            }
            // Callbacks are installed before drawing so the new relation reacts to later edits.
            SetChangeAction(item);
            DrawDateToGrid(item, StartTimeItem, EndTimeItem, list, isEdit: false, dragType: DragTypeEnum.Add);
        }

        /// <summary>
        /// 单个排期改动拖拽绘制到表格
        /// </summary>
        /// <param name="item"></param>
        public void DrawOneScheduleToGrid(Schedule2Playlist item, int marginIndex)
        {
            // The old boxes are removed before the checks below. A relation whose times are
            // missing or fall outside the week therefore just disappears from the grid.
            int index = 0;
            ClearScheduleAndThumb(item, ref index);
            if (WeekDays == null || WeekDays.Count < 7 || Schedule == null)
            {
                return;
            }
            if (item == null || item.ConstraintStartTime == null || item.ConstraintEndTime == null)
            {
                return;
            }
            var StartTimeItem = ConvertDateTime(item.ConstraintStartTime);
            var EndTimeItem = ConvertDateTime(item.ConstraintEndTime);
            var list = WeekDays.Where(x => x >= StartTimeItem.Date && x <= EndTimeItem.Date).ToList();
            if (list.Count == 0)
            {
                return;
            }
            // The explicit index becomes both the color index and the insertion position in
            // Constriants for each redrawn box, so later days end up ahead of earlier ones. Edit
            // mode leaves MarginIndex to the Loaded overlap pass. marginIndex only matters when
            // isUpDownDrag forces UpdownDrag.
            DrawDateToGrid(item, StartTimeItem, EndTimeItem, list, index, false, dragType: DragTypeEnum.Edit, marginIndex: marginIndex);
        }

        private void ClearScheduleAndThumb(Schedule2Playlist item, ref int index)
        {
            // index becomes the relation's stored SelectClrIndex when the relation is in
            // RelationList and that index is non-negative. Otherwise it becomes
            // RelationList.Count, the next color slot.
            var indexRelation = Schedule.RelationList.FirstOrDefault(r => r.Uuid == item.Uuid);
            if (indexRelation == null)
            {
                index = this.Schedule.RelationList.Count;
            }
            else
            {
                index = indexRelation.SelectClrIndex >= 0 ? indexRelation.SelectClrIndex : this.Schedule.RelationList.Count;
            }
            // Every box with the same Uuid is removed from both Constriants and EditGrid.
            // ScheduleThumbs is left as it is.
            if (Constriants != null && Constriants.Count > 0)
            {
                var schedules = Constriants.FindAll(r => r.RelData.Uuid == item.Uuid);
                if (schedules == null || schedules.Count == 0)
                {
                    return;
                }
                schedules.ForEach(r =>
                {
                    Constriants.Remove(r);
                });
                schedules.ForEach(r =>
                {
                    EditGrid?.Children.Remove(r);
                });
            }
        }

        /// <summary>
        /// 根据期数绘制格子
        /// </summary>
        /// <param name="item">排期数据</param>
        /// <param name="StartTimeItem">开始时间</param>
        /// <param name="EndTimeItem">结束时间</param>
        /// <param name="dates">此排期的所有日期</param>
        private void DrawDateToGrid(Schedule2Playlist item, DateTime StartTimeItem, DateTime EndTimeItem, List<DateTime> dates, int index = -1, bool isEdit = true, DragTypeEnum dragType = DragTypeEnum.Edit, int marginIndex = -1)
        {

            // The same start and end clock times are used for every date, so a multi-day relation
            // draws one box per qualifying day at identical rows.
            foreach (var itemDate in dates)
            {
                // week runs from 1 for Sunday to 7 for Saturday, the numbering AnalysisCron
                // returns.
                var week = (int)(itemDate.DayOfWeek) + 1;


                // The cron is read again for each date. A null or empty result draws nothing for
                // that date.
                List<string> weekIndexList = AnalysisCron(item, WeekDays);
                if (weekIndexList != null && weekIndexList.Count != 0 && weekIndexList.Any(x => x == week.ToString()))
                {
                    // Column is the date's index in WeekDays plus one, so the first shown day is
                    // column 1.
                    var col = WeekDays.FindIndex(x => x.Date == itemDate) + 1;
                    // Row and span are counted in minutes from midnight. With the default
                    // SmallestUnit, 09:30 to 11:00 gives rowStart 9 * 60 + 30 = 570 and span 660 -
                    // 570 = 90.
                    var rowStart = StartTimeItem.Hour;
                    rowStart *= SmallestUnit;
                    if (StartTimeItem.Minute != 0)
                    {
                        rowStart += StartTimeItem.Minute;
                    }

                    var rowEnd = EndTimeItem.Hour;
                    rowEnd *= SmallestUnit;
                    rowEnd += EndTimeItem.Minute;
                    rowEnd = rowEnd - rowStart;
                    // An end at or before the start on the clock is drawn as a 15-row box instead.
                    // For example, 23:00 to 01:00 gives a span of 60 - 1380 = -1320.
                    if (rowEnd <= 0)
                    {
                        rowEnd = 15;
                    }

                    BuildSchedulingItem(item, col, rowStart, rowEnd, isEdit, index, dragType, marginIndex);
                }
            }
        }

        //从cron表达式解析星期几
        private List<string> AnalysisCron(Schedule2Playlist sp, List<DateTime> weekdays)
        {
            // Returns the weekday numbers, "1" for Sunday to "7" for Saturday, on which the
            // relation shows this week. The cron is read as seven space-separated fields: second,
            // minute, hour, day of month, month, day of week and year, the layout
            // SaveSPRelationOneDay writes.
            string cron = sp.ConstraintCron;
            // An empty cron gives an empty list and a field count other than seven gives null.
            // DrawDateToGrid draws nothing in either case.
            if (string.IsNullOrEmpty(cron))
            {
                return new List<string>();
            }
            // 按空格分割cron表达式
            string[] parts = cron.Split(' ');
            if (parts.Length != 7)
            {
                // 不是一个有效的cron表达式
                return null;
            }
            string day = parts[3]; // 第四个部分是日期
            string month = parts[4]; // 第五个部分是月份
            string daysOfWeek = parts[5]; // 第六个部分是星期几
                                          // 检查是否每天发生
            if (day == "*" && month == "*" && daysOfWeek == "*")
            {
                return new List<string> { "1", "2", "3", "4", "5", "6", "7" }; // 每天发生
            }

            // 检查是否固定星期几发生
            if (day == "*" || day == "?")
            {
                if (month == "*" && daysOfWeek != "*")
                {
                    return daysOfWeek.Split(',').ToList(); // 固定星期几发生
                }
            }

            // 检查是否固定某日发生
            if (day != "*" && month == "*")
            {
                if (daysOfWeek == "*" || daysOfWeek == "?")
                {
                    return AnalysisMonth(day);
                }
            }

            // Any other pattern shows only on the start date's weekday, and only when that date
            // lies between WeekDays[0] and WeekDays[6]; otherwise the result is null. This
            // includes the single-date cron from SaveSPRelationOneDay, whose month and year are
            // fixed.
            var StartTimeItem = ConvertDateTime(sp.ConstraintStartTime);
            if (StartTimeItem.Date >= weekdays[0].Date && StartTimeItem.Date <= weekdays[6].Date)
            {
                //为单日单段排期情况
                return new List<string> { ((int)ConvertDateTime(sp.ConstraintStartTime).DayOfWeek + 1).ToString() };
            }

            return null;
        }

        /// <summary>
        /// For "1,15", when the shown week holds the 15th on a Wednesday, the result is ["4"].
        /// Listed days that are not shown yield nothing.
        /// </summary>
        private List<string> AnalysisMonth(string dayOfMonth)
        {
            // 分割日期列表
            List<string> dates = dayOfMonth.Split(',').ToList();
            // 存储结果的集合
            List<string> resultDates = WeekDays.Where(weekDay => dates.Contains(weekDay.Day.ToString())).Select(weekDay => ((int)weekDay.DayOfWeek + 1).ToString()).ToList();
            // 返回符合条件的日期列表
            return resultDates;
        }

        /// <summary>
        /// 构造一个节目框
        /// </summary>
        /// <param name="itemData"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="rowSpan"></param>
        /// <param name="isEdit">是否是编辑一个已经存在的排期，true不需要新建一个节目,需要新建schedule2plalyList传false</param>
        public void BuildSchedulingItem(Schedule2Playlist itemData, int col, int row, int rowSpan, bool isEdit = false, int index = -1, DragTypeEnum dragType = DragTypeEnum.HorDrag, int marginIndex = 0)
        {
            // Creates one box, adds it to EditGrid and Constriants, colors it and hooks its thumb
            // events. col is the day column, row the start minute and rowSpan the length in
            // minutes.
            ScheduleConstriant scheduleConstriant = new ScheduleConstriant();

            // Selecting a box first clears IsSelected on every box's relation, so the caller can
            // then mark just one relation as selected.
            scheduleConstriant.SelectedChanged += new Action(() =>
            {
                if (Constriants.Count > 0)
                {
                    foreach (var item in Constriants.Where(item => item.RelData != null))
                    {
                        item.RelData.IsSelected = false;
                    }
                }
            });
            scheduleConstriant.RelData = itemData;
            // The width is copied so the relation carries the current column width for the slot
            // calculation in Drop2Border.
            itemData.ColumnWidth = GridColumnWidth;
            scheduleConstriant.Margin = new Thickness(0, 2, 0, 2);

            scheduleConstriant.AllowDrop = false;

            // The box is registered as a GongSolutions drop target with this view model as
            // handler, so drops onto boxes reach DragOver and Drop.
            GongSolutions.Wpf.DragDrop.DragDrop.SetDropHandler(scheduleConstriant, this);
            GongSolutions.Wpf.DragDrop.DragDrop.SetIsDropTarget(scheduleConstriant, true);

            Grid.SetRow(scheduleConstriant, row);
            Grid.SetRowSpan(scheduleConstriant, rowSpan);
            Grid.SetColumn(scheduleConstriant, col);

            EditGrid?.Children.Add(scheduleConstriant);

            //防止一直是选中状态，所以关掉
            scheduleConstriant.RelData.IsSelected = false;

            //编辑的时候如果已经有sp,就赋值sp的sc
            int sindex = 0;
            // The color index is chosen in order, and the last rule that applies wins. First comes
            // the position in RelationList when editing, or else one above the highest
            // SelectClrIndex (0 for an empty list). Next comes an explicit index, then the
            // SelectClrIndex of a box already drawn for the same Uuid, so all days share a color.
            // Negative values become 0. For example, colors 0, 1 and 4 in use with isEdit false
            // give 5.
            if (isEdit)
            {
                sindex = this.Schedule.RelationList.IndexOf(itemData);
            }
            else
            {
                int maxSc = this.Schedule.RelationList.Count > 0 ? this.Schedule.RelationList.Max(r => r.SelectClrIndex) : -1;
                sindex = maxSc >= 0 ? maxSc + 1 : 0;
            }
            if (index != -1)
            {
                sindex = index;
            }

            var con = Constriants.FirstOrDefault(r => r.RelData.Uuid == itemData.Uuid);

            if (con != null && con.RelData.SelectClrIndex != -1)
            {
                sindex = con.RelData.SelectClrIndex;
            }
            if (sindex < 0)
            {
                sindex = 0;
            }
            scheduleConstriant.RelData.SelectedBrush = GetColorBrush(sindex);
            scheduleConstriant.RelData.SelectClrIndex = sindex;
            scheduleConstriant.RelData.NormalBrush = GetColorBrushOpc(sindex);
            scheduleConstriant.Tag = isEdit;
            // The top and bottom thumb handlers resize the box while dragging and write a new
            // start or end time when the drag completes.
            scheduleConstriant.TopDragDeltaEventHandler += TopThumb_DragDelta;
            scheduleConstriant.TopDragDeltaCompEventHandler += TopThumb_DragDeltaComp;
            scheduleConstriant.BottomDragDeltaEventHandler += BottomThumb_DragDelta;
            scheduleConstriant.BottomDragDeltaCompEventHandler += BottomThumb_DragDeltaComp;

            // An explicit index is used as the insertion position. When index is -1 but the list
            // is not empty, or the index is past the end, Insert throws; the catch logs this and
            // appends instead, so the box is always registered.
            if (index != -1 || Constriants.Count > 0)
            {
                try
                {
                    Constriants.Insert(index, scheduleConstriant);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError($"BuildSchedulingItem occurs error index={index},Constriants={Constriants.Count}:", ex);
                    Constriants.Add(scheduleConstriant);
                }

            }
            else
            {
                Constriants.Add(scheduleConstriant);
            }
            // During a thumb drag, isUpDownDrag overrides the requested mode, so boxes redrawn
            // mid-drag keep the marginIndex they were given.
            if (isUpDownDrag)
            {
                dragType = DragTypeEnum.UpdownDrag;
            }
            switch (dragType)
            {
                // Add picks one above the highest MarginIndex in the new box's overlap group, or 0
                // when the box is alone. HorDrag and UpdownDrag re-run and save the overlap layout
                // for all seven day columns. Edit does no margin work here.
                case DragTypeEnum.Add:
                    {
                        scheduleConstriant.ConstriantParm.MarginIndex = GetNextMarginIndex(scheduleConstriant);
                        scheduleConstriant.RelData.MarginIndex = scheduleConstriant.ConstriantParm.MarginIndex;
                    }
                    break;
                case DragTypeEnum.HorDrag:
                    {
                        for (int i = 1; i <= 7; i++)
                        {
                            ControlOverlapOperate(i);
                        }
                    }
                    break;
                case DragTypeEnum.UpdownDrag:
                    {
                        scheduleConstriant.ConstriantParm.MarginIndex = marginIndex;
                        scheduleConstriant.RelData.MarginIndex = marginIndex;
                        for (int i = 1; i <= 7; i++)
                        {
                            ControlOverlapOperate(i);
                        }
                    }
                    break;
                default:
                    break;
            }
            // Constriant_Loaded re-runs the overlap layout for this box's column once WPF has
            // loaded it.
            scheduleConstriant.Loaded += Constriant_Loaded;
        }

        /// <summary>
        /// 等待子控件加载
        /// </summary>
        /// <param name="controls"></param>
        /// <returns></returns>
        public async Task WaitForControlsLoadedAsync(IEnumerable<ScheduleConstriant> controls)
        {
            // Each control contributes a task. An already loaded control gives a completed task;
            // any other gives one completed by its first Loaded event, whose handler detaches
            // itself. An empty sequence completes at once, while a control that never loads keeps
            // the wait pending.
            var tasks = new List<Task>();

            foreach (var control in controls)
            {
                if (control.IsLoaded)
                {
                    tasks.Add(Task.CompletedTask);
                }
                else
                {
                    var tcs = new TaskCompletionSource<bool>();
                    RoutedEventHandler handler = null;
                    handler = (sender, e) =>
                    {
                        control.Loaded -= handler;
                        tcs.TrySetResult(true);
                    };
                    control.Loaded += handler;
                    tasks.Add(tcs.Task);
                }
            }

            await Task.WhenAll(tasks);
        }

        #region 排程节目框拖拽
        private void BottomThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The flag is set before any early return, so it stays true until a completion handler
            // resets it.
            isUpDownDrag = true;
            // 调整大小的逻辑
            int value = (e.VerticalChange > 0) ? SmallDragUnit : (SmallDragUnit * -1);
            // Each call with at least 15 * SmallPixel of movement changes the span by exactly one
            // SmallDragUnit step in the drag direction, however far the pointer went. All-day
            // relations are never resized.
            if (Math.Abs(e.VerticalChange) < SmallPixel * 15)
            {
                return;
            }
            ScheduleConstriant thumb = (ScheduleConstriant)sender;
            if (thumb == null)
            {
                return;
            }
            if (thumb.RelData.ConstraintIsCheckAllDay)
            {
                return;
            }
            // A span below SmallDragUnit - 1 is refused. With 15, a 30-row box can shrink to 15
            // rows but not to 0.
            int rowSpan = Grid.GetRowSpan(thumb) + value;
            if (rowSpan < SmallDragUnit - 1)
            {
                return;
            }
            Grid.SetRowSpan(thumb, rowSpan);
        }

        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            isUpDownDrag = true;
            //纵向变化超过阈值时，移动调度数据逻辑位置
            int value = (e.VerticalChange > 0) ? SmallDragUnit : (SmallDragUnit * -1);
            if (Math.Abs(e.VerticalChange) < SmallPixel * SmallDragUnit)
            {
                return;
            }
            ScheduleConstriant thumb = (ScheduleConstriant)sender;
            if (thumb == null)
            {
                return;
            }
            if (thumb.RelData.ConstraintIsCheckAllDay)
            {
                return;
            }
            // The move is refused when the span would drop below SmallDragUnit - 1 or the row
            // would go above 0.
            int rowSpan = Grid.GetRowSpan(thumb) - value;
            if (rowSpan < SmallDragUnit - 1)
            {
                return;
            }
            int row = Grid.GetRow(thumb) + value;
            if (row < 0)
            {
                return;
            }
            Grid.SetRow(thumb, row);
            Grid.SetRowSpan(thumb, rowSpan);
        }

        /// <summary>
        /// 顶部拖拽完成后更新开始时间
        /// </summary>
        private void TopThumb_DragDeltaComp(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // The total change, truncated to a multiple of SmallDragUnit, is added as minutes
                // to the start and clamped to the start's own day. If less than SmallDragUnit
                // minutes remain before the end, the start is set SmallDragUnit minutes before the
                // end. With start 10:00, end 10:30 and a change of 40, this gives 10:30 and then
                // 10:15.
                int value = RoundToNearestFifteen((int)e.VerticalChange, SmallDragUnit);
                if (Math.Abs(e.VerticalChange) < SmallPixel * 15)
                {
                    return;
                }
                ScheduleConstriant thumb = (ScheduleConstriant)sender;

                if (thumb == null)
                {
                    return;
                }
                if (thumb.RelData.ConstraintIsCheckAllDay)
                {
                    return;
                }
                Schedule2Playlist itemData = thumb.RelData;
                if (itemData?.ConstraintEndTime == null)
                {
                    return;
                }
                var StartTimeItem = ConvertDateTime(itemData.ConstraintStartTime);
                var EndTimeItem = ConvertDateTime(itemData.ConstraintEndTime);

                var newTime = AddMinutesClamped(StartTimeItem, value);

                if ((EndTimeItem - newTime).TotalMinutes < SmallDragUnit)
                {
                    newTime = EndTimeItem.AddMinutes(-SmallDragUnit);
                }
                // The new start is written back from separate date and time strings and saved with
                // UpdateData.
                itemData.ConstraintStartTime = DateTimeHelper.GetDateTime(newTime.ToString("yyyy-MM-dd"), newTime.ToString("HH:mm:ss"));
                UpdateData(itemData);
            }
            finally
            {
                // Runs on every exit, including early returns, so later redraws are not forced
                // into UpdownDrag.
                isUpDownDrag = false;
            }
        }

        private void BottomThumb_DragDeltaComp(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // The end moves by the truncated change in minutes and is capped at 23:59:59 of
                // the end's own day. If the result falls before the start, it becomes start plus
                // 15 minutes. With end 22:00 and a change of 150, the result is 00:30 the next
                // day, which is capped to 23:59:59.
                int value = RoundToNearestFifteen((int)e.VerticalChange, SmallDragUnit);
                if (Math.Abs(e.VerticalChange) < SmallPixel * 15)
                {
                    return;
                }
                ScheduleConstriant thumb = (ScheduleConstriant)sender;

                if (thumb == null)
                {
                    return;
                }
                if (thumb.RelData.ConstraintIsCheckAllDay)
                {
                    return;
                }
                Schedule2Playlist itemData = thumb.RelData;
                if (itemData?.ConstraintStartTime == null)
                {
                    return;
                }
                var StartTimeItem = ConvertDateTime(itemData.ConstraintStartTime);
                var EndTimeItem = ConvertDateTime(itemData.ConstraintEndTime);

                var newTime = EndTimeItem.AddMinutes(value);

                if (newTime.Date > EndTimeItem.Date)
                {
                    //不超过当日结束
                    newTime = new DateTime(EndTimeItem.Year, EndTimeItem.Month, EndTimeItem.Day, 23, 59, 59);
                }
                if (StartTimeItem > newTime)
                {
                    //保证大于开始时间15分钟
                    newTime = StartTimeItem.AddMinutes(15);
                }
                itemData.ConstraintEndTime = DateTimeHelper.GetDateTime(newTime.ToString("yyyy-MM-dd"), newTime.ToString("HH:mm:ss"));
                UpdateData(itemData);
            }
            finally
            {
                isUpDownDrag = false;
            }
        }

        /// <summary>
        /// Keeps the result within the input's own calendar day, from 00:00 to the last tick before
        /// midnight. For example, 23:50 plus 20 minutes returns the end of that day rather than
        /// 00:10 the next day.
        /// </summary>
        public static DateTime AddMinutesClamped(DateTime dateTime, double minutes)
        {
            DateTime newTime = dateTime.AddMinutes(minutes);
            DateTime startOfDay = dateTime.Date;
            DateTime endOfDay = dateTime.Date.AddDays(1).AddTicks(-1);

            if (newTime < startOfDay)
            {
                return startOfDay;
            }
            if (newTime > endOfDay)
            {
                return endOfDay;
            }

            return newTime;
        }

        /// <summary>
        /// 向指定值取整
        /// </summary>
        /// <param name="value"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public int RoundToNearestFifteen(int value, int data)
        {
            // Zero returns early, which also avoids dividing by |value| below.
            if (value == 0)
            {
                return 0;
            }
            // Truncates toward zero to a multiple of data, taking the sign from value / |value|.
            // So (37, 15) gives 30, (-37, 15) gives -30 and (14, 15) gives 0.
            int remainder = (Math.Abs(value) % data);
            return value / Math.Abs(value) * (Math.Abs(value) - remainder);
        }

        /// <summary>
        /// 转换时间格式
        /// </summary>
        /// <param name="dateTimeOffsetString"></param>
        /// <returns></returns>
        static DateTime ConvertDateTime(string dateTimeOffsetString = "2024-06-17T00:08:00Z+08:00")
        {
            // The stored text has a literal Z followed by a numeric offset. ParseExact with the
            // invariant culture applies that offset while adjusting to UTC, and ToLocalTime then
            // converts the result to the machine's time zone.
            DateTimeStyles styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal; // 调整到UTC
            return DateTime.ParseExact(dateTimeOffsetString, "yyyy-MM-dd'T'HH:mm:ss'Z'zzz", CultureInfo.InvariantCulture, styles).ToLocalTime();
        }

        #endregion

        #region 节目拖入

        /// <summary>
        /// 拖出时移除提示框
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragLeave(IDropInfo dropInfo)
        {
            // Removes both hint rectangles if they are present; without a grid it does nothing.
            if (EditGrid == null) return;
            if (EditGrid.Children.Contains(dragBorder))
            {
                EditGrid.Children.Remove(dragBorder);
            }
            if (EditGrid.Children.Contains(dragBorderDay))
            {
                EditGrid.Children.Remove(dragBorderDay);
            }
        }

        /// <summary>
        /// 拖入监听
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IDropInfo dropInfo)
        {
            // Only grid cells, boxes and the grid itself get a Move effect; for other targets
            // Effects is left as it is.
            if (dropInfo.VisualTarget is HalfHourBorder ||
                dropInfo.VisualTarget is ScheduleConstriant ||
                dropInfo.VisualTarget is Grid)
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// 拖入格子时显示提示框
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOverBorder(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.Move;
            dragBorder.BorderThickness = new Thickness(1);
            dragBorder.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultBlue");
            // Here col holds the target's grid row (minute of day) and row holds its grid column
            // (day), and both are used that way below.
            var col = Grid.GetRow((UIElement)dropInfo.VisualTarget);
            var row = Grid.GetColumn((UIElement)dropInfo.VisualTarget);
            var originCol = col;
            // The hint is 240 rows tall, centred by starting 120 rows before the target and kept
            // within rows 0 to 1440. A target at row 1400 would start at 1280 and end past 1440,
            // so the hint starts at 1200.
            col -= 120;
            if (col < 0)
            {
                col = 0;
            }
            if (col + 240 > 1440)
            {
                col = 1200;
            }
            Grid.SetRow(dragBorder, col);
            Grid.SetRowSpan(dragBorder, 240);
            Grid.SetColumnSpan(dragBorder, 1);
            Grid.SetColumn(dragBorder, row);
            // On today's column, when both the target and the current time lie within 240 minutes
            // of 23:59:59, the hint ends at row 1440 and covers only the minutes left today,
            // rounded down to SmallDragUnit. At 21:07:30 that is 172 minutes, or 165 after
            // rounding, giving row 1275 and span 165.
            if (WeekDays[row - 1].Date == DateTime.Now.Date)
            {
                var nowInDV = DateTime.Now;
                var todayLast = new DateTime(nowInDV.Year, nowInDV.Month, nowInDV.Day, 23, 59, 59);
                var lastTime4Hour = WeekDays[row - 1].AddMinutes(originCol);
                var timeS = todayLast - lastTime4Hour;
                var minuteDiff = (int)(todayLast - nowInDV).TotalMinutes;
                if (timeS.TotalMinutes > 0 && timeS.TotalMinutes < 240 && minuteDiff > 0 && minuteDiff < 240)
                {
                    minuteDiff = minuteDiff - (minuteDiff % SmallDragUnit);
                    Grid.SetRow(dragBorder, 1440 - minuteDiff);
                    Grid.SetRowSpan(dragBorder, minuteDiff);
                }
            }
            if (EditGrid != null && !EditGrid.Children.Contains(dragBorder))
            {
                EditGrid.Children.Add(dragBorder);
            }
            //检测是否能够拖动
            CheckCanDrag(dropInfo, col, row);
        }

        /// <summary>
        /// True only when day column row is today and both minute originCol of that day and the
        /// current time lie within the 240 minutes before 23:59:59. For example, at 21:00 a slot at
        /// minute 1300 (21:40) qualifies, but a slot at 19:00 does not.
        /// </summary>
        public bool IsTodayFourHour(int row, int originCol)
        {
            if (WeekDays[row - 1].Date == DateTime.Now.Date)
            {
                var nowInDV = DateTime.Now;
                var todayLast = new DateTime(nowInDV.Year, nowInDV.Month, nowInDV.Day, 23, 59, 59);
                var lastTime4Hour = WeekDays[row - 1].AddMinutes(originCol);
                var timeS = todayLast - lastTime4Hour;
                var tsNow = todayLast - nowInDV;
                if (timeS.TotalMinutes > 0 && timeS.TotalMinutes < 240 && tsNow.TotalMinutes > 0 && tsNow.TotalMinutes < 240)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 拖入上方
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOverHeader(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.Move;
            dragBorderDay.BorderThickness = new Thickness(1);
            dragBorderDay.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultBlue");
            int col = 0;
            int row = Grid.GetRow((UIElement)dropInfo.VisualTarget);
            Grid.SetColumn(dragBorderDay, col);
            Grid.SetColumnSpan(dragBorderDay, 720 * 2);
            Grid.SetRow(dragBorderDay, row);
            if (EditGrid != null && !EditGrid.Children.Contains(dragBorderDay))
            {
                EditGrid.Children.Add(dragBorderDay);
            }
            //检测是否能够拖动
            CheckCanDrag(dropInfo, col, row);
        }

        /// <summary>
        /// 检测是否能够拖动，过去的时间或重叠过多时不能拖入
        /// </summary>
        /// <param name="dropInfo"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        private void CheckCanDrag(IDropInfo dropInfo, int col, int row)
        {

            // row is the day column and col the start minute. A column beyond WeekDays.Count skips
            // every check, leaving the effect the caller set.
            if (row > WeekDays.Count)
            {
                return;
            }
            // A slot starting before now is refused with a red hint, but the four-hour rule below
            // may allow it again. The overlap checks run last, so crowding refuses the drop
            // whatever the time rules decided.
            if (WeekDays[row - 1].AddMinutes(col) < System.DateTime.Now)
            {
                dragBorder.BorderBrush = Brushes.Red;
                dragBorderDay.BorderBrush = Brushes.Red;
                dropInfo.Effects = DragDropEffects.None;
            }
            //还有一个规则是今天之后，今日内最多能编辑之后的4小时内容，所以这里还要判断时间的计算
            if (IsTodayFourHour(row, col))
            {
                dragBorder.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultBlue");
                dragBorderDay.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultBlue");
                dropInfo.Effects = DragDropEffects.Move;
            }
            // Both hints are tested because this method serves both cell and header drags, and
            // each test tints only its own border.
            if (Are3ControlsOverlapping(dragBorder, row))
            {
                dragBorder.BorderBrush = Brushes.Red;
                dropInfo.Effects = DragDropEffects.None;
            }
            if (Are3ControlsOverlapping(dragBorderDay, row))
            {
                dragBorderDay.BorderBrush = Brushes.Red;
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 拖入已有节目框
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOverConstriant(IDropInfo dropInfo)
        {
            // Places the hint at the target box's own column and row, then runs the same drop
            // checks as the other drag handlers.
            dropInfo.Effects = DragDropEffects.Move;
            dragBorder.BorderThickness = new Thickness(1);
            dragBorder.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultBlue");
            var col = Grid.GetColumn((UIElement)dropInfo.VisualTarget);
            var row = Grid.GetRow((UIElement)dropInfo.VisualTarget);
            Grid.SetColumn(dragBorder, col);
            Grid.SetColumnSpan(dragBorder, 240);
            Grid.SetRow(dragBorder, row);
            if (EditGrid != null && !EditGrid.Children.Contains(dragBorder))
            {
                EditGrid.Children.Add(dragBorder);
            }
            //检测是否能够拖动
            CheckCanDrag(dropInfo, col, row);
        }


        /// <summary>
        /// 拖入处理
        /// 排程表先不需要做判断，拖入后加载完后再对据控件做判断，此时控件已加载完
        /// </summary>
        /// <returns></returns>
        public void Drop(IDropInfo dropInfo)
        {
            // Every drop is handled as a move of an existing box. Drop2Border repositions it, then
            // SetSize recomputes and saves the schedule's total file size.
            if (EditGrid == null)
            {
                return;
            }
            Drop2Border(dropInfo);
            SetSize();
        }

        /// <summary>
        /// Walks the row heights until their running total passes Y; with one-pixel rows, Y 600.5
        /// gives row 600. A point below all rows gives the last row, and a grid with no rows gives
        /// -1.
        /// </summary>
        private int CalculateRowFromPosition(Grid grid, Point position)
        {
            double cumulativeHeight = 0;
            for (int i = 0; i < grid.RowDefinitions.Count; i++)
            {
                cumulativeHeight += grid.RowDefinitions[i].ActualHeight;
                if (position.Y < cumulativeHeight)
                {
                    return i;
                }
            }
            return grid.RowDefinitions.Count - 1;
        }
        /// <summary>
        /// Same walk over the column widths for X; a point past the last column gives the last
        /// column.
        /// </summary>
        private int CalculateColumnFromPosition(Grid grid, Point position)
        {
            double cumulativeWidth = 0;
            for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                cumulativeWidth += grid.ColumnDefinitions[i].ActualWidth;
                if (position.X < cumulativeWidth)
                {
                    return i;
                }
            }
            return grid.ColumnDefinitions.Count - 1;
        }

        /// <summary>
        /// 计算文件时长
        /// </summary>
        private void SetSize()
        {
            // Sums OwnFileSize over every relation that has a playlist, stores the total in
            // Schedule.FileSize, saves the schedule and raises ScheduleDataChanged. A size that
            // int.Parse cannot read is logged, and then nothing is stored or saved.
            if (this.Schedule == null)
            {
                return;
            }
            int fileSize = 0;
            try
            {
                foreach (var item in this.Schedule.RelationList.Where(item => item.PlayListModel != null))
                {
                    fileSize += int.Parse(item.PlayListModel.OwnFileSize);
                }
                this.Schedule.FileSize = fileSize;
                NormalSingleton<ScheduleListService>.Instance.UpdateScheduleData(this.Schedule);
                ScheduleConst.ScheduleDataChanged?.Invoke(this.Schedule);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"解析节目文件大小失败", ex);
            }

        }

        /// <summary>
        /// 节目框子项的拖入,放置逻辑
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop2Border(IDropInfo dropInfo)
        {

            if (WeekDays == null || WeekDays.Count < 7)
            {
                return;
            }

            // Only moves of boxes already on the grid are handled; any other drag source is logged
            // and ignored.
            var itemVM = dropInfo.DragInfo.SourceItem as ScheduleConstriant;
            if (itemVM == null)
            {
                NLogHelper.LogInfo($"排期拖动节目解析失败！");
                return;
            }
            if (this.Schedule == null)
            {
                return;
            }
            //拖拽到的的位置
            Point dropPosition = dropInfo.DropPosition;
            // row2 is the minute row and col2 the day column under the pointer, found from the
            // grid's actual row and column sizes.
            int row2 = CalculateRowFromPosition(this.EditGrid, dropPosition);
            int col2 = CalculateColumnFromPosition(this.EditGrid, dropPosition);

            //大小
            int rowSpan = Grid.GetRowSpan(itemVM);
            // The box is centred on the pointer and kept inside the day. A 60-minute box dropped
            // at row 600 starts at 570. A 120-minute box dropped at row 1430 would start at 1370
            // and run past 1439, so it starts at 1319.
            row2 -= (rowSpan / 2);
            if (row2 < 0)
            {
                row2 = 0;
            }
            if (row2 + rowSpan > (1440 - 1))
            {
                row2 = 1440 - 1 - rowSpan;
            }

            // All-day boxes keep their row; other boxes move at once so the overlap tests below
            // see the new position.
            if (itemVM.RelData.ConstraintIsCheckAllDay == false)
            {
                Grid.SetRow(itemVM, row2);//这里先将数据返回前一次的位置,或者不用，用重绘的方式
            }
            var StartTimeItem = ConvertDateTime(itemVM.RelData.ConstraintStartTime);

            // The start keeps its date and moves to minute row2 of that day. For example, 09:00
            // (540) with row2 570 is shifted by 30 minutes.
            var totalMinute = StartTimeItem.Minute + (StartTimeItem.Hour * 60);
            StartTimeItem = StartTimeItem.AddMinutes(row2 - totalMinute);

            // col is the box's current column. The box is not moved to col2, which only decides
            // how the box joins its overlap group.
            int col = Grid.GetColumn(itemVM);
            //获取重叠数据组
            var objects = GetOverlopCons(col);
            if (objects == null || objects.Count == 0)
            {
                return;
            }

            var group = FindGroupContainingTarget(objects, itemVM);
            //从左往右拖动的话
            if (col < col2)
            {
                //插入到最后先---后续降序后再调整位置
                itemVM.ConstriantParm.MarginIndex = 99;
                itemVM.RelData.MarginIndex = 99;
                group.Sort((a, b) =>
                {
                    var value = a.ConstriantParm.MarginIndex.CompareTo(b.ConstriantParm.MarginIndex);
                    if (value == 0)
                    {
                        return Grid.GetRow(a).CompareTo(Grid.GetRow(b));
                    }
                    else
                    {
                        return value;
                    }
                });
                group.Insert(group.Count, itemVM);
            }
            //从右往左拖动的话
            else if (col > col2)
            {
                itemVM.ConstriantParm.MarginIndex = -1;
                itemVM.RelData.MarginIndex = -1;
                group.Sort((a, b) =>
                {
                    var value = a.ConstriantParm.MarginIndex.CompareTo(b.ConstriantParm.MarginIndex);
                    if (value == 0)
                    {
                        return Grid.GetRow(a).CompareTo(Grid.GetRow(b));
                    }
                    else
                    {
                        return value;
                    }
                });
                group.Insert(0, itemVM);
            }
            else
            {
                //后续降级查找插入位置
                group.Sort((a, b) =>
                {
                    var value = a.ConstriantParm.MarginIndex.CompareTo(b.ConstriantParm.MarginIndex);
                    if (value == 0)
                    {
                        return Grid.GetRow(a).CompareTo(Grid.GetRow(b));
                    }
                    else
                    {
                        return value;
                    }
                });
                // In the same column, the group is numbered 0..n-1 and the pointer's X picks the
                // slot. Each member's slot centre is MarginIndex * part + part / 2 + (col - 1) *
                // ColumnWidth + 50, where part = ColumnWidth / (OverlapCount - 1). With
                // ColumnWidth 120, OverlapCount 3 and col 2, the centres are 200 and 260, so X 230
                // inserts between them, X below 200 goes first and X above 260 goes last.
                if (group.Count > 0)
                {
                    for (int i = 0; i < group.Count; i++)
                    {
                        group[i].ConstriantParm.MarginIndex = i;
                        group[i].RelData.MarginIndex = i;
                    }
                    var part = group[0].RelData.ColumnWidth / (group[0].ConstriantParm.OverlapCount - 1);
                    for (int i = 0; i < group.Count - 1; i++)
                    {
                        double leftSideLimit = group[i].ConstriantParm.MarginIndex * part + part / 2 + (col - 1) * group[i].RelData.ColumnWidth + 50;
                        double rightSideLimit = group[i + 1].ConstriantParm.MarginIndex * part + part / 2 + (col - 1) * group[i + 1].RelData.ColumnWidth + 50;
                        //在中间
                        if (dropPosition.X >= leftSideLimit && dropPosition.X < rightSideLimit)
                        {
                            group.Insert(i + 1, itemVM);
                            break;
                        }
                    }
                    var firstLeftSide = group[0].ConstriantParm.MarginIndex * part + part / 2 + (col - 1) * group[0].RelData.ColumnWidth + 50;
                    var lastRightSide = group.LastOrDefault().ConstriantParm.MarginIndex * part + part / 2 + (col - 1) * group.LastOrDefault().RelData.ColumnWidth + 50;
                    //处于第一个节目的左侧，视为第一个数据
                    if (dropPosition.X < firstLeftSide)
                    {
                        group.Insert(0, itemVM);
                    }
                    //处于最后一个节目的右侧，视为第最后一个数据
                    if (dropPosition.X > lastRightSide)
                    {
                        group.Insert(group.Count, itemVM);
                    }
                }
            }
            //重叠的情况下的从上而下添加.先升序排序
            for (int i = 0; i < group.Count; i++)
            {
                // The final list order becomes MarginIndex, its copy on the relation and
                // ConstraintPriority, each saved with UpdateData, so priority follows the
                // left-to-right order.
                group[i].ConstriantParm.MarginIndex = i;
                group[i].RelData.MarginIndex = i;
                group[i].RelData.ConstraintPriority = i;
                UpdateData(group[i].RelData);
            }

            var data = itemVM.RelData;
            //这里只拖拽xy轴，开始时间在前面已经计算
            if (data?.ConstraintEndTime == null)
            {
                return;
            }

            // The end moves by the same rule and the length is kept: it becomes the end's date
            // plus row2 + rowSpan minutes. For example, row2 570 with span 60 ends at 10:30.
            var EndTimeItem = ConvertDateTime(data.ConstraintEndTime);
            //拖拽结束后此框的开始时间和结束时间
            totalMinute = EndTimeItem.Minute + (EndTimeItem.Hour * 60);
            EndTimeItem = EndTimeItem.AddMinutes(row2 - totalMinute + rowSpan);
            data.IsDrag = true;
            data.ConstraintStartTime = DateTimeHelper.GetDateTime(StartTimeItem.ToString("yyyy-MM-dd"),
                StartTimeItem.ToString("HH:mm:ss"));
            data.ConstraintEndTime = DateTimeHelper.GetDateTime(EndTimeItem.ToString("yyyy-MM-dd"),
                EndTimeItem.ToString("HH:mm:ss"));
            data.IsDrag = false;
            // The overlap layout is redone for the box's column and then for every column, with
            // isEditing raised. This mutes the relation callbacks and makes the sort follow the
            // ConstraintPriority just saved. The two-argument overload does not save, so the loop
            // below saves every box's relation.
            ControlOverlapOperate(col, itemVM);//处理上个位置的重叠问题，
            for (int i = 1; i <= 7; i++)
            {
                //当拖到时间当天之外时会重绘所有，所以执行UpdateData各种操作，期间被赋值误修改了值，此处关闭其动作
                isEditing = true;
                ControlOverlapOperate(i, itemVM);
                isEditing = false;
            }
            foreach (var item in Constriants)
            {
                UpdateData(item.RelData);
            }
        }

        /// <summary>
        /// 拖拽到日期头上,前提保证日期相同
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop2BorderDay(IDropInfo dropInfo)
        {
            if (WeekDays == null || WeekDays.Count < 7)
            {
                return;
            }

            // Dropping a playlist on a day header takes the header's grid row as the day number
            // into WeekDays, then creates and saves a full-day relation for that date.
            var itemVM = dropInfo.DragInfo.SourceItem as PlayListData;
            if (itemVM == null)
            {
                NLogHelper.LogInfo($"排期拖入节目解析失败！");
                return;
            }
            if (this.Schedule == null)
            {
                return;
            }
            //拖拽到的的位置
            int col2;
            int row2;

            col2 = 0;
            row2 = Grid.GetRow((UIElement)dropInfo.VisualTarget);
            var data = SaveSPRelationOneDay(itemVM, col2, row2);
            data.PlayListModel = itemVM;

            // The argument order puts the box in column row2, starting at row 0 with a span of
            // 1440, so it covers the whole day. HorDrag re-runs the overlap layout on all seven
            // columns.
            BuildSchedulingItem(data, row2, col2, 1440, false, dragType: DragTypeEnum.HorDrag);
        }

        /// <summary>
        /// 拖拽到节目框上
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop2Constriant(IDropInfo dropInfo)
        {
            var itemVM = dropInfo.DragInfo.SourceItem as ScheduleConstriant;
            if (itemVM == null)
            {
                NLogHelper.LogInfo($"排期拖入节目解析失败！");
                return;
            }
        }

        private void Constriant_Loaded(object sender, RoutedEventArgs e)
        {
            ScheduleConstriant constriant = sender as ScheduleConstriant;
            // Nothing is done when no boxes are registered, for example after a rebuild emptied
            // the list before this control loaded.
            if (Constriants.Count == 0)
            {
                return;
            }
            constriant = sender as ScheduleConstriant;
            if (constriant == null)
            {
                return;
            }
            ControlOverlapOperate(Grid.GetColumn(constriant));
        }
        #endregion

        #region 节目重叠处理

        /// <summary>
        /// 判断提示框与同行的节目框是否多重重叠
        /// </summary>
        /// <param name="con"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool Are3ControlsOverlapping(Border con, int row)
        {
            // Takes the boxes whose grid row equals row and keeps those that overlap the hint
            // horizontally. Returns true when at least two of them also overlap each other,
            // meaning the hint would be a third layer in one spot.
            var lstCons = Constriants.FindAll(r => Grid.GetRow(r) == row).ToList();
            if (lstCons == null || lstCons.Count == 0)
            {
                return false;
            }
            List<ScheduleConstriant> overlaps = new List<ScheduleConstriant>();
            foreach (var uc in lstCons)
            {
                //将除自身以为的控件，检查重叠的数量
                if (!uc.Equals(con))
                {
                    if (AreBorderAndUserControlOverlapping(con, uc))
                    {
                        overlaps.Add(uc);
                    }
                }
            }

            return CheckHorizontalOverlap(overlaps);
        }

        public static bool CheckHorizontalOverlap(List<ScheduleConstriant> userControls)
        {
            // Tests every pair of controls and returns true on the first overlapping pair; with
            // fewer than two controls the result is false.
            for (int i = 0; i < userControls.Count; i++)
            {
                var uc1 = userControls[i];
                for (int j = i + 1; j < userControls.Count; j++)
                {
                    var uc2 = userControls[j];
                    if (AreUserControlsOverlapping(uc1, uc2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 控件进行一次重叠操作，用于节目的彻底删除
        /// 目前只考虑三个有关的控件
        /// </summary>
        /// <param name="col"></param>
        /// <param name="scheduleConstriant">需要刷新的控件，用于拖入时的情况,拖动的情况暂时在DROP中处理</param>
        public void ControlOverlapOperate(int col, ScheduleConstriant scheduleConstriant)
        {
            // Arranges the column's overlap groups in memory only; unlike
            // ControlOverlapOperate(int), nothing is saved.
            var objects = GetOverlopCons(col);
            if (objects == null || objects.Count == 0)
            {
                return;
            }
            //2-处理重叠的控件间的位置关系
            ProcessOverlappingObjects(objects);
        }

        public bool ControlOverlapOperate(int col)
        {
            // Arranges the column's boxes and saves each relation; returns false for an empty
            // column.
            var objects = GetOverlopCons(col);
            if (objects == null || objects.Count == 0)
            {
                return false;
            }
            //2-处理重叠的控件间的位置关系
            ProcessOverlappingObjects(objects);
            foreach (var item in objects)
            {
                UpdateData(item.RelData);
            }
            return true;
        }
        /// <summary>
        /// 处理重叠的控件间的位置关系
        /// </summary>
        /// <param name="objects"></param>
        public void ProcessOverlappingObjects(List<ScheduleConstriant> objects)
        {
            //获取重叠的控件组
            List<List<ScheduleConstriant>> overlapControlsList = FindOverlapControls(objects);
            // Within each group, the order decides the slots. During bulk edits the order follows
            // saved ConstraintPriority, otherwise the current MarginIndex, with ties broken by top
            // row.
            foreach (var item in overlapControlsList)
            {
                item.Sort((a, b) =>
                {
                    if (isEditing)
                    {
                        var value1 = a.RelData.ConstraintPriority.CompareTo(b.RelData.ConstraintPriority);
                        if (value1 == 0)
                        {
                            return Grid.GetRow(a).CompareTo(Grid.GetRow(b));
                        }
                        else
                        {
                            return value1;
                        }
                    }
                    else
                    {
                        var value = a.ConstriantParm.MarginIndex.CompareTo(b.ConstriantParm.MarginIndex);
                        if (value == 0)
                        {
                            return Grid.GetRow(a).CompareTo(Grid.GetRow(b));
                        }
                        else
                        {
                            return value;
                        }
                    }
                });
                SetMarginIndex(item);
            }
        }

        private static List<List<ScheduleConstriant>> FindOverlapControls(List<ScheduleConstriant> objects)
        {
            // Union-find over every pair of boxes: boxes joined by a chain of overlaps share a
            // group. So A overlapping B and B overlapping C gives one group even if A and C are
            // apart. Members keep their input order inside each group.
            int n = objects.Count;
            int[] parent = new int[n];
            for (int i = 0; i < n; i++)
            {
                parent[i] = i;
            }
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (objects[i].IntersectsWith(objects[j]))
                    {
                        Union(parent, i, j);
                    }
                }
            }

            var groupDict = new Dictionary<int, List<ScheduleConstriant>>();
            for (int i = 0; i < n; i++)
            {
                int root = Find(parent, i);
                if (!groupDict.ContainsKey(root))
                {
                    groupDict[root] = new List<ScheduleConstriant>();
                }
                groupDict[root].Add(objects[i]);
            }
            return groupDict.Values.ToList();
        }

        /// <summary>
        /// 设置控件的margin值
        /// </summary>
        /// <param name="group"></param>
        private void SetMarginIndex(List<ScheduleConstriant> group)
        {
            // During bulk edits, slots are simply 0..n-1 in sorted order and OverlapCount is the
            // group size.
            if (isEditing)
            {
                for (int i = 0; i < group.Count; i++)
                {
                    group[i].ConstriantParm.OverlapCount = group.Count;
                    if (group.Count == 1)
                    {
                        group[i].ConstriantParm.MarginIndex = 0;
                        group[i].RelData.MarginIndex = 0;
                    }
                    else
                    {
                        group[i].ConstriantParm.MarginIndex = i;
                        group[i].RelData.MarginIndex = i;
                    }
                }
            }
            else
            {
                // Otherwise, priority becomes the sorted position and existing MarginIndex values
                // are kept, except that a value equal to its predecessor is raised by one. If any
                // slot then reaches n, the slots on the boxes (not the relation copies) are
                // renumbered 0..n-1. For example, [0,2,2] becomes [0,2,3], and since 3 ≥ 3 it is
                // renumbered to [0,1,2].
                for (int i = 0; i < group.Count; i++)
                {
                    group[i].RelData.ConstraintPriority = i;
                    group[i].ConstriantParm.OverlapCount = group.Count;
                    if (group.Count == 1)
                    {
                        group[i].ConstriantParm.MarginIndex = 0;
                        group[i].RelData.MarginIndex = 0;
                    }
                    if (i > 0)
                    {
                        //从排序后的值开始，将前后值尽量使其不在相等
                        if (group[i].ConstriantParm.MarginIndex == group[i - 1].ConstriantParm.MarginIndex)
                        {
                            group[i].ConstriantParm.MarginIndex = group[i - 1].ConstriantParm.MarginIndex + 1;
                            group[i].RelData.MarginIndex = group[i].ConstriantParm.MarginIndex;
                        }
                    }
                }
                //极端情况，数值超出边界
                if (group.Max(r => r.ConstriantParm.MarginIndex) >= group.Count)
                {
                    for (int i = 0; i < group.Count; i++)
                    {
                        group[i].ConstriantParm.MarginIndex = i;
                    }
                    return;
                }
            }

        }

        /// <summary>
        /// 获取下一个节目框的margin值
        /// </summary>
        /// <param name="sch"></param>
        /// <returns></returns>
        public int GetNextMarginIndex(ScheduleConstriant sch)
        {
            // Builds the column's overlap groups the same way as FindOverlapControls and returns
            // one above the highest MarginIndex in sch's group, counting sch itself. Returns 0
            // when sch is alone or not in the column.
            var col = Grid.GetColumn(sch);
            var objects = GetOverlopCons(col);
            if (objects == null || objects.Count == 0)
            {
                return 0;
            }
            int n = objects.Count;
            int[] parent = new int[n];
            for (int i = 0; i < n; i++)
            {
                parent[i] = i;
            }
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (objects[i].IntersectsWith(objects[j]))
                    {
                        Union(parent, i, j);
                    }
                }
            }

            var groupDict = new Dictionary<int, List<ScheduleConstriant>>();
            for (int i = 0; i < n; i++)
            {
                int root = Find(parent, i);
                if (!groupDict.ContainsKey(root))
                {
                    groupDict[root] = new List<ScheduleConstriant>();
                }
                groupDict[root].Add(objects[i]);
            }
            foreach (var item in groupDict.Values)
            {
                if (item.Exists(r => r == sch))
                {
                    if (item.Count == 1)
                    {
                        return 0;
                    }
                    else
                    {
                        return item.Max(r => r.ConstriantParm.MarginIndex) + 1;
                    }
                }
            }
            return 0;
        }
        private static int Find(int[] parent, int x)
        {
            // Recursive find with path compression: every visited entry is pointed straight at the
            // root.
            if (parent[x] != x)
            {
                parent[x] = Find(parent, parent[x]);
            }
            return parent[x];
        }

        private static void Union(int[] parent, int x, int y)
        {
            // Attaches y's root under x's root when the two roots differ.
            int rootX = Find(parent, x);
            int rootY = Find(parent, y);
            if (rootX != rootY)
            {
                parent[rootY] = rootX;
            }
        }


        private List<ScheduleConstriant> GetOverlopCons(int col)
        {
            // Every box in one day column, in Constriants order. No overlap test is done here;
            // callers group the result.
            return Constriants.FindAll(r => Grid.GetColumn(r) == col).ToList();
        }


        /// <summary>
        /// 查找包含目标控件的组
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static List<ScheduleConstriant> FindGroupContainingTarget(List<ScheduleConstriant> objects, ScheduleConstriant target)
        {
            // Returns the target's overlap group without the target, after stamping OverlapCount
            // with the full group size. A group that held only the target comes back empty, and a
            // target absent from objects gives a list holding just the target.
            var groups = FindOverlapControls(objects);
            foreach (var group in groups)
            {
                if (group.Contains(target))
                {
                    foreach (var item1 in group)
                    {
                        item1.ConstriantParm.OverlapCount = group.Count;
                    }
                    group.Remove(target);
                    return group;//找到组
                }
            }
            return new List<ScheduleConstriant> { target };
        }

        /// <summary>
        /// 判断两个节目框是否重叠，只考虑在X轴上的重叠
        /// </summary>
        /// <param name="uc1"></param>
        /// <param name="uc2"></param>
        /// <returns></returns>
        private static bool AreUserControlsOverlapping(UserControl uc1, UserControl uc2)
        {
            // Both left edges are taken relative to uc1's parent, and edges within 0.1 of each
            // other count as overlapping. So spans 0–100 and 100.05–200 overlap, and boxes that
            // merely touch share a group. Without a FrameworkElement parent the result is false.
            if (uc1.Parent is not FrameworkElement parent)
                return false;

            Point position1 = uc1.TranslatePoint(new Point(0, 0), parent);
            Point position2 = uc2.TranslatePoint(new Point(0, 0), parent);
            decimal width1 = (decimal)uc1.ActualWidth;
            decimal width2 = (decimal)uc2.ActualWidth;

            decimal start1 = (decimal)position1.X;
            decimal end1 = start1 + width1;
            decimal start2 = (decimal)position2.X;
            decimal end2 = start2 + width2;
            var delt = 0.1m;
            return ((Math.Abs(start1 - end2) <= delt || start1 < end2) && (Math.Abs(start2 - end1) <= delt || start2 < end1));
        }
        private static bool AreBorderAndUserControlOverlapping(Border border, UserControl uc)
        {
            // Each position is taken relative to its own parent, and the test is strict, so a hint
            // that only touches a box does not count.
            if (border.Parent is not FrameworkElement parent)
            {
                return false;
            }

            Point position1 = border.TranslatePoint(new Point(0, 0), parent);
            parent = uc.Parent as FrameworkElement;
            Point position2 = uc.TranslatePoint(new Point(0, 0), parent);
            double width1 = border.ActualWidth;
            double width2 = uc.ActualWidth;

            double start1 = position1.X;
            double end1 = start1 + width1;
            double start2 = position2.X;
            double end2 = start2 + width2;

            return start1 < end2 && start2 < end1;
        }


        public static bool CheckOverlap(UserControl uc1, UserControl uc2)
        {
            // 获取相对于同一父容器的位置
            Point relativePoint1 = uc1.TranslatePoint(new Point(0, 0), uc1.Parent as FrameworkElement);
            // Unlike the two tests above, this compares whole rectangles, so vertical position
            // matters as well.
            Point relativePoint2 = uc2.TranslatePoint(new Point(0, 0), uc2.Parent as FrameworkElement);

            // 创建矩形表示控件的范围
            Rect rect1 = new Rect(relativePoint1.X, relativePoint1.Y, uc1.ActualWidth, uc1.ActualHeight);
            Rect rect2 = new Rect(relativePoint2.X, relativePoint2.Y, uc2.ActualWidth, uc2.ActualHeight);

            // 判断两个矩形是否相交
            return rect1.IntersectsWith(rect2);
        }

        #endregion

        /// <summary>
        /// 初始化颜色
        /// </summary>
        public void InitColor()
        {
            // Loads only once: six solid colors and six matching translucent ones, where index i
            // of each list belongs to the same relation. Any missing resource falls back to a
            // built-in color.
            if (SolidColors.Count != 0)
            {
                return;
            }

            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor1") ?? new SolidColorBrush(Color.FromArgb(255, 7, 179, 179)));
            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor2") ?? new SolidColorBrush(Color.FromArgb(255, 228, 191, 3)));
            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor3") ?? new SolidColorBrush(Color.FromArgb(255, 75, 133, 250)));
            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor4") ?? new SolidColorBrush(Color.FromArgb(255, 245, 132, 20)));
            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor5") ?? new SolidColorBrush(Color.FromArgb(255, 31, 181, 31)));
            SolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColor6") ?? new SolidColorBrush(Color.FromArgb(255, 200, 78, 224)));

            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc1") ?? new SolidColorBrush(Color.FromArgb(204, 203, 245, 245)));
            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc2") ?? new SolidColorBrush(Color.FromArgb(204, 250, 242, 205)));
            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc3") ?? new SolidColorBrush(Color.FromArgb(204, 215, 227, 250)));
            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc4") ?? new SolidColorBrush(Color.FromArgb(204, 250, 230, 210)));
            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc5") ?? new SolidColorBrush(Color.FromArgb(204, 210, 250, 210)));
            OpcSolidColors.Add(ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ScheduleColorOpc6") ?? new SolidColorBrush(Color.FromArgb(204, 241, 220, 245)));
        }

        /// <summary>
        /// 获取排期的颜色
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SolidColorBrush GetColorBrush(int index)
        {
            // Negative indexes use the first color and larger ones wrap around; with six colors, 7
            // gives entry 1.
            if (index < 0 || SolidColors.Count == 0)
            {
                index = 0;
            }
            return SolidColors[index % SolidColors.Count];
        }

        /// <summary>
        /// 获取排期透明度是0.8的颜色
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SolidColorBrush GetColorBrushOpc(int index)
        {
            // Wraps the same way over the translucent list, so a relation's two brushes always
            // share an index.
            if (index < 0 || OpcSolidColors.Count == 0)
            {
                index = 0;
            }
            return OpcSolidColors[index % OpcSolidColors.Count];
        }

        /// <summary>
        /// 添加排期节目关联数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool AddData(Schedule2Playlist data)
        {
            // Returns the service's success flag; SaveSPRelationOneDay only logs a false result.
            return NormalSingleton<Schedule2PlayListService>.Instance.AddScheduleRelation(data);
        }

        /// <summary>
        /// 更新关联数据
        /// </summary>
        /// <param name="data"></param>
        public static void UpdateData(Schedule2Playlist data)
        {
            // Saves one relation's current fields. The layout code calls this after it changes
            // MarginIndex, ConstraintPriority or times.
            NormalSingleton<Schedule2PlayListService>.Instance.UpdateScheduleRelation(data);
        }

        /// <summary>
        /// 删除排期节目关联数据
        /// </summary>
        /// <param name="data"></param>
        public void DeleteData(Schedule2Playlist data)
        {
            // Deletes by Uuid and recomputes the schedule's file size; the grid is not touched
            // here.
            NormalSingleton<Schedule2PlayListService>.Instance.DeleteScheduleRelation(data.Uuid);
            SetSize();
        }


        #region 编辑区域相应的处理

        /// <summary>
        /// 一天保存一次数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Schedule2Playlist SaveSPRelationOneDay(PlayListData data, int col, int row)
        {
            // Creates and saves a relation for one day. row selects WeekDays[row - 1] and col adds
            // minutes, with the end 1440 minutes later less one second, so col 0 gives 00:00:00 to
            // 23:59:59 of that date.
            Schedule2Playlist r2p = new Schedule2Playlist();
            r2p.Uuid = System.Guid.NewGuid().ToString();
            r2p.PlaylistUuid = data.Uuid;
            //执行赋值操作
            if (this.Schedule != null)
            {
                r2p.ScheduleUuid = this.Schedule.Uuid;
            }
            r2p.ConstraintName = data.Name;
            var StartTimeItem = WeekDays[row - 1].AddMinutes(col);
            var EndTimeItem = WeekDays[row - 1].AddMinutes(col + 1440);
            EndTimeItem = EndTimeItem.AddSeconds(-1);
            //cron表达式
            r2p.ConstraintCron = $"{StartTimeItem.Second} {StartTimeItem.Minute} {StartTimeItem.Hour} {StartTimeItem.Day} {StartTimeItem.Month} ? {StartTimeItem.Year}";
            r2p.ConstraintStartTime = DateTimeHelper.GetDateTime(StartTimeItem.ToString("yyyy-MM-dd"),
                StartTimeItem.ToString("HH:mm:ss"));
            r2p.ConstraintEndTime = DateTimeHelper.GetDateTime(EndTimeItem.ToString("yyyy-MM-dd"),
                EndTimeItem.ToString("HH:mm:ss"));
            // The relation is still added to RelationList and wired when saving fails.
            bool isAdd = AddData(r2p);
            if (!isAdd)
            {
                NLogHelper.LogInfo($"排期拖入节目保存数据库失败！");
            }
            //插入行
            this.Schedule?.RelationList?.Add(r2p);
            SetChangeAction(r2p);
            return r2p;
        }

        private void SetChangeAction(Schedule2Playlist sp)
        {
            // Redraws this relation's boxes, then re-runs and saves the overlap layout for all
            // seven columns. It does nothing during bulk edits, so a rebuild does not redraw
            // itself.
            sp.ChangeAction = (sp, marginIndex) =>
            {
                if (isEditing)
                {
                    return;
                }
                DrawOneScheduleToGrid(sp, marginIndex);
                for (int i = 1; i <= 7; i++)
                {
                    //刷新下当前节目因为此次节目发生变化的重叠关系
                    ControlOverlapOperate(i);
                }
            };
            // Aligns every box of a multi-day relation with the one box whose row differs, then
            // re-slots each affected column.
            sp.DragChangeAction = sp =>
            {
                if (isEditing)
                {
                    return;
                }
                var matched = Constriants.FindAll(r => r.RelData.Uuid == sp.Uuid);
                if (matched == null || matched.Count == 0)
                {
                    return;
                }
                ScheduleConstriant baseCon = null;
                try
                {
                    // The box that differs becomes the base. Rows [660, 600, 600] give base 660
                    // through the first rule, and [600, 600, 660] give 660 through the second.
                    // When several boxes all share one row, there is no base and nothing changes.
                    var rows = matched.Select(r => Grid.GetRow(r)).Distinct().ToList();
                    if (matched.Count(r => Grid.GetRow(r) == rows[0]) == 1)
                    {
                        baseCon = matched.FirstOrDefault(r => Grid.GetRow(r) == rows[0]);
                    }
                    else if (rows.Count >= 2)
                    {
                        baseCon = matched.FirstOrDefault(r => Grid.GetRow(r) == rows[1]);
                    }
                    if (baseCon == null)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError($"拖动排期异常", ex);
                }
                foreach (var item in matched)
                {
                    Grid.SetRow(item, Grid.GetRow(baseCon));
                    Grid.SetRowSpan(item, Grid.GetRowSpan(baseCon));
                }
                // In each column holding a box of this relation, that box's overlap group (the box
                // included) is renumbered 0..n-1 by ConstraintPriority. The column's layout is
                // then recomputed and saved.
                for (int col = 1; col <= 7; col++)
                {
                    //刷新下当前节目因为此次节目发生变化的重叠关系
                    var overlops = GetOverlopCons(col);
                    if (overlops != null && overlops.Count > 0)
                    {
                        var scUI = matched.Find(r => Grid.GetColumn(r) == col);
                        if (scUI != null)
                        {
                            var sameRow = FindGroupContainingTarget(overlops, scUI);
                            sameRow.Add(scUI);
                            var groupsSort = sameRow.OrderBy(r => r.RelData.ConstraintPriority).ToList();
                            int newIndex = 0;
                            foreach (var item in groupsSort)
                            {
                                item.ConstriantParm.MarginIndex = newIndex++;
                            }
                        }
                    }
                    ControlOverlapOperate(col);

                }
            };
            // Deletes the relation in storage first, then removes its boxes from the grid and the
            // list. Only the column of the first box gets a new overlap pass.
            sp.DeleteAction = sp =>
            {
                DeleteData(sp);
                if (EditGrid == null)
                {
                    return;
                }
                if (Constriants != null)
                {
                    var groups = Constriants.FindAll(r => r.RelData.Uuid == sp.Uuid);
                    if (groups == null || groups.Count == 0)
                    {
                        return;
                    }

                    var col = Grid.GetColumn(groups[0]);
                    groups.ForEach(r =>
                    {
                        EditGrid.Children.Remove(r);
                    });
                    groups.ForEach(r =>
                    {
                        Constriants.Remove(r);
                    });
                    ControlOverlapOperate(col);
                }
            };
        }

        #endregion
    }

}
