/*
 * Hosts a single editor window that loads one .xls or .xlsx file into a ReoGrid control. The user
 * restyles every cell of the sheet (font, size, text and back colour, borders, column width and
 * row height) and edits database connection settings in the same window. GetInstance builds or
 * reuses the one window. On load, the sheet's current state is copied into the toolbar while
 * _isUpdatingProperty is set, so nothing is written back. Later toolbar changes reach the sheet
 * through the dependency-property callbacks, SetSelectionRangeStyle and SetUpBorders. Apply saves
 * the DBInfo fields and the grid file and then runs the saved callback; Cancel closes the window
 * and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.Common.Component.Windows;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using unvell.ReoGrid;
using unvell.ReoGrid.Drawing.Shapes;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using System.Windows.Interop;
using static System.Net.Mime.MediaTypeNames;
using Newtonsoft.Json.Linq;
using Brireria.UI.Program.ViewModel;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using IDataObject = System.Windows.IDataObject;
using Point = unvell.ReoGrid.Graphics.Point;
using Color = System.Windows.Media.Color;
using Brireria.UI.Program.Models;
using unvell.ReoGrid.Actions;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Program.View
{
    public partial class JtDataBaseEditWindow : FocusWindow
    {
        /// <summary>
        /// Guards creation of _instance in GetInstance, so two threads cannot both build a window.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// The only live window; it is set by GetInstance and cleared in Window_Closed, so another
        /// window can be opened only after this one closes.
        /// </summary>
        private static JtDataBaseEditWindow _instance = null;

        /// <summary>
        /// File extensions that GetInstance accepts; any other extension throws before a window is
        /// built.
        /// </summary>
        private static readonly ImmutableList<string> Excel = ImmutableList.Create(".xls", ".xlsx");

        /// <summary>
        /// DefaultColumnWidth and DefaultRowHeight are only the initial values of the ColumnWidth
        /// and RowHeight properties; Loaded replaces them with the sizes read from the sheet.
        /// </summary>
        private static readonly int DefaultColumnWidth = 70;
        private static readonly int DefaultRowHeight = 20;
        private static readonly int DefaultFontSize = 12;
        private static readonly int DefaultLimitLineWidth = 1;
        private static readonly string DefaultBorderSize = "1px";

        /// <summary>
        /// Defaults for the text colour, back colour and border brushes; the border colour is also
        /// the fallback when the loaded sheet has no left border.
        /// </summary>
        private static readonly System.Windows.Media.Color DefaultTextColor = Colors.Red;
        private static readonly System.Windows.Media.Color DefaultBackColor = Colors.Transparent;
        private static readonly System.Windows.Media.Color DefaultBorderColor = Colors.Red;

        /// <summary>
        /// Fonts offered in the font list, read from CustomFontManager on each access; cells whose
        /// font name is not in it are switched to its first entry on load.
        /// </summary>
        private List<TerminalFontInfo> TableCellFontList => CustomFontManager.Instance.AllFontList;
        public static readonly DependencyProperty SelectedFontFamilyProperty =
            DependencyProperty.Register(
                nameof(SelectedFontFamily),
                typeof(TerminalFontInfo),
                typeof(JtDataBaseEditWindow),
                new PropertyMetadata(OnFontFamilyChanged));

        public TerminalFontInfo SelectedFontFamily
        {
            get => (TerminalFontInfo)GetValue(SelectedFontFamilyProperty);
            set => SetValue(SelectedFontFamilyProperty, value);
        }

        /// <summary>
        /// Runs when the font picker changes; the new font is applied to the sheet through
        /// SetSelectedFont unless sheet state is currently being copied into the controls.
        /// </summary>
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is JtDataBaseEditWindow control)
            {
                // A null font, which happens when a cell's font is not in the list, is ignored
                // here, so the sheet keeps its font.
                if (e.NewValue is TerminalFontInfo newFontFamily && !control._isUpdatingProperty)
                {
                    control.SelectedFontFamily = newFontFamily;
                    control.SetSelectedFont(newFontFamily);
                }
            }
        }

        /// <summary>
        /// Font size choices in pixels, filled in the constructor from 8 up to 96.
        /// </summary>
        public List<string> TableCellFontSizeList { get; }

        public List<string> DbTypeList { get; }

        /// <summary>
        /// Pixel font size as text; a change is parsed and, when numeric, applied to the sheet in
        /// points.
        /// </summary>
        public static readonly DependencyProperty TableCellFontSizeProperty =
            DependencyProperty.Register(nameof(TableCellFontSize), typeof(string), typeof(JtDataBaseEditWindow), new PropertyMetadata("12", onTableCellFontSizeChanged));

        public string TableCellFontSize
        {
            get => (string)GetValue(TableCellFontSizeProperty);
            set => SetValue(TableCellFontSizeProperty, value);
        }

        /// <summary>
        /// Only text that parses as an integer is applied; text such as "abc" is left in the box
        /// and changes nothing on the sheet.
        /// </summary>
        private static void onTableCellFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is JtDataBaseEditWindow control)
            {
                // Writing the parsed number back normalises text like "012" to "12" before the
                // size is applied.
                if (e.OldValue != e.NewValue && int.TryParse(e.NewValue.ToString(), out int k))
                {
                    control.TableCellFontSize = k.ToString();
                    control.CbxFontSize_DropDownClosed(control, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// Applies the current pixel size to every cell; the _isUpdatingProperty check inside
        /// SetSelectionRangeStyle stops this while the sheet is being read.
        /// </summary>
        private void CbxFontSize_DropDownClosed(object sender, EventArgs e)
        {
            NLogHelper.LogDebug($"字号变化");
            if (int.TryParse(this.TableCellFontSize, out int fontSizePx))
            {
                // Sizes are stored in points, so 16 px becomes 16 * 72 / 96 = 12 pt.
                SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle
                {
                    FontSize = PxtoPt(fontSizePx),
                    Flag = PlainStyleFlag.FontSize
                });
            }
        }

        /// <summary>
        /// Text colour brush; a change sets only the TextColor flag, so other cell style parts stay
        /// as they are.
        /// </summary>
        public static readonly DependencyProperty SelectedTextColorBrushProperty =
           DependencyProperty.Register(
               "SelectedTextColorBrush",
               typeof(SolidColorBrush),
               typeof(JtDataBaseEditWindow),
               new PropertyMetadata(new SolidColorBrush(DefaultTextColor), onSelectedTextColorBrushChanged));

        public SolidColorBrush SelectedTextColorBrush
        {
            get => (SolidColorBrush)GetValue(SelectedTextColorBrushProperty);
            set => SetValue(SelectedTextColorBrushProperty, value);
        }

        /// <summary>
        /// A brush that is null or not a SolidColorBrush is ignored.
        /// </summary>
        private static void onSelectedTextColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"文字颜色确认");
            // The nullable Color lets a single check cover both a null value and a brush of
            // another type.
            var textColor = (e.NewValue as SolidColorBrush)?.Color;
            if (textColor == null)
            {
                return;
            }

            if (!(d is JtDataBaseEditWindow control))
            {
                return;
            }

            control.SetSelectionRangeStyle(control.SelectionRange, new WorksheetRangeStyle
            {
                TextColor = textColor.Value,
                Flag = PlainStyleFlag.TextColor
            });
        }

        /// <summary>
        /// Back colour brush, applied like the text colour but with the BackColor flag.
        /// </summary>
        public static readonly DependencyProperty SelectedBackColorProperty =
           DependencyProperty.Register(
               "SelectedBackColor",
               typeof(SolidColorBrush),
               typeof(JtDataBaseEditWindow),
               new PropertyMetadata(new SolidColorBrush(DefaultBackColor), onSelectedBackColorChanged));

        public SolidColorBrush SelectedBackColor
        {
            get => (SolidColorBrush)GetValue(SelectedBackColorProperty);
            set => SetValue(SelectedBackColorProperty, value);
        }

        private static void onSelectedBackColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"背景色确认");
            var textColor = (e.NewValue as SolidColorBrush)?.Color;
            if (textColor == null)
            {
                return;
            }

            if (!(d is JtDataBaseEditWindow control))
            {
                return;
            }

            control.SetSelectionRangeStyle(control.SelectionRange, new WorksheetRangeStyle
            {
                BackColor = textColor.Value,
                Flag = PlainStyleFlag.BackColor
            });
        }

        /// <summary>
        /// Border width choices as the texts that GetBorderLineStyle maps; no values are assigned
        /// to it in this class.
        /// </summary>
        public List<string> BorderSizeList { get; }

        /// <summary>
        /// Border colour brush; changes redraw every border of the sheet with the current width.
        /// </summary>
        public static readonly DependencyProperty SelectedBorderColorBrushProperty =
            DependencyProperty.Register(
                "SelectedBorderColorBrush",
                typeof(SolidColorBrush),
                typeof(JtDataBaseEditWindow),
                new PropertyMetadata(new SolidColorBrush(DefaultBorderColor), onSelectedBorderColorBrushChanged));

        public SolidColorBrush SelectedBorderColorBrush
        {
            get => (SolidColorBrush)GetValue(SelectedBorderColorBrushProperty);
            set => SetValue(SelectedBorderColorBrushProperty, value);
        }

        private static void onSelectedBorderColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"文字边框颜色确认");
            var textColor = e.NewValue as SolidColorBrush;
            if (textColor == null)
            {
                return;
            }

            if (!(d is JtDataBaseEditWindow control))
            {
                return;
            }

            // While the sheet is being read on load, the brush is only stored, so the colour read
            // from the file is not written back as borders.
            control.SelectedBorderColorBrush = textColor;
            if (control._isUpdatingProperty)
            {
                return;
            }
            control.SetUpBorders();
        }

        /// <summary>
        /// Border width text such as "2px"; while null it maps to a solid line through
        /// GetBorderLineStyle.
        /// </summary>
        private string _cellBorderWidth;
        /// <summary>
        /// Null and unchanged values are ignored, so setting the same width twice does not redraw
        /// the borders.
        /// </summary>
        public string CellBorderWidth
        {
            get => _cellBorderWidth;
            set
            {
                if (value != null && _cellBorderWidth != value)
                {
                    _cellBorderWidth = value;
                    SetUpBorders();
                }
            }
        }

        /// <summary>
        /// Same rule as the CellBorderWidth setter, but fed from the combo box's selected value.
        /// </summary>
        private void BorderSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                var borderWidth = comboBox.SelectedValue?.ToString();
                if (borderWidth != null && _cellBorderWidth != borderWidth)
                {
                    _cellBorderWidth = borderWidth;
                    SetUpBorders();
                }
            }
        }

        /// <summary>
        /// Draws all borders of the sheet (outside and inside lines) in the current colour and
        /// width; it is called whenever either of them changes.
        /// </summary>
        private void SetUpBorders()
        {
            var rangePosition = SelectionRange;
            var borderStyle = GetBorderLineStyle(CellBorderWidth);
            // SelectionRange always starts at row 0 and column 0, so this branch is taken whenever
            // the sheet has at least one row and one column.
            if (rangePosition.Row >= 0 && rangePosition.Col >= 0 && rangePosition.Rows > 0 && rangePosition.Cols > 0)
            {
                CurrentWorksheet.SetRangeBorders(rangePosition, BorderPositions.All, new RangeBorderStyle
                {
                    Color = SelectedBorderColorBrush.Color,
                    Style = borderStyle
                });
            }
            else
            {
                // Builds the full-sheet range again from the worksheet's own row and column
                // counts.
                var rangePosition2 = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
                CurrentWorksheet.SetRangeBorders(rangePosition2, BorderPositions.All, new RangeBorderStyle
                {
                    Color = SelectedBorderColorBrush.Color,
                    Style = borderStyle
                });
            }
        }

        /// <summary>
        /// Maps width text to a ReoGrid line style: "1px" to Solid, "2px" to BoldSolid, "3px" to
        /// BoldSolidStrong; any other text, including null, gives Solid.
        /// </summary>
        private static BorderLineStyle GetBorderLineStyle(string borderWidth)
        {
            if (borderWidth == "1px")
            {
                return BorderLineStyle.Solid;
            }

            if (borderWidth == "2px")
            {
                return BorderLineStyle.BoldSolid;
            }

            if (borderWidth == "3px")
            {
                return BorderLineStyle.BoldSolidStrong;
            }

            return BorderLineStyle.Solid;
        }

        /// <summary>
        /// Reverse of GetBorderLineStyle; any style other than the three mapped ones gives "1px".
        /// </summary>
        public string BorederStyletoString(BorderLineStyle style)
        {
            if (style == BorderLineStyle.Solid)
            {
                return "1px";
            }

            if (style == BorderLineStyle.BoldSolid)
            {
                return "2px";
            }

            if (style == BorderLineStyle.BoldSolidStrong)
            {
                return "3px";
            }

            return "1px";
        }

        /// <summary>
        /// 行列调整
        /// </summary>
        private int _tablecolumns;

        private int _tablerows;

        /// <summary>
        /// The ReoGrid control declared in the window's markup; actions that resize rows and
        /// columns go through it.
        /// </summary>
        public ReoGridControl GridControl { get { return this.reoGridControl; } }

        public Worksheet CurrentWorksheet { get { return this.reoGridControl.CurrentWorksheet; } }
        /// <summary>
        /// Despite its name, this is always the whole sheet from cell (0,0) across RowCount rows
        /// and ColumnCount columns, not the user's selection, so every style, size and border
        /// change in this class affects all cells.
        /// </summary>
        public RangePosition SelectionRange { get => new RangePosition(0, 0, reoGridControl.CurrentWorksheet.RowCount, reoGridControl.CurrentWorksheet.ColumnCount); }

        /// <summary>
        /// Width in pixels applied to every column; on load it is set from the width of column 0.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.Register(
                "ColumnWidth",
                typeof(int),
                typeof(JtDataBaseEditWindow),
                new PropertyMetadata(DefaultColumnWidth, OnColumnWidthChanged));

        public int ColumnWidth
        {
            get => (int)GetValue(ColumnWidthProperty);
            set => SetValue(ColumnWidthProperty, value);
        }


        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register(
                "RowHeight",
                typeof(int),
                typeof(JtDataBaseEditWindow),
                new PropertyMetadata(DefaultRowHeight, OnRowHeightChanged));

        public int RowHeight
        {
            get => (int)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }
        /// <summary>
        /// Width changes made while _isUpdatingProperty is set only update the property and leave
        /// the sheet alone.
        /// </summary>
        private static void OnColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"宽度调整");
            if (!(d is JtDataBaseEditWindow control))
            {
                return;
            }
            if (control._isUpdatingProperty)
            {
                return;
            }
            control.SetColumnsWidth();
        }

        private void SetColumnsWidth()
        {
            // 检查选择区域是否有效
            if (SelectionRange.Col < 0 || SelectionRange.Cols <= 0)
            {
                return;
            }
            // The second argument is a column count, so a sheet with 10 columns sets columns 0 through 9.
            GridControl.DoAction(new SetColumnsWidthAction(SelectionRange.Col, SelectionRange.Cols, (ushort)ColumnWidth));
        }

        /// <summary>
        /// Height in pixels applied to every row, following the same rules as the column width.
        /// </summary>
        private static void OnRowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"高度调整");
            if (!(d is JtDataBaseEditWindow control))
            {
                return;
            }
            if (control._isUpdatingProperty)
            {
                return;
            }
            // The second argument here is a row count, as in the column action above.
            control.GridControl.DoAction(new SetRowsHeightAction(control.SelectionRange.Row,
                control.SelectionRange.Rows, (ushort)control.RowHeight));
        }

        /// <summary>
        /// Path of the loaded workbook; it is written back on Apply, deleted on Cancel, and
        /// compared in GetInstance.
        /// </summary>
        private string FilePath { get; set; }

        private int ScreenWidth { get; set; }//文档宽度

        private int ScreenHeight { get; set; }//文档高度

        /// <summary>
        /// Connection settings shown in the form; save writes the form fields into this same
        /// object.
        /// </summary>
        private DBInfo _dbInfo { get;set;}

        /// <summary>
        /// Called after a successful save with the file path and the edited DBInfo; it may be null.
        /// </summary>
        private Action<string, DBInfo> _tableSavedAction;

        /// <summary>
        /// While true, the property callbacks and SetSelectionRangeStyle skip writing to the sheet,
        /// so copying sheet values into the toolbar does not restyle the sheet; Loaded and the
        /// selection handler set it and clear it around their updates.
        /// </summary>
        private bool _isUpdatingProperty = false;

        /// <summary>
        /// Private so that windows are only made through GetInstance; the heavier setup waits for
        /// the Loaded event.
        /// </summary>
        private JtDataBaseEditWindow(int screenWidth, int screenHeight, string filePath, DBInfo dbInfo, Action<string, DBInfo> tableSavedAction)
        {
            TableCellFontSizeList = new List<string> { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72", "96" };
            DbTypeList = new List<string> { "MySQL", "SQLServer" };
            InitializeComponent();
            DataContext = this;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            FilePath = filePath;
            _dbInfo = dbInfo;
            _tableSavedAction = tableSavedAction;
            DataBaseType.ItemsSource = DbTypeList;
            CbxFontSize.ItemsSource = TableCellFontSizeList;
            // The file format is detected from the file itself and the file is read as UTF-8.
            reoGridControl.Load(filePath, unvell.ReoGrid.IO.FileFormat._Auto, System.Text.Encoding.UTF8);
            Loaded += JtDataBaseEditWindow_Loaded;
        }

        /// <summary>
        /// Validates the path first, so a bad path throws even when a window is already open.
        /// </summary>
        public static JtDataBaseEditWindow GetInstance(int screenWidth, int screenHeight, string filePath, DBInfo dbInfo, Action<string, DBInfo> tableSavedAction = null)
        {
            // The path must be non-empty, have an extension in the Excel list and point to an
            // existing file.
            if (string.IsNullOrEmpty(filePath) || !Excel.ContainsIgnoreCase(System.IO.Path.GetExtension(filePath)) || !File.Exists(filePath))
            {
                throw new ArgumentException("文件路径或文件类型不正确");
            }
            // Double-checked locking: the lock is taken only when no window exists, and the check
            // is repeated inside it.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new JtDataBaseEditWindow(screenWidth, screenHeight, filePath, dbInfo, tableSavedAction);
                    }
                }
            }
            else
            {
                // A request for a different file shows an error and returns the open window
                // without activating it; the dbInfo and callback of this call are not used in
                // either case.
                if (!string.Equals(_instance.FilePath, filePath))
                {
                    ResultBox.Instance.ShowResult("有编辑窗口未关闭，请关闭后再打开", ResultType.Error);
                    return _instance;
                }
                _instance.Activate();
            }

            return _instance;
        }

        /// <summary>
        /// The order matters: the row and column counts are read before UpdateFileStyle2Table
        /// resizes the sheet to them, and the selection handler is hooked last so that it does not
        /// run during setup.
        /// </summary>
        private void JtDataBaseEditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Every property set from here to the end of the method would otherwise write the
            // file's own values back into the sheet.
            _isUpdatingProperty = true;
            // These counts come from a helper that reads the grid; when either is zero, the sheet
            // keeps its loaded size.
            _tablerows = WidgetDataOperationHelper.GetRowCount(GridControl);
            _tablecolumns = WidgetDataOperationHelper.GetColCount(GridControl);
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
        /// The IP handler is hooked before the null check, so the Apply button state still follows
        /// the IP field when no DBInfo was given.
        /// </summary>
        private void UpdateDbConfig(DBInfo dbInfo)
        {
            DataBaseIP.IPValidated += DataBaseIPOnIPValidated;
            if (dbInfo == null)
            {
                return;
            }
            DataBaseType.SelectedItem = dbInfo.Type;
            DataBaseIP.IP = dbInfo.DBIP;
            DataBasePort.Text = dbInfo.DBPort;
            DataBaseName.Text = dbInfo.DBName;
            DataBaseUsername.Text = dbInfo.DBUsername;
            DataBasePassword.Password = dbInfo.DBPassword;
            DataBaseCycleTime.Value = dbInfo.DBCycleTime;
            DataBaseSql.Text = dbInfo.DBSql;
        }

        /// <summary>
        /// Sets a dark theme: black and white base colours, grey headers, blue headers for selected
        /// rows and columns, and a 1-pixel selection border.
        /// </summary>
        private void InitTableTheme()
        {
            var style = new ControlAppearanceStyle(SolidColor.Black, SolidColor.White, false);
            // Alpha 188 gives a partly transparent selection border.
            style[ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(188, 231, 153, 0);
            style[ControlAppearanceColors.OutlinePanelBorder] = SolidColor.Black;
            style[ControlAppearanceColors.OutlinePanelBackground] = SolidColor.Red;
            style[ControlAppearanceColors.OutlineButtonBorder] = SolidColor.Red;
            style[ControlAppearanceColors.RowHeadText] = SolidColor.White;
            style[ControlAppearanceColors.RowHeadNormal] = SolidColor.FromArgb(255, 82, 82, 82);
            style[ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 4, 107, 252);
            style[ControlAppearanceColors.RowHeadFullSelected] = SolidColor.FromArgb(255, 4, 107, 252);
            style[ControlAppearanceColors.ColHeadText] = SolidColor.White;
            style[ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252);
            style[ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 4, 107, 252);
            style[ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 82, 82, 82);
            style[ControlAppearanceColors.ColHeadNormalEnd] = SolidColor.FromArgb(255, 82, 82, 82);
            style[ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252);
            style[ControlAppearanceColors.ColHeadFullSelectedEnd] = SolidColor.FromArgb(255, 4, 107, 252);
            style.SelectionBorderWidth = 1.0f;

            GridControl.ControlStyle = style;
        }

        /// <summary>
        /// Brings the sheet into editing shape: sets its size, sets the border brush from the file,
        /// hides the sheet tabs, turns on word wrap, replaces fonts that are not in the list, and
        /// fills the toolbar.
        /// </summary>
        private void UpdateFileStyle2Table()
        {
            // Both counts must be positive, so an unreadable count never shrinks the sheet to
            // zero.
            if (_tablecolumns > 0 && _tablerows > 0)
            {
                CurrentWorksheet.SetRows(_tablerows);
                CurrentWorksheet.SetCols(_tablecolumns);
            }

            // The border colour is taken from the left border of the whole sheet; if there is no
            // left border, the default red is used.
            var rangeBorderInfo = CurrentWorksheet.GetRangeBorders(SelectionRange, BorderPositions.All, true);

            if (rangeBorderInfo.Left != null)
            {
                SelectedBorderColorBrush = new SolidColorBrush(rangeBorderInfo.Left.Color);
            }
            else
            {
                SelectedBorderColorBrush = new SolidColorBrush(DefaultBorderColor);
            }

            GridControl.SetSettings(WorkbookSettings.View_ShowSheetTabControl, false);
            GridControl.SetSettings(WorkbookSettings.View_ShowHorScroll, true);
            CurrentWorksheet.SelectionMode = WorksheetSelectionMode.Range;
            CurrentWorksheet.SetSettings(WorksheetSettings.View_ShowRowHeader, true);
            CurrentWorksheet.SetSettings(WorksheetSettings.View_ShowColumnHeader, true);

            var range = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];

            // Returning true from the callback keeps the iteration going over every cell.
            CurrentWorksheet.IterateCells(range, (row, col, cell) =>
            {
                cell.Style.TextWrap = TextWrapMode.WordBreak;
                // A cell whose font is missing from the list gets the first listed font; with an
                // empty list, its font name becomes null.
                if (TableCellFontList.FirstOrDefault(x => x.FontFamilyName == cell.Style.FontName) == null)
                {
                    cell.Style.FontName = TableCellFontList.FirstOrDefault()?.FontFamilyName;
                }
                return true;
            });

            UpdateMenuAndToolStrips();
        }

        /// <summary>
        /// Makes every cell read-only, so users cannot type into cells; the sheet can only be
        /// restyled through the toolbar.
        /// </summary>
        private void SetCellsReadonly()
        {
            if (CurrentWorksheet.RowCount <= 0 || CurrentWorksheet.ColumnCount <= 0)
            {
                return;
            }

            CurrentWorksheet.IterateCells(CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount], (row, col, cell) =>
            {
                cell.IsReadOnly = true;
                return true;
            });
        }

        /// <summary>
        /// Fills the toolbar from the style of the top-left cell; the back colour is set here, but
        /// not in the selection handler.
        /// </summary>
        private void UpdateMenuAndToolStrips()
        {
            var sheet = CurrentWorksheet;
            // StartPos of SelectionRange is always cell (0,0).
            var style = sheet.GetCellStyles(SelectionRange.StartPos);
            if (style != null)
            {
                new Action(() =>
                {
                    // If the cell's font is not in the list, the picker becomes null, which
                    // OnFontFamilyChanged ignores.
                    SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == style.FontName);
                    // The style holds points; for example, 9 pt shows as 9 * 96 / 72 = 12 px.
                    CbxFontSize.Text = PtToPx(style.FontSize).ToString();
                    SelectedTextColorBrush = new SolidColorBrush(style.TextColor);
                    SelectedBackColor = new SolidColorBrush(style.BackColor);
                })();
            }
        }

        /// <summary>
        /// Adds two green floating lines that mark the right and bottom edges of a ScreenWidth by
        /// ScreenHeight area, with its origin at the sheet's top-left corner.
        /// </summary>
        private void AddLimitLines()
        {
            // Vertical line at x = ScreenWidth from the top down to ScreenHeight; for 1920 by 1080
            // it runs from (1920,0) to (1920,1080).
            var limitLine = new Line()
            {
                StartPoint = new Point(ScreenWidth, 0),
                EndPoint = new Point(ScreenWidth, ScreenHeight),
                Width = DefaultLimitLineWidth
            };
            limitLine.Style.LineColor = SolidColor.Green;

            // Horizontal line at y = ScreenHeight from the left edge to ScreenWidth.
            var limitLine2 = new Line()
            {
                StartPoint = new Point(0, ScreenHeight),
                EndPoint = new Point(ScreenWidth, ScreenHeight),
                Width = DefaultLimitLineWidth
            };
            limitLine2.Style.LineColor = SolidColor.Green;

            CurrentWorksheet.FloatingObjects.Add(limitLine2);
            CurrentWorksheet.FloatingObjects.Add(limitLine);
        }

        /// <summary>
        /// Copies the whole sheet's style and the sizes of column 0 and row 0 into the controls;
        /// the flag stops these assignments from restyling the sheet.
        /// </summary>
        private void CurrentWorksheet_SelectionRangeChanged(object sender, RangeEventArgs e)
        {
            var rangeStyle = CurrentWorksheet.GetRangeStyles(SelectionRange);
            // Without the flag, setting the font, colour and size controls would fire their
            // callbacks and write the same values back to every cell.
            _isUpdatingProperty = true;
            SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == rangeStyle.FontName);
            CbxFontSize.Text = PtToPx(rangeStyle.FontSize).ToString();
            SelectedTextColorBrush = new SolidColorBrush(rangeStyle.TextColor);
            ColumnWidthNumericControl.Value = CurrentWorksheet.GetColumnWidth(SelectionRange.Col);
            RowHeightNumericControl.Value = CurrentWorksheet.GetRowHeight(SelectionRange.Row);
            ColumnWidthNumericControl.IsEnabled = true;
            RowHeightNumericControl.IsEnabled = true;
            _isUpdatingProperty = false;
        }

        /// <summary>
        /// The single path for writing style changes to the sheet; each caller sets just one
        /// PlainStyleFlag, so only that attribute changes.
        /// </summary>
        private void SetSelectionRangeStyle(RangePosition selectionRange, WorksheetRangeStyle setStyle)
        {
            // This is a no-op while sheet values are being copied into the controls.
            if (_isUpdatingProperty)
            {
                return;
            }
            CurrentWorksheet.SetRangeStyles(selectionRange, setStyle);
        }

        /// <summary>
        /// Converts points to pixels, using the monitor DPI when a window is given and 96 DPI
        /// otherwise, and rounds half up.
        /// </summary>
        public static int PtToPx(double Pt, Window window = null)
        {
            var Px = (double)1;
            if (window != null)
            {
                // The DPI is read through GDI from the window's native handle.
                var g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(window).Handle);
                var dpiX = g.DpiX;
                Px = Pt * dpiX / 72;
            }
            else
            {
                Px = Pt * 96 / 72;
            }
            // Adding 0.5 before truncating rounds to the nearest pixel: 11 pt is 14.67 px and
            // becomes 15, and 10.5 pt is exactly 14.
            return (int)(Px + 0.5);
        }

        /// <summary>
        /// Converts pixels to points without rounding; 12 px becomes 9 pt and 15 px becomes 11.25
        /// pt, which PtToPx turns back into 15.
        /// </summary>
        public static float PxtoPt(int Px, Window window = null)
        {
            var Pt = (float)1;
            if (window != null)
            {
                var g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(window).Handle);
                var dpiX = g.DpiX;
                Pt = Px * 72 / dpiX;
            }
            else
            {
                // The 96f divisor keeps the result fractional instead of using integer division.
                Pt = Px * 72 / 96f;
            }

            return Pt;
        }

        /// <summary>
        /// The zoom is reset before the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CurrentWorksheet.ZoomReset();
        }

        /// <summary>
        /// Clears the single instance, so the next GetInstance call builds a new window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _instance = null;
        }

        /// <summary>
        /// Discards the edit: the window closes first and then the file it loaded is deleted, so
        /// nothing is saved.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Closing has already cleared _instance, so a new window for this path would fail the
            // file check until the file is recreated.
            FileHelper.TryDeleteFile(FilePath);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Save failures are logged and shown, the window stays open, and the saved callback
            // does not run.
            try
            {
                save();
            }
            catch (Exception)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveFailed"), ResultType.Error);
                return;
            }
            Close();
        }

        /// <summary>
        /// Copies the form into _dbInfo, writes the grid back to the same path, and rethrows any
        /// failure after logging it.
        /// </summary>
        private void save()
        {
            NLogHelper.LogDebug($"保存数据库---{CurrentWorksheet.RowCount}*{CurrentWorksheet.ColumnCount}");
            try
            {
                // The DBInfo fields are written before the file is saved, so if the save fails,
                // _dbInfo still holds the new values; a null DBInfo or no selected type throws
                // here and takes the same error path.
                _dbInfo.Type = DataBaseType.SelectedItem.ToString();
                _dbInfo.DBIP = DataBaseIP.IP;
                _dbInfo.DBPort = DataBasePort.Text;
                _dbInfo.DBName = DataBaseName.Text;
                _dbInfo.DBUsername = DataBaseUsername.Text;
                _dbInfo.DBPassword = DataBasePassword.Password;
                _dbInfo.DBCycleTime = (int)DataBaseCycleTime.Value;
                _dbInfo.DBSql = DataBaseSql.Text;
                // The workbook overwrites the file it was loaded from.
                GridControl.Save(FilePath);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.App, "数据库保存失败", ex);
                throw;
            }
            // The callback runs only when saving succeeded, and receives the same _dbInfo
            // instance that was edited in place.
            _tableSavedAction?.Invoke(FilePath, _dbInfo);
        }

        /// <summary>
        /// Null fonts are ignored; otherwise the picker is set and the font name is applied to
        /// every cell.
        /// </summary>
        private void SetSelectedFont(TerminalFontInfo font)
        {
            if (font != null)
            {
                this.SelectedFontFamily = font;
                SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle() { FontName = font.FontFamilyName, Flag = PlainStyleFlag.FontName });
            }
        }

        public ICommand SelectFontCommand { get; set; }
        /// <summary>
        /// Lets the user load a .ttf file and applies its font to the sheet at once; if the dialog
        /// is cancelled or no family can be loaded, nothing changes.
        /// </summary>
        public void OnSelectFontCommand(object obj)
        {
            var dialog = new OpenFileDialog();
            // Only .ttf files are offered in the dialog.
            dialog.Filter = "(*.ttf)|*.ttf";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                var localPath = dialog.FileName;
                var fontFamily = LoadFont(localPath);
                if (fontFamily == null)
                {
                    return;
                }
                // The family name is used as both display name and family name, and it is the name
                // that cells store.
                var font = new TerminalFontInfo()
                {
                    FontDisplayName = fontFamily.ToString(),
                    FontFamilyName = fontFamily.ToString(),
                    FontPath = localPath,
                    IsLocalAdd = false,
                    FontFamily = fontFamily
                };
                // The font is added to the offered list and to CustomFontManager before it is
                // selected, so the picker can find it.
                this.TableCellFontList.Add(font);
                CustomFontManager.Instance.AddFont(font.FontFamilyName, font.FontPath);
                qt.RtPreviewDll.AddSystemFont(font.FontPath, font.FontFamilyName);

                SetSelectedFont(font);
            }
        }

        private FontFamily LoadFont(string fontFilePath)
        {
            // Only the first family in the .ttf is used, and null comes back when none can be
            // loaded. The WPF FontFamily is built from its name only, not from the file path.
            var family = CustomFontManager.AddFontToSystem(fontFilePath);
            return family == null ? null : new FontFamily(family.Name);
        }

        private ICommand _editComboBoxInputFocusedCommand;
        /// <summary>
        /// Created on first use and kept for reuse; it can always execute.
        /// </summary>
        public ICommand EditComboBoxInputFocusedCommand => _editComboBoxInputFocusedCommand ?? (_editComboBoxInputFocusedCommand = new DelegateCommand<object>(
                   OnEditComboBoxInputFocusedCommand,
                   arg => true));

        /// <summary>
        /// When the parameter is false, the font size text is clamped to 8..512, so "600" becomes
        /// "512" and "3" becomes "8"; text that is not a number is left unchanged.
        /// </summary>
        private void OnEditComboBoxInputFocusedCommand(object obj)
        {
            if (obj is bool)
            {
                var eventHappend = (bool)obj;
                if (!eventHappend)
                {
                    if (int.TryParse(this.TableCellFontSize, out int fontSize))
                    {
                        // Setting the clamped text fires the font-size callback, which applies the
                        // size to the sheet.
                        this.TableCellFontSize = Math.Min(512, Math.Max(8, fontSize)).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Last port text that passed the check; an invalid edit puts this text back.
        /// </summary>
        private string _lastPort;

        /// <summary>
        /// The space key is blocked because int.TryParse accepts surrounding spaces, so they could
        /// otherwise stay in the saved port text.
        /// </summary>
        private void DataBasePort_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void DataBaseIPOnIPValidated(object sender, string e)
        {
            UpdateApplyBtnEnable();
        }

        /// <summary>
        /// Accepts empty text or a whole number from 1 to 65535; anything else restores the
        /// previous text and moves the caret to its end.
        /// </summary>
        private void DataBasePort_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string combinedText = DataBasePort.Text;

            if (!string.IsNullOrWhiteSpace(combinedText))
            {
                // For example, typing a 6 after "6553" gives 65536, which is rejected, so the
                // field goes back to "6553"; "0" and "-1" are rejected the same way.
                if (!int.TryParse(combinedText, out int port) || port <= 0 || port > 65535)
                {
                    DataBasePort.Text = _lastPort;
                    DataBasePort.SelectionStart = DataBasePort.Text.Length;
                    UpdateApplyBtnEnable();
                    return;
                }
            }

            // Empty or whitespace text is stored as the last port, so a later invalid edit clears
            // the field.
            _lastPort = combinedText;

            UpdateApplyBtnEnable();
        }


        private void DataBaseUsername_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateApplyBtnEnable();
        }

        private void DataBasePassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateApplyBtnEnable();
        }

        private void DataBaseName_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateApplyBtnEnable();
        }

        private void DataBaseSql_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateApplyBtnEnable();
        }

        /// <summary>
        /// Apply is enabled only when every required field is valid: a dotted IPv4 address with
        /// each part from 0 to 255, a port from 1 to 65535, and non-blank name, username, password
        /// and SQL.
        /// </summary>
        private void UpdateApplyBtnEnable()
        {
            var apply = true;
            // The pattern needs exactly four dot-separated parts, so a part of 256 or a missing
            // part fails.
            if (string.IsNullOrWhiteSpace(DataBaseIP.IP) || !RegexHelper.IsTryMatch(DataBaseIP.IP, "^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$", RegexOptions.None))
            {
                apply = false;
            }

            if (string.IsNullOrWhiteSpace(DataBasePort.Text) || !int.TryParse(DataBasePort.Text, out int port) || port <= 0 || port > 65535)
            {
                apply = false;
            }

            if (string.IsNullOrWhiteSpace(DataBaseName.Text))
            {
                apply = false;
            }

            if (string.IsNullOrWhiteSpace(DataBaseUsername.Text))
            {
                apply = false;
            }

            if (string.IsNullOrWhiteSpace(DataBasePassword.Password))
            {
                apply = false;
            }

            if (string.IsNullOrWhiteSpace(DataBaseSql.Text))
            {
                apply = false;
            }

            // The database type and cycle time are not checked, so they never disable Apply.
            ApplyButton.IsEnabled = apply;
        }
    }
}
