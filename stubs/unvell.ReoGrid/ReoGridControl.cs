// Stand-in for unvell.ReoGrid: only the members this program calls.
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.FontFamilyManager;
using unvell.ReoGrid.IO;
using SolidColor = unvell.ReoGrid.Graphics.SolidColor;

namespace unvell.ReoGrid
{
    /// <summary>
    /// Spreadsheet control: shows the current worksheet with headers, lets the user select, edit
    /// cells and drag column widths, and loads and saves Excel files.
    /// </summary>
    public class ReoGridControl : UserControl
    {
        private readonly Dictionary<WorkbookSettings, bool> _settings = new Dictionary<WorkbookSettings, bool>
        {
            [WorkbookSettings.View_ShowSheetTabControl] = true,
            [WorkbookSettings.View_ShowHorScroll] = true,
            [WorkbookSettings.View_ShowVerScroll] = true,
            [WorkbookSettings.View_ShowScrolls] = true,
        };
        private readonly List<Worksheet> _worksheets = new List<Worksheet>();
        private readonly ScrollViewer _scrollViewer;
        private readonly SheetView _view;
        private ControlAppearanceStyle _controlStyle = new ControlAppearanceStyle(SolidColor.FromArgb(255, 240, 240, 240), SolidColor.FromArgb(255, 4, 107, 252), false)
        {
            [ControlAppearanceColors.RowHeadText] = SolidColor.Black,
            [ControlAppearanceColors.ColHeadText] = SolidColor.Black,
        };
        private Worksheet _currentWorksheet;

        public ReoGridControl()
        {
            _view = new SheetView(this);
            _scrollViewer = new ScrollViewer { Content = _view.Surface, Focusable = false };
            Content = _scrollViewer;
            UpdateScrollBars();
            SetWorksheets(new[] { new Worksheet("Sheet1", 200, 100) });
        }

        public Worksheet CurrentWorksheet
        {
            get => _currentWorksheet;
            private set
            {
                if (_currentWorksheet != null)
                {
                    _currentWorksheet.Changed -= CurrentWorksheet_Changed;
                }
                _currentWorksheet = value;
                _currentWorksheet.Changed += CurrentWorksheet_Changed;
                _view.Refresh();
            }
        }

        public ControlAppearanceStyle ControlStyle
        {
            get => _controlStyle;
            set
            {
                _controlStyle = value ?? _controlStyle;
                _view.Refresh();
            }
        }

        public void SetSettings(WorkbookSettings setting, bool value)
        {
            _settings[setting] = value;
            UpdateScrollBars();
        }

        /// <summary>Loads every sheet of an Excel file (.xlsx or .xls); the first becomes current.</summary>
        /// <param name="encoding">Kept for callers; Excel files carry their own encoding.</param>
        public void Load(string path, FileFormat fileFormat, Encoding encoding)
        {
            var extension = Path.GetExtension(path);
            if (fileFormat == FileFormat._Auto
                && !string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException($"Files of type '{extension}' cannot be loaded.");
            }
            var worksheets = ExcelFile.Load(path);
            if (worksheets.Count == 0)
            {
                worksheets.Add(new Worksheet("Sheet1", 1, 1));
            }
            SetWorksheets(worksheets);
        }

        /// <summary>Saves all sheets as an Excel file; a ".xls" path gets the old format.</summary>
        public void Save(string path)
        {
            ExcelFile.Save(path, _worksheets);
        }

        public void DoAction(WorksheetAction action)
        {
            action.Do(CurrentWorksheet);
        }

