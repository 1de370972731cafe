// Stand-in for unvell.ReoGrid: only the members this program calls.
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.Events;

namespace unvell.ReoGrid
{
    /// <summary>
    /// One sheet: cells with data and styles, borders, merged ranges, row heights and column widths
    /// in pixels, floating objects and the selection.
    /// </summary>
    public class Worksheet
    {
        internal const ushort DefaultRowHeight = 20;
        internal const ushort DefaultColumnWidth = 70;

        private Dictionary<(int Row, int Col), Cell> _cells = new Dictionary<(int, int), Cell>();
        private readonly List<ushort> _rowHeights = new List<ushort>();
        private readonly List<ushort> _columnWidths = new List<ushort>();
        private readonly Dictionary<WorksheetSettings, bool> _settings = new Dictionary<WorksheetSettings, bool>
        {
            [WorksheetSettings.View_ShowRowHeader] = true,
            [WorksheetSettings.View_ShowColumnHeader] = true,
        };
        private RangePosition _selectionRange = new RangePosition(0, 0, 1, 1);

        internal Worksheet(string name, int rows, int columns)
        {
            Name = name;
            SetRows(rows);
            SetCols(columns);
            FloatingObjects.CollectionChanged += (_, _) => OnChanged();
        }

        internal string Name { get; }

        /// <summary>Horizontal border lines: key (r, c) is the line above row r in column c.</summary>
        internal Dictionary<(int Row, int Col), RangeBorderStyle> HBorders { get; private set; } = new Dictionary<(int, int), RangeBorderStyle>();

        /// <summary>Vertical border lines: key (r, c) is the line left of column c in row r.</summary>
        internal Dictionary<(int Row, int Col), RangeBorderStyle> VBorders { get; private set; } = new Dictionary<(int, int), RangeBorderStyle>();

        internal Dictionary<(int Row, int Col), RangeBorderStyle> SlashBorders { get; private set; } = new Dictionary<(int, int), RangeBorderStyle>();

        internal Dictionary<(int Row, int Col), RangeBorderStyle> BackslashBorders { get; private set; } = new Dictionary<(int, int), RangeBorderStyle>();

        internal List<RangePosition> MergedRanges { get; } = new List<RangePosition>();

        internal IEnumerable<Cell> Cells => _cells.Values;

        /// <summary>Zoom of the view; 1 is 100 %.</summary>
        internal double ScaleFactor { get; set; } = 1;

        /// <summary>Raised after anything shown on the sheet changed.</summary>
        internal event EventHandler Changed;

        public event EventHandler<RangeEventArgs> SelectionRangeChanged;

        public event EventHandler<ColumnsWidthChangedEventArgs> ColumnsWidthChanged;

        public int RowCount => _rowHeights.Count;

        public int ColumnCount => _columnWidths.Count;

        public int Rows => RowCount;

        public int Columns => ColumnCount;

        /// <summary>Index of the last row that holds a cell, 0 when there is none.</summary>
        public int MaxContentRow => _cells.Count == 0 ? 0 : _cells.Keys.Max(x => x.Row);

        /// <summary>Index of the last column that holds a cell, 0 when there is none.</summary>
        public int MaxContentCol => _cells.Count == 0 ? 0 : _cells.Keys.Max(x => x.Col);

        public RangeCollection Ranges => new RangeCollection();

        public FloatingObjectCollection FloatingObjects { get; } = new FloatingObjectCollection();

        public WorksheetSelectionMode SelectionMode { get; set; } = WorksheetSelectionMode.Range;

        public RangePosition SelectionRange
        {
            get => _selectionRange;
            set
            {
                var range = FixRange(value);
                if (range.Equals(_selectionRange))
                {
                    return;
                }
                _selectionRange = range;
                SelectionRangeChanged?.Invoke(this, new RangeEventArgs(range));
                OnChanged();
            }
        }

        public void SetSettings(WorksheetSettings setting, bool value)
        {
            _settings[setting] = value;
            OnChanged();
        }

