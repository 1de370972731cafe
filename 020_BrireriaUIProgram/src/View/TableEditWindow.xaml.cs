/*
 * Edits one .xls or .xlsx file in a ReoGrid control inside a WPF window, and only one such window
 * exists at a time. The constructor loads the file. The Loaded handler then themes the grid,
 * normalises cell styles, draws two fixed green lines at the screen width and height, and hooks
 * the selection and column-width events. Toolbar controls change dependency properties whose
 * callbacks write styles into the selection, or the whole sheet when IsJt is true.
 * _isUpdatingProperty stops those callbacks while the toolbar is being refreshed from the sheet.
 * Apply saves to the same path and reports it through the callback; closing clears the shared
 * instance.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls;
using Brireria.Core.Program.Helper;
using Brireria.UI.Common;
using Brireria.UI.Common.Component.Windows;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using unvell.ReoGrid;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;
using Brushes = System.Windows.Media.Brushes;
using Colors = System.Windows.Media.Colors;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using FontStyle = System.Windows.FontStyle;
using Point = unvell.ReoGrid.Graphics.Point;
using DrawingContext = unvell.ReoGrid.Rendering.DrawingContext;
namespace Brireria.UI.Program.View
{
    public partial class TableEditWindow : FocusWindow
    {
        #region 单例

        /// <summary>
        /// The one open editor, created by GetInstance and reset to null in Window_Closed so the
        /// next call builds a fresh window.
        /// </summary>
        private static TableEditWindow _instance;

        /// <summary>
        /// Guards window creation in GetInstance.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Path of the loaded workbook: it decides in GetInstance whether a request is for the open
        /// window, Save writes back to it, and Cancel passes it to FileHelper.TryDeleteFile.
        /// </summary>
        private string _filePath { get; set; }

        /// <summary>
        /// 支持的编辑的表格类型，当前打算只写表格
        /// </summary>
        public static readonly ImmutableList<string> Excel = [".xls", ".xlsx"];
        /// <summary>
        /// Returns the shared window but never calls Show, so the caller must display it. With no
        /// window it builds one. For a different path it shows an error and returns the existing
        /// window, which still holds the earlier file. For the same path it brings the window
        /// forward.
        /// </summary>
        public static TableEditWindow GetInstance(int screenWidth, int screenHeight, string filePath, Action<string> tableSavedAction)
        {
            // This check runs before any instance test, so an empty path, an extension not in
            // Excel, or a missing file always throws, even while a window is open.
            if (string.IsNullOrEmpty(filePath) || !Excel.ContainsIgnoreCase(Path.GetExtension(filePath)) || !File.Exists(filePath))
            {
                throw new ArgumentException("文件路径或文件类型不正确");
            }

            if (null == _instance)
            {
                lock (_lock)
                {
                    // The null test is repeated inside the lock so that two callers who both saw
                    // null create only one window.
                    _instance ??= new TableEditWindow(screenWidth, screenHeight, filePath, tableSavedAction);
                }
            }
            else if (!string.Equals(_instance._filePath, filePath))
            {
                // No new window is made here; the returned instance still edits the first file.
                ResultBox.Instance.ShowResult("有编辑窗口未关闭，请关闭后再打开", Brireria.UI.Common.Enum.ResultType.Error);
            }
            else
            {
                // The same file was asked for again, so the open window is only activated.
                _instance.Activate();
            }

            return _instance;
        }
        #endregion

        #region 字段
        /// <summary>
        /// Column count read when the window loads; UpdateFileStyle2Table cuts the sheet down to
        /// this many columns.
        /// </summary>
        private int _tablecolumns;

        /// <summary>
        /// Row count read when the window loads; UpdateFileStyle2Table cuts the sheet down to this
        /// many rows.
        /// </summary>
        private int _tablerows;

        /// <summary>
        /// 默认列宽
        /// </summary>
        private static readonly int DefaultColumnWidth = 70;
        /// <summary>
        /// 默认行高
        /// </summary>
        private static readonly int DefaultRowHeight = 20;
        /// <summary>
        /// Pen width handed to both limit-line drawing objects.
        /// </summary>
        private static readonly int DefaultLimitLineWidth = 1;
        /// <summary>
        /// Initial value of SelectedTextColorBrush.
        /// </summary>
        private static readonly Color DefaultTextColor = Colors.Red;
        /// <summary>
        /// Initial value of SelectedBackColor.
        /// </summary>
        private static readonly Color DefaultBackColor = Colors.Transparent;
        /// <summary>
        /// Initial border colour, also used when the selection has no top border.
        /// </summary>
        private static readonly Color DefaultBorderColor = Colors.Red;
        /// <summary>
        /// Must match an entry of BorderSizeList; GetBorderLineStyle maps it to a solid line.
        /// </summary>
        private static readonly string DefaultBorderSize = "1px";
        /// <summary>
        /// Pixel tolerance within which the right edge of the last column is pulled onto
        /// ScreenWidth.
        /// </summary>
        private static readonly int SnapRange = 10;
        /// <summary>
        /// Called with the file path only after GridControl.Save succeeds.
        /// </summary>
        private readonly Action<string> _tableSavedAction;

        // 防止循环计算
        private bool _isSnapping = false;
        #endregion
        /// <summary>
        /// Loading happens here rather than in Loaded, so a file the grid cannot read throws out of
        /// GetInstance before _instance is assigned.
        /// </summary>
        private TableEditWindow(int screenWidth, int screenHeight, string filePath, Action<string> tableSavedAction)
        {
            // The size list is a plain List, which sends no change notices to bound controls, so
            // it is filled before InitializeComponent.
            TableCellFontSizeList.AddRange(new[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72", "96" });
            InitializeComponent();
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            _filePath = filePath;
            _tableSavedAction = tableSavedAction;
            TableEditGrid.Load(filePath, unvell.ReoGrid.IO.FileFormat._Auto, System.Text.Encoding.UTF8);
            // Setup that reads XAML controls and the worksheet selection waits for Loaded.
            Loaded += TableEditWindow_Loaded;
        }

        /// <summary>
        /// Runs once. It keeps _isUpdatingProperty true so that every property set during setup
        /// only updates the toolbar and writes nothing to the sheet. The two worksheet events are
        /// attached near the end, so the setup steps do not trigger the snap or selection handlers.
        /// </summary>
        private void TableEditWindow_Loaded(object sender, RoutedEventArgs e)
        {

            _isUpdatingProperty = true;
            // While the flag is set, BorderSizeComboBox_SelectionChanged only stores this width
            // and draws no borders.
            cellBorderComboBox.SelectedValue = DefaultBorderSize;
            // Edit_Reject is cleared so cells can be typed into.
            TableEditGrid.CurrentWorksheet.SetSettings(WorksheetSettings.Edit_Reject, false);

            _tablerows = WidgetDataOperationHelper.GetRowCount(GridControl);
            _tablecolumns = WidgetDataOperationHelper.GetColCount(GridControl);
            // With the flag set, OnRowHeightChanged and OnColumnWidthChanged return early, so
            // these lines only show the sizes of the selected cell.
            RowHeight = CurrentWorksheet.GetRowHeight(CurrentWorksheet.SelectionRange.Row);
            ColumnWidth = CurrentWorksheet.GetColumnWidth(CurrentWorksheet.SelectionRange.Col);
            InitTableTheme();
            UpdateFileStyle2Table();
            AddLimitLines();
            CurrentWorksheet.SelectionRangeChanged += CurrentWorksheet_SelectionRangeChanged;
            CurrentWorksheet.ColumnsWidthChanged += CurrentWorksheet_ColumnsWidthChanged;
            _isUpdatingProperty = false;
            // Runs after the flag is cleared. It marks every cell as Text format, so later entries
            // stay as typed instead of being turned into numbers or dates.
            SetAllText();
        }
        /// <summary>
        /// Uses the helper's row and column counts, not Worksheet.RowCount, to set the range that
        /// gets the Text format.
        /// </summary>
        private void SetAllText()
        {
            var rowcount = WidgetDataOperationHelper.GetRowCount(GridControl);
            var colcount = WidgetDataOperationHelper.GetColCount(GridControl);
            CurrentWorksheet.SetRangeDataFormat(0, 0, rowcount, colcount, CellDataFormatFlag.Text);
        }
        /// <summary>
        /// Gives one whole row Text format; InsertRowButton_Click calls it for the new row.
        /// </summary>
        private void SetRowText(int row)
        {
            var colcount = WidgetDataOperationHelper.GetColCount(GridControl);
            CurrentWorksheet.SetRangeDataFormat(row, 0, 1, colcount, CellDataFormatFlag.Text);
        }
        /// <summary>
        /// Gives one whole column Text format; InsertColumnButton_Click calls it for the new
        /// column.
        /// </summary>
        private void SetColumnText(int column)
        {
            var rowcount = WidgetDataOperationHelper.GetRowCount(GridControl);
            CurrentWorksheet.SetRangeDataFormat(0, column, rowcount, 1, CellDataFormatFlag.Text);
        }
        /// <summary>
        /// Sizes the sheet to the counts read at load. It takes the border colour and width from
        /// the selection's top border, sets scroll spacing and range selection, and fixes the font,
        /// colour and alignment of each cell. It ends by refreshing the toolbar, all while the
        /// Loaded flag blocks write-back.
        /// </summary>
        private void UpdateFileStyle2Table()
        {
            // A count of zero would leave no rows or columns, so the sheet is resized only when
            // both counts are positive.
            if (_tablecolumns > 0 && _tablerows > 0)
            {
                CurrentWorksheet.SetRows(_tablerows);
                CurrentWorksheet.SetCols(_tablecolumns);
            }
            // The top border of the current selection stands for the whole table's border style.
            var borders = CurrentWorksheet.GetRangeBorders(CurrentWorksheet.SelectionRange, BorderPositions.All);
            if (borders.Top != null)
            {
                SelectedBorderColorBrush = new SolidColorBrush((Color)borders.Top.Color);
                // Maps the line style back to a size entry; any style other than the three known
                // ones shows as "1px".
                cellBorderComboBox.Text = BorederStyletoString(borders.Top.Style);
            }
            else
            {
                SelectedBorderColorBrush = new SolidColorBrush(DefaultBorderColor);
                cellBorderComboBox.Text = DefaultBorderSize;
            }

            // A black or transparent border colour is shown as red in the picker. In SetRangBorderStyle,
            // #000000 means no border at all, so black cannot serve as a visible border colour.
            if (SelectedBorderColorBrush.Color == Colors.Black ||
                SelectedBorderColorBrush.Color == Colors.Transparent)
            {
                SelectedBorderColorBrush = new SolidColorBrush(Colors.Red);
            }
            GridControl.SetSettings(WorkbookSettings.View_ShowScrollEndSpacing, false);
            GridControl.SetSettings(WorkbookSettings.View_ShowScrollEndSpacingVertical, true);

            CurrentWorksheet.SelectionMode = WorksheetSelectionMode.Range;
            CurrentWorksheet.SetSettings(WorksheetSettings.View_ShowScrollEndSpacingVertical, true);
            CurrentWorksheet.SetSettings(WorksheetSettings.View_ShowScrollEndSpacing, true);
            // Covers the whole sheet after it has been resized.
            var ranges = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
            CurrentWorksheet.IterateCells(ranges, (row, col, cell) =>
            {
                // Word-break wrapping keeps long text inside the cell width instead of spilling
                // into neighbouring cells.
                cell.Style.TextWrap = TextWrapMode.WordBreak;
                //设置文字字体
                if (TableCellFontList.FirstOrDefault(x => x.FontFamilyName == cell.Style.FontName) == null)
                {
                    // A font not in TableCellFontList is replaced by the first listed font; with
                    // an empty list the name becomes null.
                    cell.Style.FontName = TableCellFontList.FirstOrDefault()?.FontFamilyName;
                }

                // Black or transparent text on a black or transparent background becomes red, the
                // same colour as DefaultTextColor. Text of any other colour is kept.
                if (cell.Style.BackColor == SolidColor.Black || cell.Style.BackColor == SolidColor.Transparent)
                {
                    if (cell.Style.TextColor == SolidColor.Black || cell.Style.TextColor == SolidColor.Transparent)
                    {
                        cell.Style.TextColor = SolidColor.Red;
                    }
                }

                if (null != cell)
                {
                    // General alignment becomes Left, so cells of every data type start left
                    // aligned.
                    if (cell.Style.HAlign == ReoGridHorAlign.General)
                    {
                        cell.Style.HAlign = ReoGridHorAlign.Left;
                    }
                }
                return true;
            });
            // Called from Loaded with the flag still set, so the toolbar values it assigns are not
            // written back to the cells.
            UpdateMenuAndToolStrips();
        }
        /// <summary>
        /// Values are pixel sizes: CbxFontSize_DropDownClosed turns them into points with PxtoPt
        /// before applying them.
        /// </summary>
        public List<string> TableCellFontSizeList { get; } = new List<string> { };
        public string BorderColorPicked { get; private set; }
        /// <summary>
        /// The three entries are the only keys GetBorderLineStyle maps to distinct line styles.
        /// </summary>
        public List<string> BorderSizeList { get; } = new List<string> {
             "1px",
            "2px",
            "3px"
        };
        /// <summary>
        /// 更新菜单和工具栏按钮的状态
        /// </summary>
        private void UpdateMenuAndToolStrips()
        {
            // Reads the style of the selection's first cell, not of the whole range. Font size is
            // stored in points and shown in pixels: 9 pt gives 9 × 96 / 72 = 12, shown as "12".
            var worksheet = CurrentWorksheet;
            if (worksheet.GetCellStyles(worksheet.SelectionRange.StartPos) is WorksheetRangeStyle style)
            {
                SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == style.FontName);
                CbxFontSize.Text = PtToPx(style.FontSize).ToString();
                BoldButton.IsChecked = style.Bold;
                ItalicButton.IsChecked = style.Italic;
                UnderlineButton.IsChecked = style.Underline;
                // The colour callbacks this set triggers still reach SetSelectionRangeStyle, and
                // that method's flag check is what stops them writing.
                SelectedTextColorBrush = new SolidColorBrush(style.TextColor);
                SelectedBackColor = new SolidColorBrush(style.BackColor);
                HorizontalLeft.IsChecked = style.HAlign == ReoGridHorAlign.Left;
                HorizontalCenter.IsChecked = style.HAlign == ReoGridHorAlign.Center;
                HorizontalRight.IsChecked = style.HAlign == ReoGridHorAlign.Right;

                VerticalTop.IsChecked = style.VAlign == ReoGridVerAlign.Top;
                VerticalCenter.IsChecked = style.VAlign == ReoGridVerAlign.Middle;
                VerticalBottom.IsChecked = style.VAlign == ReoGridVerAlign.Bottom;
            }
        }
        #region 表格字体样式命令
        /// <summary>
        /// 设置选中区域的样式
        /// </summary>
        /// <param name="selectionRange"></param>
        /// <param name="setStyle"></param>
        private void SetSelectionRangeStyle(RangePosition selectionRange, WorksheetRangeStyle setStyle)
        {
            // Every style write from the toolbar passes through here, so this one check silences
            // all of them during Loaded and while the selection is being refreshed.
            if (_isUpdatingProperty)
            {
                return;
            }
            NLogHelper.LogDebug($"设置表格样式 {setStyle.Flag}");
            // Only the properties named in setStyle.Flag are applied; the cells' other style
            // values stay unchanged.
            CurrentWorksheet.SetRangeStyles(selectionRange, setStyle);
        }

        #region 字体
        /// <summary>
        /// Font chosen in the toolbar; setting it outside a refresh applies the font to the cells.
        /// </summary>
        public TerminalFontInfo SelectedFontFamily
        {
            get { return (TerminalFontInfo)GetValue(SelectedFontFamilyProperty); }
            set { SetValue(SelectedFontFamilyProperty, value); }
        }

        /// <summary>
        /// Registered with no default value, so it stays null until the loaded sheet or the user
        /// supplies a font.
        /// </summary>
        public static readonly DependencyProperty SelectedFontFamilyProperty =
            DependencyProperty.Register("SelectedFontFamily", typeof(TerminalFontInfo), typeof(TableEditWindow), new PropertyMetadata(OnFontFamilyChanged));


        /// <summary>
        /// Skipped during a refresh. Writing the same value back raises no second change, so
        /// SetSelectedFont applies the font once.
        /// </summary>
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value, such as a font missing from the list, is ignored and the cells
            // keep their font.
            if (d is TableEditWindow control && e.NewValue is TerminalFontInfo newFontInfo)
            {
                if (control._isUpdatingProperty)
                {
                    return;
                }
                control.SelectedFontFamily = newFontInfo;
                control.SetSelectedFont(newFontInfo);
            }
        }

        /// <summary>
        /// Read from CustomFontManager on every access; OnSelectFontCommand adds new fonts to this
        /// list.
        /// </summary>
        private List<TerminalFontInfo> TableCellFontList => CustomFontManager.Instance.AllFontList;



        /// <summary>
        /// When IsJt is true the font goes to every cell, e.g. a 10 × 5 sheet gets RangePosition(0,
        /// 0, 10, 5); otherwise it goes only to the selection.
        /// </summary>
        private void SetSelectedFont(TerminalFontInfo font)
        {
            if (font == null)
            {
                return;
            }
            SelectedFontFamily = font;
            SetSelectionRangeStyle(IsJt ? new RangePosition(0, 0, CurrentWorksheet.Rows, CurrentWorksheet.Columns) : SelectionRange,
                new WorksheetRangeStyle { FontName = font.FontFamilyName, Flag = PlainStyleFlag.FontName });
        }
        #endregion
        #region 字号
        /// <summary>
        /// Also called from onTableCellFontSizeChanged. It reads TableCellFontSize rather than the
        /// combo box text, and ignores anything that is not an integer. A size of 16 px becomes 16
        /// × 72 / 96 = 12 pt, applied to the selection or to the whole sheet when IsJt is true.
        /// </summary>
        private void CbxFontSize_DropDownClosed(object sender, EventArgs e)
        {
            NLogHelper.LogDebug("字号变化");
            if (!int.TryParse(TableCellFontSize, out var fontSize))
            {
                return;
            }
            SetSelectionRangeStyle(IsJt ? new RangePosition(0, 0, CurrentWorksheet.Rows, CurrentWorksheet.Columns) : SelectionRange,
                new WorksheetRangeStyle { FontSize = PxtoPt(fontSize), Flag = PlainStyleFlag.FontSize });
        }

        #endregion
        #region 加粗命令
        /// <summary>
        /// A toggle button flips IsChecked before raising Click, so this reads the new state; an
        /// unset state counts as not bold. Unlike font and colour, this ignores IsJt and affects
        /// only the selection.
        /// </summary>
        private void BoldCommand(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("加粗");
            var isCurrentBold = BoldButton.IsChecked.HasValue && BoldButton.IsChecked.Value;
            SetSelectionRangeStyle(SelectionRange,
                new WorksheetRangeStyle { Bold = isCurrentBold, Flag = PlainStyleFlag.FontStyleBold });
            return;
        }
        #endregion

        #region 斜体命令

        /// <summary>
        /// Same pattern as BoldCommand: the toggled state goes to the selection only.
        /// </summary>
        private void ItalicCommand(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("斜体");

            var isCurrentItalic = ItalicButton.IsChecked.HasValue && ItalicButton.IsChecked.Value;
            SetSelectionRangeStyle(SelectionRange,
                new WorksheetRangeStyle { Italic = isCurrentItalic, Flag = PlainStyleFlag.FontStyleItalic });
        }


        #endregion

        #region 下划线命令

        /// <summary>
        /// Same pattern as BoldCommand: the toggled state goes to the selection only.
        /// </summary>
        private void UnderlineCommand(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("下划线");
            var isCurrentUnderline = UnderlineButton.IsChecked.HasValue && UnderlineButton.IsChecked.Value;
            SetSelectionRangeStyle(SelectionRange,
                new WorksheetRangeStyle { Underline = isCurrentUnderline, Flag = PlainStyleFlag.FontStyleUnderline });
        }
        #endregion
        #region 背景色
        /// <summary>
        /// Background colour chosen in the toolbar; setting it outside a refresh paints the cells.
        /// </summary>
        public SolidColorBrush SelectedBackColor
        {
            get { return (SolidColorBrush)GetValue(SelectedBackColorProperty); }
            set
            {
                SetValue(SelectedBackColorProperty, value);
            }
        }

        /// <summary>
        /// Starts as a transparent brush.
        /// </summary>
        public static readonly DependencyProperty SelectedBackColorProperty =
            DependencyProperty.Register("SelectedBackColor", typeof(SolidColorBrush), typeof(TableEditWindow), new PropertyMetadata(new SolidColorBrush(DefaultBackColor), onSelectedBackColorChanged));

        /// <summary>
        /// There is no flag check here; SetSelectionRangeStyle returns early during a refresh. A
        /// non-brush value is ignored.
        /// </summary>
        private static void onSelectedBackColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"背景色确认 {e.NewValue}");
            if (e.NewValue is SolidColorBrush solidColorBrush)
            {
                var newColor = solidColorBrush.Color;
                if (d is not TableEditWindow control)
                {
                    return;
                }
                control.SetSelectionRangeStyle(control.IsJt ? new RangePosition(0, 0, control.CurrentWorksheet.Rows, control.CurrentWorksheet.Columns) : control.SelectionRange,
                    new WorksheetRangeStyle { BackColor = (SolidColor)newColor, Flag = PlainStyleFlag.BackColor });
            }
        }

        #endregion
        #region 边框色

        /// <summary>
        /// Border colour for the whole table; UpdateFileStyle2Table replaces black or transparent
        /// with red.
        /// </summary>
        public SolidColorBrush SelectedBorderColorBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedBorderColorBrushProperty); }
            set
            {
                SetValue(SelectedBorderColorBrushProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedBorderColorBrushProperty =
            DependencyProperty.Register("SelectedBorderColorBrush", typeof(SolidColorBrush), typeof(TableEditWindow), new PropertyMetadata(new SolidColorBrush(DefaultBorderColor), onSelectedBorderColorBrushChanged));

        /// <summary>
        /// Unlike the text and background colours, a new border colour goes to every cell through
        /// SetRangBorderStyle, whatever the selection or IsJt.
        /// </summary>
        private static void onSelectedBorderColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newColor = (e.NewValue as SolidColorBrush)?.Color.ToString();
            NLogHelper.LogDebug($"边框颜色确认 {newColor}");
            if (d is not TableEditWindow control || control._isUpdatingProperty)
            {
                return;
            }
            control.SetRangBorderStyle(newColor);
        }
        /// <summary>
        /// 设置范围边界样式
        /// </summary>
        /// <param name="color"></param>
        private void SetRangBorderStyle(string color)
        {
            // Borders are always redrawn on the whole sheet, so any per-selection colour is
            // overwritten.
            var ranges = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
            // Only the exact string "#000000" clears the borders; any other string is parsed as a
            // colour and drawn at the width set by CellBorderWidth.
            if (color != "#000000")
            {
                // A null CellBorderWidth falls to the default arm of GetBorderLineStyle and draws
                // a solid line.
                CurrentWorksheet.SetRangeBorders(ranges, BorderPositions.All,
                    new RangeBorderStyle { Color = new SolidColor(color), Style = GetBorderLineStyle(CellBorderWidth) });
            }
            else
            {
                CurrentWorksheet.SetRangeBorders(ranges, BorderPositions.All, RangeBorderStyle.Empty);
            }
        }
        #endregion
        #region 文字颜色
        /// <summary>
        /// Text colour chosen in the toolbar; setting it outside a refresh recolours the cells.
        /// </summary>
        public SolidColorBrush SelectedTextColorBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedTextColorBrushProperty); }
            set
            {
                SetValue(SelectedTextColorBrushProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedTextColorBrushProperty =
            DependencyProperty.Register("SelectedTextColorBrush", typeof(SolidColorBrush), typeof(TableEditWindow), new PropertyMetadata(new SolidColorBrush(DefaultTextColor), onSelectedTextColorBrushChanged));

        /// <summary>
        /// As with the background colour, the refresh guard lives in SetSelectionRangeStyle. The
        /// colour goes to the whole sheet when IsJt is true.
        /// </summary>
        private static void onSelectedTextColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug($"文字颜色确认{e.NewValue}");
            if (e.NewValue is SolidColorBrush solidColorBrush)
            {
                var newColor = solidColorBrush.Color;
                if (d is not TableEditWindow control)
                {
                    return;
                }
                control.SetSelectionRangeStyle(control.IsJt ? new RangePosition(0, 0, control.CurrentWorksheet.Rows, control.CurrentWorksheet.Columns) : control.SelectionRange,
                    new WorksheetRangeStyle { TextColor = (SolidColor)newColor, Flag = PlainStyleFlag.TextColor });
            }
        }
        #endregion
        /// <summary>
        /// Font size text in pixels. Setting it to an integer string applies the size through
        /// onTableCellFontSizeChanged.
        /// </summary>
        public string TableCellFontSize
        {
            get { return (string)GetValue(TableCellFontSizeProperty); }
            set
            {
                SetValue(TableCellFontSizeProperty, value);
            }
        }

        public static readonly DependencyProperty TableCellFontSizeProperty =
            DependencyProperty.Register("TableCellFontSize", typeof(string), typeof(TableEditWindow), new PropertyMetadata("8", onTableCellFontSizeChanged));

        /// <summary>
        /// Rewrites the value in normal integer form and applies it. For "012": writing "12"
        /// re-enters this callback, which applies 12; the outer call then applies 12 again. A value
        /// that is not an integer is left as it is and not applied.
        /// </summary>
        private static void onTableCellFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TableEditWindow control && e.OldValue != e.NewValue &&
                int.TryParse(e.NewValue.ToString(), out var fontsize))
            {
                control.TableCellFontSize = fontsize.ToString();
                control.CbxFontSize_DropDownClosed(control, new RoutedEventArgs());
            }
        }
        #endregion

        #region 对齐命令
        /// <summary>
        /// Backing field for IsJt.
        /// </summary>
        private bool _isJt;

        /// <summary>
        /// When true, font, font size, text colour and background colour are applied to the whole
        /// sheet. Bold, italic, underline and alignment always use the selection. The setter sends
        /// no change notice.
        /// </summary>
        public bool IsJt
        {
            get => _isJt;
            set => _isJt = value;
        }
        public ReoGridControl GridControl => TableEditGrid; //通过外部窗体访问到GridControl
        public Worksheet CurrentWorksheet => TableEditGrid.CurrentWorksheet; //通过外部窗体访问到CurrentWorksheet

        /// <summary>
        /// Reads and writes the selection of whichever worksheet is current at the time.
        /// </summary>
        public RangePosition SelectionRange
        {
            get => TableEditGrid.CurrentWorksheet.SelectionRange;
            set => TableEditGrid.CurrentWorksheet.SelectionRange = value;
        }
        /// <summary>
        /// Each alignment button sets one alignment flag on the selection and leaves the other axis
        /// as it is.
        /// </summary>
        private void AlignLeftButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("左对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Left, Flag = PlainStyleFlag.HorizontalAlign });
        }

        private void AlignCenterButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("居中对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Center, Flag = PlainStyleFlag.HorizontalAlign });
        }

        private void AlignRightButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("右对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { HAlign = ReoGridHorAlign.Right, Flag = PlainStyleFlag.HorizontalAlign });
        }

        /// <summary>
        /// The vertical buttons work the same way through the VerticalAlign flag.
        /// </summary>
        private void AlignTopButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("顶部对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Top, Flag = PlainStyleFlag.VerticalAlign });
        }

        private void AlignMiddleButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("居中对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Middle, Flag = PlainStyleFlag.VerticalAlign });
        }

        private void AlignBottomButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("底部对齐");
            SetSelectionRangeStyle(SelectionRange, new WorksheetRangeStyle { VAlign = ReoGridVerAlign.Bottom, Flag = PlainStyleFlag.VerticalAlign });
        }
        #endregion
        #region 边框样式
        /// <summary>
        /// Also written directly by BorderSizeComboBox_SelectionChanged, which skips drawing during
        /// a refresh; the property setter below always draws.
        /// </summary>
        private string _cellBorderWidth;
        /// <summary>
        /// Null or unchanged values are ignored. A new width redraws the selection's borders with
        /// it at once, using the current border colour.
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
        #endregion
        #region 命令
        private ICommand _editComboBoxInputFocusedCommand;

        /// <summary>
        /// Built on first use; its can-execute test always allows it.
        /// </summary>
        public ICommand EditComboBoxInputFocusedCommand
        {
            get => _editComboBoxInputFocusedCommand ??=
                new DelegateCommand<object>(OnEditComboBoxInputFocusedCommand, _ => true);
        }

        /// <summary>
        /// The parameter is true when the input gains focus and false when it loses it. Losing
        /// focus clamps the size to 8–512: "600" becomes "512" and "3" becomes "8". That assignment
        /// then applies the size through onTableCellFontSizeChanged. Text that is not a number is
        /// left untouched.
        /// </summary>
        private void OnEditComboBoxInputFocusedCommand(object obj)
        {
            if (obj is not bool isGotFocus)
            {
                return;
            }
            //失去焦点
            if (!isGotFocus && int.TryParse(TableCellFontSize, out var fontSize))
            {
                TableCellFontSize = Math.Min(512, Math.Max(8, fontSize)).ToString();
            }
        }

        //去掉MVVM分层，简化代码
        public ICommand SelectFontCommand { get; set; }
        /// <summary>
        /// Lets the user pick a .ttf file and loads its family. It registers the font with
        /// CustomFontManager and RtPreviewDll, then applies it like a toolbar choice. A cancelled
        /// dialog or an unreadable font changes nothing.
        /// </summary>
        public void OnSelectFontCommand(object obj)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "(*.ttf)|*.ttf";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                var fontPath = dialog.FileName;
                var fontFamily = LoadFont(fontPath);
                if (fontFamily == null)
                {
                    return;
                }
                // The family name serves as both the stored name and the display name; it is the
                // string that cells receive as FontName.
                var newFont = new TerminalFontInfo { FontFamilyName = fontFamily.ToString(), FontDisplayName = fontFamily.ToString(), FontPath = fontPath, FontFamily = fontFamily };
                TableCellFontList.Add(newFont);
                CustomFontManager.Instance.AddFont(newFont.FontFamilyName, newFont.FontPath);
                RtPreviewDll.AddSystemFont(newFont.FontPath, newFont.FontFamilyName);
                SetSelectedFont(newFont);
            }
        }
        private FontFamily LoadFont(string fontFilePath)
        {
            // Only the first family in the font file is used, and null comes back when none can be
            // loaded from it.
            var family = CustomFontManager.AddFontToSystem(fontFilePath);
            // The WPF FontFamily is built from the family name only, not from the file path.
            return family == null ? null : new FontFamily(family.Name);
        }
        #endregion
        #region 逻辑
        /// <summary>
        /// 获取边框样式
        /// </summary>
        /// <param name="borderWidth"></param>
        /// <returns></returns>
        private static BorderLineStyle GetBorderLineStyle(string borderWidth) => borderWidth switch
        {
            "1px" => BorderLineStyle.Solid,
            "2px" => BorderLineStyle.BoldSolid,
            "3px" => BorderLineStyle.BoldSolidStrong,
            _ => BorderLineStyle.Solid
        };
        /// <summary>
        /// 边框样式转换为字符串
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public string BorederStyletoString(BorderLineStyle style) => style switch
        {
            BorderLineStyle.Solid => "1px",
            BorderLineStyle.BoldSolid => "2px",
            BorderLineStyle.BoldSolidStrong => "3px",
            _ => "1px"
        };
        /// <summary>
        /// 设置边框样式
        /// </summary>
        private void SetUpBorders()
        {
            // A valid selection (both starts ≥ 0 and both sizes > 0) gets borders on all its
            // edges. For example, Row 2, Col 1, Rows 3, Cols 2 borders those six cells. Any other
            // selection falls back to the whole sheet.
            var range = CurrentWorksheet.SelectionRange;
            var borderStyle = GetBorderLineStyle(CellBorderWidth);
            if (range.Row >= 0 && range.Col >= 0 && range.Rows > 0 && range.Cols > 0)
            {
                CurrentWorksheet.SetRangeBorders(range, BorderPositions.All,
                     new RangeBorderStyle { Color = SelectedBorderColorBrush.Color, Style = borderStyle });
            }
            else
            {
                var rangee = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
                CurrentWorksheet.SetRangeBorders(rangee, BorderPositions.All,
                    new RangeBorderStyle { Color = SelectedBorderColorBrush.Color, Style = borderStyle });
            }
        }
        #endregion
        #region 界面事件
        /// <summary>
        /// A click that arrives while Enter is held down is ignored and the window stays open.
        /// Otherwise the window closes first and then hands the file path to
        /// FileHelper.TryDeleteFile.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //判断是否按下了回车键
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                return;
            }
            Close();
            if (_filePath == null)
            {
                NLogHelper.LogInfo(LogModuleType.Program, "CancelButton_Click 失败 _filePath == null");
                return;
            }
            FileHelper.TryDeleteFile(_filePath);
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Called from the left-button-down handler, the only state in which DragMove may be
            // used.
            DragMove();
        }
        /// <summary>
        /// On a failed save the window stays open with an error message; it closes only after a
        /// save that did not throw.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Save();
            }
            catch (Exception)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveFailed"), Brireria.UI.Common.Enum.ResultType.Error);
                return;
            }
            Close();
        }
        /// <summary>
        /// 保存表格
        /// </summary>
        private void Save()
        {
            NLogHelper.LogDebug($"保存表格---{CurrentWorksheet.RowCount}*{CurrentWorksheet.ColumnCount}");
            // With no path nothing is written and no exception is thrown, so ApplyButton_Click
            // still closes the window.
            if (_filePath == null)
            {
                NLogHelper.LogInfo(LogModuleType.Program, "表格保存失败 _filePath == null");
                return;
            }
            // A save error is logged and passed on to the caller, and the saved-file callback does not run.
            try
            {
                GridControl.Save(_filePath);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Program, "表格保存失败", ex);
                throw;
            }
            _tableSavedAction?.Invoke(_filePath);
        }
        /// <summary>
        /// Writes the backing field instead of CellBorderWidth, so during a refresh the width is
        /// recorded without touching the cells.
        /// </summary>
        private void BorderSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 获取触发事件的ComboBox
            if (sender is ComboBox comboBox)
            {
                var newBorder = comboBox.SelectedValue.ToString();
                if (newBorder != null && _cellBorderWidth != newBorder)
                {
                    _cellBorderWidth = newBorder;
                    if (!_isUpdatingProperty)
                    {
                        SetUpBorders();
                    }
                }
            }
        }
        #endregion
        #region 内部功能实现

        /// <summary>
        /// Outside a refresh, every selected column gets the new width through a ReoGrid action.
        /// For example, Col 2 with Cols 3 and ColumnWidth 90 makes columns 2, 3 and 4 all 90 wide.
        /// </summary>
        private static void OnColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("表格宽度调整");
            if (d is not TableEditWindow control)
            {
                return;
            }
            if (control._isUpdatingProperty)
            {
                return;
            }
            control.GridControl.DoAction(new SetColumnsWidthAction(control.SelectionRange.Col, control.SelectionRange.Cols, (ushort)control.ColumnWidth));
        }

        /// <summary>
        /// Outside a refresh, every selected row gets RowHeight through a ReoGrid action; Row 4
        /// with Rows 2 resizes rows 4 and 5.
        /// </summary>
        private static void OnRowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("表格高度调整");
            if (d is not TableEditWindow control)
            {
                return;
            }
            if (control._isUpdatingProperty)
            {
                return;
            }
            control.GridControl.DoAction(new SetRowsHeightAction(control.SelectionRange.Row, control.SelectionRange.Rows, (ushort)control.RowHeight));
        }

        /// <summary>
        /// Column width shown and edited in the toolbar; the default is DefaultColumnWidth.
        /// </summary>
        public int ColumnWidth
        {
            get => (int)GetValue(ColumnWidthProperty);
            set
            {
                SetValue(ColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// Row height shown and edited in the toolbar; the default is DefaultRowHeight.
        /// </summary>
        public int RowHeight
        {
            get => (int)GetValue(RowHeightProperty);
            set
            {
                SetValue(RowHeightProperty, value);
            }
        }
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register(
                "ColumnWidth", typeof(int), typeof(TableEditWindow), new PropertyMetadata(DefaultColumnWidth, OnColumnWidthChanged));
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
            "RowHeight", typeof(int), typeof(TableEditWindow), new PropertyMetadata(DefaultRowHeight, OnRowHeightChanged));
        /// <summary>
        /// True while the window pushes sheet values into the toolbar (Loaded and selection
        /// changes). Every path that writes styles or sizes checks it.
        /// </summary>
        private bool _isUpdatingProperty;
        /// <summary>
        /// Kept so RemoveLimitLines can find and remove the earlier line.
        /// </summary>
        private RightLimitLineDrawingObject _rightLimitLineObject;
        private BottomLimitLineDrawingObject _bottomLimitLineObject;
        /// <summary>
        /// X position of the vertical limit line, and the target of the column snap.
        /// </summary>
        private int ScreenWidth { get; set; }

        /// <summary>
        /// Y position of the horizontal limit line and the length of the vertical one.
        /// </summary>
        private int ScreenHeight { get; set; }
        /// <summary>
        /// Builds the grid's look from a black-and-white base style, then overrides header text,
        /// splitters, hover and selection colours. The selection border is drawn 1 wide.
        /// </summary>
        private void InitTableTheme()
        {
            var controlStyle =
                new ControlAppearanceStyle(SolidColor.Black, SolidColor.White, false)
                {
                    [ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(188, 231, 153, 0), //选择框颜色
                    [ControlAppearanceColors.OutlinePanelBorder] = SolidColor.Black,
                    [ControlAppearanceColors.OutlinePanelBackground] = SolidColor.Red,
                    [ControlAppearanceColors.OutlineButtonBorder] = SolidColor.Red,
                    [ControlAppearanceColors.RowHeadText] = SolidColor.White,
                    [ControlAppearanceColors.RowHeadSplitter] = SolidColor.FromArgb(255, 82, 82, 82),
                    [ControlAppearanceColors.RowHeadHover] = SolidColor.FromArgb(255, 4, 107, 252),
                    [ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 4, 107, 252),
                    [ControlAppearanceColors.ColHeadText] = SolidColor.White,
                    [ControlAppearanceColors.ColHeadHoverEnd] = SolidColor.FromArgb(255, 4, 107, 252),
                    [ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252),
                    [ControlAppearanceColors.ColHeadSplitter] = SolidColor.FromArgb(255, 82, 82, 82),
                    [ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 82, 82, 82),
                    [ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 4, 107, 252),
                    [ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 4, 107, 252),

                    SelectionBorderWidth = 1f
                };

            GridControl.ControlStyle = controlStyle;

        }

        /// <summary>
        /// Removes any earlier pair first, so a repeat call never leaves duplicates. Screen 1920 ×
        /// 1080 gives a vertical line at x = 1920 running 1080 down and a horizontal line at y =
        /// 1080 running 1920 across.
        /// </summary>
        private void AddLimitLines()
        {
            RemoveLimitLines();
            _rightLimitLineObject = new RightLimitLineDrawingObject(ScreenWidth,
                0f, ScreenHeight, DefaultLimitLineWidth);

            _bottomLimitLineObject = new BottomLimitLineDrawingObject(0f, ScreenHeight, ScreenWidth, DefaultLimitLineWidth);
            CurrentWorksheet.FloatingObjects.Add(_rightLimitLineObject);
            CurrentWorksheet.FloatingObjects.Add(_bottomLimitLineObject);

        }

        /// <summary>
        /// A field is reset to null only when its object was actually in the sheet's floating
        /// objects.
        /// </summary>
        private void RemoveLimitLines()
        {
            if (_rightLimitLineObject != null && CurrentWorksheet.FloatingObjects.Contains(_rightLimitLineObject))
            {
                CurrentWorksheet.FloatingObjects.Remove(_rightLimitLineObject);
                _rightLimitLineObject = null;
            }

            if (_bottomLimitLineObject != null && CurrentWorksheet.FloatingObjects.Contains(_bottomLimitLineObject))
            {
                CurrentWorksheet.FloatingObjects.Remove(_bottomLimitLineObject);
                _bottomLimitLineObject = null;
            }
        }

        /// <summary>
        /// Shows the style of the new selection in the toolbar. The flag makes every property set
        /// here display-only, so a new selection never changes the cells.
        /// </summary>
        private void CurrentWorksheet_SelectionRangeChanged(object sender, RangeEventArgs e)
        {
            var rangeStyle = CurrentWorksheet.GetRangeStyles(CurrentWorksheet.SelectionRange);
            _isUpdatingProperty = true;
            #region 文字和边框设置

            SelectedFontFamily = TableCellFontList.FirstOrDefault(x => x.FontFamilyName == rangeStyle.FontName);
            CbxFontSize.Text = PtToPx(rangeStyle.FontSize).ToString();
            BoldButton.IsChecked = rangeStyle.Bold;
            ItalicButton.IsChecked = rangeStyle.Italic;
            UnderlineButton.IsChecked = rangeStyle.Underline;
            switch (rangeStyle.HAlign)
            {
                case ReoGridHorAlign.Left:
                    HorizontalLeft.IsChecked = true;
                    break;

                case ReoGridHorAlign.Center:
                    HorizontalCenter.IsChecked = true;
                    break;

                case ReoGridHorAlign.Right:
                    HorizontalRight.IsChecked = true;
                    break;

                // A cell left at General is shown as left aligned when it holds a string and right
                // aligned otherwise, as spreadsheets lay out text and numbers.
                case ReoGridHorAlign.General:
                    var cell = CurrentWorksheet.GetCell(CurrentWorksheet.SelectionRange.Row, CurrentWorksheet.SelectionRange.Col);
                    if (cell is { Data: string })
                    {
                        HorizontalLeft.IsChecked = true;
                    }
                    else
                    {
                        HorizontalRight.IsChecked = true;
                    }
                    break;
            }
            switch (rangeStyle.VAlign)
            {
                case ReoGridVerAlign.Top:
                    VerticalTop.IsChecked = true;
                    break;

                case ReoGridVerAlign.Middle:
                    VerticalCenter.IsChecked = true;
                    break;

                case ReoGridVerAlign.Bottom:
                    VerticalBottom.IsChecked = true;
                    break;
                // Any other vertical alignment is shown as Top.
                default:
                    VerticalTop.IsChecked = true;
                    break;
            }
            SelectedTextColorBrush = new SolidColorBrush(rangeStyle.TextColor);
            // The width and height controls show the first selected column and row, and are set
            // while the flag is still on.
            ColumnWidthNumericControl.Value = CurrentWorksheet.GetColumnWidth(CurrentWorksheet.SelectionRange.Col);
            RowHeightNumericControl.Value = CurrentWorksheet.GetRowHeight(CurrentWorksheet.SelectionRange.Row);
            ColumnWidthNumericControl.IsEnabled = true;
            RowHeightNumericControl.IsEnabled = true;
            #endregion
            _isUpdatingProperty = false;
        }
        /// <summary>
        /// Snaps the table's right edge onto the screen line. If the last resized column ends
        /// within SnapRange of ScreenWidth and no visible column follows, it is widened or narrowed
        /// to end exactly there. For example, ScreenWidth 1920, Left 1850, Right 1912: the gap is
        /// 8, so the width becomes 70. A gap of 15, or an exact fit, is left alone.
        /// </summary>
        private void CurrentWorksheet_ColumnsWidthChanged(object sender, ColumnsWidthChangedEventArgs e)
        {
            if (_isSnapping)
            {
                return;
            }
            // Resizing three columns from index 3 gives 3 + 3 − 1 = 5, the rightmost of them.
            var lastIndex = e.Index + e.Count - 1;
            var lastColumn = CurrentWorksheet.GetColumnHeader(lastIndex);
            if (lastColumn == null)
            {
                return;
            }

            var rightEdge = lastColumn.Right;
            var gap = ScreenWidth - rightEdge;
            // A negative gap, e.g. Right 1925, shrinks the column back onto 1920.
            if (Math.Abs(gap) <= SnapRange && gap != 0)
            {
                var nextIndex = lastIndex + 1;
                if (nextIndex < CurrentWorksheet.ColumnCount)
                {
                    var nextColumn = CurrentWorksheet.GetColumnHeader(nextIndex);
                    if (nextColumn is { Width: > 0 })
                    {
                        //如果还有可显示的列则不需要吸附修正
                        return;
                    }
                }
                // SetColumnsWidth raises ColumnsWidthChanged again; this flag makes that nested
                // call return at once, and finally clears it even if resizing throws.
                _isSnapping = true;
                try
                {
                    var newWidth = ScreenWidth - lastColumn.Left;
                    // A column that starts at or beyond ScreenWidth cannot be snapped, so it is
                    // left as it is.
                    if (newWidth > 0)
                    {
                        CurrentWorksheet.SetColumnsWidth(lastIndex, 1, (ushort)newWidth);
                    }
                }
                finally
                {
                    _isSnapping = false;
                }
            }
        }

        /// <summary>
        /// 单位转换 pt => px
        /// </summary>
        /// <param name="Pt"></param>
        /// <returns></returns>
        public static int PtToPx(double Pt,Window window =null)
        {
            // Without a window it assumes 96 DPI, and every caller in this class passes none. It
            // rounds half up: 11 pt gives 14.67 + 0.5, which truncates to 15.
            double px = 1;
            if (window !=null)
            {
                var handle = new WindowInteropHelper(window).Handle;
                var graphics = System.Drawing.Graphics.FromHwnd(handle);
                var dpiX = graphics.DpiX;
                px = (Pt * dpiX / 72);
            }
            else
            {
                px = Pt * 96d / 72d;
            }
            return (int)(px + 0.5);
        }

        /// <summary>
        /// 单位转换 px => pt
        /// </summary>
        /// <param name="Px"></param>
        /// <returns></returns>
        public static float PxtoPt(int Px, Window window = null)
        {
            // The result is not rounded: 16 px gives 12 pt and 15 px gives 11.25 pt. Without a
            // window it assumes 96 DPI.
            float pt = 1;
            if (window != null)
            {
                var handle = new WindowInteropHelper(window).Handle;
                var graphics = System.Drawing.Graphics.FromHwnd(handle);
                var dpiX = graphics.DpiX;
                pt = Px * 72 / dpiX;
            }
            else
            {
                pt = Px * 72 / 96f;
            }
            return pt;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 窗口关闭时恢复表格缩放
            CurrentWorksheet.ZoomReset();
        }

        /// <summary>
        /// Clearing _instance lets the next GetInstance build a new window for any valid file.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (CurrentWorksheet != null)
            {
                
                CurrentWorksheet.ColumnsWidthChanged -= CurrentWorksheet_ColumnsWidthChanged;
            }
            _instance = null;
        }

        #region 合并拆分
        /// <summary>
        /// 合并单元格
        /// </summary>
        private void MergeCellsButton_Click(object sender, RoutedEventArgs e)
        {
            //处理单个单元格的情况
            NLogHelper.LogDebug("合并单元格");
            // A single cell has nothing to merge. A merge the worksheet refuses is logged and the
            // sheet is left unchanged by this handler.
            if (SelectionRange.Rows == 1 && SelectionRange.Cols == 1)
            {
                return;
            }
            try
            {
                CurrentWorksheet.MergeRange(this.SelectionRange);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("合并单元格", ex);
            }
        }


        /// <summary>
        /// 拆分单元格
        /// </summary>
        private void SplitCellsButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the borders before unmerging and reapplies the outer ones afterwards. The new
            // inner horizontal and vertical lines take the top border's style, so splitting a 2 ×
            // 2 merge with a red top gives red lines between the four cells.
            NLogHelper.LogDebug("拆分单元格");
            try
            {
                //处理单个单元格的情况
                if (SelectionRange.Rows == 1 && SelectionRange.Cols == 1)
                {
                    return;
                }
                var borderSet = CurrentWorksheet.GetRangeBorders(SelectionRange, BorderPositions.All, true);//获取边框样式
                CurrentWorksheet.UnmergeRange(SelectionRange);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Top, borderSet.Top);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Right, borderSet.Right);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Bottom, borderSet.Bottom);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Left, borderSet.Left);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.InsideHorizontal, borderSet.Top);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.InsideVertical, borderSet.Top);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Slash, borderSet.Slash);
                CurrentWorksheet.SetRangeBorders(SelectionRange, BorderPositions.Backslash, borderSet.Backslash);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("Split Cells error:", ex);
            }
        }
        #endregion

        #region 插入删除

        /// <summary>
        /// Adds one row below the selection: Row 3 with Rows 2 inserts at index 5. It fills the row
        /// with empty cells and copies the first selected cell's style, or the selection's style
        /// when that is null. It then redraws all borders in the current colour and marks the row
        /// as Text. These three steps are skipped when the first selected cell does not exist.
        /// </summary>
        private void InsertRowButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("插入行");
            try
            {
                var selRange = CurrentWorksheet.SelectionRange;
                var insertRowIndex = selRange.Row + selRange.Rows;

                CurrentWorksheet.InsertRows(insertRowIndex, 1);
                var newRowRange =
                    (RangePosition)CurrentWorksheet.Ranges[insertRowIndex, 0, 1, CurrentWorksheet.ColumnCount];
                //为新插入的行创建空cell，否则表格不显示
                for (int i = 0; i < CurrentWorksheet.ColumnCount; i++)
                {
                    var cell = CurrentWorksheet.CreateAndGetCell(insertRowIndex, i);
                    if (cell != null)
                    {
                        cell.Data = "";
                    }
                }

                var sourceCell = CurrentWorksheet.GetCell(selRange.StartPos);
                if (null == sourceCell)
                {
                    return;
                }

                SetSelectionRangeStyle(newRowRange, CurrentWorksheet.GetCellStyles(selRange.StartPos) ?? CurrentWorksheet.GetRangeStyles(selRange));
                SetRangBorderStyle(ColorHelper.ColorToHex(SelectedBorderColorBrush.Color));
                SetRowText(insertRowIndex);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("Insert Row error:", ex);
            }
        }
        /// <summary>
        /// Deletes every selected row; an empty selection does nothing and failures are only
        /// logged.
        /// </summary>
        private void DeleteRowButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("删除行");
            try
            {
                if (SelectionRange.Rows == 0)
                {
                    return;
                }
                CurrentWorksheet.DeleteRows(SelectionRange.Row, SelectionRange.Rows);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("delete row error:", ex);
            }
        }
        /// <summary>
        /// Deletes every selected column; failures are only logged.
        /// </summary>
        private void DeleteColumnButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("删除列");
            try
            {
                if (SelectionRange.Rows == 0)
                {
                    return;
                }
                CurrentWorksheet.DeleteColumns(SelectionRange.Col, SelectionRange.Cols);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("delete column error:", ex);
            }
        }

        /// <summary>
        /// Adds one column right of the selection, e.g. at index 3 for Col 1 with Cols 2, as wide
        /// as the first selected column. Every row gets an empty cell. If the first selected cell
        /// exists, all borders are redrawn, its style is copied to the new column, and the column
        /// is marked as Text. An index past ColumnCount is refused and logged.
        /// </summary>
        private void InsertColumnButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("插入列");
            try
            {
                var selectionRange = CurrentWorksheet.SelectionRange;
                var insertColIndex = selectionRange.Col + selectionRange.Cols;
                var lastCell = CurrentWorksheet.GetCell(selectionRange.StartPos);
                var lastCellWidth = CurrentWorksheet.GetColumnWidth(selectionRange.Col);
                if (insertColIndex > CurrentWorksheet.ColumnCount)
                {
                    NLogHelper.LogError("Insert Column error: insertColIndex超出范围");
                    return;
                }
                CurrentWorksheet.InsertColumns(insertColIndex, 1);
                CurrentWorksheet.SetColumnsWidth(insertColIndex, 1, lastCellWidth);
                //为每一行插入一个空的Cell,否则表格不显示
                for (var i = 0; i < CurrentWorksheet.RowCount; i++)
                {
                    var cell = CurrentWorksheet.GetCell(i, insertColIndex) ??
                               CurrentWorksheet.CreateAndGetCell(i, insertColIndex);
                    if (cell != null)
                    {
                        cell.Data = "";
                    }
                }

                if (lastCell == null)
                {
                    return;
                }

                var newColRange =
                    (RangePosition)CurrentWorksheet.Ranges[0, insertColIndex, CurrentWorksheet.RowCount, 1];
                SetRangBorderStyle(ColorHelper.ColorToHex(SelectedBorderColorBrush.Color));
                SetSelectionRangeStyle(newColRange, CurrentWorksheet.GetCellStyles(selectionRange.StartPos) ??
                                                    CurrentWorksheet.GetRangeStyles(selectionRange));
                SetColumnText(insertColIndex);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("Insert Column error:", ex);
            }
        }
        /// <summary>
        /// Only the cell data is cleared; styles, borders, formats and sizes stay.
        /// </summary>
        private void CleanUpButton_Click(object sender, RoutedEventArgs e)
        {
            NLogHelper.LogDebug("清空表格");
            var ranges = CurrentWorksheet.Ranges[0, 0, CurrentWorksheet.RowCount, CurrentWorksheet.ColumnCount];
            CurrentWorksheet.IterateCells(ranges, (row, col, cell) =>
            {
                cell.Data = "";
                return true;
            });
        }
        #endregion
        /// <summary>
        /// Vertical green line fixed at the screen width, one unit wide, shown as a floating object
        /// on the sheet.
        /// </summary>
        private class RightLimitLineDrawingObject : DrawingObject
        {
            private readonly float _fixedX;
            private readonly float _fixedY;
            private readonly float _fixedHeight;

            public RightLimitLineDrawingObject(float x, float y, float height, float lineWidth)
            {
                _fixedX = x;
                _fixedY = y;
                _fixedHeight = height;


                X = x;
                Y = y;
                Width = 1;
                Height = height;


                Style.FillColor = SolidColor.Transparent;
                Style.LineColor = SolidColor.Green;
                Style.LineWidth = lineWidth;
            }

            /// <summary>
            /// Any move or resize is undone by restoring the fixed bounds before the base handler
            /// runs, so the line cannot be dragged or stretched.
            /// </summary>
            public override void OnBoundsChanged(Rectangle oldRect)
            {
                X = _fixedX;
                Y = _fixedY;
                Width = 1;
                Height = _fixedHeight;

                base.OnBoundsChanged(oldRect);
            }

            /// <summary>
            /// Draws from the object's origin straight down the stored height, using the style's
            /// colour and width.
            /// </summary>
            protected override void OnPaint(DrawingContext dc)
            {
                var graphics = dc.Graphics;
                var lineColor = Style.LineColor;
                var lineWidth = Style.LineWidth;


                graphics.DrawLine(new Point(0, 0), new Point(0, _fixedHeight), lineColor, lineWidth, LineStyles.Solid);
            }
        }
        /// <summary>
        /// Horizontal green line fixed at the screen height, spanning the screen width, one unit
        /// tall.
        /// </summary>
        private class BottomLimitLineDrawingObject : DrawingObject
        {
            private readonly float _fixedX;
            private readonly float _fixedY;
            private readonly float _fixedWidth;

            public BottomLimitLineDrawingObject(float x, float y, float width, float lineWidth)
            {
                _fixedX = x;
                _fixedY = y;
                _fixedWidth = width;

                X = x;
                Y = y;
                Width = width;
                Height = 1;

                Style.FillColor = SolidColor.Transparent;
                Style.LineColor = SolidColor.Green;
                Style.LineWidth = lineWidth;
            }

            /// <summary>
            /// Restores the fixed bounds on every change, so the line cannot be dragged or
            /// stretched.
            /// </summary>
            public override void OnBoundsChanged(Rectangle oldRect)
            {
                X = _fixedX;
                Y = _fixedY;
                Width = _fixedWidth;
                Height = 1;

                base.OnBoundsChanged(oldRect);
            }

            /// <summary>
            /// Draws from the object's origin straight across the stored width.
            /// </summary>
            protected override void OnPaint(DrawingContext dc)
            {
                var graphics = dc.Graphics;
                var lineColor = Style.LineColor;
                var lineWidth = Style.LineWidth;

                graphics.DrawLine(new Point(0, 0), new Point(_fixedWidth, 0), lineColor, lineWidth, LineStyles.Solid);
            }
        }
    }
}
#endregion
