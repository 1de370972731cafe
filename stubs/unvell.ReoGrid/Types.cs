// Stand-in for unvell.ReoGrid: only the members this program calls.
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid
{
    public struct CellPosition
    {
        public CellPosition(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public int Row { get; set; }

        public int Col { get; set; }
    }

    /// <summary>A block of cells: first row and column, and how many rows and columns.</summary>
    public struct RangePosition
    {
        public RangePosition(int row, int col, int rows, int cols)
        {
            Row = row;
            Col = col;
            Rows = rows;
            Cols = cols;
        }

        public int Row { get; set; }

        public int Col { get; set; }

        public int Rows { get; set; }

        public int Cols { get; set; }

        internal int EndRow => Row + Rows - 1;

        internal int EndCol => Col + Cols - 1;

        public CellPosition StartPos => new CellPosition(Row, Col);

        internal bool Contains(int row, int col) => row >= Row && row <= EndRow && col >= Col && col <= EndCol;

        internal bool IntersectWith(RangePosition other) =>
            other.Row <= EndRow && other.EndRow >= Row && other.Col <= EndCol && other.EndCol >= Col;
    }

    public enum ReoGridHorAlign
    {
        General,
        Left,
        Center,
        Right,
    }

    public enum ReoGridVerAlign
    {
        General,
        Top,
        Middle,
        Bottom,
    }

    public enum TextWrapMode
    {
        NoWrap,
        WordBreak,
    }

    /// <summary>Which fields of a <see cref="WorksheetRangeStyle"/> are set.</summary>
    [Flags]
    public enum PlainStyleFlag : long
    {
        None = 0,
        FontName = 1,
        FontSize = 2,
        FontStyleBold = 4,
        FontStyleItalic = 8,
        FontStyleStrikethrough = 16,
        FontStyleUnderline = 32,
        TextColor = 64,
        BackColor = 128,
        HorizontalAlign = 256,
        VerticalAlign = 512,
        All = 1023,
    }

    /// <summary>
    /// Style of a cell, or a partial style for a range where <see cref="Flag"/> says which fields
    /// apply. Font sizes are in points.
    /// </summary>
    public class WorksheetRangeStyle
    {
        public PlainStyleFlag Flag { get; set; }

        public string FontName { get; set; }

        public float FontSize { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        internal bool Strikethrough { get; set; }

        public bool Underline { get; set; }

        public SolidColor TextColor { get; set; }

        public SolidColor BackColor { get; set; }

        public ReoGridHorAlign HAlign { get; set; }

        public ReoGridVerAlign VAlign { get; set; }

        public TextWrapMode TextWrap { get; set; }

        /// <summary>The style of a new cell.</summary>
        internal static WorksheetRangeStyle CreateDefault() => new WorksheetRangeStyle
        {
            Flag = PlainStyleFlag.All,
            FontName = "Arial",
            FontSize = 9f,
            TextColor = SolidColor.Black,
            BackColor = SolidColor.Transparent,
        };

        internal WorksheetRangeStyle Clone() => (WorksheetRangeStyle)MemberwiseClone();

        /// <summary>Copies the fields that <paramref name="style"/> flags onto this style.</summary>
        internal void Apply(WorksheetRangeStyle style)
        {
            var flag = style.Flag;
            if (flag.HasFlag(PlainStyleFlag.FontName)) FontName = style.FontName;
            if (flag.HasFlag(PlainStyleFlag.FontSize)) FontSize = style.FontSize;
            if (flag.HasFlag(PlainStyleFlag.FontStyleBold)) Bold = style.Bold;
            if (flag.HasFlag(PlainStyleFlag.FontStyleItalic)) Italic = style.Italic;
            if (flag.HasFlag(PlainStyleFlag.FontStyleStrikethrough)) Strikethrough = style.Strikethrough;
            if (flag.HasFlag(PlainStyleFlag.FontStyleUnderline)) Underline = style.Underline;
            if (flag.HasFlag(PlainStyleFlag.TextColor)) TextColor = style.TextColor;
            if (flag.HasFlag(PlainStyleFlag.BackColor)) BackColor = style.BackColor;
            if (flag.HasFlag(PlainStyleFlag.HorizontalAlign)) HAlign = style.HAlign;
            if (flag.HasFlag(PlainStyleFlag.VerticalAlign)) VAlign = style.VAlign;
        }
    }

    public enum BorderLineStyle
    {
        None,
        Solid,
        Dotted,
        Dashed,
        DoubleLine,
        BoldSolid,
        BoldSolidStrong,
    }

    [Flags]
    public enum BorderPositions
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        InsideHorizontal = 16,
        InsideVertical = 32,
        Slash = 64,
        Backslash = 128,
        All = Top | Bottom | Left | Right | InsideHorizontal | InsideVertical,
    }

    public class RangeBorderStyle
    {
        public RangeBorderStyle()
        {
        }

        public RangeBorderStyle(SolidColor color, BorderLineStyle style)
        {
            Color = color;
            Style = style;
        }

        /// <summary>No border.</summary>
        public static RangeBorderStyle Empty => new RangeBorderStyle();

        public SolidColor Color { get; set; }

        public BorderLineStyle Style { get; set; }

        internal bool IsEmpty => Style == BorderLineStyle.None;
    }

    /// <summary>The borders of a range; a side without a border is null.</summary>
    public class RangeBorderInfoSet
    {
        public RangeBorderStyle Top { get; set; }

        public RangeBorderStyle Bottom { get; set; }

        public RangeBorderStyle Left { get; set; }

        public RangeBorderStyle Right { get; set; }

        internal RangeBorderStyle InsideHorizontal { get; set; }

        internal RangeBorderStyle InsideVertical { get; set; }

        public RangeBorderStyle Slash { get; set; }

        public RangeBorderStyle Backslash { get; set; }
    }

    /// <summary>The four borders of one cell; a side without a border has Style None.</summary>
    public class CellBorders
    {
        private readonly Worksheet _sheet;
        private readonly int _row;
        private readonly int _col;

        internal CellBorders(Worksheet sheet, int row, int col)
        {
            _sheet = sheet;
            _row = row;
            _col = col;
        }

        public RangeBorderStyle Top => _sheet.GetBorder(_sheet.HBorders, _row, _col) ?? RangeBorderStyle.Empty;

        public RangeBorderStyle Bottom => _sheet.GetBorder(_sheet.HBorders, _row + 1, _col) ?? RangeBorderStyle.Empty;

        public RangeBorderStyle Left => _sheet.GetBorder(_sheet.VBorders, _row, _col) ?? RangeBorderStyle.Empty;

        public RangeBorderStyle Right => _sheet.GetBorder(_sheet.VBorders, _row, _col + 1) ?? RangeBorderStyle.Empty;
    }

    public enum WorkbookSettings
    {
        View_ShowSheetTabControl,
        View_ShowHorScroll,
        View_ShowVerScroll,
        View_ShowScrolls,
        View_ShowScrollEndSpacing,
        View_ShowScrollEndSpacingVertical,
        View_MultiSelect,
        NegativeCellEditorDisplayAncient,
    }

    public enum WorksheetSettings
    {
        Edit_Reject,
        View_ShowRowHeader,
        View_ShowColumnHeader,
        View_ShowScrollEndSpacing,
        View_ShowScrollEndSpacingVertical,
        Behavior_PressEnterLastCellWrapToFirstColumn,
        Behavior_FreeSelectionUnlocked,
    }

    public enum WorksheetSelectionMode
    {
        Range,
    }

    public enum ControlAppearanceColors
    {
        GridBackground,
        GridLine,
        SelectionBorder,
        SelectionFill,
        OutlinePanelBorder,
        OutlinePanelBackground,
        OutlineButtonBorder,
        RowHeadNormal,
        RowHeadText,
        RowHeadSplitter,
        RowHeadHover,
        RowHeadSelected,
        RowHeadFullSelected,
        ColHeadNormalStart,
        ColHeadNormalEnd,
        ColHeadText,
        ColHeadSplitter,
        ColHeadHoverEnd,
        ColHeadSelectedStart,
        ColHeadSelectedEnd,
        ColHeadFullSelectedStart,
        ColHeadFullSelectedEnd,
        SheetTabBorder,
        SheetTabBackground,
        SheetTabText,
    }

    /// <summary>Colours of the control's grid, headers and selection.</summary>
    public class ControlAppearanceStyle
    {
        private readonly Dictionary<ControlAppearanceColors, SolidColor> _colors = new Dictionary<ControlAppearanceColors, SolidColor>();

        /// <param name="mainTheme">Header colour.</param>
        /// <param name="salientTheme">Colour of selected headers and the selection.</param>
        /// <param name="useSystemHighlight">Kept for callers; system colours are not read.</param>
        public ControlAppearanceStyle(SolidColor mainTheme, SolidColor salientTheme, bool useSystemHighlight)
        {
            this[ControlAppearanceColors.GridBackground] = SolidColor.White;
            this[ControlAppearanceColors.GridLine] = SolidColor.FromArgb(255, 208, 215, 229);
            this[ControlAppearanceColors.RowHeadNormal] = mainTheme;
            this[ControlAppearanceColors.ColHeadNormalStart] = mainTheme;
            this[ControlAppearanceColors.RowHeadText] = salientTheme;
            this[ControlAppearanceColors.ColHeadText] = salientTheme;
            this[ControlAppearanceColors.RowHeadSelected] = salientTheme;
            this[ControlAppearanceColors.ColHeadSelectedStart] = salientTheme;
            this[ControlAppearanceColors.RowHeadSplitter] = SolidColor.FromArgb(255, 128, 128, 128);
            this[ControlAppearanceColors.ColHeadSplitter] = SolidColor.FromArgb(255, 128, 128, 128);
            this[ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(255, 33, 115, 70);
            this[ControlAppearanceColors.SelectionFill] = SolidColor.FromArgb(30, 33, 115, 70);
        }

        public SolidColor this[ControlAppearanceColors key]
        {
            get => _colors.TryGetValue(key, out var color) ? color : SolidColor.Transparent;
            set => _colors[key] = value;
        }

        public float SelectionBorderWidth { get; set; } = 2f;
    }

    /// <summary>Position and width of one column.</summary>
    public class ColumnHeader
    {
        internal ColumnHeader(int index, int left, int width)
        {
            Index = index;
            Left = left;
            Width = width;
        }

        internal int Index { get; }

        public int Left { get; }

        public int Width { get; }

        public int Right => Left + Width;
    }
}

namespace unvell.ReoGrid.Events
{
    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(RangePosition range)
        {
            Range = range;
        }

        internal RangePosition Range { get; }
    }

    public class ColumnsWidthChangedEventArgs : EventArgs
    {
        public ColumnsWidthChangedEventArgs(int index, int count, int width)
        {
            Index = index;
            Count = count;
            Width = width;
        }

        public int Index { get; }

        public int Count { get; }

        internal int Width { get; }
    }
}

namespace unvell.ReoGrid.Actions
{
    /// <summary>A change that <see cref="ReoGridControl.DoAction"/> carries out on the current worksheet.</summary>
    public abstract class WorksheetAction
    {
        internal abstract void Do(Worksheet worksheet);
    }

    public class SetColumnsWidthAction : WorksheetAction
    {
        public SetColumnsWidthAction(int col, int count, ushort width)
        {
            Col = col;
            Count = count;
            Width = width;
        }

        internal int Col { get; }

        internal int Count { get; }

        internal ushort Width { get; }

        internal override void Do(Worksheet worksheet) => worksheet.SetColumnsWidth(Col, Count, Width);
    }

    public class SetRowsHeightAction : WorksheetAction
    {
        public SetRowsHeightAction(int row, int count, ushort height)
        {
            Row = row;
            Count = count;
            Height = height;
        }

        internal int Row { get; }

        internal int Count { get; }

        internal ushort Height { get; }

        internal override void Do(Worksheet worksheet) => worksheet.SetRowsHeight(Row, Count, Height);
    }
}

namespace unvell.ReoGrid.DataFormat
{
    public enum CellDataFormatFlag
    {
        General,
        Text,
    }
}

namespace unvell.ReoGrid.IO
{
    public enum FileFormat
    {
        /// <summary>Chosen from the file extension.</summary>
        _Auto,
    }
}