        internal bool HasSettings(WorksheetSettings setting) => _settings.TryGetValue(setting, out var value) && value;

        public void ZoomReset()
        {
            ScaleFactor = 1;
            OnChanged();
        }

        #region rows and columns

        public void SetRows(int rows)
        {
            if (rows > RowCount)
            {
                InsertRows(RowCount, rows - RowCount);
            }
            else if (rows < RowCount)
            {
                DeleteRows(Math.Max(rows, 0), RowCount - Math.Max(rows, 0));
            }
        }

        public void SetCols(int cols)
        {
            if (cols > ColumnCount)
            {
                InsertColumns(ColumnCount, cols - ColumnCount);
            }
            else if (cols < ColumnCount)
            {
                DeleteColumns(Math.Max(cols, 0), ColumnCount - Math.Max(cols, 0));
            }
        }

        public ushort GetRowHeight(int row) => row >= 0 && row < RowCount ? _rowHeights[row] : (ushort)0;

        public ushort GetColumnWidth(int col) => col >= 0 && col < ColumnCount ? _columnWidths[col] : (ushort)0;

        public void SetRowsHeight(int row, int count, ushort height)
        {
            for (var i = Math.Max(row, 0); i < Math.Min(row + count, RowCount); i++)
            {
                _rowHeights[i] = height;
            }
            OnChanged();
        }

        public void SetColumnsWidth(int col, int count, ushort width)
        {
            var first = Math.Max(col, 0);
            var end = Math.Min(col + count, ColumnCount);
            if (first >= end)
            {
                return;
            }
            for (var i = first; i < end; i++)
            {
                _columnWidths[i] = width;
            }
            ColumnsWidthChanged?.Invoke(this, new ColumnsWidthChangedEventArgs(first, end - first, width));
            OnChanged();
        }

        /// <summary>Width shown while the user drags a column edge; raises no event.</summary>
        internal void PreviewColumnWidth(int col, ushort width)
        {
            _columnWidths[col] = width;
            OnChanged();
        }

        public ColumnHeader GetColumnHeader(int index)
        {
            if (index < 0 || index >= ColumnCount)
            {
                return null;
            }
            return new ColumnHeader(index, GetColumnLeft(index), _columnWidths[index]);
        }

        internal int GetColumnLeft(int col) => _columnWidths.Take(col).Sum(x => x);

        internal int GetRowTop(int row) => _rowHeights.Take(row).Sum(x => x);

        public void InsertRows(int row, int count)
        {
            if (count <= 0 || row < 0 || row > RowCount)
            {
                return;
            }
            _rowHeights.InsertRange(row, Enumerable.Repeat(DefaultRowHeight, count));
            ShiftAll(true, row, count);
        }

        public void InsertColumns(int col, int count)
        {
            if (count <= 0 || col < 0 || col > ColumnCount)
            {
                return;
            }
            _columnWidths.InsertRange(col, Enumerable.Repeat(DefaultColumnWidth, count));
            ShiftAll(false, col, count);
        }

        public void DeleteRows(int row, int count)
        {
            count = Math.Min(count, RowCount - row);
            if (count <= 0 || row < 0)
            {
                return;
            }
            _rowHeights.RemoveRange(row, count);
            ShiftAll(true, row, -count);
        }

        public void DeleteColumns(int col, int count)
        {
            count = Math.Min(count, ColumnCount - col);
            if (count <= 0 || col < 0)
            {
                return;
            }
            _columnWidths.RemoveRange(col, count);
            ShiftAll(false, col, -count);
        }