        internal bool HasSettings(WorkbookSettings setting) => _settings.TryGetValue(setting, out var value) && value;

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                CurrentWorksheet.ScaleFactor = Math.Clamp(CurrentWorksheet.ScaleFactor + (e.Delta > 0 ? 0.1 : -0.1), 0.5, 4);
                _view.Refresh();
                e.Handled = true;
            }
            base.OnPreviewMouseWheel(e);
        }

        private void SetWorksheets(IEnumerable<Worksheet> worksheets)
        {
            _worksheets.Clear();
            _worksheets.AddRange(worksheets);
            CurrentWorksheet = _worksheets[0];
        }

        private void CurrentWorksheet_Changed(object sender, EventArgs e) => _view.Refresh();

        private void UpdateScrollBars()
        {
            var scrolls = HasSettings(WorkbookSettings.View_ShowScrolls);
            _scrollViewer.HorizontalScrollBarVisibility = scrolls && HasSettings(WorkbookSettings.View_ShowHorScroll) ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
            _scrollViewer.VerticalScrollBarVisibility = scrolls && HasSettings(WorkbookSettings.View_ShowVerScroll) ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
        }
    }

    /// <summary>Draws the current worksheet and handles the mouse and keyboard on it.</summary>
    internal class SheetView : FrameworkElement
    {
        private const double HeaderWidth = 40;
        private const double HeaderHeight = 20;
        private const double Padding = 2;

        private readonly ReoGridControl _owner;
        private readonly TextBox _editor = new TextBox { Visibility = Visibility.Collapsed, BorderThickness = new Thickness(0) };
        private readonly Dictionary<string, FontFamily> _fonts = new Dictionary<string, FontFamily>();
        private double[] _colLeft = { 0 };
        private double[] _rowTop = { 0 };
        private CellPosition _anchor;
        private bool _selecting;
        private int _resizeCol = -1;
        private double _resizeStartX;
        private ushort _resizeStartWidth;
        private CellPosition _editing;

        public SheetView(ReoGridControl owner)
        {
            _owner = owner;
            Focusable = true;
            FocusVisualStyle = null;
            var canvas = new Canvas();
            canvas.Children.Add(_editor);
            Surface = new Grid();
            Surface.Children.Add(this);
            Surface.Children.Add(canvas);
            _editor.PreviewKeyDown += Editor_PreviewKeyDown;
            _editor.LostKeyboardFocus += (_, _) => CommitEdit();
        }

        /// <summary>The sheet with the cell editor above it; the zoom applies to both.</summary>
        public Grid Surface { get; }

        private Worksheet Sheet => _owner.CurrentWorksheet;

        private double RowHeaderWidth => Sheet.HasSettings(WorksheetSettings.View_ShowRowHeader) ? HeaderWidth : 0;

        private double ColHeaderHeight => Sheet.HasSettings(WorksheetSettings.View_ShowColumnHeader) ? HeaderHeight : 0;

        public void Refresh()
        {
            if (Sheet == null)
            {
                return;
            }
            var scale = Sheet.ScaleFactor;
            Surface.LayoutTransform = scale == 1 ? Transform.Identity : new ScaleTransform(scale, scale);
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UpdatePositions();
            return new Size(RowHeaderWidth + _colLeft[^1] + 1, ColHeaderHeight + _rowTop[^1] + 1);
        }

        #region drawing

        protected override void OnRender(DrawingContext dc)
        {
            var sheet = Sheet;
            var style = _owner.ControlStyle;
            UpdatePositions();
            double x0 = RowHeaderWidth, y0 = ColHeaderHeight, width = _colLeft[^1], height = _rowTop[^1];
            var background = ToBrush(style[ControlAppearanceColors.GridBackground]);
            dc.DrawRectangle(background, null, new Rect(RenderSize));

            var gridPen = new Pen(ToBrush(style[ControlAppearanceColors.GridLine]), 1);
            foreach (var y in _rowTop)
            {
                dc.DrawLine(gridPen, new Point(x0, y0 + y + 0.5), new Point(x0 + width, y0 + y + 0.5));
            }
            foreach (var x in _colLeft)
            {
                dc.DrawLine(gridPen, new Point(x0 + x + 0.5, y0), new Point(x0 + x + 0.5, y0 + height));
            }
            foreach (var range in sheet.MergedRanges)
            {
                var rect = CellRect(range.Row, range.Col);
                dc.DrawRectangle(background, null, new Rect(rect.X + 1, rect.Y + 1, Math.Max(rect.Width - 1, 0), Math.Max(rect.Height - 1, 0)));
            }

            foreach (var cell in sheet.Cells)
            {
                if (sheet.GetMergedRange(cell.Row, cell.Column) is { } merged && (merged.Row != cell.Row || merged.Col != cell.Column))
                {
                    continue;
                }
                var rect = CellRect(cell.Row, cell.Column);
                if (cell.Style.BackColor.A > 0)
                {
                    dc.DrawRectangle(ToBrush(cell.Style.BackColor), null, rect);
                }
                DrawText(dc, cell, rect);
            }

            foreach (var pair in sheet.HBorders.Where(x => x.Key.Row <= sheet.RowCount && x.Key.Col < sheet.ColumnCount))
            {
                var (row, col) = pair.Key;
                if (!IsInsideMerge(row, col, true))
                {
                    var y = y0 + _rowTop[row] + 0.5;
                    DrawBorder(dc, pair.Value, new Point(x0 + _colLeft[col], y), new Point(x0 + _colLeft[col + 1], y), new Vector(0, 1));
                }
            }
            foreach (var pair in sheet.VBorders.Where(x => x.Key.Row < sheet.RowCount && x.Key.Col <= sheet.ColumnCount))
            {
                var (row, col) = pair.Key;
                if (!IsInsideMerge(row, col, false))
                {
                    var x = x0 + _colLeft[col] + 0.5;
                    DrawBorder(dc, pair.Value, new Point(x, y0 + _rowTop[row]), new Point(x, y0 + _rowTop[row + 1]), new Vector(1, 0));
                }
            }
            foreach (var pair in sheet.SlashBorders.Where(x => x.Key.Row < sheet.RowCount && x.Key.Col < sheet.ColumnCount))
            {
                var rect = CellRect(pair.Key.Row, pair.Key.Col);
                DrawBorder(dc, pair.Value, rect.BottomLeft, rect.TopRight, new Vector(1, 1));
            }
            foreach (var pair in sheet.BackslashBorders.Where(x => x.Key.Row < sheet.RowCount && x.Key.Col < sheet.ColumnCount))
            {
                var rect = CellRect(pair.Key.Row, pair.Key.Col);
                DrawBorder(dc, pair.Value, rect.TopLeft, rect.BottomRight, new Vector(1, -1));
            }

            var graphics = new Rendering.DrawingContext(new WpfGraphics(dc));
            foreach (var drawingObject in sheet.FloatingObjects)
            {
                dc.PushTransform(new TranslateTransform(x0 + drawingObject.X, y0 + drawingObject.Y));
                drawingObject.Paint(graphics);
                dc.Pop();
            }

            var selection = sheet.SelectionRange;
            if (selection.Rows > 0 && selection.Cols > 0)
            {
                var rect = Rect.Union(CellRect(selection.Row, selection.Col), CellRect(selection.EndRow, selection.EndCol));
                dc.DrawRectangle(ToBrush(style[ControlAppearanceColors.SelectionFill]),
                    new Pen(ToBrush(style[ControlAppearanceColors.SelectionBorder]), style.SelectionBorderWidth), rect);
            }

            DrawHeaders(dc, sheet, style, selection);
        }

        private void DrawHeaders(DrawingContext dc, Worksheet sheet, ControlAppearanceStyle style, RangePosition selection)
        {
            double x0 = RowHeaderWidth, y0 = ColHeaderHeight;
            if (y0 > 0)
            {
                var splitter = new Pen(ToBrush(style[ControlAppearanceColors.ColHeadSplitter]), 1);
                dc.DrawRectangle(ToBrush(style[ControlAppearanceColors.ColHeadNormalStart]), null, new Rect(0, 0, x0 + _colLeft[^1], y0));
                for (var c = 0; c < sheet.ColumnCount; c++)
                {
                    var rect = new Rect(x0 + _colLeft[c], 0, _colLeft[c + 1] - _colLeft[c], y0);
                    if (c >= selection.Col && c <= selection.EndCol)
                    {
                        dc.DrawRectangle(ToBrush(style[ControlAppearanceColors.ColHeadSelectedStart]), null, rect);
                    }
                    DrawHeaderText(dc, ColumnName(c), rect, style[ControlAppearanceColors.ColHeadText]);
                    dc.DrawLine(splitter, new Point(rect.Right + 0.5, 0), new Point(rect.Right + 0.5, y0));
                }
            }
            if (x0 > 0)
            {
                var splitter = new Pen(ToBrush(style[ControlAppearanceColors.RowHeadSplitter]), 1);
                dc.DrawRectangle(ToBrush(style[ControlAppearanceColors.RowHeadNormal]), null, new Rect(0, 0, x0, y0 + _rowTop[^1]));
                for (var r = 0; r < sheet.RowCount; r++)
                {
                    var rect = new Rect(0, y0 + _rowTop[r], x0, _rowTop[r + 1] - _rowTop[r]);
                    if (r >= selection.Row && r <= selection.EndRow)
                    {
                        dc.DrawRectangle(ToBrush(style[ControlAppearanceColors.RowHeadSelected]), null, rect);
                    }
                    DrawHeaderText(dc, (r + 1).ToString(CultureInfo.InvariantCulture), rect, style[ControlAppearanceColors.RowHeadText]);
                    dc.DrawLine(splitter, new Point(0, rect.Bottom + 0.5), new Point(x0, rect.Bottom + 0.5));
                }
            }
        }

        private void DrawHeaderText(DrawingContext dc, string text, Rect rect, SolidColor color)
        {
            var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11,
                ToBrush(color), VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(formatted, new Point(rect.X + (rect.Width - formatted.Width) / 2, rect.Y + (rect.Height - formatted.Height) / 2));
        }

        private void DrawText(DrawingContext dc, Cell cell, Rect rect)
        {
            var text = Convert.ToString(cell.Data, CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(text) || rect.Width <= 0 || rect.Height <= 0 || (_editor.IsVisible && _editing.Equals(cell.Position)))
            {
                return;
            }
            var style = cell.Style;
            var typeface = new Typeface(GetFontFamily(style.FontName), style.Italic ? FontStyles.Italic : FontStyles.Normal,
                style.Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface,
                Math.Max(style.FontSize, 1) * 96 / 72, ToBrush(style.TextColor), VisualTreeHelper.GetDpi(this).PixelsPerDip);
            var decorations = new TextDecorationCollection();
            if (style.Underline)
            {
                decorations.Add(TextDecorations.Underline);
            }
            if (style.Strikethrough)
            {
                decorations.Add(TextDecorations.Strikethrough);
            }
            formatted.SetTextDecorations(decorations);

            var inner = new Rect(rect.X + Padding, rect.Y, Math.Max(rect.Width - 2 * Padding, 1), rect.Height);
            var align = style.HAlign == ReoGridHorAlign.General
                ? (cell.Data is string ? ReoGridHorAlign.Left : ReoGridHorAlign.Right)
                : style.HAlign;
            double x;
            if (style.TextWrap == TextWrapMode.WordBreak)
            {
                formatted.MaxTextWidth = inner.Width;
                formatted.TextAlignment = align switch
                {
                    ReoGridHorAlign.Center => TextAlignment.Center,
                    ReoGridHorAlign.Right => TextAlignment.Right,
                    _ => TextAlignment.Left,
                };
                x = inner.X;
            }
            else
            {
                x = align switch
                {
                    ReoGridHorAlign.Center => inner.X + (inner.Width - formatted.Width) / 2,
                    ReoGridHorAlign.Right => inner.Right - formatted.Width,
                    _ => inner.X,
                };
            }
            var y = style.VAlign switch
            {
                ReoGridVerAlign.Top => inner.Y,
                ReoGridVerAlign.Bottom => inner.Bottom - formatted.Height,
                _ => inner.Y + (inner.Height - formatted.Height) / 2,
            };
            dc.PushClip(new RectangleGeometry(rect));
            dc.DrawText(formatted, new Point(x, y));
            dc.Pop();
        }

        private static void DrawBorder(DrawingContext dc, RangeBorderStyle border, Point start, Point end, Vector normal)
        {
            var pen = new Pen(ToBrush(border.Color), border.Style switch
            {
                BorderLineStyle.BoldSolid => 2,
                BorderLineStyle.BoldSolidStrong => 3,
                _ => 1,
            });
            pen.DashStyle = border.Style switch
            {
                BorderLineStyle.Dashed => DashStyles.Dash,
                BorderLineStyle.Dotted => DashStyles.Dot,
                _ => DashStyles.Solid,
            };
            if (border.Style == BorderLineStyle.DoubleLine)
            {
                dc.DrawLine(pen, start - normal, end - normal);
                dc.DrawLine(pen, start + normal, end + normal);
            }
            else
            {
                dc.DrawLine(pen, start, end);
            }
        }

        private FontFamily GetFontFamily(string name)
        {
            name = string.IsNullOrEmpty(name) ? "Arial" : name;
            if (!_fonts.TryGetValue(name, out var family))
            {
                var path = FontManager.Instance.GetFontPath(name);
                family = path != null && File.Exists(path)
                    ? new FontFamily(new Uri(Path.GetDirectoryName(Path.GetFullPath(path)) + Path.DirectorySeparatorChar), "./#" + name)
                    : new FontFamily(name);
                _fonts[name] = family;
            }
            return family;
        }

        private static Brush ToBrush(SolidColor color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        private static string ColumnName(int col)
        {
            var name = string.Empty;
            for (col++; col > 0; col = (col - 1) / 26)
            {
                name = (char)('A' + (col - 1) % 26) + name;
            }
            return name;
        }

        #endregion

        #region positions

        private void UpdatePositions()
        {
            var sheet = Sheet;
            _colLeft = new double[sheet.ColumnCount + 1];
            for (var c = 0; c < sheet.ColumnCount; c++)
            {
                _colLeft[c + 1] = _colLeft[c] + sheet.GetColumnWidth(c);
            }
            _rowTop = new double[sheet.RowCount + 1];
            for (var r = 0; r < sheet.RowCount; r++)
            {
                _rowTop[r + 1] = _rowTop[r] + sheet.GetRowHeight(r);
            }
        }

        /// <summary>The cell's rectangle, spanning the whole merged range for its first cell.</summary>
        private Rect CellRect(int row, int col)
        {
            var range = Sheet.GetMergedRange(row, col) ?? new RangePosition(row, col, 1, 1);
            var endRow = Math.Min(range.EndRow + 1, _rowTop.Length - 1);
            var endCol = Math.Min(range.EndCol + 1, _colLeft.Length - 1);
            return new Rect(RowHeaderWidth + _colLeft[range.Col], ColHeaderHeight + _rowTop[range.Row],
                _colLeft[endCol] - _colLeft[range.Col], _rowTop[endRow] - _rowTop[range.Row]);
        }

        /// <summary>True when a border line runs through the inside of a merged range.</summary>
        private bool IsInsideMerge(int row, int col, bool horizontal)
        {
            return Sheet.MergedRanges.Any(m => horizontal
                ? row > m.Row && row <= m.EndRow && col >= m.Col && col <= m.EndCol
                : col > m.Col && col <= m.EndCol && row >= m.Row && row <= m.EndRow);
        }

        private static int Find(double[] edges, double value)
        {
            if (value < 0 || value >= edges[^1])
            {
                return -1;
            }
            var index = Array.BinarySearch(edges, value);
            return index >= 0 ? index : ~index - 1;
        }

        private int HitRow(double y) => Find(_rowTop, y - ColHeaderHeight);

        private int HitCol(double x) => Find(_colLeft, x - RowHeaderWidth);

        /// <summary>The column whose right edge is within 3 pixels of x, or -1.</summary>
        private int ColumnEdgeAt(double x)
        {
            for (var c = 0; c < _colLeft.Length - 1; c++)
            {
                if (Math.Abs(RowHeaderWidth + _colLeft[c + 1] - x) <= 3)
                {
                    return c;
                }
            }
            return -1;
        }

        #endregion

        #region mouse and keyboard

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            CommitEdit();
            Focus();
            var p = e.GetPosition(this);
            var row = HitRow(p.Y);
            var col = HitCol(p.X);
            if (p.Y < ColHeaderHeight && p.X >= RowHeaderWidth)
            {
                _resizeCol = ColumnEdgeAt(p.X);
                if (_resizeCol >= 0)
                {
                    _resizeStartX = p.X;
                    _resizeStartWidth = Sheet.GetColumnWidth(_resizeCol);
                }
                else if (col >= 0)
                {
                    _anchor = new CellPosition(0, col);
                    Select(_anchor, new CellPosition(Sheet.RowCount - 1, col));
                }
            }
            else if (p.X < RowHeaderWidth && row >= 0)
            {
                _anchor = new CellPosition(row, 0);
                Select(_anchor, new CellPosition(row, Sheet.ColumnCount - 1));
            }
            else if (row >= 0 && col >= 0)
            {
                _anchor = new CellPosition(row, col);
                Select(_anchor, _anchor);
                _selecting = true;
                if (e.ClickCount == 2)
                {
                    BeginEdit(null);
                    _selecting = false;
                    return;
                }
            }
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var p = e.GetPosition(this);
            if (_resizeCol >= 0 && IsMouseCaptured)
            {
                Sheet.PreviewColumnWidth(_resizeCol, (ushort)Math.Max(1, _resizeStartWidth + p.X - _resizeStartX));
                return;
            }
            Cursor = p.Y < ColHeaderHeight && ColumnEdgeAt(p.X) >= 0 ? Cursors.SizeWE : null;
            if (_selecting && e.LeftButton == MouseButtonState.Pressed)
            {
                var row = Math.Clamp(HitRow(Math.Max(p.Y, ColHeaderHeight)), 0, Sheet.RowCount - 1);
                var col = Math.Clamp(HitCol(Math.Max(p.X, RowHeaderWidth)), 0, Sheet.ColumnCount - 1);
                if (HitRow(p.Y) < 0 && p.Y > ColHeaderHeight)
                {
                    row = Sheet.RowCount - 1;
                }
                if (HitCol(p.X) < 0 && p.X > RowHeaderWidth)
                {
                    col = Sheet.ColumnCount - 1;
                }
                Select(_anchor, new CellPosition(row, col));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_resizeCol >= 0)
            {
                Sheet.SetColumnsWidth(_resizeCol, 1, Sheet.GetColumnWidth(_resizeCol));
                _resizeCol = -1;
            }
            _selecting = false;
            ReleaseMouseCapture();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var start = Sheet.SelectionRange.StartPos;
            switch (e.Key)
            {
                case Key.Up:
                    MoveTo(start.Row - 1, start.Col);
                    break;
                case Key.Down:
                    MoveTo(start.Row + 1, start.Col);
                    break;
                case Key.Left:
                    MoveTo(start.Row, start.Col - 1);
                    break;
                case Key.Right:
                case Key.Tab:
                    MoveTo(start.Row, start.Col + 1);
                    break;
                case Key.Enter:
                    MoveDown();
                    break;
                case Key.F2:
                    BeginEdit(null);
                    break;
                case Key.Delete when !Sheet.HasSettings(WorksheetSettings.Edit_Reject):
                    Sheet.IterateCells(Sheet.SelectionRange, (_, _, cell) =>
                    {
                        if (!cell.IsReadOnly)
                        {
                            cell.Data = null;
                        }
                        return true;
                    });
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (!string.IsNullOrEmpty(e.Text) && !char.IsControl(e.Text[0]))
            {
                BeginEdit(e.Text);
                e.Handled = true;
            }
        }

        private void MoveTo(int row, int col)
        {
            if (row >= 0 && col >= 0 && row < Sheet.RowCount && col < Sheet.ColumnCount)
            {
                _anchor = new CellPosition(row, col);
                Select(_anchor, _anchor);
            }
        }

        private void MoveDown()
        {
            var start = Sheet.SelectionRange.StartPos;
            var range = Sheet.GetMergedRange(start.Row, start.Col);
            var next = (range?.EndRow ?? start.Row) + 1;
            if (next < Sheet.RowCount)
            {
                MoveTo(next, start.Col);
            }
            else if (Sheet.HasSettings(WorksheetSettings.Behavior_PressEnterLastCellWrapToFirstColumn))
            {
                MoveTo(0, start.Col + 1 < Sheet.ColumnCount ? start.Col + 1 : 0);
            }
        }

        /// <summary>Selects the block between two cells, grown to cover any merged range it cuts.</summary>
        private void Select(CellPosition from, CellPosition to)
        {
            var range = new RangePosition(Math.Min(from.Row, to.Row), Math.Min(from.Col, to.Col),
                Math.Abs(from.Row - to.Row) + 1, Math.Abs(from.Col - to.Col) + 1);
            for (var grown = true; grown;)
            {
                grown = false;
                foreach (var merged in Sheet.MergedRanges.Where(m => m.IntersectWith(range)))
                {
                    var row = Math.Min(range.Row, merged.Row);
                    var col = Math.Min(range.Col, merged.Col);
                    var union = new RangePosition(row, col, Math.Max(range.EndRow, merged.EndRow) - row + 1, Math.Max(range.EndCol, merged.EndCol) - col + 1);
                    if (!union.Equals(range))
                    {
                        range = union;
                        grown = true;
                    }
                }
            }
            Sheet.SelectionRange = range;
        }

        #endregion

        #region editing

        private void BeginEdit(string text)
        {
            var pos = Sheet.SelectionRange.StartPos;
            var cell = Sheet.GetCell(pos);
            if (Sheet.HasSettings(WorksheetSettings.Edit_Reject) || cell?.IsReadOnly == true || pos.Row >= Sheet.RowCount || pos.Col >= Sheet.ColumnCount)
            {
                return;
            }
            UpdatePositions();
            var rect = CellRect(pos.Row, pos.Col);
            var style = cell?.Style ?? WorksheetRangeStyle.CreateDefault();
            _editing = pos;
            Canvas.SetLeft(_editor, rect.X + 1);
            Canvas.SetTop(_editor, rect.Y + 1);
            _editor.Width = Math.Max(rect.Width - 1, 10);
            _editor.Height = Math.Max(rect.Height - 1, 10);
            _editor.FontFamily = GetFontFamily(style.FontName);
            _editor.FontSize = Math.Max(style.FontSize, 1) * 96 / 72;
            _editor.Text = text ?? Convert.ToString(cell?.Data, CultureInfo.CurrentCulture);
            _editor.Visibility = Visibility.Visible;
            _editor.Focus();
            _editor.CaretIndex = _editor.Text.Length;
            InvalidateVisual();
        }

        private void CommitEdit()
        {
            if (_editor.Visibility != Visibility.Visible)
            {
                return;
            }
            _editor.Visibility = Visibility.Collapsed;
            var cell = Sheet.CreateAndGetCell(_editing.Row, _editing.Col);
            if (cell != null && !Equals(Convert.ToString(cell.Data, CultureInfo.CurrentCulture), _editor.Text))
            {
                cell.Data = _editor.Text;
            }
            InvalidateVisual();
        }

        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitEdit();
                Focus();
                MoveDown();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                _editor.Visibility = Visibility.Collapsed;
                Focus();
                InvalidateVisual();
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>Lets floating objects draw lines on the view.</summary>
        private class WpfGraphics : Graphics.IGraphics
        {
            private readonly DrawingContext _dc;

            public WpfGraphics(DrawingContext dc)
            {
                _dc = dc;
            }

            public void DrawLine(Graphics.Point startPoint, Graphics.Point endPoint, SolidColor color, float width, Graphics.LineStyles style)
            {
                _dc.DrawLine(new Pen(ToBrush(color), width), new Point(startPoint.X, startPoint.Y), new Point(endPoint.X, endPoint.Y));
            }
        }
    }
}
