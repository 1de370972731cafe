/*
 * Loads one Excel workbook (.xls or .xlsx) into a ReoGrid control so its cell styling and a set of
 * database connection settings can be edited, then writes both back when the user applies.
 * GetInstance checks the path and keeps one window at a time; the constructor loads the file, and
 * the Loaded handler trims the sheet, applies the theme, draws limit lines, locks the cells and
 * fills the connection fields. Toolbar controls are bound to dependency properties whose change
 * callbacks write styles to the sheet. The shared flag _isUpdatingProperty blocks those writes
 * while the controls are being filled from the sheet. Apply copies the connection fields into the
 * DBInfo, saves the grid to the same file and invokes the saved callback; Cancel closes the window
 * and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.UI.Common.Component.Windows;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using unvell.ReoGrid;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.Drawing.Shapes;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using Color = System.Windows.Media.Color;
using FontFamily = System.Drawing.FontFamily;
using Path = System.IO.Path;
using Point = unvell.ReoGrid.Graphics.Point;

namespace Brireria.UI.Program.View {
    public partial class DataBaseEditWindow : FocusWindow {
        /// <summary>
        /// Guards creation of _instance in GetInstance so that two threads cannot each build a
        /// window.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// The one open editor. GetInstance sets it, and Window_Closed clears it so the next call
        /// builds a fresh window.
        /// </summary>
        private static DataBaseEditWindow _instance;

        /// <summary>
        /// Extensions that GetInstance accepts, matched against Path.GetExtension of the requested
        /// path.
        /// </summary>
        private static readonly ImmutableList<string> Excel =
            ImmutableList.Create(".xls", ".xlsx");

        /// <summary>
        /// Used as the default of ColumnWidthProperty and as the width given to the last column
        /// when the sheet is trimmed; RowHeight below plays the same role for rows.
        /// </summary>
        private static readonly int DefaultColumnWidth = 70;
        private static readonly int DefaultRowHeight = 20;
        private static readonly int DefaultFontSize = 12;

        /// <summary>
        /// Thickness of the two green lines that AddLimitLines draws at the screen edges.
        /// </summary>
        private static readonly int DefaultLimitLineWidth = 1;
        /// <summary>
        /// Initial border-size text in the combo box; GetBorderLineStyle maps it to a solid
        /// one-step border.
        /// </summary>
        private static readonly string DefaultBorderSize = "1px";

        /// <summary>
        /// Defaults of the text, background and border colour dependency properties, used until the
        /// sheet's own styles are read.
        /// </summary>
        private static readonly Color DefaultTextColor = Colors.Red;

        private static readonly Color DefaultBackColor = Colors.Transparent;
        private static readonly Color DefaultBorderColor = Colors.Red;
        /// <summary>
        /// Row and column counts taken from WidgetDataOperationHelper when the window loads;
        /// UpdateFileStyle2Table cuts the sheet to this size.
        /// </summary>
        private int _tablecolumns;
        private int _tablerows;
        /// <summary>
        /// Called with the file path and the updated DBInfo, and only after save completes without
        /// an exception.
        /// </summary>
        private Action<string, DBInfo> _tableSavedAction;
        /// <summary>
        /// While true, every change callback and SetSelectionRangeStyle return without touching the
        /// sheet. The Loaded handler and the selection handler set it, so that filling the controls
        /// from the sheet does not write those same values back.
        /// </summary>
        private bool _isUpdatingProperty = false;
        /// <summary>
        /// Created on first access to EditComboBoxInputFocusedCommand and reused afterwards.
        /// </summary>
        private ICommand _editComboBoxInputFocusedCommand;
        /// <summary>
        /// Current border width text such as "1px". It stays null until the combo box or the setter
        /// assigns it, and GetBorderLineStyle treats null as Solid.
        /// </summary>
        private string _cellBorderWidth;
        /// <summary>
        /// Reset at the start of save and set only in its catch block; ApplyButton_Click reads it
        /// to decide whether to close.
        /// </summary>
        private bool _saveFailed;

        /// <summary>
        /// 字体列表
        /// </summary>
        private List<TerminalFontInfo> TableCellFontList {
            get {
                // The font list is held by CustomFontManager; the picker, the font fallback in
                // UpdateFileStyle2Table and the font import in OnSelectFontCommand all use it.
                return CustomFontManager.Instance.AllFontList;
            }
        }

        /// <summary>
        /// 字体名称
        /// </summary>
        public TerminalFontInfo SelectedFontFamily {
            get { return (TerminalFontInfo)GetValue(SelectedFontFamilyProperty); }
            set { SetValue(SelectedFontFamilyProperty, value); }
        }

        /// <summary>
        /// The change callback applies the chosen font to the sheet unless the window is filling
        /// its controls.
        /// </summary>
        public static readonly DependencyProperty SelectedFontFamilyProperty =
            DependencyProperty.Register("SelectedFontFamily", typeof(TerminalFontInfo), typeof(DataBaseEditWindow),
                new PropertyMetadata(OnFontFamilyChanged));

        /// <summary>
        /// A null new value fails the pattern and is ignored, so a sheet font that is not in the
        /// list only clears the picker. SetSelectedFont assigns the same value again, which WPF
        /// does not report as a change, so the callback does not run twice.
        /// </summary>
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is DataBaseEditWindow editWindow) {
                if (e.NewValue is TerminalFontInfo Font && !editWindow._isUpdatingProperty) {
                    editWindow.SelectedFontFamily = Font;
                    editWindow.SetSelectedFont(Font);
                }
            }
        }

        /// <summary>
        /// 字体大小列表
        /// </summary>
        public static readonly DependencyProperty TableCellFontSizeProperty =
            DependencyProperty.Register("TableCellFontSize", typeof(string), typeof(DataBaseEditWindow),
                new PropertyMetadata("12", onTableCellFontSizeChanged));

        /// <summary>
        /// Font sizes offered in the size box, in pixels as text; CbxFontSize_DropDownClosed
        /// converts them to points.
        /// </summary>
        public List<string> TableCellFontSizeList { get; }

        /// <summary>
        /// Choices for the DataBaseType selector; UpdateDbConfig selects one from the DBInfo and
        /// save reads it back.
        /// </summary>
        public List<string> DbTypeList { get; }

        public ReoGridControl GridControl { get => DataBaseEditGrid; }
        public Worksheet CurrentWorksheet => DataBaseEditGrid.CurrentWorksheet;

        /// <summary>
        /// Always spans the whole worksheet from cell (0,0) over RowCount by ColumnCount, not the
        /// grid's current selection. Every toolbar action that uses it therefore restyles all
        /// cells; for a 10×5 sheet it is RangePosition(0,0,10,5).
        /// </summary>
        public unvell.ReoGrid.RangePosition SelectionRange {
            get => new unvell.ReoGrid.RangePosition(0, 0, DataBaseEditGrid.CurrentWorksheet.RowCount,
                DataBaseEditGrid.CurrentWorksheet.ColumnCount);
        }

        /// <summary>
        /// The workbook that is loaded, saved by save and deleted by CancelButton_Click.
        /// GetInstance compares it with the requested path.
        /// </summary>
        private string FilePath {
            get; set;
        }

        /// <summary>
        /// Screen size in sheet coordinates, used only to place the limit lines.
        /// </summary>
        private int ScreenWidth { get; set; }
        private int ScreenHeight { get; set; }
        /// <summary>
        /// The object passed by the caller; save writes the edited connection fields into this same
        /// object before handing it to the callback.
        /// </summary>
        private DBInfo _dbInfo { get; set; }

        
        #region 单例

        /// <summary>
        /// The path is validated first, even when a window is already open: an empty path, a
        /// non-Excel extension or a missing file throws ArgumentException. When a window exists,
        /// the other arguments are ignored. A different path shows an error and a matching one
        /// activates the window, and in both cases the existing window is returned.
        /// </summary>
        public static DataBaseEditWindow GetInstance(int screenWidth, int screenHeight, string filePath, DBInfo dbInfo, Action<string, DBInfo> tableSavedAction = null) {
            if (string.IsNullOrEmpty(filePath) ||
                !Excel.ContainsIgnoreCase((Path.GetExtension(filePath))) ||
                !File.Exists(filePath)) {
                throw new ArgumentException("文件路径或文件类型不正确");
            }

            // Double-checked locking: the outer test skips the lock once the window exists, and
            // the inner test stops a second window if two callers pass the outer test together.
            if (_instance == null) {
                lock (_lock) {
                    if (_instance == null) {
                        _instance = new DataBaseEditWindow(screenWidth, screenHeight, filePath, dbInfo, tableSavedAction);
                    }
                }
            } else {
                // string.Equals is an ordinal, case-sensitive comparison, so a path that differs
                // only in letter case counts as a different file.
                if (!string.Equals(_instance.FilePath, filePath)) {
                    ResultBox.Instance.ShowResult("有编辑窗口未关闭，请关闭后再打开", ResultType.Error, 3);
                } else {
                    _instance.Activate();
                }
            }

            return _instance;
        }
        #endregion

        private DataBaseEditWindow(int screenWidth, int screenHeight, string filePath, DBInfo dbInfo, Action<string, DBInfo> tableSavedAction) {
            // The lists are filled before DataContext is set to this window, so bindings to them
            // see the items from the start.
            TableCellFontSizeList = new List<string> { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72", "96" };
            DbTypeList = new List<string> { "MySQL", "SQLServer" };
            InitializeComponent();
            DataContext = this;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            FilePath = filePath;
            _dbInfo = dbInfo;
            _tableSavedAction = tableSavedAction;
            // Loads the workbook with format auto-detection and UTF-8 text; all styling work waits
            // until Loaded, once the template controls exist.
            DataBaseEditGrid.Load(filePath, unvell.ReoGrid.IO.FileFormat._Auto, System.Text.Encoding.UTF8);
            Loaded += DatabaseEditWindow_Loaded;
        }

        /// <summary>
        /// Runs the whole setup with _isUpdatingProperty set, so the assignments to RowHeight,
        /// ColumnWidth, the colour brushes and the font do not write back to the sheet. The counts
        /// are read before UpdateFileStyle2Table resizes the sheet, and the selection handler is
        /// attached last so setup changes do not fire it.
        /// </summary>
        private void DatabaseEditWindow_Loaded(object sender, RoutedEventArgs e) {
            _isUpdatingProperty = true;

            _tablerows = WidgetDataOperationHelper.GetRowCount(GridControl);
            _tablecolumns = WidgetDataOperationHelper.GetColCount(GridControl);

            // SelectionRange starts at row 0 and column 0, so these read the height of the first
            // row and the width of the first column.
            RowHeight = CurrentWorksheet.GetRowHeight(SelectionRange.Row);
            ColumnWidth = CurrentWorksheet.GetColumnWidth(SelectionRange.Col);

            InitTableTheme();
            UpdateFileStyle2Table();
            AddLimitLines();
            SetCellsReadonly();
            UpdateDbConfig(_dbInfo);

            CurrentWorksheet.SelectionRangeChanged += CurrentWorksheet_SelectionRangeChanged;
            _isUpdatingProperty = false;
        }

        /// <summary>
        /// With a null DBInfo the connection controls keep their XAML defaults.
        /// </summary>
        private void UpdateDbConfig(DBInfo dbInfo) {
            if (dbInfo == null) {
                return;
            }
            DataBaseType.SelectedItem = dbInfo.Type;
            DataBaseIP.IP = dbInfo.DBIP;
            DataBasePort.Text = dbInfo.DBPort;
            DataBaseName.Text = dbInfo.DBName;
            DataBaseUsername.Text = dbInfo.DBUsername;
            DataBasePassword.Text = dbInfo.DBPassword;
            DataBaseCycleTime.Value = dbInfo.DBCycleTime;
            DataBaseSql.Text = dbInfo.DBSql;
        }

        private void InitTableTheme() {
            // Sets the grid's colours for headers, selection and sheet tabs, with a selection
            // border one unit wide.
            var appStyle = new ControlAppearanceStyle(SolidColor.Black, SolidColor.White, false) {
                [ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(188, 231, 153, 0),
                [ControlAppearanceColors.SheetTabBorder] = SolidColor.Black,
                [ControlAppearanceColors.SheetTabBackground] = SolidColor.Red,
                [ControlAppearanceColors.SheetTabText] = SolidColor.Red,
                [ControlAppearanceColors.GridBackground] = SolidColor.White,
                [ControlAppearanceColors.RowHeadNormal] = SolidColor.FromArgb(255, 82, 82, 82),
                [ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 4, 107, 252),
                [ControlAppearanceColors.RowHeadFullSelected] = SolidColor.FromArgb(255, 4, 107, 252),
                [ControlAppearanceColors.ColHeadText] = SolidColor.White,
                [ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252),
                [ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 4, 107, 252),
                [ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 82, 82, 82),
                [ControlAppearanceColors.ColHeadNormalEnd] = SolidColor.FromArgb(255, 82, 82, 82),
                [ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252),
                [ControlAppearanceColors.ColHeadFullSelectedEnd] = SolidColor.FromArgb(255, 4, 107, 252)
            };
            appStyle.SelectionBorderWidth = 1;
            GridControl.ControlStyle = appStyle;
        }

        /// <summary>
        /// Syncs the border controls from the file, switches on text wrap, replaces unknown fonts
        /// and refreshes the toolbar, in that order.
        /// </summary>
        private void UpdateFileStyle2Table() {

            cellBorderComboBox.Text = DefaultBorderSize;

            // Runs only when both counts are positive. With 10 rows and 5 columns, the sheet
            // becomes 10×5, row 9 gets height 20 and column 4 gets width 70; otherwise the loaded
            // size stays.
            if (_tablecolumns > 0 && _tablerows > 0) {
                CurrentWorksheet.SetRows(_tablerows);
                CurrentWorksheet.SetCols(_tablecolumns);
                CurrentWorksheet.SetRowsHeight(CurrentWorksheet.RowCount - 1, 1, (ushort)DefaultRowHeight);
                CurrentWorksheet.SetColumnsWidth(CurrentWorksheet.ColumnCount - 1, 1, (ushort)DefaultColumnWidth);
            }

            // Only the left border of the whole-sheet range stands for all borders. When it is
            // null, the default red colour and "1px" are used.
            RangeBorderInfoSet borderInfo =
                CurrentWorksheet.GetRangeBorders(SelectionRange, BorderPositions.All, true); //边框
            if (borderInfo.Left != null) {
                SelectedBorderColorBrush = new SolidColorBrush(borderInfo.Left.Color); //边框颜色
                cellBorderComboBox.Text = BorederStyletoString(borderInfo.Left.Style);
            } else {
                SelectedBorderColorBrush = new SolidColorBrush(DefaultBorderColor); //边框颜色
                cellBorderComboBox.Text = DefaultBorderSize;
            }

            //编辑文字换行和 在内边距后不进行调整
            GridControl.SetSettings(WorkbookSettings.NegativeCellEditorDisplayAncient, false);
            // Allows more than one range to be selected in the view.
            GridControl.SetSettings(WorkbookSettings.View_MultiSelect, true);

            //设置选择模式为范围选择
            CurrentWorksheet.SelectionMode = WorksheetSelectionMode.Range;
            // Enter on the last cell of a row wraps to the first column, and unlocked cells can be
            // selected freely.
            CurrentWorksheet.SetSettings(WorksheetSettings.Behavior_PressEnterLastCellWrapToFirstColumn, true);
            CurrentWorksheet.SetSettings(WorksheetSettings.Behavior_FreeSelectionUnlocked, true);


            // The same whole-sheet range as SelectionRange, built through the worksheet's Ranges
            // indexer.
            RangePosition selectionRange = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
            CurrentWorksheet.IterateCells(selectionRange, (row, col, cell) => {
                cell.Style.TextWrap = TextWrapMode.WordBreak;
                // A cell whose font is missing from TableCellFontList gets the first listed font;
                // if the list is empty, the font name becomes null.
                if (TableCellFontList.FirstOrDefault(x => x.FontFamilyName == cell.Style.FontName) == null) {
                    cell.Style.FontName = TableCellFontList.FirstOrDefault()?.FontFamilyName;
                }

                // Returning true keeps IterateCells going over the remaining cells.
                return true;
            });

            UpdateMenuAndToolStrips();
        }

        /// <summary>
        /// 将可以写的表格单元格设置为只读
        /// </summary>
        private void SetCellsReadonly() {
            // Skips an empty sheet. Otherwise every cell is marked read-only, so only styles and
            // sizes change through the toolbar.
            if (CurrentWorksheet.RowCount > 0 && CurrentWorksheet.ColumnCount > 0) {
                CurrentWorksheet.IterateCells(CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount], (row, col, cell) => {
                    cell.IsReadOnly = true;
                    return true;
                });
            }
        }

        /// <summary>
        /// Reads the style at the start of the worksheet's own selection (Worksheet.SelectionRange,
        /// not this window's property) and mirrors it into the toolbar. It is the only place that
        /// sets SelectedBackColor from the sheet.
        /// </summary>
        private void UpdateMenuAndToolStrips() {
            Worksheet worksheet = CurrentWorksheet;
            WorksheetRangeStyle? style = worksheet.GetCellStyles(worksheet.SelectionRange.StartPos);
            if (style != null) {
                new Action(() => {
                    SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == style.FontName);
                    // Cell styles keep sizes in points and the box shows pixels: 9pt becomes
                    // 9*96/72 = 12.
                    CbxFontSize.Text = PtToPx(style.FontSize).ToString();
                    BoldButton.IsChecked = style.Bold;
                    ItalicButton.IsChecked = style.Italic;
                    UnderlineButton.IsChecked = style.Underline;
                    SelectedTextColorBrush = new SolidColorBrush(style.TextColor); //内容颜色
                    SelectedBackColor = new SolidColorBrush(style.BackColor); //单元格颜色
                    HorizontalLeft.IsChecked = style.HAlign == ReoGridHorAlign.Left;
                    HorizontalCenter.IsChecked = style.HAlign == ReoGridHorAlign.Center;
                    HorizontalRight.IsChecked = style.HAlign == ReoGridHorAlign.Right;
                    VerticalTop.IsChecked = style.VAlign == ReoGridVerAlign.Top;
                    VerticalCenter.IsChecked = style.VAlign == ReoGridVerAlign.Middle;
                    VerticalBottom.IsChecked = style.VAlign == ReoGridVerAlign.Bottom;
                })?.Invoke();
            }
        }

        /// <summary>
        /// Marks the screen's right and bottom edges as green floating lines. For an 800×480
        /// screen, the vertical line runs from (800,0) to (800,480) and the horizontal one from
        /// (0,480) to (800,480).
        /// </summary>
        private void AddLimitLines() {
            Line verticalLine = new Line {
                StartPoint = new Point(ScreenWidth, 0),
                EndPoint = new Point(ScreenWidth, ScreenHeight),
                Width = DefaultLimitLineWidth
            };
            verticalLine.Style.LineColor = SolidColor.Green;
            Line horizontalLine = new Line {
                StartPoint = new Point(0, ScreenHeight),
                EndPoint = new Point(ScreenWidth, ScreenHeight),
                Width = DefaultLimitLineWidth
            };
            horizontalLine.Style.LineColor = SolidColor.Green;
            this.CurrentWorksheet.FloatingObjects.Add(horizontalLine);
            this.CurrentWorksheet.FloatingObjects.Add(verticalLine);
        }

        #region worksheet event

        /// <summary>
        /// Gets the combined style of the whole-sheet range, not of the newly selected cells, and
        /// fills the toolbar under _isUpdatingProperty so none of the assignments write back.
        /// </summary>
        private void CurrentWorksheet_SelectionRangeChanged(object sender, RangeEventArgs e) {
            WorksheetRangeStyle style = CurrentWorksheet.GetRangeStyles(SelectionRange);
            _isUpdatingProperty = true;
            SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == style.FontName);
            CbxFontSize.Text = PtToPx(style.FontSize).ToString();
            BoldButton.IsChecked = style.Bold;
            ItalicButton.IsChecked = style.Italic;
            UnderlineButton.IsChecked = style.Underline;
            switch (style.HAlign) {
                case ReoGridHorAlign.Left:
                    HorizontalLeft.IsChecked = true;
                    break;
                case ReoGridHorAlign.Center:
                    HorizontalCenter.IsChecked = true;
                    break;
                case ReoGridHorAlign.Right:
                    HorizontalRight.IsChecked = true;
                    break;
                // With General alignment the displayed side depends on cell (0,0): string data
                // shows as left-aligned, and any other data or an empty cell shows as
                // right-aligned.
                case ReoGridHorAlign.General:

                    Cell data = CurrentWorksheet.GetCell(SelectionRange.Row, SelectionRange.Col);

                    if (data != null && data.Data is string) {
                        //如果是文本 水平对齐为靠左
                        HorizontalLeft.IsChecked = true;
                    } else {
                        //不是文本 水平对齐为靠右
                        HorizontalRight.IsChecked = true;
                    }

                    break;
            }

            switch (style.VAlign) {
                case ReoGridVerAlign.Top:

                    VerticalTop.IsChecked = true;
                    break;
                case ReoGridVerAlign.Middle:
                    VerticalCenter.IsChecked = true;
                    break;
                case ReoGridVerAlign.Bottom:
                    VerticalBottom.IsChecked = true;
                    break;
                // Any other vertical alignment is shown as top.
                default:

                    VerticalTop.IsChecked = true;
                    break;
            }

            // Only the text colour is refreshed here; the background brush keeps the value it got
            // at load or from the user.
            SelectedTextColorBrush = new SolidColorBrush(style.TextColor); //内容颜色
            // Shows the width of column 0 and the height of row 0, since the window's range always
            // starts at (0,0).
            ColumnWidthNumericControl.Value = CurrentWorksheet.GetColumnWidth(SelectionRange.Col);
            RowHeightNumericControl.Value = CurrentWorksheet.GetRowHeight(SelectionRange.Row);
            ColumnWidthNumericControl.IsEnabled = true;
            RowHeightNumericControl.IsEnabled = true;
            _isUpdatingProperty = false;
        }

        /// <summary>
        /// Single write point for the toolbar's style changes; the Flag of setStyle limits the
        /// change to one attribute, so the cells' other styles stay as they are.
        /// </summary>
        private void SetSelectionRangeStyle(RangePosition selectionRange, WorksheetRangeStyle setStyle) {
            if (_isUpdatingProperty) {
                return;
            }

            CurrentWorksheet.SetRangeStyles(selectionRange, setStyle);
        }

        /// <summary>
        /// Points to pixels at the window's horizontal DPI, or at 96 DPI when no window is given.
        /// Adding 0.5 before the int cast rounds half up for positive sizes: 12pt gives 16, and
        /// 10.5pt gives 14.
        /// </summary>
        public static int PtToPx(double Pt, Window window = null) {
            var pxSize = 1.0d;
            if (window != null) //带窗口的pt=>px的转换
            {
                var handle = new WindowInteropHelper(window).Handle;
                var dpiX = System.Drawing.Graphics.FromHwnd(handle).DpiX;
                pxSize = (Pt * dpiX) / 72f;
            } else {
                //无窗口的pt=>px的转换
                pxSize = Pt * 96 / 72f;
            }

            return (int)(pxSize + 0.5);
        }

        /// <summary>
        /// Inverse of PtToPx without rounding: 16px gives 12pt and 13px gives 9.75pt at 96 DPI.
        /// </summary>
        public static float PxtoPt(int Px, Window window = null) {
            float ptSize = 1.0f;
            if (window != null) //带窗口的px=>pt的转换
            {
                var handle = new WindowInteropHelper(window).Handle;
                var dpiX = System.Drawing.Graphics.FromHwnd(handle).DpiX;
                ptSize = (Px * 72) / dpiX;
            } else {
                //无窗口的px=>pt的转换
                ptSize = (Px * 72) / 96f;
            }

            return ptSize;
        }

        #endregion

        #region window event;

        private void Window_Closing(object sender, CancelEventArgs e) {
            // Puts the sheet back to its default zoom while the window is closing.
            CurrentWorksheet.ZoomReset();
        }

        /// <summary>
        /// Clears the singleton so GetInstance builds a new window next time, for any path.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            _instance = null;
        }

        #endregion

        #region button event

        /// <summary>
        /// Closing first also runs Window_Closed and clears _instance. The workbook at FilePath is
        /// then deleted, whether or not it was saved earlier.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
            FileHelper.TryDeleteFile(FilePath);
        }

        /// <summary>
        /// On a failed save the window stays open, so the user keeps the edits and can retry.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e) {
            save();
            if (_saveFailed) {
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Copies the connection fields into _dbInfo and writes the sheet to its file. On an
        /// exception it is logged, the user is told, _saveFailed is set and the callback does not
        /// run.
        /// </summary>
        private void save() {
            NLogHelper.LogDebug($"保存数据库---{this.CurrentWorksheet.RowCount}*{this.CurrentWorksheet.ColumnCount}");
            _saveFailed = false;
            try {
                // A null selection here, or a null _dbInfo, throws and is handled as a failed
                // save. The fields are copied before GridControl.Save, so if only the file write
                // fails, the DBInfo already holds the new values.
                _dbInfo.Type = DataBaseType.SelectedItem.ToString();
                _dbInfo.DBIP = DataBaseIP.IP;
                _dbInfo.DBPort = DataBasePort.Text;
                _dbInfo.DBName = DataBaseName.Text;
                _dbInfo.DBUsername = DataBaseUsername.Text;
                _dbInfo.DBPassword = DataBasePassword.Text;
                _dbInfo.DBCycleTime= (int)DataBaseCycleTime.Value;
                _dbInfo.DBSql = DataBaseSql.Text;
                GridControl.Save(FilePath);
            } catch (Exception exception) {
                NLogHelper.LogError(LogModuleType.UI, "数据库保存失败", exception);
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveFailed"), ResultType.Error, 3);
                _saveFailed = true;
                return;
            }

            // Runs outside the try block, so an exception thrown by the callback is not caught
            // here and does not set _saveFailed.
            _tableSavedAction?.Invoke(FilePath, _dbInfo);
        }
        #endregion



        #region 字体设置

        /// <summary>
        /// 流程字体下拉框按键事件
        /// </summary>
        public ICommand SelectFontCommand { get; set; }

        /// <summary>
        /// 流程字体下拉框按键事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnSelectFontCommand(object obj) {
            // Imports a .ttf file: it is registered with the system through CustomFontManager, a
            // failure shows a message, and a success adds the font to the picker list and to
            // RtPreviewDll and applies it to the sheet.
            OpenFileDialog openFileDialog = new OpenFileDialog(); //选择字体
            openFileDialog.Filter = "(*.ttf)|*.ttf";
            bool? dialog = openFileDialog.ShowDialog();
            if (dialog == true) {
                //如果选择了字体
                string fontPath = openFileDialog.FileName;

                FontFamily fontFamily = CustomFontManager.AddFontToSystem(fontPath);
                if (fontFamily == null) {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"), ResultType.Error, 3);
                    return;
                } else {
                    var font = new TerminalFontInfo {
                        FontFamilyName = fontFamily.Name,
                        FontDisplayName = fontFamily.Name,
                        FontPath = fontPath
                    };
                    // Skips adding to the list when IsDefaultFont reports the display name.
                    if (!CustomFontManager.Instance.IsDefaultFont(font.FontDisplayName)) {
                        TableCellFontList.Add(font);
                    }
                    CustomFontManager.Instance.AddFont(font.FontDisplayName, font.FontPath);
                    RtPreviewDll.AddSystemFont(font.FontPath, font.FontDisplayName);
                    // Applies the imported font to every cell through the whole-sheet range.
                    SetSelectedFont(font);
                }
            }
        }

        public ICommand EditComboBoxInputFocusedCommand {
            // Built once; its canExecute always returns true.
            get => _editComboBoxInputFocusedCommand ?? (_editComboBoxInputFocusedCommand =
                       new DelegateCommand<object>(OnEditComboBoxInputFocusedCommand, arg => true));
        }
        /// <summary>
        /// On focus loss (argument false), clamps a numeric size to 8..512: "4" becomes "8", "600"
        /// becomes "512", and text that is not a number stays as it is. The assignment then runs
        /// onTableCellFontSizeChanged.
        /// </summary>
        private void OnEditComboBoxInputFocusedCommand(object obj) {
            if (obj is bool isGotFocus) {
                if (!isGotFocus && int.TryParse(TableCellFontSize, out var fontSize)) {
                    TableCellFontSize = Math.Min(512, Math.Max(8, fontSize)).ToString();
                }
            }
        }
        /// <summary>
        /// Ignores null. Otherwise it sets the picker and changes only the font name of every cell,
        /// through the whole-sheet range.
        /// </summary>
        private void SetSelectedFont(TerminalFontInfo font) {
            if (font != null) {
                SelectedFontFamily = font;
                SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { FontName = font.FontFamilyName, Flag = PlainStyleFlag.FontName });
            }
        }



        #endregion

        #region 文字大小调整按键事件

        /// <summary>
        /// 字体大小
        /// </summary>
        public string TableCellFontSize {
            get { return (string)GetValue(TableCellFontSizeProperty); }
            set { SetValue(TableCellFontSizeProperty, value); }
        }

        /// <summary>
        /// Runs only for text that parses as an integer. It rewrites the value in canonical form
        /// (e.g. "014" becomes "14") and applies it as if the size drop-down had closed.
        /// </summary>
        private static void onTableCellFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is DataBaseEditWindow dataBaseWindow && e.OldValue != e.NewValue &&
                int.TryParse(e.NewValue.ToString(), out var fontSize)) {
                dataBaseWindow.TableCellFontSize = fontSize.ToString();
                dataBaseWindow.CbxFontSize_DropDownClosed(dataBaseWindow, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// 字号下拉框关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxFontSize_DropDownClosed(object sender, EventArgs e) {
            NLogHelper.LogDebug("字号变化");
            if (int.TryParse(TableCellFontSize, out var fontSize)) {
                SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { FontSize = PxtoPt(fontSize), Flag = PlainStyleFlag.FontSize });
            }
        }

        #endregion

        #region 文字颜色调整按键事件

        /// <summary>
        /// 文字颜色
        /// </summary>
        public SolidColorBrush SelectedTextColorBrush {
            get { return (SolidColorBrush)GetValue(SelectedTextColorBrushProperty); }
            set { SetValue(SelectedTextColorBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedTextColorBrushProperty =
            DependencyProperty.Register("SelectedTextColorBrush", typeof(SolidColorBrush), typeof(DataBaseEditWindow),
                new PropertyMetadata(new SolidColorBrush(DefaultTextColor), onSelectedTextColorBrushChanged));

        /// <summary>
        /// Applies the new text colour to all cells unless the controls are being filled from the
        /// sheet.
        /// </summary>
        private static void onSelectedTextColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NLogHelper.LogDebug("文字颜色确认");
            if (e.NewValue is SolidColorBrush { Color: var textColor } && d is DataBaseEditWindow window) {
                window.SetSelectionRangeStyle(window.SelectionRange, new WorksheetRangeStyle { TextColor = textColor, Flag = PlainStyleFlag.TextColor });
            }
        }

        #endregion

        #region 背景颜色调整按键事件

        /// <summary>
        /// 背景颜色
        /// </summary>
        public SolidColorBrush SelectedBackColor {
            get { return (SolidColorBrush)GetValue(SelectedBackColorProperty); }
            set { SetValue(SelectedBackColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedBackColorProperty =
            DependencyProperty.Register("SelectedBackColor", typeof(SolidColorBrush), typeof(DataBaseEditWindow),
                new PropertyMetadata(new SolidColorBrush(DefaultBackColor), onSelectedBackColorChanged));

        /// <summary>
        /// Applies the new background colour to all cells, with the same guard inside
        /// SetSelectionRangeStyle.
        /// </summary>
        private static void onSelectedBackColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NLogHelper.LogDebug("背景色确认");
            if (e.NewValue is SolidColorBrush { Color: var backColor } && d is DataBaseEditWindow window) {
                window.SetSelectionRangeStyle(window.SelectionRange, new WorksheetRangeStyle { BackColor = backColor, Flag = PlainStyleFlag.BackColor });
            }
        }

        #endregion

        #region 边框颜色调整按键事件

        /// <summary>
        /// 边框宽度列表
        /// </summary>
        public List<string> BorderSizeList { get; }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public SolidColorBrush SelectedBorderColorBrush {
            get { return (SolidColorBrush)GetValue(SelectedBorderColorBrushProperty); }
            set { SetValue(SelectedBorderColorBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedBorderColorBrushProperty =
            DependencyProperty.Register("SelectedBorderColorBrush", typeof(SolidColorBrush), typeof(DataBaseEditWindow),
                new PropertyMetadata(new SolidColorBrush(DefaultBorderColor), onSelectedBorderColorBrushChanged));

        /// <summary>
        /// Like the other colour callbacks, this one does not redraw the borders while
        /// _isUpdatingProperty is set, e.g. for the assignment made while the file is loading.
        /// </summary>
        private static void onSelectedBorderColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NLogHelper.LogDebug("文字边框颜色确认");
            if (e.NewValue is not SolidColorBrush borderColor) {
                return;
            }

            if (d is not DataBaseEditWindow window) {
                return;
            }

            // Assigning the value the property already holds does not raise another change, so
            // this does not recurse.
            window.SelectedBorderColorBrush = borderColor;
            if (window._isUpdatingProperty) {
                return;
            }
            // Redraws every border with the new colour and the current width.
            window.SetUpBorders();
        }

        #endregion

        #region 边框宽度调整按键事件

        /// <summary>
        /// 线条左侧宽度
        /// </summary>
        public string CellBorderWidth {
            get {
                return _cellBorderWidth;
            }

            // Null is ignored, and the borders are redrawn only when the text actually changes.
            set {
                if (value != null) {
                    if (_cellBorderWidth != value) {
                        _cellBorderWidth = value;
                        SetUpBorders();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the backing field directly rather than through CellBorderWidth, then redraws the
        /// borders when the chosen width differs from the current one.
        /// </summary>
        private void BorderSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (sender is not ComboBox { SelectedValue: var selectedValue }) {
                return;
            }

            if (selectedValue.ToString() is { } selected && _cellBorderWidth != selected) {
                _cellBorderWidth = selected;
                SetUpBorders();
            }
        }

        /// <summary>
        /// 调整边框
        /// </summary>
        private void SetUpBorders() {
            // Because SelectionRange covers the whole sheet, the first branch runs whenever the
            // sheet has rows and columns; the else branch builds the same whole-sheet range.
            var selectionRange = SelectionRange;
            var borderLineStyle = GetBorderLineStyle(CellBorderWidth);
            if (selectionRange.Row >= 0 && selectionRange.Col >= 0 && selectionRange.Rows > 0 &&
                selectionRange.Cols > 0) {
                CurrentWorksheet.SetRangeBorders(selectionRange, BorderPositions.All,
                    new RangeBorderStyle {
                        Color = SelectedBorderColorBrush.Color,
                        Style = borderLineStyle
                    });
            } else {
                RangePosition maxRange = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
                CurrentWorksheet.SetRangeBorders(maxRange, BorderPositions.All, new RangeBorderStyle {
                    Color = SelectedBorderColorBrush.Color,
                    Style = borderLineStyle
                });
            }
        }

        /// <summary>
        /// "1px" maps to Solid, "2px" to BoldSolid and "3px" to BoldSolidStrong. Null and any other
        /// text fall back to Solid.
        /// </summary>
        private static BorderLineStyle GetBorderLineStyle(string borderWidth) {
            if (borderWidth == "1px") {
                return BorderLineStyle.Solid;
            }

            if (borderWidth == "2px") {
                return BorderLineStyle.BoldSolid;
            }

            if (borderWidth == "3px") {
                return BorderLineStyle.BoldSolidStrong;
            }

            return BorderLineStyle.Solid;
        }

        /// <summary>
        /// Inverse of GetBorderLineStyle; any other style, such as dashed, is reported as "1px", so
        /// only the three listed styles survive a round trip.
        /// </summary>
        public string BorederStyletoString(BorderLineStyle style) {
            if (style == BorderLineStyle.Solid) {
                return "1px";
            }
            else if (style == BorderLineStyle.BoldSolid) {
                return "2px";
            }
            else if (style == BorderLineStyle.BoldSolidStrong) {
                return "3px";
            }
            else {
                return "1px";
            }
        }
        #endregion

        #region 文字样式调整按键事件

        /// <summary>
        /// 文字加粗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoldCommand(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("加粗");
            // An indeterminate (null) IsChecked counts as not bold; the italic and underline
            // handlers below follow the same rule.
            bool IsBold = this.BoldButton.IsChecked != null && ((bool)this.BoldButton.IsChecked);
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { Bold = IsBold, Flag = PlainStyleFlag.FontStyleBold });
        }

        /// <summary>
        /// 文字斜体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItalicCommand(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("斜体");
            bool IsItalic = this.ItalicButton.IsChecked != null && ((bool)this.ItalicButton.IsChecked);
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { Italic = IsItalic, Flag = PlainStyleFlag.FontStyleItalic });
        }

        /// <summary>
        /// 文字下划线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnderlineCommand(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("下划线");
            bool IsUnderline = this.UnderlineButton.IsChecked != null && ((bool)this.UnderlineButton.IsChecked);
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { Underline = IsUnderline, Flag = PlainStyleFlag.FontStyleUnderline });
        }

        /// <summary>
        /// 文字水平方向靠左
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignLeftButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("左对齐");
            // The HorizontalAlign flag changes only horizontal alignment; the centre and right
            // buttons do the same with their own value.
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Left, Flag = PlainStyleFlag.HorizontalAlign });
        }

        /// <summary>
        /// 文字水平方向靠中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignCenterButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("居中对齐");
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Center, Flag = PlainStyleFlag.HorizontalAlign });
        }

        /// <summary>
        /// 文字水平方向靠右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignRightButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("右对齐");
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Right, Flag = PlainStyleFlag.HorizontalAlign });
        }

        /// <summary>
        /// 文字垂直方向靠上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignTopButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("顶部对齐");
            // The VerticalAlign flag changes only vertical alignment, for every cell of the sheet.
            this.SetSelectionRangeStyle(this.SelectionRange, new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Top, Flag = PlainStyleFlag.VerticalAlign });
        }

        /// <summary>
        /// 文字垂直方向靠中间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignMiddleButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("居中对齐");
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Middle, Flag = PlainStyleFlag.VerticalAlign });
        }

        /// <summary>
        /// 文字垂直方向靠下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignBottomButton_Click(object sender, RoutedEventArgs e) {
            NLogHelper.LogDebug("底部对齐");
            this.SetSelectionRangeStyle(this.SelectionRange,
                new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Bottom, Flag = PlainStyleFlag.VerticalAlign });
        }

        #endregion

        #region 宽度和高度数值编辑框改变事件

        /// <summary>
        /// 列宽
        /// </summary>
        public int ColumnWidth {
            get { return (int)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// 行高
        /// </summary>
        public int RowHeight {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        /// <summary>
        /// Default values are 70 for width and 20 for height, the same values used to trim the
        /// sheet.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.Register("ColumnWidth", typeof(int), typeof(DataBaseEditWindow),
                new PropertyMetadata(DefaultColumnWidth, OnColumnWidthChanged));

        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register("RowHeight", typeof(int), typeof(DataBaseEditWindow),
                new PropertyMetadata(DefaultRowHeight, OnRowHeightChanged));

        /// <summary>
        /// Resizes every column in the whole-sheet range through GridControl.DoAction. The cast to
        /// ushort expects 0..65535; a value outside that range wraps, so -1 becomes 65535.
        /// </summary>
        private static void OnColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NLogHelper.LogDebug("宽度调整");
            if (d is not DataBaseEditWindow instance) {
                return;
            }

            if (instance._isUpdatingProperty) return;

            instance.GridControl.DoAction(new SetColumnsWidthAction(instance.SelectionRange.Col,
                instance.SelectionRange.Cols, (ushort)instance.ColumnWidth));
        }

        /// <summary>
        /// Applies the new height to every row of the sheet, with the same ushort range as the
        /// column width.
        /// </summary>
        private static void OnRowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NLogHelper.LogDebug("高度调整");
            if (d is not DataBaseEditWindow instance) {
                return;
            }

            if (instance._isUpdatingProperty) return;

            instance.GridControl.DoAction(new SetRowsHeightAction(instance.SelectionRange.Row,
                instance.SelectionRange.Rows, (ushort)instance.RowHeight));
        }

        #endregion
    }
}