        /// <summary>
        /// Moves cells, borders and merges after an insert (delta &gt; 0) or a delete (delta &lt; 0)
        /// of rows or columns at <paramref name="index"/>.
        /// </summary>
        private void ShiftAll(bool rows, int index, int delta)
        {
            _cells = Shift(_cells, rows, index, delta);
            foreach (var pair in _cells)
            {
                pair.Value.Row = pair.Key.Row;
                pair.Value.Column = pair.Key.Col;
            }
            HBorders = Shift(HBorders, rows, index, delta);
            VBorders = Shift(VBorders, rows, index, delta);
            SlashBorders = Shift(SlashBorders, rows, index, delta);
            BackslashBorders = Shift(BackslashBorders, rows, index, delta);
            for (var i = MergedRanges.Count - 1; i >= 0; i--)
            {
                var range = MergedRanges[i];
                var (start, end) = rows ? (range.Row, range.EndRow) : (range.Col, range.EndCol);
                if (delta > 0 && start >= index)
                {
                    start += delta;
                    end += delta;
                }
                else if (delta > 0 && end >= index)
                {
                    end += delta;
                }
                else if (delta < 0 && start >= index - delta)
                {
                    start += delta;
                    end += delta;
                }
                else if (delta < 0 && end >= index)
                {
                    MergedRanges.RemoveAt(i);
                    continue;
                }
                MergedRanges[i] = rows
                    ? new RangePosition(start, range.Col, end - start + 1, range.Cols)
                    : new RangePosition(range.Row, start, range.Rows, end - start + 1);
            }
            _selectionRange = FixRange(_selectionRange);
            OnChanged();
        }

        private static Dictionary<(int Row, int Col), T> Shift<T>(Dictionary<(int Row, int Col), T> items, bool rows, int index, int delta)
        {
            var result = new Dictionary<(int Row, int Col), T>();
            foreach (var pair in items)
            {
                var key = rows ? pair.Key.Row : pair.Key.Col;
                if (delta < 0 && key >= index && key < index - delta)
                {
                    continue;
                }
                if (key >= index)
                {
                    key += delta;
                }
                result[rows ? (key, pair.Key.Col) : (pair.Key.Row, key)] = pair.Value;
            }
            return result;
        }

        #endregion

        #region cells

        public Cell GetCell(int row, int col) => _cells.TryGetValue((row, col), out var cell) ? cell : null;

        public Cell GetCell(CellPosition pos) => GetCell(pos.Row, pos.Col);

        /// <summary>The cell at the position, created when it does not exist; null outside the sheet.</summary>
        public Cell CreateAndGetCell(int row, int col)
        {
            if (row < 0 || col < 0 || row >= RowCount || col >= ColumnCount)
            {
                return null;
            }
            if (!_cells.TryGetValue((row, col), out var cell))
            {
                cell = new Cell(this, row, col);
                _cells[(row, col)] = cell;
            }
            return cell;
        }

        public void SetCellData(int row, int col, object data)
        {
            var cell = CreateAndGetCell(row, col);
            if (cell != null)
            {
                cell.Data = data;
            }
        }

        /// <summary>
        /// Calls <paramref name="iterator"/> for each position of the block inside the sheet, with
        /// null for a missing cell unless <paramref name="skipEmptyCells"/> is set; stops when it
        /// returns false.
        /// </summary>
        public void IterateCells(int row, int col, int rows, int cols, bool skipEmptyCells, Func<int, int, Cell, bool> iterator)
        {
            try
            {
                for (var r = Math.Max(row, 0); r < Math.Min(row + rows, RowCount); r++)
                {
                    for (var c = Math.Max(col, 0); c < Math.Min(col + cols, ColumnCount); c++)
                    {
                        var cell = GetCell(r, c);
                        if ((cell != null || !skipEmptyCells) && !iterator(r, c, cell))
                        {
                            return;
                        }
                    }
                }
            }
            finally
            {
                // The iterator may have changed the cells' data or styles.
                OnChanged();
            }
        }

        /// <summary>Calls <paramref name="iterator"/> for each existing cell of the range.</summary>
        public void IterateCells(RangePosition range, Func<int, int, Cell, bool> iterator)
        {
            IterateCells(range.Row, range.Col, range.Rows, range.Cols, true, iterator);
        }

        public void SetRangeDataFormat(int row, int col, int rows, int cols, CellDataFormatFlag format)
        {
            ForEachPosition(new RangePosition(row, col, rows, cols), (r, c) => CreateAndGetCell(r, c).DataFormat = format);
        }

        #endregion

        #region merge

        public void MergeRange(int row, int col, int rows, int cols) => MergeRange(new RangePosition(row, col, rows, cols));

        public void MergeRange(RangePosition range)
        {
            range = FixRange(range);
            if (range.Rows < 1 || range.Cols < 1 || (range.Rows == 1 && range.Cols == 1))
            {
                return;
            }
            MergedRanges.RemoveAll(x => x.IntersectWith(range));
            MergedRanges.Add(range);
            CreateAndGetCell(range.Row, range.Col);
            OnChanged();
        }

        public void UnmergeRange(RangePosition range)
        {
            MergedRanges.RemoveAll(x => x.IntersectWith(range));
            OnChanged();
        }

        /// <summary>The merged range that holds the cell, or null.</summary>
        internal RangePosition? GetMergedRange(int row, int col)
        {
            foreach (var range in MergedRanges)
            {
                if (range.Contains(row, col))
                {
                    return range;
                }
            }
            return null;
        }

        #endregion

        #region styles and borders

        /// <summary>Applies the fields that the style's Flag names to every cell of the range.</summary>
        public void SetRangeStyles(RangePosition range, WorksheetRangeStyle style)
        {
            ForEachPosition(range, (r, c) => CreateAndGetCell(r, c).Style.Apply(style));
        }

        /// <summary>The style of the range's first cell, or the default style when it has no cell.</summary>
        public WorksheetRangeStyle GetRangeStyles(RangePosition range)
        {
            return GetCellStyles(range.StartPos) ?? WorksheetRangeStyle.CreateDefault();
        }

        /// <summary>A copy of the cell's style, or null when there is no cell.</summary>
        public WorksheetRangeStyle GetCellStyles(CellPosition pos)
        {
            return GetCell(pos)?.Style.Clone();
        }

        public void SetRangeBorders(RangePosition range, BorderPositions positions, RangeBorderStyle style)
        {
            range = FixRange(range);
            var border = style == null || style.IsEmpty ? null : new RangeBorderStyle(style.Color, style.Style);
            for (var r = range.Row; r <= range.EndRow; r++)
            {
                for (var c = range.Col; c <= range.EndCol; c++)
                {
                    if (positions.HasFlag(BorderPositions.Top) && r == range.Row) SetBorder(HBorders, r, c, border);
                    if (positions.HasFlag(BorderPositions.Bottom) && r == range.EndRow) SetBorder(HBorders, r + 1, c, border);
                    if (positions.HasFlag(BorderPositions.Left) && c == range.Col) SetBorder(VBorders, r, c, border);
                    if (positions.HasFlag(BorderPositions.Right) && c == range.EndCol) SetBorder(VBorders, r, c + 1, border);
                    if (positions.HasFlag(BorderPositions.InsideHorizontal) && r > range.Row) SetBorder(HBorders, r, c, border);
                    if (positions.HasFlag(BorderPositions.InsideVertical) && c > range.Col) SetBorder(VBorders, r, c, border);
                    if (positions.HasFlag(BorderPositions.Slash)) SetBorder(SlashBorders, r, c, border);
                    if (positions.HasFlag(BorderPositions.Backslash)) SetBorder(BackslashBorders, r, c, border);
                }
            }
            OnChanged();
        }

        /// <summary>
        /// The borders of the range, read at its first row and column (last row or column for the
        /// bottom and right sides).
        /// </summary>
        /// <param name="reuseObject">Kept for callers; a new set is returned every time.</param>
        public RangeBorderInfoSet GetRangeBorders(RangePosition range, BorderPositions positions, bool reuseObject = false)
        {
            range = FixRange(range);
            RangeBorderStyle Get(BorderPositions position, Dictionary<(int Row, int Col), RangeBorderStyle> lines, int row, int col) =>
                positions.HasFlag(position) && GetBorder(lines, row, col) is { } border ? new RangeBorderStyle(border.Color, border.Style) : null;
            return new RangeBorderInfoSet
            {
                Top = Get(BorderPositions.Top, HBorders, range.Row, range.Col),
                Bottom = Get(BorderPositions.Bottom, HBorders, range.EndRow + 1, range.Col),
                Left = Get(BorderPositions.Left, VBorders, range.Row, range.Col),
                Right = Get(BorderPositions.Right, VBorders, range.Row, range.EndCol + 1),
                InsideHorizontal = Get(BorderPositions.InsideHorizontal, HBorders, range.Row + 1, range.Col),
                InsideVertical = Get(BorderPositions.InsideVertical, VBorders, range.Row, range.Col + 1),
                Slash = Get(BorderPositions.Slash, SlashBorders, range.Row, range.Col),
                Backslash = Get(BorderPositions.Backslash, BackslashBorders, range.Row, range.Col),
            };
        }

        internal RangeBorderStyle GetBorder(Dictionary<(int Row, int Col), RangeBorderStyle> lines, int row, int col)
        {
            return lines.TryGetValue((row, col), out var border) ? border : null;
        }

        internal static void SetBorder(Dictionary<(int Row, int Col), RangeBorderStyle> lines, int row, int col, RangeBorderStyle border)
        {
            if (border == null)
            {
                lines.Remove((row, col));
            }
            else
            {
                lines[(row, col)] = border;
            }
        }

        #endregion

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The range clipped to the sheet.</summary>
        internal RangePosition FixRange(RangePosition range)
        {
            var row = Math.Clamp(range.Row, 0, Math.Max(RowCount - 1, 0));
            var col = Math.Clamp(range.Col, 0, Math.Max(ColumnCount - 1, 0));
            var endRow = Math.Min(range.Row + range.Rows, RowCount);
            var endCol = Math.Min(range.Col + range.Cols, ColumnCount);
            return new RangePosition(row, col, Math.Max(endRow - row, 0), Math.Max(endCol - col, 0));
        }

        private void ForEachPosition(RangePosition range, Action<int, int> action)
        {
            range = FixRange(range);
            for (var r = range.Row; r <= range.EndRow; r++)
            {
                for (var c = range.Col; c <= range.EndCol; c++)
                {
                    action(r, c);
                }
            }
            OnChanged();
        }
    }

    /// <summary>Gives ranges by index: <c>Ranges[row, col, rows, cols]</c>.</summary>
    public class RangeCollection
    {
        internal RangeCollection()
        {
        }

        public RangePosition this[int row, int col, int rows, int cols] => new RangePosition(row, col, rows, cols);
    }

    public class Cell
    {
        private readonly Worksheet _sheet;
        private object _data;

        internal Cell(Worksheet sheet, int row, int column)
        {
            _sheet = sheet;
            Row = row;
            Column = column;
        }

        public int Row { get; internal set; }

        public int Column { get; internal set; }

        public CellPosition Position => new CellPosition(Row, Column);

        public object Data
        {
            get => _data;
            set
            {
                _data = value;
                _sheet.OnChanged();
            }
        }

        public WorksheetRangeStyle Style { get; } = WorksheetRangeStyle.CreateDefault();

        public CellBorders Border => new CellBorders(_sheet, Row, Column);

        /// <summary>True keeps the user from editing the cell.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>True for the first cell of a merged range.</summary>
        public bool IsMergedCell => _sheet.GetMergedRange(Row, Column) is { } range && range.Row == Row && range.Col == Column;

        /// <summary>Rows the cell spans: the merged rows for the first cell of a merge, 0 for the other cells of it, else 1.</summary>
        public int GetRowspan() => _sheet.GetMergedRange(Row, Column) is { } range ? (range.Row == Row && range.Col == Column ? range.Rows : 0) : 1;

        /// <summary>Columns the cell spans, counted like <see cref="GetRowspan"/>.</summary>
        public int GetColspan() => _sheet.GetMergedRange(Row, Column) is { } range ? (range.Row == Row && range.Col == Column ? range.Cols : 0) : 1;

        internal CellDataFormatFlag DataFormat { get; set; }

        internal Worksheet Sheet => _sheet;
    }
}
